using System;
using Fentevan.Model;

namespace Fentevan.ViewModel
{
    public class CommentViewModel
    {
        public CommentModel Comment{get;set;}

        public String Time { get; set; }

        public CommentViewModel(CommentModel model)
        {
            Comment = model;
            // The text is computed once, so it does not advance while the page stays open.
            Time = Helpers.GetFriendlyTime(model.Time);
        }
    }
}
