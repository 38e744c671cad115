/*
 * The view model shared by the app through App.ViewModel. It holds the news list, the friend list
 * and the logged-in user. The constructor creates these once and LoadData reuses them, so services
 * fill them in place and bindings stay attached.
 */
using System;
using System.Collections.ObjectModel;
using Fentevan.Model;
using Fentevan.Service;

namespace Fentevan.ViewModel
{
    public class MainViewModel : BaseViewModel
    {
        public NewsCollection NewsList
        {
            get;
            set;
        }

        public ObservableCollection<FriendModel> FriendList
        {
            get;
            private set;
        }

        /// <summary>
        /// 当前登录用户, filled in place by UsersService.GetLoginUserInfo.
        /// </summary>
        public UserModel LoginUser
        {
            get;
            private set;
        }

        public MainViewModel()
        {
            // Building the view model switches caching on, replacing any earlier value.
            Settings.CacheEnabled = true;
            NewsList = new NewsCollection();
            FriendList = new ObservableCollection<FriendModel>();
            LoginUser = new UserModel();
        }

        /// <summary>
        /// Loads the friend list and the news feed.
        /// </summary>
        public void LoadData()
        {
            // Starts both requests without waiting; friends use GetInit and the feed uses GetNew.
            FriendsService.GetFriends(FriendList, RequestType.GetInit);
            FeedService.GetFeed(NewsList, RequestType.GetNew);
        }

        public override long Id
        {
            get { throw new NotImplementedException(); }
        }
    }
}
