/*
 * Holds one user's id, name and two avatar addresses. Each property is backed by a field, and its
 * setter raises NotifyPropertyChanged under that property's own name. Bindings made before
 * GetLoginUserInfo fills the object therefore refresh as each value arrives. Id reads UserId and
 * stores nothing of its own.
 */
namespace Fentevan.Model
{
    /// <summary>
    /// Notifies its changes, since GetLoginUserInfo fills a user in place after a page has bound it.
    /// </summary>
    public class UserModel : BaseModel
    {
        private long _userId;
        public long UserId
        {
            get
            {
                return _userId;
            }
            set
            {
                _userId = value;
                // The notification is raised on every set, even when the new value equals the old
                // one.
                NotifyPropertyChanged("UserId");
            }
        }

        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        private string _headUrl;
        public string HeadUrl
        {
            get
            {
                return _headUrl;
            }
            set
            {
                _headUrl = value;
                NotifyPropertyChanged("HeadUrl");
            }
        }

        private string _tinyUrl;
        public string TinyUrl
        {
            get
            {
                return _tinyUrl;
            }
            set
            {
                _tinyUrl = value;
                NotifyPropertyChanged("TinyUrl");
            }
        }

        /// <summary>
        /// Computed on each get from UserId, so a user's Id is the user's id.
        /// </summary>
        public override long Id
        {
            get
            {
                return UserId;
            }
        }
    }
}
