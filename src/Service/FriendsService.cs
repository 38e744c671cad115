/*
 * Adds or removes a friend through the shared base request flow. Each call marks a request as
 * started, builds parameters with the API method name and the target id as "tid", and sends them
 * with this class's single private instance. It ends the request inside the HandleResult callback.
 * The returned data is not used.
 */
using System;
using System.Collections.Generic;
using Fentevan.Model;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Linq;

namespace Fentevan.Service
{
    public partial class FriendsService : FentevanService
    {

        #region singleton service instance
        private FriendsService()
        {

        }

        /// <summary>
        /// The constructor is private, so this is the only instance; SendRequest receives it.
        /// </summary>
        private static FriendsService service = new FriendsService();
        #endregion


        public static void AddFriends(long id)
        {
            StartRequest();
            var parameters = new Dictionary<string, string>();
            parameters.Add("method", "friends.add");
            parameters.Add("tid", id.ToString());
            SendRequest(service, parameters, delegate(string result)
            {
                // The result data is ignored; the callback only ends the request started above.
                HandleResult(result, delegate(string result_data)
                {
                    EndRequest();
                });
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
                HandleResult(result, delegate(string result_data)
                {
                    EndRequest();
                });
            });
        }
    }
}
