// Stand-in for package Refractored.XamForms.PullToRefresh: a layout whose content can be pulled down to refresh.
using System.Windows.Input;
using Xamarin.Forms;

namespace Refractored.XamForms.PullToRefresh
{
    public class PullToRefreshLayout : ContentView
    {
        public static readonly BindableProperty IsPullToRefreshEnabledProperty =
            BindableProperty.Create(nameof(IsPullToRefreshEnabled), typeof(bool), typeof(PullToRefreshLayout), true);

        public static readonly BindableProperty IsRefreshingProperty =
            BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(PullToRefreshLayout), false, BindingMode.TwoWay);

        public static readonly BindableProperty RefreshCommandProperty =
            BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(PullToRefreshLayout));

        public bool IsPullToRefreshEnabled
        {
            get => (bool)GetValue(IsPullToRefreshEnabledProperty);
            set => SetValue(IsPullToRefreshEnabledProperty, value);
        }

        /// <summary>
        /// Whether the refresh indicator shows; the refresh's owner sets it back to false.
        /// </summary>
        public bool IsRefreshing
        {
            get => (bool)GetValue(IsRefreshingProperty);
            set => SetValue(IsRefreshingProperty, value);
        }

        public ICommand RefreshCommand
        {
            get => (ICommand)GetValue(RefreshCommandProperty);
            set => SetValue(RefreshCommandProperty, value);
        }

        /// <summary>
        /// Called by the host when the content is pulled down: runs RefreshCommand when pulling is
        /// enabled, no refresh is showing and the command can execute. True if it ran.
        /// </summary>
        public bool SendRefresh()
        {
            var command = RefreshCommand;
            if (!IsPullToRefreshEnabled || IsRefreshing || command == null || !command.CanExecute(null))
                return false;

            command.Execute(null);
            return true;
        }
    }
}
