using System.Collections.ObjectModel;
using Fentevan.Model;
using Fentevan.Service;

namespace Fentevan.ViewModel
{
    /// <summary>
    /// The photos of one album, loaded from photos.get when the view model is made.
    /// </summary>
    public class PhotosViewModel
    {
        public ObservableCollection<PhotoModel> PhotoList
        {
            get;
            private set;
        }

        public PhotosViewModel(string actorId, string albumId)
        {
            PhotoList = new ObservableCollection<PhotoModel>();
            PhotosService.GetPhoto(PhotoList, actorId, albumId);
        }
    }
}
