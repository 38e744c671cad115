using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Fentevan.Model
{
    public class NewsModel : BaseModel
    {
        /// <summary>
        /// 动态来源ID 照片为aid
        /// </summary>
        public Int64 SourceId { get; set; }
        /// <summary>
        /// 动态ID
        /// </summary>
        public Int64 PostId { get; set; }

        public FeedType FeedType { get; set; }

        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// 头像URL
        /// </summary>
        public String HeadUrl { get; set; }

        /// <summary>
        /// 发布者ID
        /// </summary>
        public String ActorId { get; set; }

        public string Prefix { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 链接
        /// </summary>
        public string Href { get; set; }

        /// <summary>
        /// 发布者姓名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 动态内容
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 评论数
        /// </summary>
        public string CommentCount { get; set; }

        /// <summary>
        /// 附件列表
        /// </summary>
        public List<MediaModel> MediaList { get; set; }

        /// <summary>
        /// 评论列表
        /// </summary>
        public ObservableCollection<CommentModel> CommentList { get; set; }

        /// <summary>
        /// The post id is the identity used by CacheCollection, so two feed entries with the same
        /// PostId collapse into one.
        /// </summary>
        public override long Id
        {
            get { return PostId; }
        }
    }
}
