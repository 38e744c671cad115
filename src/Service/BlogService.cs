/*
 * Loads one blog entry. GetBlog marks the shared service state busy and sends a blog.get request
 * with the entry id and the author id. When the reply is not an error, it parses the fields into a
 * new BlogModel, puts it on the view model and ends the request. An error reply never reaches the
 * callback, because HandleResult ends the request itself.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Fentevan.Model;
using Fentevan.ViewModel;

namespace Fentevan.Service
{
    public class BlogService : FentevanService
    {
        /// <summary>
        /// This is the only instance, and SendRequest takes it as its service argument. The private
        /// constructor keeps any other instance from being made.
        /// </summary>
        private static BlogService service = new BlogService();
        private BlogService() { }

        /// <summary>
        /// 获取日志
        /// </summary>
        /// <param name="blogView"></param>
        /// <param name="blogId">日志ID, the shared item's media_id</param>
        /// <param name="userId">日志作者ID, the shared item's owner_id</param>
        public static void GetBlog(BlogViewModel blogView, string blogId, string userId)
        {
            // This must come before SendRequest. SendRequest's transport-error path,
            // HandleResult's error path and this callback's last line each call EndRequest once,
            // which balances this count.
            StartRequest();
            var parms = new Dictionary<string, string>();
            parms.Add("method", "blog.get");
            parms.Add("id", blogId);
            parms.Add("uid", userId);

            SendRequest(service, parms, (result) =>
            {
                XElement element = XElement.Parse(result);
                // Child names are qualified with the root's default namespace. The reply's
                // elements sit in the API namespace, and a bare name would not match them.
                XNamespace ns = element.GetDefaultNamespace();

                BlogModel blog = new BlogModel();
                blog.BlogId = element.GetValue<Int64>(ns + "id");
                blog.UserId = element.GetValue<Int64>(ns + "uid");
                blog.Name = element.GetValue<String>(ns + "name");
                blog.HeadUrl = element.GetValue<String>(ns + "headurl");
                blog.Title = element.GetValue<String>(ns + "title");
                blog.Content = element.GetValue<String>(ns + "content");
                blog.Time = element.GetTime(ns + "time");
                blog.ViewCount = element.GetValue<Int64>(ns + "view_count");
                blog.CommentCount = element.GetValue<Int64>(ns + "comment_count");
                blog.Visable = element.GetValue<Privacy>(ns + "visable");
                // The view model gets the entry only after every field has been read.
                blogView.Blog = blog;

                EndRequest();
            });
        }
    }
}
