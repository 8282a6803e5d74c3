/*
 * The web page: it hands its url and the app's wrapper to the platform through MessagingCenter,
 * where the Android head opens them in its web activity.
 */
using Xamarin.Forms;

namespace Dating
{
    public class PageW : ContentPage
    {
        public readonly string url;
        public readonly Wrapper wrapper;

        public PageW(string url, Wrapper wrapper)
        {
            this.url = url;
            this.wrapper = wrapper;
            MessagingCenter.Send(this, nameof(PageW));
        }
    }
}
