/*
 * Drives each app job end to end: a test calls a service or builds a view model, then Pump runs
 * the server's replies on this thread until every request has ended, and only then are the filled
 * collections and models checked. The base class gives every test a fresh server, an empty store
 * and settings holding the token for user 1001, so tests that need a loaded feed call LoadFeed
 * first. A few tests assert right after a call and before pumping, to see what a service shows at
 * once.
 */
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
        /// <summary>
        /// Fetches the newest feed page into a new collection and pumps until the reply has been
        /// applied, so callers always get a filled list.
        /// </summary>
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
            // Index 2 in that order is post 20, whose first media item carries id 8001 as a
            // string.
            Assert.Equal("8001", viewModel.NewsList[2].News.MediaList[0].MediaId);
            // Friends come in ascending id order, 1002 through 1021, so the first friend page also
            // holds twenty.
            Assert.Equal(Enumerable.Range(1002, 20).Select(i => (long)i), viewModel.FriendList.Select(f => f.UserId));
            Assert.Equal("李雷", viewModel.FriendList[0].Name);
        }

        [Fact]
        public void GetFeed_OnEmptyList_ShowsStoredFeedBeforeReply()
        {
            // Loading once stores the feed, so the second GetFeed on an empty list can fill it
            // from the store.
            LoadFeed();
            var newsList = new NewsCollection();
            FeedService.GetFeed(newsList, RequestType.GetNew);

            // Both checks run before Pump: the request is still Busy, yet the twenty stored items
            // are already shown.
            Assert.Equal(ServiceState.Busy, FentevanService.State);
            Assert.Equal(20, newsList.Count);
            // Pumping lets the pending request end, so the static busy state is Idle again for the
            // next test.
            Pump();
        }

        [Fact]
        public void GetFeed_GetOld_AddsOlderPage()
        {
            var newsList = LoadFeed();
            // GetOld after the first page appends the two oldest posts, giving 22 down to 1 with
            // no duplicates.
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
            // A token the server does not recognise.
            Settings.AccessToken = "unknown";
            var newsList = new NewsCollection();
            FeedService.GetFeed(newsList, RequestType.GetNew);
            Pump();
            // The events are static, so the handlers are removed before asserting to keep them
            // from firing in later tests.
            FentevanService.ResponseError -= onError;
            Settings.AccessTokenLost -= onLost;

            // Exactly one error with code 102, the token cleared, AccessTokenLost raised once,
            // nothing added, and the busy state back to Idle.
            Assert.Equal(new[] { "102" }, errors);
            Assert.Null(Settings.AccessToken);
            Assert.Equal(1, lost);
            Assert.Empty(newsList);
            Assert.Equal(ServiceState.Idle, FentevanService.State);
        }

        [Fact]
        public void SetStatus_HeadsTheNextFeed()
        {
            StatusService.SetStatus("新的状态");
            Pump();

            // The new status heads a feed loaded after it is set.
            Assert.Equal("新的状态", LoadFeed()[0].News.Message);
        }

        [Fact]
        public void GetComment_ReadsEachShape_AndAddCommentShowsInIt()
        {
            // Picks three shapes of feed item: a plain status (post 19), an uploaded photo and a
            // shared blog, so the comment reading is checked for each.
            var feed = LoadFeed().Select(n => n.News).ToList();
            var status = feed.First(n => n.PostId == 19);
            var photo = feed.First(n => n.FeedType == FeedType.UploadPhoto);
            var share = feed.First(n => n.FeedType == FeedType.ShareBlog);
            foreach (var news in new[] { status, photo, share })
            {
                // Clearing first means the asserts see only what GetComment adds.
                news.CommentList.Clear();
                FeedService.GetComment(news);
                Pump();
            }
            Assert.Equal("同意", status.CommentList.Single().Text);
            Assert.Equal("http://tiny.renren.test/1001.jpg", status.CommentList.Single().HeadUrl);
            Assert.Equal("http://head.renren.test/1001.jpg", photo.CommentList.Single().HeadUrl);
            Assert.Equal("写得好", share.CommentList.Single().Text);
            Assert.Equal("张伟", share.CommentList.Single().Name);

            FeedService.AddComment(status, "我也是");
            Pump();
            // GetComment runs again without clearing, yet the list ends with two comments, not
            // three, so the comment already there is not duplicated; the new one is last and
            // posted as user 1001.
            FeedService.GetComment(status);
            Pump();
            Assert.Equal(new[] { "同意", "我也是" }, status.CommentList.Select(c => c.Text));
            Assert.Equal(1001, status.CommentList[1].UserId);
        }

        [Fact]
        public void GetComment_WithNoCommentMethod_LeavesStateIdle()
        {
            // A BecomeFriends item has no comment method, so no request starts and the state is
            // Idle without pumping.
            FeedService.GetComment(new NewsModel { FeedType = FeedType.BecomeFriends });

            Assert.Equal(ServiceState.Idle, FentevanService.State);
        }

        [Fact]
        public void PhotosViewModel_FillsAlbumPhotos()
        {
            // The constructor starts the album request itself; Pump only applies the reply.
            var viewModel = new PhotosViewModel("1021", "7001");
            Pump();

            Assert.Equal(new[] { "8001", "8002", "8003" }, viewModel.PhotoList.Select(p => p.PhotoId));
            Assert.Equal("http://photo.renren.test/8002_large.jpg", viewModel.PhotoList[1].UrlLarge);
            // ViewCount is held as a string.
            Assert.Equal("20", viewModel.PhotoList[1].ViewCount);
        }

        [Fact]
        public void GetLoginUserInfo_FillsUser_AndWithCacheShowsStoredCopyOffline()
        {
            var user = new UserModel();
            UsersService.GetLoginUserInfo(user);
            Pump();
            Assert.Equal(1001, user.UserId);
            Assert.Equal("王小明", user.Name);

            var errors = new List<string>();
            Action<string, string> onError = (code, msg) => errors.Add(code);
            FentevanService.ResponseError += onError;
            // With the server stopped and the cache on, the copy stored by the first call fills
            // the model before any reply (checked before Pump), and the failed request then raises
            // exactly one error.
            StopServer();
            Settings.CacheEnabled = true;
            var offline = new UserModel();
            UsersService.GetLoginUserInfo(offline);
            Assert.Equal("王小明", offline.Name);
            Pump();
            FentevanService.ResponseError -= onError;
            Assert.Single(errors);
        }

        [Fact]
        public void GetUserInfo_FillsCacheCollection()
        {
            var users = new CacheCollection<UserModel>();
            // Replies land in the cache until Flush, keyed by UserId, moves them into the
            // collection; the names match the order in which the ids were requested.
            UsersService.GetUserInfo(users, new List<string> { "1003", "1005", "1002" });
            Pump();
            users.Flush(u => u.UserId);

            Assert.Equal(new[] { "刘洋", "韩梅梅", "李雷" }, users.Select(u => u.Name));
        }

        [Fact]
        public void AddAndDeleteFriends_ChangeTheFriendPages()
        {
            var friends = new System.Collections.ObjectModel.ObservableCollection<FriendModel>();
            // Deleting 1002 and adding 1023 before loading: the first page then runs 1003 to 1022,
            // and GetMore adds only 1023, for 21 in all.
            FriendsService.DeleteFriends(1002);
            FriendsService.AddFriends(1023);
            Pump();
            FriendsService.GetFriends(friends, RequestType.GetInit);
            Pump();
            Assert.Equal(Enumerable.Range(1003, 20).Select(i => (long)i), friends.Select(f => f.UserId));

            FriendsService.GetFriends(friends, RequestType.GetMore);
            Pump();
            Assert.Equal(1023, friends.Last().UserId);
            Assert.Equal(21, friends.Count);
        }

        [Fact]
        public void Settings_WriteThenRead_RestoresThem()
        {
            // Write saves the settings; after three of them are changed, Read brings back the
            // written token, cache flag and API address.
            Settings.CacheEnabled = true;
            Settings.Write();
            string address = Settings.ApiUrl;
            Settings.ApiUrl = "elsewhere";
            Settings.AccessToken = "other";
            Settings.CacheEnabled = false;
            Settings.Read();

            Assert.Equal("token-1001", Settings.AccessToken);
            Assert.True(Settings.CacheEnabled);
            Assert.Equal(address, Settings.ApiUrl);
        }

        [Fact]
        public void GetBlog_FillsBlogViewModelFromSharedItem()
        {
            // The shared blog's media item supplies the blog id and owner that GetBlog needs.
            var media = LoadFeed().Single(n => n.News.FeedType == FeedType.ShareBlog).News.MediaList[0];
            var viewModel = new BlogViewModel();
            BlogService.GetBlog(viewModel, media.MediaId, media.OwnerId);
            Pump();

            Assert.Equal(9001, viewModel.Id);
            Assert.Equal("韩梅梅", viewModel.Blog.Name);
            Assert.Equal("今天读完了一本书。", viewModel.Blog.Content);
            Assert.Equal(Privacy.Everyone, viewModel.Blog.Visable);
            Assert.Equal(42, viewModel.Blog.ViewCount);
        }
    }
}
