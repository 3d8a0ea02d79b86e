/*
 * Describes a stored file: identifier, name, content type, URLs for the file and its thumbnail,
 * and a deletion flag.
 */
namespace WelvaDex.Data.Models
{
    public class Media : ModelBase
    {
        public string Uid { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public bool Deleted { get; set; }
        public string URL { get; set; }
        public string ThumbnailURL { get; set; }
    }
}
