/*
 * Posts status text through the shared request flow: it starts a request, sends "status.set" with
 * the text, and ends the request when any response arrives. The response content is not inspected.
 */
using System.Collections.Generic;
using Fentevan.Model;


namespace Fentevan.Service
{
    public class StatusService : FentevanService
    {
        private StatusService()
        {

        }

        /// <summary>
        /// The only instance, since the constructor is private; it is handed to SendRequest.
        /// </summary>
        private static StatusService service = new StatusService();

        public static void SetStatus(string status)
        {
            FentevanService.StartRequest();
            var parameters = new Dictionary<string, string>();
            parameters.Add("method", "status.set");
            parameters.Add("status", status);
            FentevanService.SendRequest(service, parameters, status_result =>
            {
                FentevanService.EndRequest();
            });
        }
    }
}
