/*
 * Shows a prompt popup whose title, message, button text, callbacks and optional starting value go
 * into a PromptPopupViewModel passed to the base class. Each shorter constructor forwards to the
 * six-argument one, filling omitted values with null.
 */
using System;
using System.ComponentModel;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Popups.System
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class PromptPopup
  {
    /// <summary>
    /// Fills in fixed placeholder text with no callbacks or starting value, and is hidden from
    /// editor completion.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public PromptPopup() : this("popup title", "message content", "button text")
    {
    }

    #region Constructors...

    public PromptPopup(string title, string message, string buttonText) : this(title, message, buttonText, null)
    {
    }

    public PromptPopup(
      string title,
      string message,
      string buttonText,
      Action<string> onComplete
    ) : this(title, message, buttonText, onComplete, null, null)
    {
    }

    public PromptPopup(
      string title,
      string message,
      string buttonText,
      Action<string> onComplete,
      string presetedValue
    ) : this(title, message, buttonText, onComplete, null, presetedValue)
    {
    }
        
    public PromptPopup(
      string title,
      string message,
      string buttonText,
      Action<string> onComplete,
      Action onCancel,
      string presetedValue
    ) : base(new PromptPopupViewModel { ButtonText = buttonText, Title = title, Message = message, OnComplete = onComplete, OnCancel = onCancel, Value = presetedValue })
    {
      // Creates the prompt element that SetMaxLength and OnAppearing use.
      InitializeComponent();
    }

    #endregion

    internal void SetMaxLength(int maxLength)
    {
      prompt.MaxLength = maxLength;
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();
      // Focus goes to the prompt each time the popup appears, after the base handling has run.
      prompt.Focus();
    }
  }
}
