/*
 * Backs a prompt popup that asks for one line of text, with bindable title, message, input value
 * and button text. The action command ignores blank input; otherwise it pops the popup and passes
 * the trimmed text to OnComplete. The cancel command pops the popup and then calls OnCancel.
 */
using WelvaDex.App.ViewModels;
using System;
using System.Windows.Input;
using WelvaDex.Core.Extensions;

namespace WelvaDex.App.Popups.System
{
    public class PromptPopupViewModel : ViewModelBase
    {
        string title = "popup title";
        string message = "message content";

        string inputValue = null;

        string buttonText = "OK";
        internal Action<string> OnComplete;
        internal Action OnCancel;

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public string Message
        {
            get => message;
            set => SetProperty(ref message, value);
        }



        public string Value
        {
            get => inputValue;
            set => SetProperty(ref inputValue, value);
        }

        public string ButtonText
        {
            get => buttonText;
            set => SetProperty(ref buttonText, value);
        }


        ICommand actionCommand;
        bool clicking;
        /// <summary>
        /// The can-execute check reads clicking, which is true only while validAction runs.
        /// </summary>
        public ICommand ActionCommand => ReturnCommand(ref actionCommand, validAction, () => !clicking);

        ICommand cancelCommand;
        public ICommand CancelCommand => ReturnCommand(ref cancelCommand, cancelAction);

        void validAction()
        {
            clicking = true;
            try
            {
                // Whitespace-only input such as "  " leaves the popup open and calls nothing,
                // while " abc " reaches OnComplete as "abc".
                if (string.IsNullOrWhiteSpace(Value))
                {
                    return;
                }
                CurrentNavigation.PopPopupOnMainThreadAsync();
                OnComplete?.Invoke(Value.Trim());
            }
            finally
            {
                // Runs on the early return and if OnComplete throws, so the command is re-enabled.
                clicking = false;
            }
        }

        void cancelAction()
        {
            CurrentNavigation.PopPopupOnMainThreadAsync();
            OnCancel?.Invoke();
        }
    }
}
