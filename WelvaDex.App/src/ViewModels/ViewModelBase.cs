/*
 * Base for the app's view models: it raises PropertyChanging and PropertyChanged through
 * SetProperty, caches commands in fields the caller owns, reads environment and beta flags from
 * Core.Application.Current, and wraps toasts and insights events. The busy helpers are static and
 * shared by every view model, because they work on the global popup stack and keep at most one
 * BusyPopup on it. A view is linked through AssignParent, after which ParentElement, and the typed
 * View of ViewModelBase<TView>, return it.
 */
using WelvaDex.App.Popups;
using WelvaDex.Core;
using WelvaDex.Core.Extensions;
using WelvaDex.Core.Insights;
using WelvaDex.Core.UI.Messaging;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Toast = WelvaDex.Core.UI.Messaging.Toast;

namespace WelvaDex.App.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        #region Fields
        public event Xamarin.Forms.PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        private object lockObject = new object();
        #endregion

        #region Properties
        public bool IsDebugMode => Core.Application.Current.IsDevelopmentMode;
        public bool IsPreprodMode => Core.Application.Current.IsPreprodMode;
        public bool IsProductionMode => Core.Application.Current.IsProductionMode;
        /// <summary>
        /// Development takes precedence over preproduction, and when neither flag is set the result
        /// is Production without IsProductionMode being consulted.
        /// </summary>
        public string EnvironmentModeName => IsDebugMode ? "Debug" : (IsPreprodMode ? "Preproduction" : "Production");

        public VisualElement ParentElement { get; private set; }

        /// <summary>
        /// Looked up on each read, so it follows the main page when the main page is replaced.
        /// </summary>
        public INavigation CurrentNavigation
            => Xamarin.Forms.Application.Current.MainPage.Navigation;
        #endregion

        public virtual void AssignParent(VisualElement element)
            => ParentElement = element;

        public virtual async Task InitViewModel() => await Task.FromResult(true);


        public virtual async Task UnInitViewModel() => await Task.FromResult(true);

        #region Busy
        public static async Task ShowBusy()
            => await ShowBusy(StringExtensions.InternationalizeString("PLEASE_WAIT"));

        /// <summary>
        /// If a busy popup is already on the stack, the call returns and that popup keeps its old
        /// message; use SetBusyMessage to change it. Pushing goes through the main page's
        /// navigation on the main thread.
        /// </summary>
        public static async Task ShowBusy(string message)
        {
            if (PopupNavigation.Instance.PopupStack.Any(x => x is BusyPopup))
                return;

            await Core.Application.Current.AppInstance.MainPage.Navigation.PushPopupOnMainThreadAsync(
                new BusyPopup(message));
        }

        /// <summary>
        /// Removes the first BusyPopup found and returns quietly when there is none, so it may be
        /// called when nothing is showing.
        /// </summary>
        public static async Task HideBusy()
        {
            if (!PopupNavigation.Instance.PopupStack.Any(x => x is BusyPopup))
                return;

            var busyPopup = PopupNavigation.Instance.PopupStack.FirstOrDefault(x => x is BusyPopup);
            if (busyPopup == null)
                return;
            await Core.Application.Current.AppInstance.MainPage.Navigation.PopPopupOnMainThreadAsync(busyPopup);
        }

        /// <summary>
        /// Updates the showing popup's text in place; with no popup on the stack the message is
        /// dropped, not kept for a later ShowBusy.
        /// </summary>
        public static void SetBusyMessage(string message)
        {
            if (!(PopupNavigation.Instance.PopupStack.FirstOrDefault(x => x is BusyPopup) is BusyPopup busyPopup))
                return;
            busyPopup.SetMessage(message);
        }
        #endregion

        #region Messages
        public void ShowError(string message)
            => Toast.Error(message);

        /// <summary>
        /// The overloads of ShowError and ShowInfo that take only a message and a duration pass a
        /// null title to Toast.
        /// </summary>
        public void ShowError(string message, TimeSpan timeSpan)
            => Toast.Error(null, message, timeSpan);

        public void ShowError(string title, string message)
            => Toast.Error(title, message);

        public void ShowError(string title, string message, TimeSpan timeSpan)
            => Toast.Error(title, message, timeSpan);

        public void ShowError(string title, string message, TimeSpan timeSpan, NotificationPostion position)
            => Toast.Error(title, message, timeSpan, position);

        public void ShowInfo(string message)
            => Toast.Info(message);

        public void ShowInfo(string message, TimeSpan timeSpan)
            => Toast.Info(null, message, timeSpan);

        public void ShowInfo(string title, string message)
            => Toast.Info(title, message);

        public void ShowInfo(string title, string message, TimeSpan timeSpan)
            => Toast.Info(title, message, timeSpan);

        public void ShowInfo(string title, string message, TimeSpan timeSpan, NotificationPostion position)
            => Toast.Info(title, message, timeSpan, position);

        #endregion

        #region BindingCommands

        /// <summary>
        /// True only when the application, session and user all exist and the user's beta flag is
        /// true; a null anywhere gives false.
        /// </summary>
        public bool IsBetaUpper
            => Core.Application.Current?.Session?.User?.IsEnrolledBetaProgram == true;

        /// <summary>
        /// Returns without any effect when the values are equal under
        /// EqualityComparer&lt;U&gt;.Default. Otherwise the order is onChanging with the incoming
        /// value, PropertyChanging, assignment, onChanged, then PropertyChanged, so onChanging runs
        /// before the field changes and onChanged after. Example: setting "a" over "a" raises
        /// nothing, while setting "b" over "a" raises each event once.
        /// </summary>
        protected virtual void SetProperty<U>(ref U backingStorage, U value, [CallerMemberName] string propertyName = null, Action onChanged = null, Action<U> onChanging = null)
        {
            if (EqualityComparer<U>.Default.Equals(backingStorage, value)) return;

            onChanging?.Invoke(value);
            OnPropertyChanging(propertyName);
            backingStorage = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Same as above, with the change callback given third.
        /// </summary>
        protected void SetProperty<U>(ref U backingStorage, U value, Action changeAction, [CallerMemberName] string propertyName = null)
            => SetProperty(ref backingStorage, value, propertyName, changeAction);

        /// <summary>
        /// Builds the command on first use and stores it in the caller's field, so later calls
        /// return that instance and ignore the action and canExecute they pass. The other overloads
        /// follow the same rule.
        /// </summary>
        protected virtual ICommand ReturnCommand(ref ICommand command, Action action, Func<bool> canExecute)
            => command ?? (command = new Command(action, canExecute));

        protected virtual ICommand ReturnCommand(ref ICommand command, Action action)
            => command ?? (command = new Command(action));

        protected virtual ICommand ReturnCommand<TParameter>(ref ICommand command, Action<TParameter> action, Func<TParameter, bool> canExecute)
            => command ?? (command = new Command<TParameter>(action, canExecute));

        protected virtual ICommand ReturnCommand<TParameter>(ref ICommand command, Action<TParameter> action)
            => command ?? (command = new Command<TParameter>(action));

        /// <summary>
        /// Passes the event's description text and the optional dictionary to the application's
        /// insights callback; nothing is sent when no callback is set.
        /// </summary>
        protected void InsightsEvents(ApplicationInsightsEvents eventEnum)
            => InsightsEvents(eventEnum, null);

        protected void InsightsEvents(ApplicationInsightsEvents eventEnum, Dictionary<string, string> dict)
        {
            Core.Application.Current.OnInsightsEvent?.Invoke(ApplicationInsightEventDescriptionAttribute.GetDescription(eventEnum), dict);
        }

        #endregion

        #region NotifyPropertyChanges
        public virtual void OnPropertyChanging(string propertyName)
            =>
                PropertyChanging?.Invoke(this, new Xamarin.Forms.PropertyChangingEventArgs(propertyName));

        public virtual void OnPropertyChanged(string propertyName)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Raises PropertyChanged once for each name, in the order given.
        /// </summary>
        protected void OnPropertyChanged(params string[] propertyNames)
        {
            foreach (var propertyName in propertyNames)
                OnPropertyChanged(propertyName);
        }
        #endregion
    }

    /// <summary>
    /// View is null before AssignParent is called or when the element is not a TView.
    /// </summary>
    public class ViewModelBase<TView> : ViewModelBase
        where TView : ContentPage
    {
        public TView View
            => ParentElement as TView;
    }
}
