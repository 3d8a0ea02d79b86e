using System.Collections.Generic;
using System.Windows.Input;
using NControl.Abstractions;
using NGraphics;
using Xamarin.Forms;
using Point = NGraphics.Point;

namespace WelvaDex.Core.UI.Controls
{
    /// <summary>
    /// Clase que permite generar controles personalizados con fondos degradados y que ademįs son clickables
    /// </summary>
    public abstract class TappeableNControlView : NControlView
    {
        /// <summary>
        /// Bindable tap command property
        /// </summary>
        public static BindableProperty TapCommandProperty = BindableProperty.Create(
            nameof(TapCommand),
            typeof(ICommand),
            typeof(TappeableNControlView), null, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                var control = bindable as TappeableNControlView;
                control.TapCommand = (ICommand)newValue;
            });

        /// <summary>
        /// Gets or sets tap command
        /// </summary>
        public ICommand TapCommand
        {
            get { return (ICommand)GetValue(TapCommandProperty); }
            set
            {
                // Skips SetValue when the same command is assigned again; this also ends the
                // re-entry from the property-changed callback.
                if (value == this.TapCommand)
                {
                    return;
                }

                SetValue(TapCommandProperty, value);
            }
        }

        /// <summary>
        /// Touches began override
        /// </summary>
        /// <param name="points">Action points</param>
        /// <returns>True if all goes ok</returns>
        public override bool TouchesBegan(IEnumerable<Point> points)
        {
            // Returns true whatever the base returns, so this control claims the touch and
            // receives the later ended or cancelled call.
            base.TouchesBegan(points);
            return true;
        }

        /// <summary>
        /// Touches cancelled override
        /// </summary>
        /// <param name="points">Action points</param>
        /// <returns>True if all goes ok</returns>
        public override bool TouchesCancelled(IEnumerable<Point> points)
        {
            base.TouchesCancelled(points);
            return true;
        }

        /// <summary>
        /// Touches ended override
        /// </summary>
        /// <param name="points">Action points</param>
        /// <returns>True if all goes ok</returns>
        public override bool TouchesEnded(IEnumerable<Point> points)
        {
            // With no command the touch falls back to the base handling and its result.
            if (TapCommand == null)
            {
                return base.TouchesEnded(points);
            }

            // The command is always called with a null parameter, so CanExecute and Execute must
            // accept null.
            if (TapCommand.CanExecute(null))
            {
                TapCommand.Execute(null);
            }

            // Reports the touch as handled even when CanExecute is false.
            return true;
        }
    }
}
