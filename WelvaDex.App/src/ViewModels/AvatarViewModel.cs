/*
 * Holds a display name and a picture, each raising change notifications through SetProperty.
 */
namespace WelvaDex.App.ViewModels
{
    /// <summary>
    /// Gives the avatar converter Picture and DisplayName by nameof, so renames stay in step.
    /// </summary>
    [Converters.AvatarConverter(nameof(Picture), nameof(DisplayName))]
    public class AvatarViewModel : ViewModelBase
    {
        private string displayName;

        public string DisplayName
        {
            get => displayName;
            set => SetProperty(ref displayName, value);
        }


        private MediaViewModel picture;

        public MediaViewModel Picture
        {
            get => picture;
            set => SetProperty(ref picture, value);
        }
    }
}
