/*
 * Builds parameter dictionaries for status, photo and share comments and for the news feed, passes
 * each with a callback to the inherited SendRequest, and turns the XML reply text into NewsModel
 * and CommentModel objects. Each sent request is opened with StartRequest and closed with
 * EndRequest in its callback. The static page and count fields are shared by all GetFeed calls and
 * track which older feed page comes next. Feed replies are also written back under "NewsfeedXml",
 * so an empty list can be filled from that copy first.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Util.MD5;
using System.Collections.ObjectModel;
using Fentevan.Model;
using Fentevan.ViewModel;

namespace Fentevan.Service
{
    /// <summary>
    /// 请求类型
    /// </summary>
    public enum RequestType
    {
        GetNew,//下拉
        GetOld,//上拉
        GetInit,//初始化 重头加载
        GetMore,//查找更多的动态信息
    }

    public enum ServiceState
    {
        Idle,
        Busy,
    }

    public class FeedService : FentevanService
    {
        /// <summary>
        /// Next older feed page: a GetNew reply sets it to 2 and each GetOld reply adds 1. Example:
        /// after a refresh, GetOld asks for page 2 and leaves 3 for the next call.
        /// </summary>
        private static int page = 1;
        private static int count = 20;

        /// <summary>
        /// The only instance; the private constructor stops others being made, and every call
        /// passes this one to SendRequest.
        /// </summary>
        private static FeedService service = new FeedService();
        private FeedService() { }

        /// <summary>
        /// 添加评论
        /// </summary>
        /// <param name="news">要回复的动态</param>
        /// <param name="content">内容</param>
        public static void AddComment(NewsModel news, string content)
        {
            // With a null news or content nothing is sent and StartRequest is not called, so no
            // EndRequest is owed.
            if (news != null && content != null)
            {
                StartRequest();
                var parms = new Dictionary<string, string>();
                parms.Add("method", "status.addComment");
                parms.Add("content", content);
                parms.Add("status_id", news.SourceId.ToString());
                parms.Add("owner_id", news.ActorId);

                // The reply is not read; the comment list is not refreshed here.
                SendRequest(service, parms, (result) =>
                {
                    EndRequest();
                });
            }
        }

        /// <summary>
        /// 获取动态评论
        /// </summary>
        /// <param name="news"></param>
        /// <param name="page">页数</param>
        /// <param name="count">每页的数量</param>
        public static void GetComment(NewsModel news,int page = 1, int count = 20)
        {
            // Started before the type check, which is why the default branch below has to call
            // EndRequest itself before returning.
            StartRequest();

            var parms = new Dictionary<string, string>();
            // Each kind of feed uses its own API method and id names: statuses send
            // status_id/owner_id, uploaded photos aid/uid, shares share_id/user_id. PostBlog,
            // ChangeProfilePhoto and BecomeFriends reach the default branch.
            switch (news.FeedType)
            {
                case FeedType.UpdateStatus:
                    parms.Add("method", "status.getComment");
                    parms.Add("status_id", news.SourceId.ToString());
                    parms.Add("owner_id", news.ActorId);
                    break;
                case FeedType.UploadPhoto:
                    parms.Add("method", "photos.getComments");
                    parms.Add("aid", news.SourceId.ToString());
                    parms.Add("uid", news.ActorId);
                    break;
                case FeedType.SharePhoto:
                case FeedType.ShareAlbum:
                case FeedType.ShareBlog:
                case FeedType.ShareVideo:
                case FeedType.ShareLink:
                case FeedType.ShareMusic:
                    parms.Add("method", "share.getComments");
                    parms.Add("share_id", news.SourceId.ToString());
                    parms.Add("user_id", news.ActorId);
                    break;
                default:
                    // A feed type with no comment method sends nothing.
                    EndRequest();
                    return;
            }
            // These are the method's own page and count arguments, 1 and 20 by default, not the
            // static fields GetFeed uses.
            parms.Add("page", page.ToString());
            parms.Add("count", count.ToString());

            SendRequest(service, parms, (result) =>
            {
                // The list is replaced, not appended to, and only once the reply arrives.
                // CommentList must already exist; ParseNewsListXml creates one for every parsed
                // item.
                news.CommentList.Clear();

                XElement element = XElement.Parse(result);
                XNamespace ns = element.GetDefaultNamespace();
                switch (news.FeedType)
                {
                    case FeedType.UpdateStatus:
                        // Status and photo replies list comments directly under the root; the two
                        // loops differ only in taking the avatar from tinyurl here and headurl for
                        // photos.
                        foreach (var comm in element.Elements())
                        {
                            CommentModel comment = new CommentModel();
                            comment.CommentId = comm.GetValue<Int64>( ns + "comment_id");
                            comment.UserId = comm.GetValue<Int64>( ns + "uid");

                            // Element(...).Value throws if the element is missing, unlike
                            // GetValue, which falls back to a default.
                            comment.Text = comm.Element(ns + "text").Value;
                            comment.Time = comm.GetTime( ns + "time");

                            comment.Name = comm.Element(ns + "name").Value;
                            comment.HeadUrl = comm.Element(ns + "tinyurl").Value;

                            news.CommentList.Add(comment);
                        }
                        break;
                    case FeedType.UploadPhoto:
                        foreach (var comm in element.Elements())
                        {
                            CommentModel comment = new CommentModel();
                            comment.CommentId = comm.GetValue<Int64>(ns + "comment_id");
                            comment.UserId = comm.GetValue<Int64>(ns + "uid");

                            comment.Text = comm.Element(ns + "text").Value;
                            comment.Time = comm.GetTime(ns + "time");

                            comment.Name = comm.Element(ns + "name").Value;
                            comment.HeadUrl = comm.Element(ns + "headurl").Value;

                            news.CommentList.Add(comment);
                        }
                        break;
                    case FeedType.SharePhoto:
                    case FeedType.ShareAlbum:
                    case FeedType.ShareBlog:
                    case FeedType.ShareVideo:
                    case FeedType.ShareLink:
                    case FeedType.ShareMusic:
                        // Share replies nest comments under a comments element and name the id and
                        // text fields id and content.
                        foreach (var comm in element.Element(ns + "comments").Elements())
                        {
                            CommentModel comment = new CommentModel();
                            comment.CommentId = comm.GetValue<Int64>(ns + "id");
                            comment.Text = comm.Element(ns + "content").Value;
                            comment.Time = comm.GetTime(ns + "time");
                            comment.UserId = comm.GetValue<Int64>(ns + "uid");

                            comment.Name = comm.Element(ns + "name").Value;
                            comment.HeadUrl = comm.Element(ns + "headurl").Value;

                            news.CommentList.Add(comment);
                        }
                        break;
                }

                // Reached only after parsing finishes; an exception while parsing leaves the
                // request unended.
                EndRequest();
            });
        }

        /// <summary>
        /// 获取新鲜事动态
        /// #首次加载会首先获取本地存储的动态记录，以便离线的时侯可以查阅
        /// #当下拉动作时获取最新的动态
        /// #当上拉动作时会先查阅本地有没有存储的动态，如果有的话会直接加载
        /// #加载完成如果还有数据可以继续加载本地数据，如果本地没有数据则会从program加载。
        /// </summary>
        /// <param name="newsList"></param>
        public static void GetFeed(NewsCollection newsList,RequestType requestType=RequestType.GetNew)
        {
            //如果是empty的情况，从本地存储获取
            if (newsList.IsEmpty)
            {
                // An empty list is first filled from the stored copy of the last reply, parsed as
                // GetNew, before the network request below; Flush is called as soon as
                // FetchStorage returns.
                FetchStorage("NewsfeedXml", (str) =>
                {
                    ParseNewsListXml(newsList, str, RequestType.GetNew);
                });

                newsList.Flush(RequestType.GetNew);
            }

            var parms = new Dictionary<string, string>();
            parms.Add("method", "feed.get");
            // The numbers match FeedType values; every one is listed except ShareMusic (52).
            parms.Add("type", "10,20,21,30,32,33,34,40,50,51");
            // GetNew always asks for the first page and GetOld for the static page; GetInit and
            // GetMore add no page parameter.
            if (requestType == RequestType.GetNew)
            {
                parms.Add("page", "1");
            }
            else if (requestType == RequestType.GetOld)
            {
                parms.Add("page", page.ToString());
            }
            parms.Add("count", count.ToString());

            StartRequest();

            SendRequest(service, parms, (result) =>
            {
                EndRequest();

                // Every reply, older pages included, overwrites the stored copy, so the empty-list
                // path later parses whichever page was fetched last.
                WritebackStorage("NewsfeedXml", result);

                ParseNewsListXml(newsList, result, requestType);

                if (requestType == RequestType.GetNew)
                {
                    page = 2;
                    newsList.Flush(RequestType.GetNew);
                }
                else if (requestType == RequestType.GetOld)
                {
                    page++;

                    // When OlderCache is false the cache is cleared and GetFeed calls itself, for
                    // the next older page or, when SearchExpired is true, for a fresh GetNew; each
                    // such call starts a new request, and this repeats while OlderCache stays
                    // false. Otherwise the older items are flushed in.
                    if (!newsList.OlderCache)
                    {
                        newsList.ClearCache();

                        if (!newsList.SearchExpired)
                        {
                            GetFeed(newsList, RequestType.GetOld);
                        }
                        else
                        {
                            GetFeed(newsList, RequestType.GetNew);
                        }
                    }else
                    {
                        newsList.Flush(RequestType.GetOld);
                    }
                }
            });
        }

        /// <summary>
        /// Each child of the reply root becomes one NewsModel handed to newsList.Cache; GetFeed
        /// decides afterwards whether to Flush or clear the cache.
        /// </summary>
        private static void ParseNewsListXml(NewsCollection newsList, string xml,RequestType requestType)
        {
            XElement element = XElement.Parse(xml);
            XNamespace ns = element.GetDefaultNamespace();

            foreach (var e in element.Elements())
            {
                NewsModel news = new NewsModel();

                news.SourceId = e.GetValue<Int64>(ns + "source_id");
                news.Name = e.GetValue<String>(ns + "name");
                news.PostId = e.GetValue<Int64>(ns + "post_id");
                news.HeadUrl = e.Element(ns + "headurl").Value;
                // Read as an int through GetValue; a missing feed_type gives 0, which matches no
                // FeedType member and so takes the default branch below.
                news.FeedType = e.GetValue<FeedType>(ns + "feed_type");
                news.ActorId = e.Element(ns + "actor_id").Value;

                news.UpdateTime = e.GetTime(ns + "update_time");

                // Every item must carry a comments element with a count child, or this throws. The
                // count is kept as text.
                news.CommentCount = e.Element(ns + "comments").Element(ns + "count").Value;
                // Always created, so GetComment can later clear and refill it.
                news.CommentList = new ObservableCollection<CommentModel>();

                // Only comment children are taken, so the count sibling is skipped.
                foreach (var comm in e.Element(ns + "comments").Elements(ns + "comment"))
                {
                    CommentModel comment = new CommentModel();
                    comment.CommentId = comm.GetValue<Int64>(ns + "comment_id");
                    comment.UserId = comm.GetValue<Int64>(ns + "uid");

                    comment.Text = comm.Element(ns + "text").Value;
                    comment.Time = comm.GetTime(ns + "time");

                    comment.Name = comm.Element(ns + "name").Value;
                    comment.HeadUrl = comm.Element(ns + "headurl").Value;

                    news.CommentList.Add(comment);
                }

                // Statuses keep their message; ShareBlog and UploadPhoto take a title and an
                // attachment list; every other type takes only a title through GetValue, so a
                // missing title there gives null instead of an exception.
                switch (news.FeedType)
                {
                    case FeedType.UpdateStatus:
                        news.Message = e.Element(ns + "message").Value;
                        break;
                    case FeedType.ShareBlog:
                    case FeedType.UploadPhoto:
                        news.Title = e.Element(ns + "title").Value;
                        news.MediaList = new System.Collections.Generic.List<MediaModel>();

                        // Each attachment child must carry all five fields, all kept as strings.
                        foreach (var att in e.Element(ns + "attachment").Elements())
                        {
                            MediaModel me = new MediaModel();
                            me.Src = att.Element(ns + "src").Value;
                            me.Href = att.Element(ns + "href").Value;
                            me.MediaId = att.Element(ns + "media_id").Value;
                            me.OwnerId = att.Element(ns + "owner_id").Value;
                            me.MediaType = att.Element(ns + "media_type").Value;
                            news.MediaList.Add(me);
                        }
                        break;
                    default:
                        news.Title = e.GetValue<String>(ns + "title");
                        break;
                }

                newsList.Cache(news);
            }
        }

    }
}
