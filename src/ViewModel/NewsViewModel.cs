/*
 * Wraps one feed item for the list. TypeName and FriendlyTime are computed from News on each read.
 * The News setter therefore raises notifications for all three names, which lets bindings on the
 * derived texts refresh when the item at this place changes.
 */
using System;
using Fentevan.Model;

namespace Fentevan.ViewModel
{
    /// <summary>
    /// One feed item of the list; Flush sets News again when the item at its place changes.
    /// </summary>
    public class NewsViewModel : BaseViewModel
    {
        private NewsModel _news;

        public NewsModel News
        {
            get
            {
                return _news;
            }
            set
            {
                // Setting the same item again raises no notification.
                if (value != _news)
                {
                    _news = value;
                    NotifyPropertyChanged("News");
                    NotifyPropertyChanged("TypeName");
                    NotifyPropertyChanged("FriendlyTime");
                }
            }
        }

        /// <summary>
        /// 动态类型的显示名称
        /// </summary>
        public String TypeName
        {
            get
            {
                // Computed on every read from the current item; nothing is cached.
                return News.FeedType.GetString();
            }
        }

        public String FriendlyTime
        {
            get
            {
                return News.UpdateTime.GetFriendlyTime();
            }
        }

        public NewsViewModel(NewsModel news)
        {
            News = news;
        }

        public override long Id
        {
            get
            {
                // The wrapped item supplies the id.
                return News.Id;
            }
        }
    }
}
