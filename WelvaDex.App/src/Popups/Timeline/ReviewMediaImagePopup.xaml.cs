/*
 * Shows an image for review in a popup. Asking the picture container to close runs the view
 * model's close command, and a single tap fades both toolbars in or out together. The loaded image
 * can also be read back as JPEG bytes.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using WelvaDex.App.ViewModels.Timeline;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Popups.Timeline
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReviewMediaImagePopup : ViewModelBasePopup<ReviewMediaImageViewModel>
    {
        [Obsolete("Only for Xamarin Preview", false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ReviewMediaImagePopup() : this(null)
        {
        }

        public ReviewMediaImagePopup(ReviewMediaImageViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();

            pictureReviewContainer.OnQueryClose = () =>
            {
                viewModel.CloseReviewImageCommand.Execute(null);
            };

            pictureReviewContainer.OnSingleTap = async () =>
            {
                // Any opacity below 1 (hidden or mid-fade) fades both toolbars to 1, and full
                // opacity fades them to 0, so repeated taps toggle them.
                uint toDisplay = optionsToolbar.Opacity < 1 ? (uint)1 : 0;
                await Task.WhenAll(optionsToolbar.FadeTo(toDisplay, 250), bottomToolbar.FadeTo(toDisplay, 250));
            };
        }

        public async Task<byte[]> GetImageBytes()
        {
            // Encodes the displayed image as JPEG at quality 90.
            return await img.GetImageAsJpgAsync(quality:90);
        }

        private void img_Finish(object sender, FFImageLoading.Forms.CachedImageEvents.FinishEventArgs e)
        {
            // Clears the view model's loading flag once the image view reports that loading has
            // finished.
            ViewModel.LoadingOriginal = false;
        }
    }
}
