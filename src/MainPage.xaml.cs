/*
 * Binds the page to the shared App.ViewModel, loads friends and the news feed the first time the
 * page loads, and sends app bar, status box and news item taps to services or other pages. The
 * constructor subscribes to service events: a lost access token opens the login page, service busy
 * state shows or hides the system tray progress indicator, and response errors appear in a message
 * box while Debug is true. After a flick ends on the news or friend scroll viewer, a per-frame
 * timer waits for scrolling to stop. If it stopped at the bottom while the service is idle, it
 * requests older items.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Fentevan.Service;
using Fentevan.Model;
using System.Windows.Media;
using System.IO.IsolatedStorage;
using Fentevan;
using Microsoft.Phone.Tasks;
using System.Windows.Threading;

namespace Fentevan
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Makes MainPage_Loaded fetch data only once, because Loaded can fire again when the page
        /// comes back into view.
        /// </summary>
        private bool loaded = false;

        public bool Debug
        {
            get;
            set;
        }

        // Constructor
        public MainPage()
        {
            InitializeComponent();
            Helpers.AddProgressIndicator(this);
            // Debug starts as true, so service errors show as message boxes until ToggleDebugMode
            // switches it off.
            Debug = true;
            
            // Set the data context of the listbox control to the view model
            DataContext = App.ViewModel;
            Loaded += new RoutedEventHandler(MainPage_Loaded);

            // Raised by Settings when the access token is gone; the user is sent to the login
            // page.
            Settings.AccessTokenLost += () =>
            {
                NavigationService.Navigate(new Uri("/LoginPage.xaml", UriKind.Relative));
            };

            FentevanService.StateChanged += (state) =>
            {
                // The tray update goes through the dispatcher because UI objects may only be
                // touched on the UI thread. The indicator is null-checked in case none was
                // attached to the tray.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    var indicator = SystemTray.ProgressIndicator;
                    if (indicator != null)
                    {
                        indicator.IsVisible = (state == ServiceState.Busy);
                    }
                });
            };
            // Errors are shown only while Debug is true; otherwise this handler does nothing with
            // them.
            FentevanService.ResponseError += (string error_code, string error_msg) =>
            {
                if (this.Debug)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        MessageBox.Show(error_code + "\n" + error_msg, "error", MessageBoxButton.OK);
                    });
                }
            };
        }

        // Load data for the ViewModel Items
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (!loaded)
            {
                App.ViewModel.LoadData();
                loaded = true;
            }
        }

        private void RefreshButton_Clicked(object sender, EventArgs e)
        {
            // Unlike MainPage_Loaded, this reloads friends and the feed on every click.
            App.ViewModel.LoadData();
        }

        private void SearchButton_Clicked(object sender, EventArgs e)
        {
            // Fills the existing LoginUser object in place, so bindings to it keep working.
            UsersService.GetLoginUserInfo(App.ViewModel.LoginUser);
        }

        private void Logout_Clicked(object sender, EventArgs e)
        {
            // Clears the stored token to log out.
            Settings.AccessToken = null;
        }

        private void ToggleDebugMode(object sender, EventArgs e)
        {
            Debug = !Debug;
        }

        private void ApplicationBarMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void StatusTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter posts the text as a status, then moves focus to the news list so LostFocus
            // puts the placeholder back.
            if (e.Key == Key.Enter)
            {
                StatusService.SetStatus((sender as TextBox).Text);
                NewsfeedListBox.Focus();
            }
        }

        /// <summary>
        /// Clears the placeholder on focus. Together with LostFocus, any text not posted with Enter
        /// is lost whenever focus leaves the box.
        /// </summary>
        private void StatusTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).Text = "";
            (sender as TextBox).Foreground = new SolidColorBrush(Colors.Black);
        }

        private void StatusTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).Text = "你在干嘛？";
            (sender as TextBox).Foreground = new SolidColorBrush(Colors.Gray);
        }

        private void PhotoStackPanel_Tap(object sender, GestureEventArgs e)
        {
            // Depends on the tap having already selected the list item; the item's SourceId is
            // passed as the album id.
            var news = (NewsfeedListBox.SelectedItem as ViewModel.NewsViewModel).News;
            this.NavigationService.Navigate(new Uri("/PhotoPage.xaml?AlbumId="
                + news.SourceId + "&ActorId=" + news.ActorId, UriKind.Relative));
        }

        private void Comment_Tap(object sender, GestureEventArgs e)
        {
            // Passes a position in NewsList rather than an id, so NewsPage must read the same list
            // in the same order.
            int index = NewsfeedListBox.SelectedIndex;
            this.NavigationService.Navigate(new Uri("/NewsPage.xaml?newsIdx=" + index, UriKind.Relative));
        }

        private void ToggleCache(object sender, EventArgs e)
        {
            Settings.CacheEnabled = !Settings.CacheEnabled;
        }

        private void ApplicationBar_StateChanged(object sender, ApplicationBarStateChangedEventArgs e)
        {
            // The app bar is fully opaque while its menu is open and half transparent otherwise.
            if (e.IsMenuVisible)
            {
                (sender as ApplicationBar).Opacity = 1;
            }
            else
            {
                (sender as ApplicationBar).Opacity = 0.5;
            }
        }

        private void Message_Tap(object sender, GestureEventArgs e)
        {
            var model = (NewsfeedListBox.SelectedItem as ViewModel.NewsViewModel).News;
            // Shared blogs open BlogPage, with the model handed over through
            // PhoneApplicationService state. Every other feed type goes to the comment page
            // instead.
            if (model.FeedType == FeedType.ShareBlog)
            {
                PhoneApplicationService.Current.State["news"] = model;
                NavigationService.Navigate(new Uri("/BlogPage.xaml", UriKind.Relative));
            }
            else
            {
                Comment_Tap(sender, e);
            }
        }

        /// <summary>
        /// Watches the offset each frame after a flick until it stops; if it stops at the bottom,
        /// the next page is loaded.
        /// </summary>
        private void ScrollViewer_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            // The offset from the previous tick; it is compared with the current one to detect
            // when scrolling stops.
            double lastOffset = scrollViewer.VerticalOffset;

            DispatcherTimer timer = new DispatcherTimer();
            timer.Tick += (timerSender, timerArgs) =>
                {
                    double curOffset = scrollViewer.VerticalOffset;
                    // If the offset did not change between two ticks, the scrolling has stopped.
                    if (curOffset == lastOffset)
                    {
                        // Only at the very bottom and with no request in flight: news asks for
                        // older items (GetOld), friends ask for the next page (GetMore).
                        if (curOffset == scrollViewer.ScrollableHeight && FentevanService.State == ServiceState.Idle)
                        {
                            if (scrollViewer.Name == "NewsfeedScrollViewer")
                            {
                                FeedService.GetFeed(App.ViewModel.NewsList, RequestType.GetOld);
                            }
                            else if (scrollViewer.Name == "FriendScrollViewer")
                            {
                                FriendsService.GetFriends(App.ViewModel.FriendList, RequestType.GetMore);
                            }
                        }

                        // The timer stops as soon as movement stops, whether or not a request was
                        // sent.
                        timer.Stop();
                    }
                    else
                    {
                        lastOffset = curOffset;
                    }
                };

            // TicksPerSecond / 60 = 166666 ticks, about 16.7 ms, so the offset is checked once per
            // frame.
            timer.Interval = new TimeSpan(TimeSpan.TicksPerSecond / 60);
            timer.Start();
        }
    }
}
