using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Android.Content;
using Android.Views;
using Dating.Droid;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using WebView = Android.Webkit.WebView;

namespace Dating.Tests
{
    public class StartTests : PhoneTest
    {
        [Fact]
        public void StartsOnTheInterestChoice()
        {
            Launch();

            // Launch waits for three PAGE lines, and with no extras each must be the Dating
            // MainPage.
            Assert.All(Pages, page => Assert.Equal("PAGE NavigationPage > MainPage \"Dating\"", page));
            Assert.IsType<MainPage>(((NavigationPage)Application.Current.MainPage).CurrentPage);
        }

        /// <summary>
        /// "/" is served from www, so WiFi gets PageW. "/missing" answers 404. "closed" is a freed
        /// port with no listener. "silent" accepts connections but never replies. Ethernet with "/"
        /// falls back to MainPage without making any request.
        /// </summary>
        [Theory]
        [InlineData("/", "WiFi", "PageW", 1)]
        [InlineData("/missing", "Cellular", "MainPage", 1)]
        [InlineData("closed", "WiFi", "MainPage", 0)]
        [InlineData("/", "Ethernet", "MainPage", 0)]
        [InlineData("silent", "WiFi", "MainPage", 0)]
        public void ChoosesTheStartPage(string path, string profiles, string page, int gets)
        {
            Environment.SetEnvironmentVariable("ESSENTIALS_CONNECTION_PROFILES", profiles);
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();

            Launch("baseUrl", path == "closed" ? $"http://127.0.0.1:{FreePort()}/" : path == "silent" ? $"http://{silent.LocalEndpoint}/" : $"http://{host}{path}");
            silent.Stop();

            Assert.StartsWith($"PAGE NavigationPage > {page} ", Pages.Last());
            // Only GETs that reach this host are logged, so the closed and silent rows count zero.
            Assert.Equal(gets, Requests.Count(line => line.StartsWith("GET")));
        }

        [Fact]
        public void RegistersTheDeviceOnceWithItsToken()
        {
            // Each launch with wrapperUrl posts registerDevice then updateFid. The stored uuid
            // keeps both launches on one device record, whose fid is the later token. A launch
            // without wrapperUrl posts nothing.
            Launch("wrapperUrl", host, "token", "tok1");
            WaitFor(() => Requests.Length == 2);
            Launch("wrapperUrl", host, "token", "tok2");
            WaitFor(() => Requests.Length == 4);
            Launch("token", "tok3");

            Assert.Equal(new[] { "/device/registerDevice.php", "/device/updateFid.php", "/device/registerDevice.php", "/device/updateFid.php" },
                Requests.Select(line => line.Split(' ')[1]));
            Assert.Single(server.Devices);
            var device = Device;
            Assert.Equal(new object[] { "68", DeviceInfo.Model, DeviceInfo.Name, CultureInfo.CurrentCulture.TwoLetterISOLanguageName, "tok2" },
                new[] { "appId", "model", "brand", "lang", "fid" }.Select(key => device[key]));
        }

        static ActivityBoss OpenWebPage(string url, string useragent = null)
        {
            var context = new Context();
            var intent = new Intent(context, typeof(ActivityBoss));
            intent.PutExtra("url", url);
            if (useragent != null)
                intent.PutExtra("useragent", useragent);
            context.StartActivity(intent);
            return WebActivity;
        }

        static WebView Web(ActivityBoss activity) => activity.FindViewById<WebView>(Resource.Id.activity_main_webview);

        [Fact]
        public void OpensTheWebPageOncePerApp()
        {
            Launch("baseUrl", $"http://{host}/?src=app");
            var uuid = Preferences.Get("uuid", "");

            var opened = Assert.Single(Context.Activities.OfType<ActivityBoss>());
            Assert.Equal($"http://{host}/?src=app", opened.Intent.GetStringExtra("url"));
            // The page loads the intent url with &guid=<uuid>&appid=68 appended.
            Assert.Equal($"http://{host}/?src=app&guid={uuid}&appid=68", Web(opened).Url);

            Preferences.Set("useragent", "stored agent");
            // Placeholders are filled in place with nothing appended, and the useragent extra wins
            // over the stored one.
            var placed = Web(OpenWebPage("http://x/?id={guid}&app={appid}", "extra agent"));
            Assert.Equal(($"http://x/?id={uuid}&app=68", "extra agent"), (placed.Url, placed.Settings.UserAgentString));
            // The encoded %7Bguid%7D is filled like {guid}. With no appid placeholder, &appid=68
            // is appended, and without a useragent extra the stored preference is used.
            var escaped = OpenWebPage("http://x/?id=%7Bguid%7D");
            Assert.Equal(($"http://x/?id={uuid}&appid=68", "stored agent"), (Web(escaped).Url, Web(escaped).Settings.UserAgentString));

            // With two pages in history, Back first goes back in the WebView; only the second Back
            // finishes the activity.
            Web(escaped).LoadUrl("http://x/2");
            Assert.True(escaped.OnKeyDown(Keycode.Back, new KeyEvent()));
            Assert.Equal(($"http://x/?id={uuid}&appid=68", false), (Web(escaped).Url, escaped.IsFinishing));
            Assert.True(escaped.OnKeyDown(Keycode.Back, new KeyEvent()));
            Assert.True(escaped.IsFinishing);
        }

        [Fact]
        public void PostsAnalyticsAndTheFirstDeposit()
        {
            Launch("baseUrl", $"http://{host}/", "wrapperUrl", host);
            var web = Web(WebActivity);
            var first = web.Url;

            foreach (var url in new[] { "http://x/2", "http://x/2", "http://x/success", "http://x/success/2" })
                web.LoadUrl(url);

            WaitFor(() => ((List<string[]>)Device["analytics"]).Count == 4 && ((List<string>)Device["actions"]).Count == 1);
            var analytics = (List<string[]>)Device["analytics"];
            // Sorting both sides ignores the order in which the entries reach the host. Each time
            // spent must be 0 to 5 seconds.
            Assert.Equal(new[] { first, first, "http://x/2", "http://x/success" }.OrderBy(url => url), analytics.Select(visit => visit[0]).OrderBy(url => url));
            Assert.All(analytics, visit => Assert.InRange(int.Parse(visit[1]), 0, 5));
            // Two success URLs are loaded, but only one deposit action is posted.
            Assert.Equal(new[] { "deposit" }, (List<string>)Device["actions"]);
            Assert.Equal("has_dep", Preferences.Get("deposite", ""));
        }

        [Fact]
        public void DeferredDeepLinkOpensTheWebPageAtOnce()
        {
            Environment.SetEnvironmentVariable("FACEBOOK_DEFERRED_APPLINK", "dating://?sub=fb1");

            Launch("baseUrl", $"http://{host}/");

            // Only the query part of the deferred link is stored. PageW opens with it appended to
            // baseUrl, without any request to the host.
            Assert.Equal("?sub=fb1", Preferences.Get("deeplink", ""));
            Assert.StartsWith("PAGE NavigationPage > PageW ", Pages.Last());
            Assert.Equal($"http://{host}/?sub=fb1", WebActivity.Intent.GetStringExtra("url"));
            Assert.Empty(Requests);
        }

        [Fact]
        public async Task WrapperPostsEachCallToItsEndpoint()
        {
            // Only the wrapper built with this host reaches the server, so the five paths logged
            // belong to u1. fbDeposit and fbRegister are stored as "deposit" and "register".
            foreach (var wrapper in new[] { new Wrapper(host, "68", "u1"), new Wrapper("", "68", "u2") })
            {
                await wrapper.RegisterDevice();
                await wrapper.UpdateFid("f1");
                await wrapper.DeviceFB(Wrapper.DeviceFbAction.fbDeposit);
                await wrapper.DeviceFB(Wrapper.DeviceFbAction.fbRegister);
                wrapper.LastLoadedUrl = "http://x/1";
                await wrapper.AddLastLoadedUrlToAnalytics(90);
            }

            Assert.Equal(new[] { "registerDevice", "updateFid", "deviceFB", "deviceFB", "addAnalytics" }.Select(name => $"/device/{name}.php"),
                Requests.Select(line => line.Split(' ')[1]));
            var device = server.Devices["u1"];
            Assert.Equal(new object[] { "68", "f1" }, new[] { device["appId"], device["fid"] });
            Assert.Equal(new[] { "deposit", "register" }, (List<string>)device["actions"]);
            Assert.Equal(new[] { "http://x/1", "90" }, Assert.Single((List<string[]>)device["analytics"]));
        }
    }
}
