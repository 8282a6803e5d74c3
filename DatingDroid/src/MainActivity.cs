/*
 * Loads the Forms app only once the deferred app link lookup raises deeplinkChanged, giving App
 * the launch intent's baseUrl, wrapperUrl and token extras and the stored deeplink preference.
 * Each PageW announced through MessagingCenter starts ActivityBoss with the page's url.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Essentials;
using Xamarin.Facebook.AppLinks;
using Xamarin.Forms;

namespace Dating.Droid
{
    [Activity(Label = "Dating", MainLauncher = true)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        public static Wrapper wrapper;
        public static string appId = "68";
        public static string Uuid => Preferences.Get("uuid", "");

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

            // App builds each PageW twice; the web activity opens once for the app's wrapper.
            MessagingCenter.Subscribe<PageW>(this, nameof(PageW), page =>
            {
                // The comparison is by reference with the last wrapper opened. Since the static
                // field starts null, a PageW built with a null wrapper never opens the web
                // activity.
                if (page.wrapper == wrapper)
                    return;
                wrapper = page.wrapper;
                var intent = new Intent(this, typeof(ActivityBoss));
                intent.PutExtra("url", page.url);
                StartActivity(intent);
            });

            var callbacks = new FCallbacks();
            callbacks.deeplinkChanged += (sender, e) => MainThread.BeginInvokeOnMainThread(() =>
                LoadApplication(new App(Intent.GetStringExtra("baseUrl"), Preferences.Get("deeplink", ""),
                    Intent.GetStringExtra("wrapperUrl"), Intent.GetStringExtra("token"))));
            AppLinkData.FetchDeferredAppLinkData(this, callbacks);
        }
    }
}
