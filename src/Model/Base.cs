/*
 * Shared model contracts: the Privacy and FeedType numbers that XML replies carry, an Int64 Id
 * that CacheCollection keys on, and a base class that adds property-change notification. Models
 * derive from BaseModel and supply Id; NewsModel returns its PostId.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Fentevan.Model
{
    public interface IFeedSource
    {
	    ObservableCollection<CommentModel> CommentList { get; set; }
    }

    /// <summary>
    /// 隐私设置
    /// </summary>
    public enum Privacy
    {
        Everyone = 99,      // 所有人看
        Password = 4,       // 好友访问密码
        Friends = 1,        // 仅好友看
        Self = -1,          // 仅自己看
    }

    /// <summary>
    /// 人人网上的动态类型
    /// </summary>
    public enum FeedType
    {
        /// <summary>
        /// These numbers are what feed_type holds and what FeedService lists in its feed.get type
        /// parameter, so they must stay unchanged.
        /// </summary>
        UpdateStatus = 10,
        PostBlog = 20,
        ShareBlog = 21,
        UploadPhoto = 30,
        SharePhoto = 32,
        ShareAlbum = 33,
        ChangeProfilePhoto = 34,
        BecomeFriends = 40,
        ShareVideo = 50,
        ShareLink = 51,
        ShareMusic = 52,
    }

    /// <summary>
    /// 对象ID接口
    /// </summary>
    public interface IObjectIdentifier
    {
        Int64 Id { get; }
    }

    /// <summary>
    /// 模型基类: an Id for CacheCollection, and change notification for bindings.
    /// </summary>
    public abstract class BaseModel : IObjectIdentifier, INotifyPropertyChanged
    {
        public abstract Int64 Id { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String propertyName)
        {
            // With no subscribers the call does nothing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
