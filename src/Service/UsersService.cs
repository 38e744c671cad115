/*
 * Reads user profiles with users.getInfo and the fixed field list from PreParams. GetLoginUserInfo
 * fills one existing UserModel: when it has no UserId yet and caching is on, it is first filled
 * from the stored "LoginUserXml" copy, then overwritten by the live reply, which is stored for
 * next time. GetUserInfo builds a new model per returned user and hands it to UniqueAdd, so the
 * collection shows them only after a Flush.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Util.MD5;
using Fentevan.Model;

namespace Fentevan.Service
{
    public class UsersService : FentevanService
    {
        private static UsersService service = new UsersService();
        private UsersService() { }

        /// <summary>
        /// 获取当前登录用户信息
        /// </summary>
        /// <param name="user"></param>
        public static void GetLoginUserInfo(UserModel user)
        {
            if (user.UserId == 0 && Settings.CacheEnabled)
            {
                FetchStorage("LoginUserXml", (str) =>
                {
                    XElement element = XElement.Parse(str);
                    XNamespace ns = element.GetDefaultNamespace();

                    // Every child writes into the same model, so with several users in the reply
                    // the last one wins.
                    foreach (var e in element.Elements())
                    {
                        ParseUserXml(user, ns, e);
                    }
                });
            }

            StartRequest();
            var parms = PreParams();

            SendRequest(service, parms, (result) =>
            {
                XElement element = XElement.Parse(result);
                XNamespace ns = element.GetDefaultNamespace();

                foreach (var e in element.Elements())
                {
                    ParseUserXml(user, ns, e);
                }

                EndRequest();

                // Stored only after the reply has parsed, so a reply that fails to parse is not
                // kept.
                WritebackStorage("LoginUserXml", result);
            });
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <param name="users"></param>
        /// <param name="userIds"></param>
        public static void GetUserInfo(CacheCollection<UserModel> users, List<string> userIds)
        {
            StartRequest();

            var parms = PreParams();
            if (userIds != null)
            {
                // Ids are comma-joined: ["1","2"] becomes "1,2"; a null list sends no uids
                // parameter.
                parms.Add("uids", String.Join(",", userIds));
            }

            SendRequest(service, parms, (result) =>
            {
                XElement element = XElement.Parse(result);
                XNamespace ns = element.GetDefaultNamespace();

                foreach (var e in element.Elements())
                {
                    // A uid already present is replaced by the new model.
                    users.UniqueAdd(ParseUserXml(ns, e));
                }

                EndRequest();
            });
        }

        private static Dictionary<string, string> PreParams()
        {
            var parms = new Dictionary<string, string>();
            parms.Add("method", "users.getInfo");
            // Many fields are requested, but ParseUserXml reads only uid, name, headurl and
            // tinyurl.
            parms.Add("fields", "uid,name,sex,star,zidou,vip,birthday,email_hash,tinyurl,headurl,mainurl,hometown_location,work_history,university_history");
            return parms;
        }

        private static UserModel ParseUserXml(XNamespace ns, XElement element)
        {
            UserModel user = new UserModel();
            ParseUserXml(user, ns, element);
            return user;
        }

        private static void ParseUserXml(UserModel user, XNamespace ns, XElement element)
        {
            // All four elements are required; a missing one, or a non-numeric uid, throws.
            user.UserId = long.Parse(element.Element(ns + "uid").Value);
            user.Name = element.Element(ns + "name").Value;
            user.HeadUrl = element.Element(ns + "headurl").Value;
            user.TinyUrl = element.Element(ns + "tinyurl").Value;
        }
    }
}
