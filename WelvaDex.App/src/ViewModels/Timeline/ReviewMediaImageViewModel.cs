/*
 * Backs the popup that shows a timeline image at full size, with the media, author and local
 * timestamp handed over by the message that opened it. The view forwards image download progress
 * and errors through ProgressCommand and ErrorCommand. Progress becomes a 0–1 fraction and a whole
 * percent, both set on the main thread. Saving asks the owning popup for the image bytes and
 * passes them to the platform gallery saver, and closing pops the popup.
 */
using WelvaDex.App.Popups.Timeline;
using WelvaDex.Core.Extensions;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Utils.Device;
using WelvaDex.Core.Utils.Files;
using FFImageLoading.Args;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace WelvaDex.App.ViewModels.Timeline
{
    public class ReviewMediaImageViewModel : ViewModelBase
    {
        MediaViewModel media;

        UserViewModel _author;

        DateTime _timestamp;

        bool loadingOriginal;

        float progress;

        /// <summary>
        /// Backing field for Pourcent; writing it directly skips change notification.
        /// </summary>
        public int pourcent;

        bool closing;

        ICommand closeReviewPopup;

        bool saving;

        ICommand saveImageCommand, progressCommand, errorCommand;		

        public MediaViewModel Media
        {
            get
            {
                return media;
            }

            set
            {
                SetProperty(ref media, value);
            }
        }

        public UserViewModel Author
        {
            get
            {
                return _author;
            }
            set
            {
                SetProperty(ref _author, value);
            }
        }

        public DateTime Timestamp
        {
            get
            {
                return _timestamp;
            }

            set
            {
                SetProperty(ref _timestamp, value);
            }
        }

        public bool LoadingOriginal
        {
            get
            {
                return loadingOriginal;
            }

            set
            {
                SetProperty(ref loadingOriginal, value);
            }
        }

        public float Progress
        {
            get
            {
                return progress;
            }

            set
            {
                SetProperty(ref progress, value);
            }
        }

        public int Pourcent
        {
            get
            {
                return pourcent;
            }

            set
            {
                SetProperty(ref pourcent, value);
            }
        }

        /// <summary>
        /// Parameterless constructor hidden from IntelliSense; it leaves media, author and
        /// timestamp unset.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ReviewMediaImageViewModel() { }

        public ReviewMediaImageViewModel(MediaViewModel media, DateTime timestamp, UserViewModel author)
        {
            // media is assigned through the field, so no change notification is raised for Media
            // here, while Author and Timestamp go through their setters.
            this.media = media;
            this.Author = author;
            // A value whose Kind is already Local is returned unchanged by ToLocalTime.
            this.Timestamp = timestamp.ToLocalTime();
            LoadingOriginal = true;
        }

        public ICommand CloseReviewImageCommand
        {
            get
            {
                return ReturnCommand(ref closeReviewPopup, closeReviewAction, () => !closing);
            }
        }

        public ICommand SaveImageCommand
        {
            get
            {
                return ReturnCommand(ref saveImageCommand, async () => await saveImageAction(), () => !saving);
            }
        }

        public ICommand ProgressCommand
        {
            get
            {
                return ReturnCommand<DownloadProgressEventArgs>(ref progressCommand, (c) => onLoadingProgress(c));
            }
        }

        public ICommand ErrorCommand
        {
            get
            {
                return ReturnCommand<ErrorEventArgs>(ref errorCommand, (c) => onError(c));
            }
        }

        /// <summary>
        /// Computes the downloaded fraction before switching threads. For example, 512 of 2048
        /// bytes gives Progress 0.25 and Pourcent 25, and the int cast truncates, so 0.999 shows
        /// 99.
        /// </summary>
        private void onLoadingProgress(DownloadProgressEventArgs args)
        {
            float progress = ((float)args.DownloadProgress.Current / (float)args.DownloadProgress.Total);
            ThreadManagerFactory.ExecuteOnMainThread(() =>
            {
                Progress = progress;

                Pourcent = (int)(progress * 100);
            });            
        }

        private void onError(ErrorEventArgs args)
        {
        }
        /// <summary>
        /// Does nothing when the platform has no gallery saver. The bytes come from ParentElement,
        /// which must be the ReviewMediaImagePopup showing this view model. The file is saved under
        /// the media's FileName, and the success notice follows only after the save completes.
        /// </summary>
        private async Task saveImageAction()
        {
            saving = true;
            try
            {
                IImageSourceToGallery saver = ImageSourceToGalleryFactory.Get();

                if (saver != null)
                {
                    var bytes = await ((ReviewMediaImagePopup)ParentElement).GetImageBytes();

                    await saver.SaveImageToGalleryAsync(bytes, Media.FileName);

                    ShowInfo("SUCCESS".InternationalizeString(), "PICTURE_SAVED_IN_GALLERY".InternationalizeString(Core.Translate.Area.none));
                }
            }
            catch(Exception e)
            {
                e.ToString();
            }
            finally
            {
                saving = false;
            }
        }

        /// <summary>
        /// PopPopupOnMainThreadAsync is not awaited, so closing is set only during the call that
        /// requests the pop.
        /// </summary>
        private void closeReviewAction()
        {
            closing = true;
            try
            {
                CurrentNavigation.PopPopupOnMainThreadAsync();
            }
            finally
            {
                closing = false;
            }
        }
    }
}
