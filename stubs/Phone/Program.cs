// Stand-in for the phone's start: does the phone's part and no more. A UI-thread dispatcher,
// Settings.Read() as Launching does, the API address and access token from the arguments,
// MainViewModel.LoadData() as MainPage_Loaded does, then the feed and the friends as the main
// page lists them, and Settings.Write() as Closing does.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Fentevan.Service;
using Fentevan.ViewModel;

namespace Fentevan
{
    /// <summary>
    /// The UI thread: what is posted from any thread runs in order on the thread that pumps.
    /// </summary>
    public class UiDispatcher : SynchronizationContext
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Add(() => d(state));
        }

        /// <summary>
        /// Runs what is posted until the services are idle; false when that takes over timeout.
        /// </summary>
        public bool PumpUntilIdle(TimeSpan timeout)
        {
            DateTime end = DateTime.Now + timeout;
            Action action;
            while (FentevanService.State == ServiceState.Busy && DateTime.Now < end)
            {
                if (queue.TryTake(out action, 100))
                {
                    action();
                }
            }
            return FentevanService.State == ServiceState.Idle;
        }
    }

    public static class Program
    {
        /// <summary>
        /// Arguments: the API address (http://HOST:PORT/restserver.do) and the access token.
        /// </summary>
        public static int Main(string[] args)
        {
            var dispatcher = new UiDispatcher();
            SynchronizationContext.SetSynchronizationContext(dispatcher);
            Settings.Read();
            if (args.Length > 0)
            {
                Settings.ApiUrl = args[0];
            }
            if (args.Length > 1)
            {
                Settings.AccessToken = args[1];
            }
            Settings.AccessTokenLost += () => Console.WriteLine("access token lost: log in again");
            FentevanService.ResponseError += (error_code, error_msg) =>
                Console.WriteLine("error\n" + error_code + "\n" + error_msg);

            var viewModel = new MainViewModel();
            viewModel.LoadData();
            if (!dispatcher.PumpUntilIdle(TimeSpan.FromSeconds(30)))
            {
                Console.WriteLine("no reply");
                return 1;
            }

            Console.WriteLine("feed:");
            foreach (var item in viewModel.NewsList)
            {
                var news = item.News;
                Console.WriteLine("  " + news.Name + " " + item.TypeName + ": " + (news.Message ?? news.Title)
                    + " (" + item.FriendlyTime + ", " + news.CommentCount + " comments)");
            }
            Console.WriteLine("friends:");
            foreach (var friend in viewModel.FriendList)
            {
                Console.WriteLine("  " + friend.Name);
            }

            Settings.Write();
            return 0;
        }
    }
}
