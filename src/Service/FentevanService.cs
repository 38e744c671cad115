using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Util.MD5;

namespace Fentevan.Service
{
    /// <summary>
    /// Base of every service: the shared busy state, the signed requests to the REST server and
    /// the stored copy of a reply per key.
    /// </summary>
    public class FentevanService
    {
        /// <summary>
        /// The error code of a missing or expired access token.
        /// </summary>
        private const string InvalidTokenCode = "102";

        /// <summary>
        /// Requests started and not yet ended; the state is Busy while any is open.
        /// </summary>
        private static int busyCount = 0;

        public static event Action<ServiceState> StateChanged;

        public static event Action<string, string> ResponseError;

        public static ServiceState State
        {
            get
            {
                return busyCount > 0 ? ServiceState.Busy : ServiceState.Idle;
            }
        }

        protected static void StartRequest()
        {
            busyCount++;
            OnStateChanged();
        }

        protected static void EndRequest()
        {
            busyCount--;
            OnStateChanged();
        }

        private static void OnStateChanged()
        {
            if (StateChanged != null)
            {
                StateChanged(State);
            }
        }

        /// <summary>
        /// Adds the common parameters and the signature, posts them to the API address and hands
        /// the reply to HandleResult on the caller's synchronization context.
        /// </summary>
        protected static void SendRequest(FentevanService service, Dictionary<string, string> parms, Action<string> callback)
        {
            parms["v"] = "1.0";
            parms["format"] = "XML";
            parms["call_id"] = DateTime.Now.Ticks.ToString();
            parms["access_token"] = Settings.AccessToken ?? "";

            // sig: MD5 of every other parameter as key=value, sorted by key, then the app's secret.
            var sig = new StringBuilder();
            foreach (var parm in parms.OrderBy(p => p.Key, StringComparer.Ordinal))
            {
                sig.Append(parm.Key).Append('=').Append(parm.Value);
            }
            parms["sig"] = MD5.GetMd5String(sig.Append(Settings.SecretKey).ToString());

            var client = new WebClient();
            client.Encoding = Encoding.UTF8;
            client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
            client.UploadStringCompleted += (sender, e) =>
            {
                if (e.Error != null)
                {
                    OnResponseError("0", e.Error.Message);
                    EndRequest();
                }
                else
                {
                    HandleResult(e.Result, callback);
                }
            };
            string body = String.Join("&", parms.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)));
            client.UploadStringAsync(new Uri(Settings.ApiUrl), "POST", body);
        }

        /// <summary>
        /// An error_response raises ResponseError and ends the request without calling action; a
        /// rejected access token is cleared, which sends the user to log in.
        /// </summary>
        protected static void HandleResult(string result, Action<string> action)
        {
            XElement element = XElement.Parse(result);
            if (element.Name.LocalName == "error_response")
            {
                XNamespace ns = element.GetDefaultNamespace();
                string code = element.GetValue<string>(ns + "error_code");
                OnResponseError(code, element.GetValue<string>(ns + "error_msg"));
                EndRequest();
                if (code == InvalidTokenCode)
                {
                    Settings.AccessToken = null;
                }
                return;
            }
            action(result);
        }

        private static void OnResponseError(string error_code, string error_msg)
        {
            if (ResponseError != null)
            {
                ResponseError(error_code, error_msg);
            }
        }

        /// <summary>
        /// Hands the stored copy of key, if there is one, to action before returning.
        /// </summary>
        internal static void FetchStorage(string key, Action<string> action)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(key))
                {
                    using (var reader = new StreamReader(store.OpenFile(key, FileMode.Open)))
                    {
                        action(reader.ReadToEnd());
                    }
                }
            }
        }

        internal static void WritebackStorage(string key, string value)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var writer = new StreamWriter(store.OpenFile(key, FileMode.Create)))
            {
                writer.Write(value);
            }
        }
    }
}
