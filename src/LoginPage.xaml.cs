using System;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace Fentevan
{
    /// <summary>
    /// Signs in on the service's OAuth page; the access token comes back in the redirect address.
    /// </summary>
    public partial class LoginPage : PhoneApplicationPage
    {
        private const string RedirectUri = "http://graph.renren.com/oauth/login_success.html";

        public LoginPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            LoginBrowser.Navigate(new Uri(Settings.AuthorizeUrl + "?client_id=" + Settings.ApiKey
                + "&response_type=token&redirect_uri=" + Uri.EscapeDataString(RedirectUri)));
        }

        private void LoginBrowser_Navigating(object sender, NavigatingEventArgs e)
        {
            // The redirect carries the token after the '#': ...#access_token=TOKEN&expires_in=...
            string address = e.Uri.OriginalString;
            int start = address.IndexOf("access_token=");
            if (address.StartsWith(RedirectUri) && start > 0)
            {
                e.Cancel = true;
                string token = address.Substring(start + "access_token=".Length).Split('&')[0];
                Settings.AccessToken = Uri.UnescapeDataString(token);
                NavigationService.GoBack();
            }
        }
    }
}
