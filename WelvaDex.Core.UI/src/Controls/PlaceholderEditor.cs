/*
 * Extends the Xamarin.Forms Editor with bindable properties for a text color, an accessory-view
 * flag and three commands, and turns the editor's own Focused, Unfocused and Completed events into
 * calls of those commands. The constructor subscribes the handlers once. Each handler reads its
 * command property when the event fires and calls CanExecute before Execute, so a command that is
 * unset or declines is skipped. The two non-command properties are exposed for binding and default
 * to black and true.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace WelvaDex.Core.UI.Controls
{
    public class PlaceholderEditor : Editor
    {
        /// <summary>
        /// The change callback writes the new value back through the NormalTextColor setter, which
        /// only calls SetValue again with that same value.
        /// </summary>
        public static BindableProperty NormalTextColorProperty = BindableProperty.Create(
            propertyName: "NormalTextColor",
            returnType: typeof(Color),
            declaringType: typeof(PlaceholderEditor),
            defaultValue: Color.Black,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (PlaceholderEditor)bindable;
                control.NormalTextColor = (Color)newValue;
            });
        /// <summary>
        /// Defaults to true, so ShowInputAccesoryView is on unless a binding or a caller sets it to
        /// false.
        /// </summary>
        public static BindableProperty ShowInputAccesoryViewProperty = BindableProperty.Create(
            propertyName: "ShowInputAccesoryView",
            returnType: typeof(bool),
            declaringType: typeof(PlaceholderEditor),
            defaultValue: true,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (PlaceholderEditor)bindable;
                control.ShowInputAccesoryView = (bool)newValue;
            });
        /// <summary>
        /// Command run with the FocusEventArgs as its parameter when the editor gains focus; the
        /// default of null means nothing runs.
        /// </summary>
        public static BindableProperty OnFocusCommandProperty = BindableProperty.Create(
            propertyName: "OnFocusCommand",
            returnType: typeof(ICommand),
            declaringType: typeof(PlaceholderEditor),
            defaultValue: default(ICommand),
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (PlaceholderEditor)bindable;
                control.OnFocusCommand = (ICommand)newValue;
            });
        /// <summary>
        /// Counterpart of OnFocusCommand for losing focus, also passed the FocusEventArgs.
        /// </summary>
        public static BindableProperty OnBlurCommandProperty = BindableProperty.Create(
            propertyName: "OnBlurCommand",
            returnType: typeof(ICommand),
            declaringType: typeof(PlaceholderEditor),
            defaultValue: default(ICommand),
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (PlaceholderEditor)bindable;
                control.OnBlurCommand = (ICommand)newValue;
            });
        /// <summary>
        /// Run with a null parameter when the editor raises Completed; CanExecute is also asked
        /// with null.
        /// </summary>
        public static BindableProperty CompleteEditCommandProperty = BindableProperty.Create(
            propertyName: "CompleteEditCommand",
            returnType: typeof(ICommand),
            declaringType: typeof(PlaceholderEditor),
            defaultValue: default(ICommand),
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (PlaceholderEditor)bindable;
                control.CompleteEditCommand = (ICommand)newValue;
            });

        public Color NormalTextColor
        {
            get { return (Color)GetValue(NormalTextColorProperty); }
            set { SetValue(NormalTextColorProperty, value); }
        }
        public bool ShowInputAccesoryView
        {
            get { return (bool)GetValue(ShowInputAccesoryViewProperty); }
            set { SetValue(ShowInputAccesoryViewProperty, value); }
        }
        public ICommand OnFocusCommand
        {
            get { return (ICommand)GetValue(OnFocusCommandProperty); }
            set { SetValue(OnFocusCommandProperty, value); }
        }
        public ICommand OnBlurCommand
        {
            get { return (ICommand)GetValue(OnBlurCommandProperty); }
            set { SetValue(OnBlurCommandProperty, value); }
        }
        public ICommand CompleteEditCommand
        {
            get { return (ICommand)GetValue(CompleteEditCommandProperty); }
            set { SetValue(CompleteEditCommandProperty, value); }
        }
        /// <summary>
        /// The handlers read the command properties at event time, so commands bound after
        /// construction still take effect.
        /// </summary>
        public PlaceholderEditor()
        {
            Focused += PlaceholderEditor_Focused;
            Unfocused += PlaceholderEditor_Unfocused;
            Completed += PlaceholderEditor_Completed;
        }

        private void PlaceholderEditor_Completed(object sender, EventArgs e)
        {
            // With no command bound the null-conditional yields null and ?? false turns that into
            // a skip, so an unset command never throws here.
            if (CompleteEditCommand?.CanExecute(null) ?? false)
            {
                CompleteEditCommand.Execute(null);
            }
        }

        private void PlaceholderEditor_Focused(object sender, FocusEventArgs e)
        {
            // The same FocusEventArgs goes to CanExecute and Execute, so a command can check which
            // element changed focus before acting.
            if (OnFocusCommand?.CanExecute(e) ?? false)
            {
                OnFocusCommand.Execute(e);
            }
        }

        private void PlaceholderEditor_Unfocused(object sender, FocusEventArgs e)
        {
            if (OnBlurCommand?.CanExecute(e) ?? false)
            {
                OnBlurCommand.Execute(e);
            }
        }

        /// <summary>
        /// Makes the protected InvalidateMeasure callable from outside, so other code can ask
        /// layout to measure the editor again.
        /// </summary>
        public void Invalidate()
        {
            this.InvalidateMeasure();
        }
    }
}
