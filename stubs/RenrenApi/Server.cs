// Stand-in for the Renren REST API 1.0 server (restserver.do) and its OAuth sign-in page, for the
// runs and tests here: an HttpListener on a loopback address, seeded from Data.xml beside it and
// changed in memory by the calls. It checks sig and access_token as the real server does and
// answers the methods that the app's services send, in the shapes that their parsers read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace RenrenApi
{
    public class RenrenServer
    {
        private static readonly XNamespace ns = "http://api.renren.com/1.0/";
        private readonly HttpListener listener = new HttpListener();
        private readonly XElement data;

        public RenrenServer(string prefix, string dataFile)
        {
            data = XElement.Load(dataFile);
            listener.Prefixes.Add(prefix);
        }

        /// <summary>
        /// Argument: the address to listen on, default http://127.0.0.1:8088/.
        /// </summary>
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8088/";
            new RenrenServer(prefix, Path.Combine(AppContext.BaseDirectory, "Data.xml")).Start();
            Console.WriteLine("Renren stand-in: " + prefix + "restserver.do");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            var thread = new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    Answer(context);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            if (context.Request.Url.AbsolutePath.EndsWith("/oauth/authorize"))
            {
                // The sign-in page: the first user of the data file logs in at once.
                var query = context.Request.QueryString;
                // Unlike the real sign-in page, which asks the user for credentials, this one asks
                // for nothing. It checks only client_id, ignores response_type, and redirects at
                // once to whatever redirect_uri the query gives.
                if (query["client_id"] != A(data, "key"))
                {
                    response.StatusCode = 400;
                }
                else
                {
                    response.Redirect(query["redirect_uri"] + "#access_token=" + A(data.Element("user"), "token"));
                }
                response.Close();
                return;
            }

            var parms = new Dictionary<string, string>();
            foreach (var pair in new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd().Split('&'))
            {
                int at = pair.IndexOf('=');
                if (at > 0)
                {
                    parms[WebUtility.UrlDecode(pair.Substring(0, at))] = WebUtility.UrlDecode(pair.Substring(at + 1));
                }
            }
            XElement reply;
            lock (data)
            {
                try
                {
                    reply = Call(parms);
                }
                catch (Exception e)
                {
                    reply = Error(1, "Unknown error: " + e.Message);
                }
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString());
            response.ContentType = "text/xml; charset=utf-8";
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private XElement Call(Dictionary<string, string> p)
        {
            // sig: MD5 of every other parameter as key=value, sorted by key, then the secret.
            string signed = String.Concat(p.Where(x => x.Key != "sig").OrderBy(x => x.Key, StringComparer.Ordinal)
                .Select(x => x.Key + "=" + x.Value)) + A(data, "secret");
            string hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(signed))).ToLowerInvariant();
            if (Get(p, "sig") != hash)
            {
                return Error(104, "Incorrect signature");
            }
            string token = Get(p, "access_token");
            XElement me = data.Elements("user").FirstOrDefault(u => token != "" && A(u, "token") == token);
            if (me == null)
            {
                return Error(102, "Invalid access_token");
            }
            string uid = A(me, "uid");
            string method = Get(p, "method");
            var reply = new XElement(ns + method.Replace('.', '_') + "_response");
            string now = DateTime.UtcNow.AddHours(8).ToString("yyyy-MM-dd HH:mm:ss");
            switch (method)
            {
                case "feed.get":
                    var types = Get(p, "type").Split(',');
                    var actors = Friends(uid).Concat(new[] { uid }).ToList();
                    var posts = data.Elements("post")
                        .Where(x => actors.Contains(A(x, "actor_id")) && types.Contains(A(x, "feed_type")))
                        .OrderByDescending(x => A(x, "update_time"), StringComparer.Ordinal);
                    reply.Add(Page(posts, p).Select(Post));
                    break;
                case "status.set":
                    data.Add(new XElement("post", new XAttribute("post_id", Next("post", "post_id")),
                        new XAttribute("source_id", Next("post", "source_id")), new XAttribute("feed_type", 10),
                        new XAttribute("update_time", now), new XAttribute("actor_id", uid),
                        new XAttribute("message", Get(p, "status"))));
                    reply.Add(new XElement(ns + "result", 1));
                    break;
                case "status.getComment":
                    reply.Add(Page(Item(p, "status_id", "owner_id").Elements("comment"), p)
                        .Select(c => Comment(c, "comment_id", "tinyurl", "text")));
                    break;
                case "photos.getComments":
                    reply.Add(Page(Item(p, "aid", "uid").Elements("comment"), p)
                        .Select(c => Comment(c, "comment_id", "headurl", "text")));
                    break;
                case "share.getComments":
                    reply.Add(new XElement(ns + "comments", Page(Item(p, "share_id", "user_id").Elements("comment"), p)
                        .Select(c => Comment(c, "id", "headurl", "content"))));
                    break;
                case "status.addComment":
                    Item(p, "status_id", "owner_id").Add(new XElement("comment",
                        new XAttribute("comment_id", data.Descendants("comment").Count() + 1),
                        new XAttribute("uid", uid), new XAttribute("time", now), new XAttribute("text", Get(p, "content"))));
                    reply.Add(new XElement(ns + "result", 1));
                    break;
                case "friends.getFriends":
                    reply.Add(Page(Friends(uid).Select(User), p).Select(u => new XElement(ns + "friend",
                        new XElement(ns + "id", A(u, "uid")), Fields(u, "name", "headurl", "tinyurl"))));
                    break;
                case "friends.add":
                    if (!Friends(uid).Contains(Get(p, "tid")))
                    {
                        data.Add(new XElement("friend", new XAttribute("uid", uid), new XAttribute("tid", User(Get(p, "tid")).Attribute("uid").Value)));
                    }
                    reply.Add(new XElement(ns + "result", 1));
                    break;
                case "friends.remove":
                    data.Elements("friend").Where(f => new[] { A(f, "uid"), A(f, "tid") }.OrderBy(x => x)
                        .SequenceEqual(new[] { uid, Get(p, "tid") }.OrderBy(x => x))).Remove();
                    reply.Add(new XElement(ns + "result", 1));
                    break;
                case "users.getInfo":
                    var uids = p.ContainsKey("uids") ? Get(p, "uids").Split(',') : new[] { uid };
                    reply.Add(uids.Select(User).Select(u => new XElement(ns + "user", Fields(u, "uid", "name", "tinyurl", "headurl"))));
                    break;
                case "photos.get":
                    var photos = data.Elements("photo").Where(x => A(x, "aid") == Get(p, "aid") && A(x, "uid") == Get(p, "uid"));
                    reply.Add(Page(photos, p).Select(x => new XElement(ns + "photo", Fields(x, "pid", "aid", "uid",
                        "url_tiny", "url_head", "url_large", "caption", "time", "view_count", "comment_count"))));
                    break;
                case "blog.get":
                    var blog = data.Elements("blog").First(x => A(x, "id") == Get(p, "id") && A(x, "uid") == Get(p, "uid"));
                    reply.Add(Fields(blog, "id", "uid", "title", "content", "time", "view_count", "comment_count", "visable"),
                        Fields(User(A(blog, "uid")), "name", "headurl"));
                    break;
                default:
                    return Error(3, "Unknown method: " + method);
            }
            return reply;
        }

        private static string A(XElement element, string name)
        {
            return (string)element.Attribute(name);
        }

        private static string Get(Dictionary<string, string> p, string name)
        {
            string value;
            return p.TryGetValue(name, out value) ? value : "";
        }

        /// <summary>
        /// The named attributes of source as elements of the reply.
        /// </summary>
        private static IEnumerable<XElement> Fields(XElement source, params string[] names)
        {
            return names.Select(name => new XElement(ns + name, A(source, name)));
        }

        private static IEnumerable<XElement> Page(IEnumerable<XElement> items, Dictionary<string, string> p)
        {
            int page = p.ContainsKey("page") ? int.Parse(p["page"]) : 1;
            int count = p.ContainsKey("count") ? int.Parse(p["count"]) : 10;
            return items.Skip((page - 1) * count).Take(count);
        }

        private static XElement Error(int code, string msg)
        {
            return new XElement(ns + "error_response", new XElement(ns + "error_code", code), new XElement(ns + "error_msg", msg));
        }

        private XElement User(string uid)
        {
            return data.Elements("user").First(u => A(u, "uid") == uid);
        }

        private IEnumerable<string> Friends(string uid)
        {
            return data.Elements("friend").Where(f => A(f, "uid") == uid || A(f, "tid") == uid)
                .Select(f => A(f, "uid") == uid ? A(f, "tid") : A(f, "uid"));
        }

        private int Next(string element, string id)
        {
            return data.Elements(element).Max(x => (int)x.Attribute(id)) + 1;
        }

        /// <summary>
        /// The feed post whose source id and actor are the values of the two parameters.
        /// </summary>
        private XElement Item(Dictionary<string, string> p, string sourceId, string actorId)
        {
            return data.Elements("post").First(x => A(x, "source_id") == Get(p, sourceId) && A(x, "actor_id") == Get(p, actorId));
        }

        private XElement Post(XElement post)
        {
            XElement actor = User(A(post, "actor_id"));
            return new XElement(ns + "post",
                Fields(post, "post_id", "source_id", "feed_type", "update_time", "actor_id", "title", "message"),
                Fields(actor, "name", "headurl"),
                new XElement(ns + "attachment", post.Elements("media").Select(m => new XElement(ns + "feed_media",
                    Fields(m, "src", "href", "media_id", "owner_id", "media_type")))),
                new XElement(ns + "comments", new XElement(ns + "count", post.Elements("comment").Count()),
                    post.Elements("comment").Select(c => Comment(c, "comment_id", "headurl", "text"))));
        }

        private XElement Comment(XElement comment, string id, string head, string text)
        {
            XElement user = User(A(comment, "uid"));
            return new XElement(ns + "comment", new XElement(ns + id, A(comment, "comment_id")),
                Fields(comment, "uid"), Fields(user, "name"), new XElement(ns + head, A(user, head)),
                Fields(comment, "time"), new XElement(ns + text, A(comment, "text")));
        }
    }
}
