/*
 * Fakes placeholder text on a PlaceholderEditor by writing Placeholder into Text and switching
 * TextColor between PlaceholderColor and NormalTextColor. The swap runs when the binding context
 * changes, when the editor gains focus and when it loses focus. On focus the placeholder text is
 * cleared so the user types into an empty field.
 */
using System;
using Xamarin.Forms;

namespace WelvaDex.Core.UI.Controls.Behaviors
{
	public class PlaceholderEditorBehavior : Behavior<PlaceholderEditor>
	{
		protected override void OnAttachedTo(PlaceholderEditor bindable)
		{
			bindable.BindingContextChanged += Bindable_BindingContextChanged;
			bindable.Focused += Bindable_Focused;
			bindable.Unfocused += Bindable_Unfocused;
			base.OnAttachedTo(bindable);
		}

		protected override void OnDetachingFrom(PlaceholderEditor bindable)
		{
			// Removes the three handlers subscribed in OnAttachedTo, so a detached editor keeps no
			// reference to this behavior.
			bindable.BindingContextChanged -= Bindable_BindingContextChanged;
			bindable.Focused -= Bindable_Focused;
			bindable.Unfocused -= Bindable_Unfocused;
			base.OnDetachingFrom(bindable);
		}

		private void Bindable_BindingContextChanged(object sender, EventArgs e)
		{
			var bindable = sender as PlaceholderEditor;
			if (string.IsNullOrEmpty(bindable.Text))
			{
				bindable.Text = bindable.Placeholder;
				bindable.TextColor = bindable.PlaceholderColor;
			} else
			{
				bindable.TextColor = bindable.NormalTextColor;
			}
		}

		private void Bindable_Focused(object sender, FocusEventArgs e)
		{
			var bindable = sender as PlaceholderEditor;
			// A comparison by text value, so text the user typed that exactly matches the
			// placeholder is also cleared on focus.
			if (bindable.Placeholder.Equals(bindable.Text))
			{
				bindable.Text = string.Empty;
			}
			bindable.TextColor = bindable.NormalTextColor;
		}

		private void Bindable_Unfocused(object sender, FocusEventArgs e)
		{
			var bindable = sender as PlaceholderEditor;
			// Same rule as the binding-context handler: empty text is refilled with the
			// placeholder in placeholder colour.
			if (string.IsNullOrEmpty(bindable.Text))
			{
				bindable.Text = bindable.Placeholder;
				bindable.TextColor = bindable.PlaceholderColor;
			}
			else
			{
				bindable.TextColor = bindable.NormalTextColor;
			}
		}
	}
}
