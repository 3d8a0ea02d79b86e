/*
 * Drives a two-step sign-in screen. The first submit checks whether the lowercased email is
 * registered and either reveals the password field or opens account creation; the second submit
 * authenticates with the password. Google and Facebook sign-in go through a lazily created
 * SignInManager, whose callback authenticates with a retrieved token. Successful sign-ins end in
 * GotoTimeline, which validates the group and topic remembered in LastRun and either opens them or
 * falls back to the group selector. The visibility and disabled flags are the shared state that
 * the command guards read.
 */
using WelvaDex.App.Messaging.Group;
using WelvaDex.App.Popups.Login;
using WelvaDex.App.Services;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.App.ViewModels.Popups;
using WelvaDex.App.Views.Group;
using WelvaDex.App.Views.Login;
using WelvaDex.App.Views.Menu;
using static WelvaDex.Core.Application;
using WelvaDex.Core.Exceptions.Auth;
using WelvaDex.Core.Extensions;
using WelvaDex.Core.Push;
using WelvaDex.Core.Translate;
using WelvaDex.Core.UI.Messaging;
using WelvaDex.Core.Utils.Auth;
using WelvaDex.Core.Utils.Helpers;
using WelvaDex.Data.Models.Auth;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace WelvaDex.App.ViewModels.Login
{
  public class SignInViewModel : ViewModelBase<SignIn>
  {
    private Core.Utils.Auth.SignInManager signInManager;
    /// <summary>
    /// Created on first use and reused by the Google and Facebook flows and by the logout calls on
    /// failure.
    /// </summary>
    private SignInManager SignInManager => signInManager ?? (signInManager = new Core.Utils.Auth.SignInManager());

    public SignInViewModel()
    {
      // Prefills the email from the last run; the Email setter lowercases it, and a missing
      // LastRun leaves it null.
      Email = Core.Application.Current.LastRun?.LastEmail;
    }

    private string email;
    private bool hideExternal;
    private bool isSignInDisabled;
    private bool isEmailVisible = true;
    private bool isEmailDisabled;
    private bool isPasswordVisible;
    private bool isPasswordDisabled;
    private bool isRegistered;
    private string password;
    private string displayName;
    /// <summary>
    /// Starts on the combined sign-in/sign-up label, which the email step swaps for a sign-in or
    /// sign-up label once registration is known.
    /// </summary>
    private string buttonText = "LOGIN_SIGNIN_SIGNUP_BUTTON".InternationalizeString(Area.none);
    private ImageSource avatar;

    public string Email
    {
      get => email;
      // Stored lowercased, so every later lookup and the LastEmail comparison use that form; null
      // stays null.
      set => SetProperty(ref email, value?.ToLower());
    }

    public bool HideExternal
    {
      get => hideExternal;
      set => SetProperty(ref hideExternal, value);
    }

    public bool IsSignInDisabled
    {
      get => isSignInDisabled;
      set => SetProperty(ref isSignInDisabled, value);
    }

    public bool IsEmailVisible
    {
      get => isEmailVisible;
      set => SetProperty(ref isEmailVisible, value);
    }

    public bool IsEmailDisabled
    {
      get => isEmailDisabled;
      set => SetProperty(ref isEmailDisabled, value);
    }

    public bool IsPasswordVisible
    {
      get => isPasswordVisible;
      set => SetProperty(ref isPasswordVisible, value);
    }

    public bool IsPasswordDisabled
    {
      get => isPasswordDisabled;
      set => SetProperty(ref isPasswordDisabled, value);
    }

    public bool IsRegistered
    {
      get => isRegistered;
      set => SetProperty(ref isRegistered, value);
    }

    public string Password
    {
      get => password;
      set => SetProperty(ref password, value);
    }

    public string DisplayName
    {
      get => displayName;
      set => SetProperty(ref displayName, value);
    }

    public string ButtonText
    {
      get => buttonText;
      set => SetProperty(ref buttonText, value);
    }

    public ImageSource Avatar
    {
      get => avatar;
      set => SetProperty(ref avatar, value);
    }

    private ICommand signInCommand;
    /// <summary>
    /// Enabled only while no sign-in is running; each sign-in action sets IsSignInDisabled for its
    /// duration.
    /// </summary>
    public ICommand SignInCommand => signInCommand ?? (signInCommand = new Command(async () => await SignInAction(), () =>
    {
      return !IsSignInDisabled;
    }));

    private ICommand notMeCommand;
    /// <summary>
    /// Blocked while a password check is running, since that check sets IsPasswordDisabled.
    /// </summary>
    public ICommand NotMeCommand => notMeCommand ?? (notMeCommand = new Command(NotMeAction, () =>
    {
      return !IsPasswordDisabled;
    }));

    private ICommand googleSignInCommand;
    public ICommand GoogleSignInCommand => googleSignInCommand ?? (googleSignInCommand = new Command(GoogleSignInAction, () =>
    {
      return !IsSignInDisabled;
    }));

    private ICommand facebookSignInCommand;
    public ICommand FacebookSignInCommand => facebookSignInCommand ?? (facebookSignInCommand = new Command(FacebookSignInAction, () =>
    {
      return !IsSignInDisabled;
    }));

    #region Commands

    /// <summary>
    /// Returns the screen to the email step. It clears both inputs and the fetched display name,
    /// shows the email field, hides the password field, restores the external buttons and the
    /// combined label, then focuses the email entry.
    /// </summary>
    private void NotMeAction()
    {
      Password = string.Empty;
      Email = string.Empty;
      IsPasswordVisible = false;
      IsEmailVisible = true;
      IsRegistered = false;
      HideExternal = false;
      IsEmailDisabled = false;
      DisplayName = string.Empty;
      ButtonText = "LOGIN_SIGNIN_SIGNUP_BUTTON".InternationalizeString(Area.none);
      ((SignIn)ParentElement).SetFocusToEmail();
    }

    private async Task SignInAction()
    {
      // Set before any check and cleared in the outer finally, so every early return also
      // re-enables sign-in.
      IsSignInDisabled = true;

      try
      {
        // A blank email does nothing, with no error shown.
        if (string.IsNullOrWhiteSpace(Email))
        {
          return;
        }
        else
        {
          if (!EmailValidator.IsValid(Email))
          {
            ShowError(message: "BAD_EMAIL_FORMAT".InternationalizeString(Area.none), timeSpan: TimeSpan.FromSeconds(5));
            ((SignIn)ParentElement).SetFocusToEmail();
            return;
          }
        }

        // A visible password field means the email step already succeeded, so this submit is the
        // password step.
        if (IsPasswordVisible)
        {
          IsPasswordDisabled = true;
          try
          {
            await Factory.Instantiate<IUserService>().AuthenticateUserAsync(Email, Password);
            // Clears any stored external provider, since this session signed in with a password.
            Core.Application.Current.LastRun.UnsetCurrentSignInProvider();
            await GotoTimeline();
            return;
          }
          catch (InvalidCredentialsException)
          {
            ShowError("ACCESS_DENIED".InternationalizeString(Area.none), "BAD_CREDENTIALS".InternationalizeString(Area.none), TimeSpan.FromSeconds(3));
          }
          catch (Exception ex)
          {
            ShowError("SERVER_ERROR".InternationalizeString(), "ERROR_OCCURED".InternationalizeString(), TimeSpan.FromSeconds(3));

            Core.Application.Current.PropagateException(ex);
          }

          // Reached only after a failed attempt: the password is wiped and the field is re-enabled
          // for another try.
          Password = string.Empty;
          IsPasswordDisabled = false;
          ((SignIn)ParentElement).SetFocusToPassword();
        }
        else
        {
          // Email step: the field stays locked while the registration status is fetched and is
          // unlocked in the finally whatever the outcome.
          IsEmailDisabled = true;
          try
          {
            // Besides returning, this can throw the two typed exceptions handled below.
            bool exists = await CheckUserRegistered();
            if (exists)
            {
              IsPasswordVisible = true;
              IsEmailVisible = false;
              IsRegistered = true;
              ButtonText = "LOGIN_SIGNIN_BUTTON".InternationalizeString(Area.none);
              ((SignIn)ParentElement).SetFocusToPassword();
            }
            else
            {
              ButtonText = "LOGIN_SIGNUP_BUTTON".InternationalizeString(Area.none);
              await DisplayRegistration();
            }
          }
          catch (EmailNotValidatedException)
          {
            await CurrentNavigation.PushPopupOnMainThreadAsync(new NotValidatedEmailPopup(Email));
          }
          catch (UserAlreadyExistWithAnotherProviderException ex)
          {
            await CurrentNavigation.PushPopupOnMainThreadAsync(new SwitchToProviderPopup(new MustUseExternalProviderViewModel() { Email = Email, ExternalProvider = ex.Provider }));
            // Clears the email so the screen does not keep an address that must use an external
            // provider.
            Email = string.Empty;
          }
          catch (Exception ex)
          {
            ShowError("SERVER_ERROR".InternationalizeString(), "ERROR_OCCURED".InternationalizeString(), TimeSpan.FromSeconds(3));

            Core.Application.Current.PropagateException(ex);
          }
          finally
          {
            IsEmailDisabled = false;
          }
        }
      }
      finally
      {
        IsSignInDisabled = false;
      }
    }

    private async Task DisplayRegistration()
    {
      // MainPage must be a NavigationPage here, because the as-cast yields null otherwise.
      await (Application.Current.MainPage as NavigationPage).PushAsync(new CreateUserAccount(Email));
    }

    private async Task GotoTimeline()
    {
      // History is cleared only when a different, non-blank email was used on the last run.
      if (!string.IsNullOrWhiteSpace(Core.Application.Current.LastRun.LastEmail) && Core.Application.Current.LastRun.LastEmail != Email)
      {
        Core.Application.Current.ClearHistory();
      }

      await Notification.CurrentManager.RegisterAsync();

      long groupId = Core.Application.Current.LastRun.GroupId;
      long topicId = Core.Application.Current.LastRun.TopicId;

      // With no remembered group, the topic is reset too and the user picks a group.
      if (groupId == 0)
      {
        Core.Application.Current.LastRun.TopicId = 0;
        await HideBusy();
        OpenGroupSelector();
        return;
      }

      IGroupService svc = (IGroupService)Factory.Instantiate<IGroupService>();

      // Checks the remembered ids against the service. A missing group drops both ids, and a topic
      // not in the group is replaced by the group's first topic, or 0 if it has none. Example:
      // GroupId 5, TopicId 9, topic 9 gone, first topic 3 gives group 5, topic 3.
      try
      {
        if (!await svc.IsGroupExists(groupId))
        {
          groupId = 0;
          topicId = 0;
        }
        else
        {
          if (topicId > 0)
          {
            if (!await svc.IsTopicExistsInGroup(groupId, topicId))
            {
              topicId = (await svc.GetFirstTopic(groupId))?.Id ?? 0;
            }
          }
        }
      }
      catch (Exception)
      {
        // Any failure while checking is treated as having no usable group.
        groupId = 0;
        topicId = 0;
      }

      await HideBusy();

      // Only groupId decides this branch, so a valid group with topic 0 still opens the group.
      if ((groupId == 0 && topicId == 0) || groupId == 0)
      {
        Core.Session.Current.ResetGroupAndTopic();
        OpenGroupSelector();
      }
      else
      {
        // Loads the group, topic and current membership into the session, then shows the left menu
        // page.
        Core.Session.Current.SwitchToGroup(await svc.GetGroup(groupId), await Factory.Instantiate<ITopicService>().GetTopic(topicId), await svc.GetCurrentGroupUser(groupId));
        LeftMenuMasterDetailPage.Display();
      }
    }

    private void OpenGroupSelector()
    {
      // Replaces the main page; choosing a group there does not open topic details afterwards.
      Application.Current.SetMainPage(new GroupSelectorPage(new OpenGroupSelectorOptions { OpenTopicDetailsAfterChangeGroup = false }));
    }

    private async Task<bool> CheckUserRegistered()
    {
      var res = await Factory.UserService.GetRegistrationStatusAsync(Email);

      if (res.IsRegistered)
      {
        // An account registered through Facebook or Google must use that provider, so this throws
        // instead of offering a password.
        if (res.ProviderKind.HasValue && new[] { SignInProvider.Facebook, SignInProvider.Google }.Any(b => res.ProviderKind.Value == b))
        {
          throw new UserAlreadyExistWithAnotherProviderException(res.ProviderKind.Value);
        }

        // Only checked for registered accounts; an unconfirmed address throws, and SignInAction
        // then shows the validation popup.
        if (!await Factory.UserService.IsMailConfirmedAsync(Email))
        {
          throw new EmailNotValidatedException();
        }

        DisplayName = res.DisplayName;
        // Fetches the avatar for the name and email that the password step displays.
        byte[] avatarData = await Factory.Instantiate<IAvatarService>().GetAvatar(res.DisplayName, Email);
        Avatar = ImageSource.FromStream(() => new MemoryStream(avatarData));
      }

      // Returns false for unknown emails, leaving DisplayName and Avatar untouched.
      return res.IsRegistered;
    }

    private void GoogleSignInAction()
    {
      // Login takes a completion callback, so the flag is reset as soon as Login returns, whether
      // or not the callback has run.
      IsSignInDisabled = true;
      try
      {
        SignInManager.Login(SignInProvider.Google, async (usr, state, msg) =>
        {
          await OnSignInComplete(usr, state, msg);
        });
      }
      catch (Exception ex)
      {
        ex.ToString();
      }
      finally
      {
        IsSignInDisabled = false;
      }
    }

    private void FacebookSignInAction()
    {
      // Same pattern as the Google flow, with Facebook as the provider.
      IsSignInDisabled = true;
      try
      {
        SignInManager.Login(SignInProvider.Facebook, async (usr, state, msg) =>
        {
          await OnSignInComplete(usr, state, msg);
        });
      }
      catch (Exception ex)
      {
        ex.ToString();
      }
      finally
      {
        IsSignInDisabled = false;
      }
    }

    private async Task OnSignInComplete(ExternalUser user, State state, string message)
    {
      // Only Failed and Completed are handled, and any other state does nothing. When the user is
      // null on failure, the message names a generic external provider.
      if (state == State.Failed)
      {
        ShowError($"Unable to connect with {(user?.Provider.ToString() ?? "External provider")}", message);
      }
      else if (state == State.Completed)
      {
        try
        {
          // Shows the provider's email on screen before the token exchange starts.
          Email = user.Email;
          await ShowBusy();
          string authToken = await SignInManager.RetreiveAuthTokenAsync(user.Provider, user.Email);
          // After ConfigureAwait(false), the remaining steps are not guaranteed to resume on the
          // calling context.
          await Factory.UserService.AuthenticateUserFromExternalProviderAsync(authToken, user.Provider).ConfigureAwait(false);
          await Factory.UpperService.InitializeAccount().ConfigureAwait(false);
          await GotoTimeline();
          // The provider is remembered only after the timeline opened without throwing.
          Core.Application.Current.LastRun.SetCurrentUserSignInProvider(user.Provider, user.Email);
        }
        catch (UserAlreadyExistWithAnotherProviderException ex)
        {
          // Each failure signs out of the provider and hides the busy indicator before informing
          // the user.
          SignInManager.Logout(user.Provider);
          await HideBusy();

          await CurrentNavigation.PushPopupOnMainThreadAsync(new SwitchToProviderPopup(new MustUseExternalProviderViewModel { Email = user.Email, ExternalProvider = ex.Provider }));
        }
        catch (Exception)
        {
          SignInManager.Logout(user.Provider);
          await HideBusy();
          ShowError($"An error occurred during your connection with {user.Provider} authentication.");
        }
      }
    }

    #endregion
  }
}
