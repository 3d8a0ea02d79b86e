/*
 * Wraps one email address in the invitation address list. Its delete command sends the address
 * under the "invite.deleteMailAddress" message key, so whatever handles that message can remove
 * it; the entry holds no reference to the list.
 */
using WelvaDex.App.Services;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.Core.UI.Messaging;
using WelvaDex.Core.Utils;
using WelvaDex.Data.Models;
using Refractored.XamForms.PullToRefresh;
using System.Windows.Input;
using Xamarin.Forms;

namespace WelvaDex.App.ViewModels.Invitations
{
  public class EmailEntryViewModel : ViewModelBase
  {
    private string email;
    public string Email
    {
      get => email;
      set => SetProperty(ref email, value);
    }

    private ICommand deleteCommand;
    /// <summary>
    /// Created on first read and cached, so every binding gets the same command instance.
    /// </summary>
    public ICommand DeleteCommand => deleteCommand ?? (deleteCommand = new Command(() =>
    {
      MessagingServiceFactory.Current.SendMessage<string>("invite.deleteMailAddress", Email);
    }));

    public EmailEntryViewModel()
    {
    }
  }
}
