/*
 * Base popup view model that gets a photo from the camera or the gallery and hands it to a
 * subclass to send. The take-photo and gallery commands both run PrepareSendImage with a source
 * kind. It switches IsWaiting, OptionsVisible and TransfertVisible so the view can move from the
 * choice buttons to a transfer state, awaits the abstract SendFile, then pops every popup.
 * Subclasses supply Title and SendFile.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;

using Plugin.Media;
using Plugin.Media.Abstractions;
using WelvaDex.Core.Utils.IO;
using WelvaDex.Core.Extensions;

namespace WelvaDex.App.ViewModels.Popups
{
    /// <summary>
    /// ViewModel to select an image in <see cref="T:WelvaDex.App.Popups.PictureSelectorPopup"/>
    /// </summary>
    public abstract class ImageSelectorPopupViewModel : ViewModelBase
    {
        /// <summary>
        /// Each command field is filled on first access of its property and reused after that.
        /// </summary>
        private ICommand cancelCommand;

        /// <summary>
        /// Gets the Cancel Command
        /// </summary>
        public ICommand CancelCommand => cancelCommand ?? (cancelCommand = new Command(async () => { await CurrentNavigation.PopPopupOnMainThreadAsync(); }));


        private ICommand takePhotoCommand;

        /// <summary>
        /// Gets the TakePhoto Command
        /// </summary>
        public ICommand TakePhotoCommand => takePhotoCommand ?? (takePhotoCommand = new Command(async () => { await PrepareSendImage(ImageKind.camera); }));

        private ICommand pickPhotoGalleryCommand;

        /// <summary>
        /// Gets the PickPhotoGallery Command
        /// </summary>
        public ICommand PickPhotoGalleryCommand => pickPhotoGalleryCommand ?? (pickPhotoGalleryCommand = new Command(async () => { await PrepareSendImage(ImageKind.gallery); }));


        /// <summary>
        /// True only while the camera or picker is open, from before the capture call until it
        /// returns.
        /// </summary>
        private bool isWaiting;

        public bool IsWaiting { get => isWaiting; set => SetProperty(ref isWaiting, value); }

        /// <summary>
        /// Starts true so the camera and gallery choices show when the popup opens; it is set false
        /// once a file is obtained.
        /// </summary>
        private bool _optionsVisible = true;
        public bool OptionsVisible { get => _optionsVisible; set => SetProperty(ref _optionsVisible, value); }

        /// <summary>
        /// Becomes true together with OptionsVisible turning false, and is never reset here because
        /// the popups are closed right after.
        /// </summary>
        private bool transfertVisible;
        public bool TransfertVisible { get => transfertVisible; set => SetProperty(ref transfertVisible, value); }

        private double progression;
        /// <summary>
        /// Not written by the code shown; a subclass's SendFile can report upload progress through
        /// it.
        /// </summary>
        public double Progression { get => progression; set => SetProperty(ref progression, value); }
        /// <summary>
        /// Title of the ViewModel
        /// </summary>
        public abstract string Title { get; }

        /// <summary>
        /// The parameterless constructor leaves OnComplete null.
        /// </summary>
        public ImageSelectorPopupViewModel() : this(null) { }
        public ImageSelectorPopupViewModel(Action<bool> onComplete)
        {
            OnComplete = onComplete;
        }

        /// <summary>
        /// Not invoked in this class; a subclass's send logic can call it.
        /// </summary>
        public Action<bool> OnComplete { get; internal set; }

        protected async Task PrepareSendImage(ImageKind kind)
        {
            await CrossMedia.Current.Initialize();

            IsWaiting = true;

            MediaFile file;

            if (kind == ImageKind.camera)
            {
                // Camera photos are stored under tempPictures with a fresh name. Guid format "N"
                // gives 32 hex digits with no hyphens, so successive shots get distinct file
                // names.
                file = await CrossMedia.Current.TakePhotoAsync(
                    new StoreCameraMediaOptions()
                    {
                        AllowCropping = false,
                        RotateImage = false,
                        Directory = "tempPictures",
                        Name = "TopicPhoto_" + Guid.NewGuid().ToString("N")
                    });
            }
            else
            {
                file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { RotateImage = false });
            }

            IsWaiting = false;

            // A null file, for example when nothing is returned by the camera or picker, ends here
            // with the options still shown and the popup left open.
            if (file == null) return;

            OptionsVisible = false;
            TransfertVisible = true;

            // The popups are popped only after the subclass finishes sending, so the transfer
            // state stays on screen for the whole send.
            await SendFile(file);

            await CurrentNavigation.PopAllPopupOnMainThreadAsync();

            // Only camera captures are deleted, after the popups close, and gallery files are left
            // in place. If FileSystemFactory.Get() returns null, the deletion is skipped.
            if (kind == ImageKind.camera)
                //Delete temporary file
                FileSystemFactory.Get()?.Delete(file.Path);
        }

        protected abstract Task SendFile(MediaFile file);
    }
}
