using Newtonsoft.Json;

using WelvaDex.Core;
using WelvaDex.Core.Utils.Files;
using WelvaDex.Data.Api.Services;
using System;

namespace WelvaDex.App.ViewModels
{
    /// <summary>
    /// Media item as returned by the server, with addresses that are relative to the API endpoint.
    /// </summary>
    public class MediaViewModel : ViewModelBase
    {
        public long Id
        {
            get;
            // Set only through FromResponse.
            private set;
        }

        /// <summary>
        /// backing field
        /// </summary>
        private string fileName;
        /// <summary>
        /// Name of the file
        /// </summary>
        public string FileName
        {
            get => fileName;
            set => SetProperty(ref fileName, value);
        }


        /// <summary>
        /// backing field
        /// </summary>
        private string uid;
        /// <summary>
        /// Uid of the media
        /// </summary>
        public string Uid
        {
            get => uid;
            set => SetProperty(ref uid, value);
        }

        /// <summary>
        /// backing field
        /// </summary>
        private string url;
        /// <summary>
        /// Relative URI to the original file
        /// </summary>
        public string URL
        {
            get => url;
            set => SetProperty(ref url, value);
        }

        /// <summary>
        /// backing field
        /// </summary>
        private string thumbnailURL;
        /// <summary>
        /// Relative URI to the display friendly thumbnail
        /// </summary>
        public string ThumbnailURL
        {
            get => thumbnailURL;
            set => SetProperty(ref thumbnailURL, value);
        }

        /// <summary>
        /// Content mime type
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// Return true if the media is image mime type
        /// </summary>
        public bool IsImage => MimeTypes.IsImageTypeMime(ContentType);

        /// <summary>
        /// Return true if the media is video mime type
        /// </summary>
        public bool IsVideo => MimeTypes.IsVideoTypeMime(ContentType);

        /// <summary>
        /// Gets the complete URL for the media.
        /// </summary>
        [JsonIgnore]
        public string FullURL => new Uri(new Uri(Settings.APIServiceEndpoint), URL).ToString();

        public static MediaViewModel FromResponse(Data.Models.Media media)
        {
            // A missing server media yields null, so callers such as UserViewModel end up with a
            // null avatar.
            if (media == null)
                return null;
            return new MediaViewModel
            {
                Id = media.Id,
                Uid = media.Uid,
                URL = media.URL,
                ThumbnailURL = media.ThumbnailURL,
                FileName = media.FileName,
                ContentType = media.ContentType
            };
        }
    }
}
