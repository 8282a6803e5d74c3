// Stand-in for Mono.Android: only what the app's head calls. An activity lives in this process,
// a started one is kept as Android keeps it, and what a phone would show is printed.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Java.Lang
{
    public class Object
    {
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => text;
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            Console.WriteLine($"D/{tag}: {msg}");
            return 0;
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        /// <summary>The activities started and not finished, newest last.</summary>
        public static readonly List<App.Activity> Activities = new List<App.Activity>();

        public void StartActivity(Intent intent)
        {
            var activity = (App.Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            lock (Activities)
                Activities.Add(activity);
            Console.WriteLine($"START {intent.Component.FullName} {{{string.Join(", ", intent.Extras.Select(e => e.Key + "=" + e.Value))}}}");
            // OnCreate runs inside StartActivity on the caller's thread, so the new activity is
            // already created when this returns. Android instead only queues the start and creates
            // the activity later on its main thread.
            activity.OnCreate(null);
        }
    }

    public class Intent
    {
        internal readonly Dictionary<string, string> Extras = new Dictionary<string, string>();

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        internal Type Component { get; }

        public Intent PutExtra(string name, string value)
        {
            Extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => Extras.TryGetValue(name, out var value) ? value : null;
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity : Context
    {
        readonly Dictionary<int, View> views = new Dictionary<int, View>();

        public Intent Intent { get; set; }

        public bool IsFinishing { get; private set; }

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public void SetContentView(int layoutResID)
        {
            views.Clear();
        }

        public T FindViewById<T>(int id) where T : View, new()
        {
            // Any id gives a view here, made on first request and kept until SetContentView.
            // Android looks views up in the inflated layout and gives null for an id it lacks.
            if (!views.TryGetValue(id, out var view))
                views[id] = view = new T();
            return (T)view;
        }

        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode != Keycode.Back)
                return false;
            Finish();
            return true;
        }

        public void Finish()
        {
            IsFinishing = true;
            lock (Activities)
                Activities.Remove(this);
            Console.WriteLine($"FINISH {GetType().FullName}");
        }
    }
}

namespace Android.Views
{
    public class View
    {
    }

    public enum Keycode
    {
        Back = 4,
    }

    public class KeyEvent
    {
    }
}

namespace Android.Webkit
{
    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool DatabaseEnabled { get; set; }
        public string UserAgentString { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url)
        {
        }
    }

    public class WebChromeClient : Java.Lang.Object
    {
    }

    public class WebView : View
    {
        readonly List<string> history = new List<string>();
        WebViewClient client = new WebViewClient();

        public WebSettings Settings { get; } = new WebSettings();

        public string Url => history.LastOrDefault();

        public void SetWebViewClient(WebViewClient client)
        {
            this.client = client;
        }

        public void SetWebChromeClient(WebChromeClient client)
        {
        }

        public void LoadUrl(string url)
        {
            // No page is fetched: the url is recorded and OnPageFinished runs before LoadUrl
            // returns. Android's WebView loads asynchronously and reports later.
            history.Add(url);
            Finished();
        }

        public bool CanGoBack() => history.Count > 1;

        public void GoBack()
        {
            history.RemoveAt(history.Count - 1);
            Finished();
        }

        void Finished()
        {
            Console.WriteLine($"WEBVIEW {Url}");
            client.OnPageFinished(this, Url);
        }
    }
}

namespace Xamarin.Facebook.AppLinks
{
    public class AppLinkData
    {
        public Android.Net.Uri TargetUri { get; private set; }

        public interface ICompletionHandler
        {
            void OnDeferredAppLinkDataFetched(AppLinkData appLinkData);
        }

        /// <summary>Answers with the link in FACEBOOK_DEFERRED_APPLINK, or null when it is unset.</summary>
        public static void FetchDeferredAppLinkData(Context context, ICompletionHandler completionHandler)
        {
            var link = Environment.GetEnvironmentVariable("FACEBOOK_DEFERRED_APPLINK");
            completionHandler.OnDeferredAppLinkDataFetched(
                string.IsNullOrEmpty(link) ? null : new AppLinkData { TargetUri = Android.Net.Uri.Parse(link) });
        }
    }
}
