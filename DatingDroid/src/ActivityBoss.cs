/*
 * Hosts a WebView that loads a URL passed in the launching intent. Before loading, the wrapper's
 * uuid and appId are substituted into that URL or appended to it. OnCreate sets up the view and
 * the user agent. setUrl then picks a Wrapper, installs an ExtendedWebViewClient built from it and
 * loads the result on the main thread. The Back key steps back through the WebView's history
 * before the activity's default handling runs.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Xamarin.Essentials;

namespace Dating.Droid
{
    
    [Activity(Label = "ActivityBoss", Theme = "@android:style/Theme.NoTitleBar")]
    public class ActivityBoss : Activity
    {
        private WebView webView;
        private string useragent;
        private Wrapper wrapper;
        
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_main);
            webView = FindViewById<WebView> (Resource.Id.activity_main_webview);
            string url = Intent.GetStringExtra("url");

            Android.Util.Log.Debug("ceeeeeeb","");
            

            // If the extra is missing or empty, the stored "useragent" preference is used instead;
            // if that is also empty, the WebView keeps its default agent.
            useragent = Intent.GetStringExtra("useragent");
            if (string.IsNullOrEmpty(useragent))
            {
                useragent = Preferences.Get("useragent", "");
            }
            // setUrl later replaces this plain client with an ExtendedWebViewClient.
            webView.SetWebViewClient(new WebViewClient());
            webView.SetWebChromeClient(new WebChromeClient());
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.DomStorageEnabled = true;
            webView.Settings.DatabaseEnabled = true;
            if (!string.IsNullOrEmpty(useragent))
            {
                webView.Settings.UserAgentString = useragent;
            }

            setUrl(url);
            
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            // Back is consumed only while the WebView has history; otherwise the default handling
            // runs.
            if (webView != null && keyCode == Keycode.Back && webView.CanGoBack())
            {
                webView.GoBack();
                
                return true;
            }
            

            return base.OnKeyDown(keyCode, e);
        }
        
        private async void setUrl(string baseUrl)
        {
            // Reuses the shared MainActivity.wrapper when it is set; otherwise builds a new one
            // from MainActivity's appId and Uuid, with an empty first argument.
            if (MainActivity.wrapper != null)
            {
                wrapper = MainActivity.wrapper;
                
            }
            else
            {
                wrapper = new Wrapper("",MainActivity.appId,MainActivity.Uuid);
                
            }

            MainThread.BeginInvokeOnMainThread(() =>
            {
                
                    ExtendedWebViewClient extendedWebViewClient = new ExtendedWebViewClient(wrapper);

                    webView.SetWebViewClient(extendedWebViewClient);
                    string guid = wrapper.uuid;
                    string appId = wrapper.appId;

                    string result = baseUrl.Replace("{guid}", guid).Replace("{appid}", appId);
                    result = result.Replace("%7Bguid%7D", guid).Replace("%7Bappid%7D", appId);
                    if (!baseUrl.Contains("{guid}") && !baseUrl.Contains("%7Bguid%7D"))
                    {
                        result = result + "&guid=" + guid;
                    }
                    if (!baseUrl.Contains("{appid}") && !baseUrl.Contains("%7Bappid%7D"))
                    {
                        result = result + "&appid=" + appId;
                    }
                    
                    webView.LoadUrl(result);
            });
        }


    }
}
