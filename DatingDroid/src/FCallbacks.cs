/*
 * Handles the result of a deferred app link fetch and raises deeplinkChanged. It passes true as
 * the sender after storing part of the link under "deeplink", and false when no link data arrived.
 */
using System;
using Android.Util;
using Android.Views;
using Java.Lang;
using Xamarin.Essentials;
using Xamarin.Facebook.AppLinks;
using static Android.Views.View;

namespace Dating.Droid
{
    public class FCallbacks : Java.Lang.Object, AppLinkData.ICompletionHandler
    {
        public bool haveDeeplink;
        public event EventHandler deeplinkChanged;
        public void OnDeferredAppLinkDataFetched(AppLinkData appLinkData)
        {
            Log.Debug("faceCalllll", haveDeeplink.ToString());
            if (appLinkData != null)
            {
                Log.Debug("faceCalllll", haveDeeplink.ToString());
                // This is set for any non-null link data, even when no event follows.
                haveDeeplink = true;
                if (appLinkData.TargetUri != null)
                {
                    Log.Debug("faceCalllll", haveDeeplink.ToString());
                    Log.Debug("deepling appl ", appLinkData.TargetUri.ToString());
                    string[] results = appLinkData.TargetUri.ToString().Split("://",StringSplitOptions.None);
                    if (results.Length >= 2)
                    {
                        Preferences.Set("deeplink", results[1]);
                        deeplinkChanged(true, new EventArgs());
                    }
                }
            }
            else
            {
                deeplinkChanged(false, new EventArgs());
            }
        }
    }
}
