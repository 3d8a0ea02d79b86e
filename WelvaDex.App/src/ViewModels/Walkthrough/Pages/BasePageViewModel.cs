/*
 * Base for the walkthrough pages: each subclass supplies a resource name, localized texts, a
 * position and a view type, and the base loads the illustration and exposes a click command.
 * ExtensionForTranslateWithEmoji supplies the localized strings.
 */
using WelvaDex.App.Views.Walkthrough.Pages;
using WelvaDex.App.ViewModels.Walkthrough.Pages;
using WelvaDex.Core.Translate;
using WelvaDex.Core.UI;
using WelvaDex.Core.Extensions;
using System;
using System.Text;
using System.Windows.Input;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelvaDex.App.ViewModels.Walkthrough.Pages
{
    public class BasePageViewModel : ViewModelBase
    {
        private ICommand clickCommand;

        /// <summary>
        /// There is no default value, so a page that does not override it reports 0.
        /// </summary>
        public virtual int Position { get; }

        public virtual string ResourceName { get; } = string.Empty;

        public virtual string Title { get; } = "Title";

        public virtual string FirstPhrase { get; } = "First phrase";

        public virtual string LastPhrase { get; } = "Last phrase";

        public virtual string ButtonTitle { get; } = "WLKTH_NEXT_BTN".InternationalizeStringWithEmoji();

        public virtual bool IsGenericView { get; } = true;

        public virtual Type ViewType { get; } = typeof(GenericView);

        public Action OnClickButton { get; set; } = () => { return; };

        /// <summary>
        /// The command wraps whichever delegate OnClickButton holds when it is first read, so
        /// handlers must be attached before a binding reads ClickCommand.
        /// </summary>
        public ICommand ClickCommand => clickCommand ?? (clickCommand = new Command(OnClickButton));

        private ImageSource img;
        public ImageSource Illustration
        {
            get
            {
                return img;
            }
            set { SetProperty(ref img, value); }
        }

        /// <summary>
        /// Loads the picture named by ResourceName and assigns it to Illustration, which notifies
        /// the bound image.
        /// </summary>
        public override async Task InitViewModel()
        {

           Illustration = await ImageSourceExtensions.FromResourceAsync(typeof(IPlatformProvider), ResourceName);

        }

    }

    public static class ExtensionForTranslateWithEmoji
    {
        public static string InternationalizeStringWithEmoji(this String translate)
        {
            // Looks the key up in the walkthrough area, then encodes the text as UTF-16, converts
            // those bytes to UTF-8 and decodes them as UTF-8.
            var preByteText = translate.InternationalizeString(Area.walkthrough);
            return Encoding.UTF8.GetString(Encoding.Convert(Encoding.Unicode, Encoding.UTF8, Encoding.Unicode.GetBytes(preByteText)));
        }
    }
}
