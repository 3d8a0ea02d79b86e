/*
 * Shows colored toast notifications through the platform notification service. Each preset (Info,
 * Error, Warning, Success, Dark) has four overloads that fill in a null title, a null dismiss time
 * and the bottom position before reaching BaseToast, which fixes the preset's colors and builds
 * NotificationOptions. Display skips the presets and hands the caller's options through unchanged.
 * When no notification service is registered, every call returns without showing anything.
 */
using System;
using Xamarin.Forms;

namespace WelvaDex.Core.UI.Messaging
{
	public static class Toast
	{
		/// <summary>
		/// These options replace the NotificationOptions defaults: a null foreground becomes black,
		/// a null dismiss time becomes five seconds, and the animation is always slide from left to
		/// right.
		/// </summary>
		static void BaseToast(string title, string message,
			Xamarin.Forms.Color backgroundColor, Xamarin.Forms.Color? foregroundColor = null,
			TimeSpan? dismissTime = null, NotificationPostion position = NotificationPostion.bottom)
		{
			var internalNotification = InternalNotificationFactory.Get();
			if (internalNotification == null)
				return;

			// A null title sends the message alone; otherwise title and message are joined with
			// CRLF, so "Saved" and "Done" become two lines. An empty title still adds the line
			// break.
			var messageData = title == null ? message : $"{title}\r\n{message}";
			internalNotification.ShowNotification(messageData,
				new NotificationOptions
				{
					BackgroundColor = backgroundColor,
					TextColor = foregroundColor ?? Xamarin.Forms.Color.Black,
					AnimationKind = NotificationAnimation.slideFromLeftToRight,
					DimissTime = dismissTime ?? TimeSpan.FromSeconds(5),
					Position = position
				});
		}

		public static void Info(string message) => Info(null, message);

		public static void Info(string title, string message) => Info(title, message, null);

		public static void Info(string title, string message, TimeSpan? dismissTime) => Info(title, message,dismissTime, NotificationPostion.bottom);

		public static void Info(string title, string message, TimeSpan? dismissTime, NotificationPostion postion)
			=> BaseToast(title, message, Color.FromHex("#00c6ff"), Xamarin.Forms.Color.White, dismissTime, postion);

		public static void Error(string message) => Error(null, message);

		public static void Error(string title, string message) => Error(title, message, null);

		public static void Error(string title, string message, TimeSpan? dismissTime) => Error(title, message, dismissTime, NotificationPostion.bottom);

		public static void Error(string title, string message, TimeSpan? dismissTime, NotificationPostion postion)
			=> BaseToast(title, message, Color.FromRgb(220, 53, 69), Xamarin.Forms.Color.White, dismissTime, postion);

		public static void Warning(string message) => Warning(null, message);

		public static void Warning(string title, string message) => Warning(title, message, null);
		public static void Warning(string title, string message, TimeSpan? dismissTime) => Warning(title, message, dismissTime, NotificationPostion.bottom);
		/// <summary>
		/// Passes a null foreground, so warning text falls back to black in BaseToast, while the
		/// other presets pass white.
		/// </summary>
		public static void Warning(string title, string message, TimeSpan? dismissTime, NotificationPostion position)
			=> BaseToast(title, message, Color.FromRgb(255, 193, 7), null, dismissTime, position);


		public static void Success(string message) => Success(null, message);

		public static void Success(string title, string message) => Success(title, message, null);

		public static void Success(string title, string message,
			TimeSpan? dismissTime) => Success(title, message, dismissTime, NotificationPostion.bottom);

		public static void Success(string title, string message,
			TimeSpan? dismissTime, NotificationPostion postion)
			=> BaseToast(title, message, Color.FromRgb(40, 167, 69), Color.White, dismissTime, postion);


		public static void Dark(string message) => Dark(null, message);

		public static void Dark(string title, string message) => Dark(title, message, null);

		public static void Dark(string title, string message, TimeSpan? dismissTime)
			=> Dark(title, message, dismissTime, NotificationPostion.bottom);

		public static void Dark(string title, string message, TimeSpan? dismissTime, NotificationPostion position)
			=> BaseToast(title, message, Color.FromRgb(52, 58, 64), Color.White, dismissTime, position);


		/// <summary>
		/// Uses the caller's options as given. A fresh NotificationOptions keeps its own defaults,
		/// such as a three second dismiss time instead of BaseToast's five.
		/// </summary>
		public static void Display(string message, NotificationOptions options) => Display(null, message, options);

		public static void Display(string title, string message, NotificationOptions options)
		{
			var internalNotification = InternalNotificationFactory.Get();
			if (internalNotification == null)
				return;

			string msgData = title == null ? message : $"{title}\r\n{message}";
			internalNotification.ShowNotification(msgData, options);
		}
	}
}
