using System;
using System.Xml.Linq;
using Fentevan.Service;

namespace Fentevan
{
    /// <summary>
    /// The app's settings, kept in isolated storage between runs by Read and Write.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// The app's key (client_id of the sign-in page) and the secret that signs each request.
        /// </summary>
        public const string ApiKey = "fentevan-wp-key";
        public const string SecretKey = "fentevan-wp-secret";

        public static string ApiUrl = "http://api.renren.com/restserver.do";

        public static string AuthorizeUrl = "https://graph.renren.com/oauth/authorize";

        public static bool CacheEnabled { get; set; }

        /// <summary>
        /// Raised when the access token is cleared: the user has to log in again.
        /// </summary>
        public static event Action AccessTokenLost;

        private static string accessToken;
        public static string AccessToken
        {
            get
            {
                return accessToken;
            }
            set
            {
                accessToken = value;
                if (String.IsNullOrEmpty(value) && AccessTokenLost != null)
                {
                    AccessTokenLost();
                }
            }
        }

        public static void Read()
        {
            FentevanService.FetchStorage("Settings", (str) =>
            {
                XElement element = XElement.Parse(str);
                accessToken = element.GetValue<string>("AccessToken");
                CacheEnabled = (bool)element.Element("CacheEnabled");
                ApiUrl = element.GetValue<string>("ApiUrl");
            });
        }

        public static void Write()
        {
            var element = new XElement("Settings",
                new XElement("AccessToken", AccessToken),
                new XElement("CacheEnabled", CacheEnabled),
                new XElement("ApiUrl", ApiUrl));
            FentevanService.WritebackStorage("Settings", element.ToString());
        }
    }
}
