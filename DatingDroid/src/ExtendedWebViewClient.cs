/*
 * Reports a WebView's page loads to a Wrapper. Each finish on a new URL sends a URL plus the time
 * elapsed since the previous report. The first finished URL containing "success" fires a deposit
 * event once, guarded by a stored preference.
 */
using Android.Webkit;
using System;
using Xamarin.Essentials;

namespace Dating.Droid
{
    public class ExtendedWebViewClient : WebViewClient
    {
        readonly string depositeKey = "deposite";
        int date;
        Wrapper wrapper;
        string lastUrl = string.Empty;

        public ExtendedWebViewClient(Wrapper wrapper)
        {
            this.wrapper = wrapper;
            date = wrapper.CurrentTimeStamp;
        }

        public async override void OnPageFinished(WebView view, string url)
        {
            string CONFIRMED_KEY = "reg_check";
            bool confirmed = Preferences.Get(CONFIRMED_KEY, false);
            

            if (view != null)
            {
                if (lastUrl != url)
                {
                    // The URL reported is the one being left, so each timing belongs to the page
                    // where it was measured; only the first load reports its own URL.
                    wrapper.LastLoadedUrl = string.IsNullOrEmpty(lastUrl) ? url : lastUrl;
                    wrapper.AddLastLoadedUrlToAnalytics(wrapper.CurrentTimeStamp - date);
                    lastUrl = url;

                    if (url.Contains("success") && !Preferences.ContainsKey(depositeKey))
                    {
                        wrapper.DeviceFB(Wrapper.DeviceFbAction.fbDeposit);
                        Preferences.Set(depositeKey, "has_dep");
                    }

                    date = wrapper.CurrentTimeStamp;
                }
            }
        }

    }
}
