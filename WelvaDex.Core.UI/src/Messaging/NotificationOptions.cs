namespace WelvaDex.Core.UI.Messaging
{
	using System;

	using Xamarin.Forms;

	/// <summary>
	/// Defaults are a 3 s dismiss, grey background, slide from bottom, white text and 0.3 duration.
	/// Position is left at the enum's default value. Toast's helpers override several of these.
	/// </summary>
	public class NotificationOptions
	{
		public const string DEFAULT_BACKGROUND_HEX_COLOR = "#a9a9a9";

		public NotificationOptions()
		{
			DimissTime = TimeSpan.FromSeconds(3);
			BackgroundColor = Color.FromHex(DEFAULT_BACKGROUND_HEX_COLOR);
			AnimationKind = NotificationAnimation.slideFromBottomBackToBottom;
			TextColor = Color.White;
			AnimationDuration = 0.3f;
		}

		/// <summary>
		/// The position of notification
		/// </summary>
		public NotificationPostion Position { get; set; }
		/// <summary>
		/// The image on left side
		/// </summary>
		public ImageSource Icon { get; set; }

		/// <summary>
		/// The color of notification
		/// </summary>
		public Color BackgroundColor { get; set; }

		/// <summary>
		/// Set the message color
		/// </summary>
		public Color TextColor { get; set; }

		/// <summary>
		/// Animtion of notification
		/// </summary>
		public NotificationAnimation AnimationKind { get; set; }

		/// <summary>
		/// Notification Animation Duration
		/// </summary>
		public float AnimationDuration { get; set; }

		/// <summary>
		/// Auto dimiss time
		/// <para>Default time is 3 seconds</para>
		/// </summary>
		public TimeSpan DimissTime { get; set; }


		/// <summary>
		/// Action for when the notification is dismissed
		/// </summary>
		public Action OnDismissAction { get; set; } = null;


		/// <summary>
		/// Action for when the user presses the notification
		/// </summary>
		public Action OnTapAction { get; set; } = null;
	}
}
