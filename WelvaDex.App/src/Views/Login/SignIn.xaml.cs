/*
 * Sign-in page code-behind that wires entry completion to the view model's sign-in command and
 * keyboard visibility to its HideExternal flag.
 */
using WelvaDex.App.ViewModels;
using WelvaDex.App.ViewModels.Login;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignIn : ViewModelBasePage<SignInViewModel>
    {
        public SignIn()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            // Completing either field runs the same sign-in command with a null parameter.
            emailField.Completed += (sender, e) => ViewModel.SignInCommand.Execute(null);
            passwordField.Completed += (sender, e) => ViewModel.SignInCommand.Execute(null);

            // HideExternal follows the keyboard: true when it is shown, false when it is hidden.
            keyboardMask.OnShowKeyboard = () => ViewModel.HideExternal = true;
            keyboardMask.OnHideKeyboard = () => ViewModel.HideExternal = false;
        }

        internal void SetFocusToPassword()
        {
            passwordField.Focus();
        }

        internal void SetFocusToEmail()
        {
            emailField.Focus();
        }
    }
}
