using System;
using System.Collections.Generic;
using Fentevan.Model;
using System.Collections.ObjectModel;
using System;
using System.Xml.Linq;
using System.Linq;
using Microsoft.Phone.Net.NetworkInformation;

namespace Fentevan.Service
{
    /// <summary>
    /// Every request pairs StartRequest with an EndRequest in its callback, which keeps the shared
    /// busy state balanced.
    /// </summary>
    public partial class FriendsService : FentevanService
    {

        #region singleton service instance
        private FriendsService()
        {

        }

        private static FriendsService service = new FriendsService();
        #endregion


        /// <summary>
        /// A shared static field that each call overwrites. Only the delegate assigned inside the
        /// callback is the one passed to HandleResult.
        /// </summary>
        private static Action<string> FillInFriendsList;

        public static void AddFriends(long id)
        {
            StartRequest();
            var parameters = new Dictionary<string, string>();
            parameters.Add("method", "friends.add");
            parameters.Add("tid", id.ToString());
            SendRequest(service, parameters, delegate(string result)
            {
                FillInFriendsList = delegate(string result_data)
                {
                    EndRequest();
                };

                HandleResult(result, FillInFriendsList);
            });
        }

        public static void DeleteFriends(long id)
        {
            StartRequest();
            var parameters = new Dictionary<string, string>();
            parameters.Add("method", "friends.remove");
            parameters.Add("tid", id.ToString());
            SendRequest(service, parameters, delegate(string result)
            {
                FillInFriendsList = delegate(string result_data)
                {
                    EndRequest();
                };

                HandleResult(result, FillInFriendsList);
            });
        }
    }
}
