/*
 * Lets a view carry a command for a platform long-press effect. The command and an optional
 * parameter live on the view as attached properties, set through the static accessors.
 * LongPressAction reads them back from whichever element it is given and executes the command.
 * Attaching the effect needs only the parameterless constructor, which routes to the registered
 * ID.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace WelvaDex.Core.UI.Effects
{
	public class LongPressEffect : RoutingEffect
	{
		public const string LONG_PRESS_EFFECT_NAME = "longPressEffect";
		/// <summary>
		/// Resolves to "WelvaDex.longPressEffect". Platform code must register the effect under this
		/// group and name, or it never attaches.
		/// </summary>
		const string LONG_PRESS_EFFECT_ID = Constants.APP_EFFECTS_NAMESPACE + "." + LONG_PRESS_EFFECT_NAME;

		public static readonly BindableProperty CommandProperty =
			BindableProperty.CreateAttached("Command", typeof(ICommand),
				typeof(LongPressEffect), null);

		public static readonly BindableProperty CommandParameterProperty =
			BindableProperty.CreateAttached("CommandParameter", typeof(object),
				typeof(LongPressEffect), null);

		public LongPressEffect() : base(LONG_PRESS_EFFECT_ID)
		{

		}

		public static ICommand GetCommand(BindableObject view)
		{
			return (ICommand)view.GetValue(CommandProperty);
		}

		public static void SetCommand(BindableObject view, ICommand value)
		{
			view.SetValue(CommandProperty, value);
		}

		public static object GetCommandParameter(BindableObject view)
		{
			return view.GetValue(CommandParameterProperty);
		}

		public static void SetCommandParameter(BindableObject view, object value)
		{
			view.SetValue(CommandParameterProperty, value);
		}

		/// <summary>
		/// Does nothing when no command is set, or when CanExecute rejects the stored parameter,
		/// which may be null.
		/// </summary>
		public static void LongPressAction(Element element)
		{
			var command = GetCommand(element);
			var commandParameter = GetCommandParameter(element);

			if (command != null && command.CanExecute(commandParameter))
			{
				command?.Execute(commandParameter);
			}
		}
	}
}
