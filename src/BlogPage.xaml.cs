using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Fentevan.Model;
using Fentevan.Service;
using Fentevan.ViewModel;

namespace Fentevan
{
    /// <summary>
    /// A shared blog; MainPage hands the shared item over in the page state "news".
    /// </summary>
    public partial class BlogPage : PhoneApplicationPage
    {
        private BlogViewModel ViewModel { get; set; }

        public BlogPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            var news = PhoneApplicationService.Current.State["news"] as NewsModel;
            ViewModel = new BlogViewModel();
            DataContext = ViewModel;
            BlogService.GetBlog(ViewModel, news.MediaList[0].MediaId, news.MediaList[0].OwnerId);
        }
    }
}
