/*
 * Carries one photo of an album. PhotosViewModel hands its PhotoList to PhotosService.GetPhoto,
 * which fills it with these. Counts and the time stay strings, so sorting or arithmetic must parse
 * them first.
 */
namespace Fentevan.Model
{
    /// <summary>
    /// Every field of photos.get, kept as a string.
    /// </summary>
    public class PhotoModel
    {
        public string PhotoId { get; set; }

        public string AlbumId { get; set; }

        public string UserId { get; set; }

        public string UrlTiny { get; set; }

        public string UrlHead { get; set; }

        public string UrlLarge { get; set; }

        public string Caption { get; set; }

        public string Time { get; set; }

        public string ViewCount { get; set; }

        public string CommentCount { get; set; }
    }
}
