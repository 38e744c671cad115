/*
 * Wraps one BlogModel for binding. It raises a change notification only when a different instance
 * is assigned, and reports the blog's id as its own.
 */
using Fentevan.Model;

namespace Fentevan.ViewModel
{
    public class BlogViewModel : BaseViewModel
    {
        private BlogModel _blog;

        public BlogModel Blog
        {
            get
            {
                return _blog;
            }
            set
            {
                if (value != _blog)
                {
                    _blog = value;
                    NotifyPropertyChanged("Blog");
                }
            }
        }

        public override long Id
        {
            get
            {
                // Blog must be set before Id is read, or this dereferences null.
                return Blog.Id;
            }
        }
    }


}
