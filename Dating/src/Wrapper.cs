/*
 * Sends form-encoded POST requests to endpoints built from the host given at construction. Every
 * request starts from buildFormPostData's appId and uuid, then each public method adds its own
 * fields and posts to the path ApiMethodEndpoint picks. When the host is null or empty, the
 * methods return before building any request. Assigning LastLoadedUrl records the assignment time,
 * and AddLastLoadedUrlToAnalytics posts whatever URL is held at call time. Every method returns 0
 * whether or not the post succeeds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using System.Net.Http;
using System.Globalization;
using Xamarin.Forms;

namespace Dating
{
    public class Wrapper
    {
        private string lastloadedUrl;
        /// <summary>
        /// Unix seconds, set only by the LastLoadedUrl setter.
        /// </summary>
        private int lastTimeStamp;

        private string apiHost;
        public string appId;
        public string uuid;

        WebView webView;
		public string LastLoadedUrl
        {
            get
            {
                return lastloadedUrl;
            }
            // Each assignment also stamps the current time, so CurrentTimeStamp minus
            // LastTimeStamp gives seconds on the page, for example 1090 - 1000 = 90.
            set
            {
                lastloadedUrl = value;
                lastTimeStamp = CurrentTimeStamp;
            }

        }

        public int LastTimeStamp
        {
            get
            {
                return lastTimeStamp;
            }
        }

        public int CurrentTimeStamp
        {
            get
            {
                // Whole seconds since 1970-01-01 UTC, with the fraction dropped by the int cast.
                return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            }
        }

        public enum ApiMethods
        {
            ApiRegisterDevice,
            ApiDeviceFb,
            ApiUpdateFid,
            ApiAddApp,
            ApiAnalytics
        }

        public enum DeviceFbAction
        {
            fbDeposit,
            fbRegister
        };

        public string ApiMethodEndpoint(ApiMethods apiMethod)
        {
            // An empty result tells every caller to skip the request and return 0.
            if (string.IsNullOrEmpty(apiHost))
                return string.Empty;

            if (!apiHost.StartsWith("http"))
                apiHost = string.Format("http://{0}", apiHost);

            switch (apiMethod)
            {
                case ApiMethods.ApiAddApp:
                    return string.Format("{0}/device/addApp.php", apiHost);
                case ApiMethods.ApiDeviceFb:
                    return string.Format("{0}/device/deviceFB.php", apiHost);
                case ApiMethods.ApiRegisterDevice:
                    return string.Format("{0}/device/registerDevice.php", apiHost);
                case ApiMethods.ApiUpdateFid:
                    return string.Format("{0}/device/updateFid.php", apiHost);
                case ApiMethods.ApiAnalytics:
                    return string.Format("{0}/device/addAnalytics.php", apiHost);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// No argument is checked. A null or empty apiHost turns every request method into a no-op.
        /// </summary>
        public Wrapper(string apiHost, string appId, string uuid)
        {
            this.apiHost = apiHost;
            this.appId = appId;
            this.uuid = uuid;
        }

        public async Task<int> RegisterDevice()
        {
            try
            {
                string method = ApiMethodEndpoint(ApiMethods.ApiRegisterDevice);
                if (string.IsNullOrEmpty(method))
                    return 0;

                HttpClient client = new HttpClient();

                Dictionary<string, string> form = buildFormPostData();
                // Adds the device model, DeviceInfo.Name under the key "brand", and the two-letter
                // UI language such as "en".
                form.Add("model", DeviceInfo.Model);
                form.Add("brand", DeviceInfo.Name);
                form.Add("lang", CultureInfo.CurrentCulture.TwoLetterISOLanguageName);

                HttpRequestMessage requestMessage = new HttpRequestMessage()
                {
                    Method = HttpMethod.Post,
                    RequestUri = new Uri(method),
                    Content = new FormUrlEncodedContent(form)
                };

                // The response body is read but not used, and the method returns 0 either way.
                var response = await client.SendAsync(requestMessage);
                String jsonResult = await response.Content.ReadAsStringAsync();
            }
            
            catch (Exception ex)
            {

            }

            return 0;
        }

        /// <summary>
        /// A new dictionary is built on each call, so fields added by one request never carry into
        /// the next. Because Dictionary.Add throws on a duplicate key, callers must not add appId
        /// or uuid again.
        /// </summary>
        Dictionary<string, string> buildFormPostData()
        {
            return new Dictionary<string, string>
            {
                {"appId", appId},
                {"uuid", uuid}
            };
        }

        public async Task<int> DeviceFB(DeviceFbAction deviceFbAction)
        {
            try
            {
                string method = ApiMethodEndpoint(ApiMethods.ApiDeviceFb);
                if (string.IsNullOrEmpty(method))
                    return 0;

                HttpClient client = new HttpClient();

                Dictionary<string, string> form = buildFormPostData();
                // Only fbDeposit sends "deposit". Every other value, fbRegister included, sends
                // "register".
                form.Add("action", deviceFbAction == DeviceFbAction.fbDeposit ? "deposit" : "register");

                HttpRequestMessage requestMessage = new HttpRequestMessage()
                {
                    Method = HttpMethod.Post,
                    RequestUri = new Uri(method),
                    Content = new FormUrlEncodedContent(form)
                };

                var response = await client.SendAsync(requestMessage);
            }
            
            catch (Exception ex)
            {

            }

            return 0;
        }

        public async Task<int> UpdateFid(string fid)
        {
            try
            {
                string method = ApiMethodEndpoint(ApiMethods.ApiUpdateFid);
                if (string.IsNullOrEmpty(method))
                    return 0;

                HttpClient client = new HttpClient();

                Dictionary<string, string> form = buildFormPostData();
                // The value is posted under the key "fid", next to appId and uuid.
                form.Add("fid", fid);

                HttpRequestMessage requestMessage = new HttpRequestMessage()
                {
                    Method = HttpMethod.Post,
                    RequestUri = new Uri(method),
                    Content = new FormUrlEncodedContent(form)
                };

                var response = await client.SendAsync(requestMessage);
            }
            catch (Exception ex)
            {

            }

            return 0;
        }

        /// <summary>
        /// Call this before assigning the next URL, because it reads LastLoadedUrl when it runs.
        /// timeSpend is sent as decimal text.
        /// </summary>
        public async Task<int> AddLastLoadedUrlToAnalytics(int timeSpend)
        {
            try
            {

                string method = ApiMethodEndpoint(ApiMethods.ApiAnalytics);
                if (string.IsNullOrEmpty(method))
                    return 0;
                HttpClient client = new HttpClient();

                Dictionary<string, string> form = buildFormPostData();
                form.Add("url", LastLoadedUrl);
                form.Add("time_spend", timeSpend.ToString());

                HttpRequestMessage requestMessage = new HttpRequestMessage()
                {
                    Method = HttpMethod.Post,
                    RequestUri = new Uri(method),
                    Content = new FormUrlEncodedContent(form)
                };

                var response = await client.SendAsync(requestMessage);
                String jsonResult = await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {

            }

            return 0;
        }



    }
}
