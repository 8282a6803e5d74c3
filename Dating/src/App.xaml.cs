/*
 * Starts the app on a navigation-wrapped start page, and can replace it with a web page (PageW) or
 * the start page (MainPage). The choice depends on a stored deeplink flag, the network profiles
 * and an HTTP GET. Device registration awaits RegisterDevice before UpdateFid on the wrapper
 * field. A device identifier is kept in Preferences.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Essentials;
using Microsoft.Azure.Documents;
using Microsoft.Azure.Documents.Client;
using Microsoft.Azure.Documents.Linq;

namespace Dating
{
    public partial class App : Application
    {
        Wrapper wrapper;

        private string baseUrl = String.Empty;
        private string additiveUrl = String.Empty;
        private string wrapperUrl = String.Empty;
        private string appId = "68";
        /// <summary>
        /// Preferences keys: one for the stored UUID, and one for the flag that, when present,
        /// skips the reachability test.
        /// </summary>
        private string uuidKey = "uuid";
        private string deeplinkKey = "deeplink";
        private string token = String.Empty;
        public App(string baseUrl, string additiveUrl, string wrapperUrl, string token)
		{
            InitializeComponent();

            this.baseUrl = baseUrl;
            this.additiveUrl = additiveUrl;
            this.wrapperUrl = wrapperUrl;

            this.token = token;
            wrapper = new Wrapper(wrapperUrl, appId, Uuid);

			// Wrapping in a NavigationPage gives MainPage a navigation stack, so its buttons can
			// push MatchView.
			MainPage = new NavigationPage(new MainPage());        
        }

        /// <summary>
        /// The order matters: the device is registered before its FID is updated with the
        /// constructor's token. As an async void method, it cannot be awaited by a caller.
        /// </summary>
        private async void regDevice()
        {
            
            await wrapper.RegisterDevice();
            await wrapper.UpdateFid(token);    

        }
        protected override void OnStart()
        {                 
            regDevice();
            checkConnection();
        }

        protected override void OnSleep()
        {            
        }

        protected override void OnResume()
        {
        }
        private async void checkConnection()
        {
          await checkedForInternetConnection();
        }
        /// <summary>
        /// Returns true on every path; the page it assigns is the real outcome.
        /// </summary>
        private async Task<bool> checkedForInternetConnection()
        {
            var profiles = Connectivity.ConnectionProfiles;
            // If the deeplink key is stored, PageW is shown at once, without checking connectivity
            // or the URL.
            if (!Preferences.ContainsKey(deeplinkKey))
            {
                // Any WiFi or cellular profile counts as online; other profiles, or none, lead to
                // MainPage.
                if (profiles.Contains(ConnectionProfile.WiFi) || profiles.Contains(ConnectionProfile.Cellular))
                {
                    if (!string.IsNullOrEmpty(baseUrl))
                    {
                        using (var client = new System.Net.Http.HttpClient())
                        {
                            try
                            {
                                // The address is baseUrl joined to additiveUrl with no separator
                                // added, so any slash must already be in one of them.
                                client.BaseAddress = new Uri(baseUrl + additiveUrl);
                                var result = await client.GetAsync(client.BaseAddress);

                                // Only a success status shows PageW; any other status falls back
                                // to MainPage.
                                if (result.IsSuccessStatusCode)
                                {
                                    Application.Current.MainPage = new NavigationPage(new PageW(this.baseUrl + this.additiveUrl, this.wrapper));
                                    // The page is assigned again through MainThread, so the last
                                    // assignment runs on the UI thread even if the await resumed
                                    // elsewhere.
                                    await MainThread.InvokeOnMainThreadAsync(() =>
                                    {
                                        Application.Current.MainPage = new NavigationPage(new PageW(this.baseUrl + this.additiveUrl, this.wrapper));
                                    });
                                }
                                else
                                {
                                    Application.Current.MainPage = new NavigationPage(new MainPage());
                                    await MainThread.InvokeOnMainThreadAsync(() =>
                                    {
                                        Application.Current.MainPage = new NavigationPage(new MainPage());
                                    });
                                }
                            }
                            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
                            {
                                // Failures raised as HttpRequestException, and the client's timeout,
                                // fall back to MainPage; other exception types are not caught here.
                                Application.Current.MainPage = new NavigationPage(new MainPage());
                                await MainThread.InvokeOnMainThreadAsync(() =>
                                {
                                    Application.Current.MainPage = new NavigationPage(new MainPage());
                                });
                            }
                        }

                    }
                    else 
                    { 
                        Application.Current.MainPage = new NavigationPage(new MainPage());
                        await MainThread.InvokeOnMainThreadAsync(() =>
                        {
                            Application.Current.MainPage = new NavigationPage(new MainPage());
                        });
                    }
                }
                else
                {
                    Application.Current.MainPage = new NavigationPage(new MainPage());
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        Application.Current.MainPage = new NavigationPage(new MainPage());
                    });
                }
            } 
            else 
            { 
                Application.Current.MainPage = new NavigationPage(new PageW(this.baseUrl + this.additiveUrl, this.wrapper));
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    Application.Current.MainPage = new NavigationPage(new PageW(this.baseUrl + this.additiveUrl, this.wrapper));
                });
            }
            return true;

        }

        void setMainPage(Page page) {
            MainPage = page; 
        }
        
        /// <summary>
        /// Reads the stored UUID. If it is missing or empty, a new GUID is generated and saved, so
        /// later reads return the same value. The setter overwrites it.
        /// </summary>
        string Uuid
        {
            get
            {
                var uuid = Preferences.Get(uuidKey, string.Empty);
                if (string.IsNullOrEmpty(uuid))
                {
                    uuid = System.Guid.NewGuid().ToString();
                    Preferences.Set(uuidKey, uuid);
                }

                return uuid;
            }

            set
            {
                Preferences.Set(uuidKey, value);
            }
        }
    }
}
