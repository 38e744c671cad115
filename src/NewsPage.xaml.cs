using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Fentevan.Model;
using Fentevan.Service;
using Fentevan.ViewModel;

namespace Fentevan
{
    /// <summary>
    /// One feed item with its comments, and a box that posts a new comment.
    /// </summary>
    public partial class NewsPage : PhoneApplicationPage
    {
        private NewsModel News { get; set; }

        public NewsPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            int index = int.Parse(NavigationContext.QueryString["newsIdx"]);
            News = App.ViewModel.NewsList[index].News;
            DataContext = News;
            ShowComments();
            News.CommentList.CollectionChanged += (sender, args) => ShowComments();
            FeedService.GetComment(News);
        }

        private void ShowComments()
        {
            CommentListBox.ItemsSource = News.CommentList.Select(c => new CommentViewModel(c)).ToList();
        }

        private void CommentTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // The reply to AddComment is not parsed, so the comments are loaded again.
                FeedService.AddComment(News, CommentTextBox.Text);
                FeedService.GetComment(News);
                CommentTextBox.Text = "";
            }
        }
    }
}
