/*
 * Requests one page of a user's album photos with photos.get and replaces the bound list with the
 * reply, one PhotoModel per child of the root. The list is cleared on every reply, so asking for
 * page 2 swaps page 1 out rather than adding to it.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Util.MD5;
using System.Collections.ObjectModel;
using Fentevan.Model;

namespace Fentevan.Service
{
    public class PhotosService : FentevanService
    {
        private static PhotosService service = new PhotosService();
        private PhotosService() { }

        public static void GetPhoto(ObservableCollection<PhotoModel> photoList, string userId, string albumId,int page=1,int count=20)
        {
            StartRequest();
            var parms = new Dictionary<string, string>();
            parms.Add("method", "photos.get");
            parms.Add("uid", userId);
            parms.Add("aid", albumId);
            parms.Add("page", page.ToString());
            parms.Add("count", count.ToString());
            SendRequest(service, parms, (result) =>
                {
                    photoList.Clear();
                    XElement resultElement = XElement.Parse(result);
                    XNamespace ns = resultElement.GetDefaultNamespace();

                    foreach (var element in resultElement.Elements())
                    {
                        PhotoModel photo = new PhotoModel();
                        // Ids and image URLs are required: Element(...).Value throws when one is
                        // missing. Caption, time and the counts go through GetValue and become
                        // null instead. Everything is stored as text.
                        photo.PhotoId = element.Element(ns + "pid").Value;
                        photo.AlbumId = element.Element(ns + "aid").Value;
                        photo.UserId = element.Element(ns + "uid").Value;

                        photo.UrlTiny = element.Element(ns + "url_tiny").Value;
                        photo.UrlHead = element.Element(ns + "url_head").Value;
                        photo.UrlLarge = element.Element(ns + "url_large").Value;

                        photo.Caption = element.GetValue<string>( ns + "caption");
                        photo.Time = element.GetValue<string>(ns + "time");
                        photo.ViewCount = element.GetValue<string>(ns + "view_count");
                        photo.CommentCount = element.GetValue<string>(ns + "comment_count");

                        photoList.Add(photo);
                    }

                    // Closes the request opened by StartRequest, after the list is rebuilt.
                    EndRequest();
                });
        }
    }
}
