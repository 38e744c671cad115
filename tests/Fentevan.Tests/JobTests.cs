using System;
using System.Collections.Generic;
using System.Linq;
using Fentevan.Model;
using Fentevan.Service;
using Fentevan.ViewModel;
using Xunit;

namespace Fentevan.Tests
{
    /// <summary>
    /// The app's jobs, each through its own services against the stand-in server.
    /// </summary>
    public class JobTests : StandInTest
    {
        private NewsCollection LoadFeed()
        {
            var newsList = new NewsCollection();
            FeedService.GetFeed(newsList, RequestType.GetNew);
            Pump();
            return newsList;
        }

        [Fact]
        public void LoadData_FillsFeedNewestFirstAndFirstPageOfFriends()
        {
            var viewModel = new MainViewModel();
            viewModel.LoadData();
            Pump();

            // 22 posts by the user and friends; the non-friend's post 23 is not in the feed.
            Assert.Equal(Enumerable.Range(3, 20).Reverse().Select(i => (long)i), viewModel.NewsList.Select(n => n.News.PostId));
            Assert.Equal("8001", viewModel.NewsList[2].News.MediaList[0].MediaId);
            Assert.Equal(Enumerable.Range(1002, 20).Select(i => (long)i), viewModel.FriendList.Select(f => f.UserId));
            Assert.Equal("李雷", viewModel.FriendList[0].Name);
        }

        [Fact]
        public void GetFeed_OnEmptyList_ShowsStoredFeedBeforeReply()
        {
            LoadFeed();
            var newsList = new NewsCollection();
            FeedService.GetFeed(newsList, RequestType.GetNew);

            Assert.Equal(ServiceState.Busy, FentevanService.State);
            Assert.Equal(20, newsList.Count);
            Pump();
        }

        [Fact]
        public void GetFeed_GetOld_AddsOlderPage()
        {
            var newsList = LoadFeed();
            FeedService.GetFeed(newsList, RequestType.GetOld);
            Pump();

            Assert.Equal(Enumerable.Range(1, 22).Reverse().Select(i => (long)i), newsList.Select(n => n.News.PostId));
        }

        [Fact]
        public void RejectedToken_RaisesErrorClearsTokenAndEndsRequest()
        {
            var errors = new List<string>();
            int lost = 0;
            Action<string, string> onError = (code, msg) => errors.Add(code);
            Action onLost = () => lost++;
            FentevanService.ResponseError += onError;
            Settings.AccessTokenLost += onLost;
            Settings.AccessToken = "unknown";
            var newsList = new NewsCollection();
            FeedService.GetFeed(newsList, RequestType.GetNew);
            Pump();
            FentevanService.ResponseError -= onError;
            Settings.AccessTokenLost -= onLost;

            Assert.Equal(new[] { "102" }, errors);
            Assert.Null(Settings.AccessToken);
            Assert.Equal(1, lost);
            Assert.Empty(newsList);
            Assert.Equal(ServiceState.Idle, FentevanService.State);
        }
    }
}
