/*
 * Holds one comment's id, author, avatar address, text and time as plain auto-properties that
 * raise no change notification when set.
 */
using System;

namespace Fentevan.Model
{
    public class CommentModel
    {
        public Int64 CommentId { get; set; }

        public Int64 UserId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 头像URL
        /// </summary>
        public string HeadUrl { get; set; }

        public string Text { get; set; }

        public DateTime Time { get; set; }
    }
}
