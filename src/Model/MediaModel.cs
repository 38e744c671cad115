/*
 * A plain holder for one media item's ids, link, type and source address, all stored as strings
 * with no logic.
 */
namespace Fentevan.Model
{
    public class MediaModel
    {
        public string MediaId
        {
            get;
            set;
        }

        public string OwnerId
        {
            get;
            set;
        }

        public string Href
        {
            get;
            set;
        }

        public string MediaType
        {
            get;
            set;
        }

        public string Src
        {
            get;
            set;
        }
    }
}
