/*
 * Holds one blog post: author, title, content, time, view and comment counts, privacy setting and
 * its comments. The base Id is mapped to BlogId, so code that works with BaseModel identifies
 * blogs by their blog id.
 */
using System;
using System.Collections.ObjectModel;


namespace Fentevan.Model
{
    public class BlogModel : BaseModel
    {
        public long BlogId
        {
            get;
            set;
        }

        /// <summary>
        /// Read-only; always returns BlogId.
        /// </summary>
        public override long Id
        {
            get 
            {
                return this.BlogId;
            }
        }

        public long UserId
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string HeadUrl
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }

        public string Content
        {
            get;
            set;
        }

        public DateTime Time
        {
            get;
            set;
        }

        public long ViewCount
        {
            get;
            set;
        }

        public long CommentCount
        {
            get;
            set;
        }

        public Privacy Visable
        {
            get;
            set;
        }

        /// <summary>
        /// Not set by this class, so it stays null until a caller assigns a collection.
        /// </summary>
        public ObservableCollection<CommentModel> CommentList
        {
            get;
            set;
        }
    }
}
