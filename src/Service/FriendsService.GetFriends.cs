/*
 * Loads friends page by page into an observable list. GetInit resets the static page to 1 and
 * clears the list once the reply arrives; other request types append the next page. page only
 * advances inside the callback, so a second call made before the first reply sends the same page
 * number.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Util.MD5;
using System.Collections.ObjectModel;
using Fentevan.Model;

namespace Fentevan.Service
{
    public partial class FriendsService : FentevanService
    {
        private static int page = 1;
        private static int count = 20;

        /// <summary>
        /// 获取好友列表
        /// </summary>
        /// <param name="friendList"></param>
        /// <param name="requestType"></param>
        public static void GetFriends(ObservableCollection<FriendModel> friendList, RequestType requestType = RequestType.GetInit)
        {
            var parms = new Dictionary<string, string>();
            parms.Add("method", "friends.getFriends");
            if (requestType == RequestType.GetInit)
            {
                page = 1;
            }
            parms.Add("page", page.ToString());
            parms.Add("count", count.ToString());

            StartRequest();

            SendRequest(service, parms, (result) =>
            {
                EndRequest();

                // Cleared in the callback, so the old list stays until the new page is ready.
                if (requestType == RequestType.GetInit)
                {
                    friendList.Clear();
                }

                XElement element = XElement.Parse(result);
                XNamespace ns = element.GetDefaultNamespace();

                foreach (var e in element.Elements())
                {
                    FriendModel friend = new FriendModel();
                    // Parsed with int.Parse, so an id outside the 32-bit range throws
                    // OverflowException.
                    friend.UserId = int.Parse(e.Element(ns + "id").Value);
                    friend.Name = e.Element(ns + "name").Value;

                    friend.HeadUrl = e.Element(ns + "headurl").Value;
                    friend.TinyUrl =e.Element(ns + "tinyurl").Value;

                    friendList.Add(friend);
                }

                page++;
            });
        }
    }
}
