/*
 * Hosts the walkthrough pages view bound to PagesViewModel, and picks a view for each page model:
 * either the capture page or a generic view.
 */
using WelvaDex.App.ViewModels.Walkthrough;
using WelvaDex.App.Views.Walkthrough.Pages;
using WelvaDex.Core.UI.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Walkthrough
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasePage : ViewModelBasePage<PagesViewModel>
    {
        public BasePage()
        {
            InitializeComponent();
        }
    }

    public class WalkthroughPageTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate _genericPageTemplate;
        private readonly DataTemplate _capturePageTemplate;

        /// <summary>
        /// Both templates are created once here, and the same instances are returned for every
        /// item.
        /// </summary>
        public WalkthroughPageTemplateSelector()
        {
            _genericPageTemplate = new DataTemplate(typeof(GenericView));
            _capturePageTemplate = new DataTemplate(typeof(CapturePage));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var model = item as ViewModels.Walkthrough.Pages.BasePageViewModel;

            // A model whose ViewType is CapturePage still gets the generic template when
            // IsGenericView is true.
            return (!model.IsGenericView && model.ViewType == typeof(CapturePage)) ? _capturePageTemplate : _genericPageTemplate;
        }
    }
}
