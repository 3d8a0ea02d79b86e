/*
 * Routes a platform "classic press" effect to a view model command. Code or XAML stores an
 * ICommand and an optional parameter on any view through the two attached properties, and
 * ClassicPressAction later reads both back from the element and runs the command. The effect
 * instance holds no state of its own, so the command pairing lives entirely on the view.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace WelvaDex.Core.UI.Effects
{
	public class ClassicPressEffect : RoutingEffect
	{
		public const string CLASSIC_PRESS_EFFECT_NAME = "classicPressEffect";
		/// <summary>
		/// Resolves to "WelvaDex.classicPressEffect". Platform code must export the effect under
		/// this group and name, or the effect does nothing.
		/// </summary>
		const string CLASSIC_PRESS_EFFECT_ID = Constants.APP_EFFECTS_NAMESPACE + "." + CLASSIC_PRESS_EFFECT_NAME;

		public static readonly BindableProperty CommandProperty =
			BindableProperty.CreateAttached("Command", typeof(ICommand),
				typeof(ClassicPressEffect), null);

		public static readonly BindableProperty CommandParameterProperty =
			BindableProperty.CreateAttached("CommandParameter", typeof(object),
				typeof(ClassicPressEffect), null);

		public ClassicPressEffect() : base(CLASSIC_PRESS_EFFECT_ID)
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
		/// Runs the element's command only when one is set and CanExecute accepts the stored
		/// parameter; a parameter left unset is passed as null.
		/// </summary>
		public static void ClassicPressAction(Element element)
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
