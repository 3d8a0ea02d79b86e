/*
 * Represents one phone contact in a selectable invitation list, holding its display name, email,
 * avatar and selection flag. Tapping runs SelectCommand, which flips Selected and then reports the
 * new value through the optional OnSelect callback, so a parent can track which contacts are
 * chosen. When the contact has no picture bytes, the avatar is generated from the display name.
 */
using WelvaDex.App.Services;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.Core.Translate;
using WelvaDex.Core.UI.Messaging;
using WelvaDex.Core.UI.Utils;
using WelvaDex.Core.Utils;
using WelvaDex.Data.Models;
using Refractored.XamForms.PullToRefresh;
using System;
using System.IO;
using System.Windows.Input;
using Xamarin.Forms;

namespace WelvaDex.App.ViewModels.Invitations
{
  public class SelectablePhoneContactViewModel : ViewModelBase
  {
    private string displayName;
    public string DisplayName
    {
      get => displayName;
      set => SetProperty(ref displayName, value);
    }

    private string email;
    public string Email
    {
      get => email;
      set => SetProperty(ref email, value);
    }

    private bool selected;
    public bool Selected
    {
      get => selected;
      set => SetProperty(ref selected, value);
    }

    public Action<bool> OnSelect { get; set; }

    private ICommand selectCommand;
    public ICommand SelectCommand => selectCommand ?? (selectCommand = new Command(() =>
    {
      Selected = !Selected;
      OnSelect?.Invoke(Selected);
    }));

    private ImageSource avatar;
    public ImageSource Avatar
    {
      get => avatar;
      set => SetProperty(ref avatar, value);
    }

    /// <summary>
    /// Joins the names with one space, so an empty last name leaves a trailing space; for example
    /// "Ann" and "" give "Ann ".
    /// </summary>
    public SelectablePhoneContactViewModel(string firstName, string lastName, string email, byte[] imageBytes)
      : this($"{firstName} {lastName}", email, imageBytes)
    {
    }

    public SelectablePhoneContactViewModel(string displayName, string email, byte[] imageBytes)
    {
      DisplayName = displayName;
      Email = email;
      // The lambda runs only when the image is read. An empty array selects a 200 by 200 generated
      // avatar, and imageBytes must be non-null because its Length is read.
      Avatar = ImageSource.FromStream(() => new MemoryStream(imageBytes.Length > 0 ? imageBytes : GenericAvatarGenerator.Generate(displayName, 200, 200)));
    }
  }
}
