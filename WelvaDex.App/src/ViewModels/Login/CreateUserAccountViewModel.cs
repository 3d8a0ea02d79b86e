/*
 * Backs the sign-up page: the bound properties hold the form values, and each change of Password
 * recomputes five rule flags on the main thread through checkPasswordRules and passwordMatchRegex.
 * NextCommand runs CreateAccountAsync. That method checks the first and last names, shows a busy
 * indicator and calls the user service to register. On success it pushes a popup that waits for
 * mail validation. Errors are shown through ShowError, and focus moves to the field the error
 * concerns. CancelCommand pops the page from the main page's navigation stack.
 */
using System;
using System.Windows.Input;
using WelvaDex.App.Popups;
using WelvaDex.App.Services;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.App.Views.Login;
using WelvaDex.Core.Exceptions.Auth;
using WelvaDex.Core.Translate;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Utils.Device;
using Xamarin.Forms;

namespace WelvaDex.App.ViewModels.Login
{
    /// <summary>
    /// Sign-up form that checks password rules live as the user types and registers the account
    /// after checking the names.
    /// </summary>
    public class CreateUserAccountViewModel : ViewModelBase<CreateUserAccount>
    {
        #region Attributes and properties

        string email;
        public string Email
        {
            get
            {
                return this.email;
            }
            set
            {
                SetProperty(ref email, value);
            }
        }

        string lastName;
        public string LastName
        {
            get
            {
                return this.lastName;
            }
            set
            {
                SetProperty(ref lastName, value);
            }
        }

        string firstName;
        public string FirstName
        {
            get
            {
                return this.firstName;
            }
            set
            {
                SetProperty(ref firstName, value);
            }
        }

        string password;
        public string Password
        {
            get
            {
                return this.password;
            }
            set
            {
                // Each assignment passes through SetProperty with a callback that queues
                // checkPasswordRules on the main thread, because that method sets the bound rule
                // flags the view displays.
                SetProperty(ref password, value, () =>
                {
                    // Cehck password rules on main thread.
                    ThreadManagerFactory.ExecuteOnMainThread(checkPasswordRules);
                });
            }
        }

        bool isPasswordFocused;
        public bool IsPasswordFocused
        {
            get
            {
                return this.isPasswordFocused;
            }
            set
            {
                SetProperty(ref isPasswordFocused, value);
            }
        }

        /// <summary>
        /// This flag and the four below are written only by checkPasswordRules. CreateAccountAsync
        /// does not read any of them, so a password that fails a rule is still sent to the server.
        /// </summary>
        bool isPasswordLengthOK;
        public bool IsPasswordLengthOK
        {
            get
            {
                return this.isPasswordLengthOK;
            }
            set
            {
                SetProperty(ref isPasswordLengthOK, value);
            }
        }

        bool isPasswordContainsUppercase;
        public bool IsPasswordContainsUppercase
        {
            get
            {
                return this.isPasswordContainsUppercase;
            }
            set
            {
                SetProperty(ref isPasswordContainsUppercase, value);
            }
        }

        bool isPasswordContainsNumbers;
        public bool IsPasswordContainsNumbers
        {
            get
            {
                return this.isPasswordContainsNumbers;
            }
            set
            {
                SetProperty(ref isPasswordContainsNumbers, value);
            }
        }

        bool isPasswordContainsLowercase;
        public bool IsPasswordContainsLowercase
        {
            get
            {
                return this.isPasswordContainsLowercase;
            }
            set
            {
                SetProperty(ref isPasswordContainsLowercase, value);
            }
        }

        bool isPasswordContainsNonAlpha;
        public bool IsPasswordContainsNonAlpha
        {
            get
            {
                return this.isPasswordContainsNonAlpha;
            }
            set
            {
                SetProperty(ref isPasswordContainsNonAlpha, value);
            }
        }

        #endregion

        #region Commands

        ICommand cancelCommand;
        /// <summary>
        /// The command is built on first access and cached in the field, so the view binds to the
        /// same instance each time.
        /// </summary>
        public ICommand CancelCommand => cancelCommand ?? (cancelCommand = new Command(async () =>
        {
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync();
        }));

        ICommand nextCommand;
        /// <summary>
        /// Cached the same way as CancelCommand; all form checks happen inside CreateAccountAsync,
        /// not in the command.
        /// </summary>
        public ICommand NextCommand => nextCommand ?? (nextCommand = new Command(async () =>
        {
            await CreateAccountAsync();
        }));
        #endregion

        #region Private methods
        /// <summary>
        /// A new regex is built on each call; a null Password would make IsMatch throw.
        /// </summary>
        bool passwordMatchRegex(string pattern)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(pattern);
            // IsMatch looks for a match anywhere in the string, so a single character satisfies
            // each class pattern. For "Abc!12", "[A-Z]" matches A, "[a-z]" matches b, "[0-9]"
            // matches 1 and "\W|_" matches !.
            return regex.IsMatch(Password);
        }

        void checkPasswordRules()
        {
            // Each flag is worked out on its own, for example "abc12" has length 5, so the length
            // check fails while lowercase and numbers pass.
            this.IsPasswordLengthOK = Password.Length >= 6;
            this.IsPasswordContainsNumbers = passwordMatchRegex("[0-9]");
            this.IsPasswordContainsUppercase = passwordMatchRegex("[A-Z]");
            this.IsPasswordContainsLowercase = passwordMatchRegex("[a-z]");
            // \W matches anything that is not a word character; underscore counts as a word
            // character, so it is added explicitly.
            this.IsPasswordContainsNonAlpha = passwordMatchRegex(@"\W|_");
        }
        #endregion
        /// <summary>
        /// The first name is checked before the last name, so with both blank only the first-name
        /// error appears and focus goes to that field. Each failed check returns before the busy
        /// indicator is shown, so those paths need no HideBusy.
        /// </summary>
        internal async System.Threading.Tasks.Task CreateAccountAsync()
        {
            // The email and password are not checked here; the server decides whether they are
            // acceptable.
            if (string.IsNullOrWhiteSpace(firstName))
            {
                ShowError("UNABLE_TO_CREATE_ACCOUNT".InternationalizeString(Area.login),
                           "FIRST_NAME_REQUIRED".InternationalizeString(Area.login));
                View.FocusToFirstName();
                return;
            }

            if (string.IsNullOrWhiteSpace(LastName))
            {
                ShowError("UNABLE_TO_CREATE_ACCOUNT".InternationalizeString(Area.login),
                           "LAST_NAME_REQUIRED".InternationalizeString(Area.login));

                View.FocusToLastName();
                return;
            }

            // From here each exit hides the indicator: the normal path once the service returns,
            // and each catch block on failure.
            await ShowBusy("CREATING_ACCOUNT".InternationalizeString(Area.login));

            IUserService service = Services.Factory.Instantiate<IUserService>();

            try
            {
                // The arguments go in the order email, first name, last name, password, and the
                // returned bool decides whether the validation popup opens.
                var result = await service.RegisterAccountAsync(Email,
                                                                FirstName,
                                                                LastName,
                                                                Password);

                // Hiding happens before the result is checked, so a true result and a false result
                // both leave the page idle.
                await HideBusy();

                // A false result shows nothing further; only a thrown AccountCreationException
                // shows an error.
                if (result)
                {
                    // Notify that account has been created and need be validated
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new WaitingForMailValidationPopup(this.Email, this.Password));
                }


            }
            catch (AccountCreationException creationException)
            {
                await HideBusy();
                // The server's own message is shown here, and the generic translated text is used
                // only when that message is null.
                ShowError("UNABLE_TO_CREATE_ACCOUNT".InternationalizeString(Area.login),
                          creationException.Message ?? "ERROR_OCCURED".InternationalizeString());

                // Focus goes to the password field when the server message mentions the password,
                // matched case-insensitively.
                if (creationException.Message.ToLower().Contains("password")) View.FocusToPassword();
            }
            catch (Exception)
            {
                await HideBusy();
                // Any other exception gets only the generic text; its details are not shown to the
                // user.
                ShowError("UNABLE_TO_CREATE_ACCOUNT".InternationalizeString(Area.login),
                          "ERROR_OCCURED".InternationalizeString());
            }
        }

    }
}
