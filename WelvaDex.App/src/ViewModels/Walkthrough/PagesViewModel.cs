/*
 * Drives the walkthrough carousel: it holds the five page view models, tracks which page is
 * showing, and wires each page's button to advance Position by one. The capture step first
 * requires microphone permission and asks the user for it when it is not granted. The last step
 * marks the first launch as done and replaces the main page with sign-in or reconnect. The wiring
 * in the constructor has to come before any ClickCommand is read, since each command captures
 * OnClickButton when it is built.
 */
using WelvaDex.App.ViewModels.Walkthrough.Pages;
using WelvaDex.App.Views.Login;
using WelvaDex.Core;
using WelvaDex.Core.Translate;
using WelvaDex.Core.UI.Theme;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Screen = WelvaDex.App.Views.Walkthrough;


namespace WelvaDex.App.ViewModels.Walkthrough
{
    public class PagesViewModel : ViewModelBase
    {
        private int walkthroughPosition;
        /// <summary>
        /// Set while the capture step checks or requests permission, so taps made during that wait
        /// are ignored.
        /// </summary>
        private bool waitingForGrant = false;

        /// <summary>
        /// Index of the showing page, which matches that page's Position because the pages are
        /// listed in order from 0 to 4.
        /// </summary>
        public int Position
        {
            get => walkthroughPosition;
            set
            {
                SetProperty(ref walkthroughPosition, value);
            }
        }

        public Screen.WalkthroughPageTemplateSelector TemplateSelector { get; private set; }

        private ObservableCollection<BasePageViewModel> _pages;
        public ObservableCollection<BasePageViewModel> Pages
        {
            get
            {
                return _pages;
            }
            set
            {
                SetProperty(ref _pages, value);
            }
        }

        public PagesViewModel()
        {
            TemplateSelector = new Screen.WalkthroughPageTemplateSelector();

            Pages = new ObservableCollection<BasePageViewModel>
            {
                new WelcomePageViewModel(),
                new GroupCreationPageViewModel(),
                new ContactsPageViewModel(),
                new CapturePageViewModel(),
                new LetsStartViewModel()
            };

            Pages.ForEach(p =>
            {
                p.OnClickButton += async () =>
                {
                    // Capture step: on success, control falls through to the advance at the
                    // bottom; otherwise an alert is shown and the walkthrough stays on this page.
                    if (p.Position == 3)
                    {
                        if (waitingForGrant)
                            return;

                        waitingForGrant = true;
                        try
                        {
                            try
                            {
                                var permissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Microphone);
                                bool isGranted = permissionStatus == PermissionStatus.Granted;

                                // The user is asked only when permission is not already granted,
                                // and the request's status replaces the checked one only if the
                                // result has a microphone entry.
                                if (!isGranted)
                                {
                                    try
                                    {
                                        var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Microphone);
                                        if (results.ContainsKey(Permission.Microphone))
                                            permissionStatus = results[Permission.Microphone];
                                    }
                                    finally
                                    {
                                        // Cleared as soon as the request returns, before the alert
                                        // below, and cleared again by the outer finally.
                                        waitingForGrant = false;
                                    }

                                    if (permissionStatus != PermissionStatus.Granted)
                                    {
                                        // Needs ParentElement to be a walkthrough BasePage, set
                                        // through AssignParent.
                                        await ((ParentElement as Screen.BasePage).DisplayAlert("WLKTH_MICROPHONE_REQUIRED".InternationalizeString(Area.walkthrough), "WLKTH_MICROPHONE_REQUIRED_TEXT".InternationalizeString(Area.walkthrough), "OK"));
                                        return;
                                    }
                                }
                            }
                            catch
                            {
                                // Any exception while checking or requesting gives the same alert,
                                // and the walkthrough does not advance.
                                await ((ParentElement as Screen.BasePage).DisplayAlert("WLKTH_MICROPHONE_REQUIRED".InternationalizeString(Area.walkthrough), "WLKTH_MICROPHONE_REQUIRED_TEXT".InternationalizeString(Area.walkthrough), "OK"));
                                return;
                            }
                        }
                        finally
                        {
                            waitingForGrant = false;
                        }
                    }
                    // Last step: records that the first launch is over and picks the next root
                    // page. Every other step moves Position to the next index; for example, a
                    // click on page 3 once permission is granted sets Position to 4.
                    if (p.Position == 4)
                    {
                        Core.Application.Current.SetFirstLaunch();
                        Page mainPage;
                        // When the user cannot be reconnected, sign-in is shown inside a
                        // NavigationPage with the themed bar text color; otherwise the reconnect
                        // page becomes the root.
                        if (Core.Application.Current.CanReconnectUser == false)
                        {
                            var navigationPage = new NavigationPage(new SignIn());
                            navigationPage.BarTextColor = Colors.BarTextColor;
                            mainPage = navigationPage;
                        }
                        else
                            mainPage = new ReconnectUser();
                        ApplicationExtension.SetMainPage(Xamarin.Forms.Application.Current, mainPage);

                    }
                    else
                        Position = p.Position + 1;
                };
                return;
            });
        }

        /// <summary>
        /// Starts each page's InitViewModel from a background task, so every page loads its
        /// illustration.
        /// </summary>
        public override async Task InitViewModel()
        {
            await Task.Run(() =>
            {
                Pages.ForEach(async p =>
                {
                    await p.InitViewModel();
                });
                return;
            });
        }
    }
}
