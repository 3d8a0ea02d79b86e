/*
 * Badge is a bindable settings holder, not a visual element: it stores border width, kind, icon,
 * icon size and colours, and visibility. Every property's change callback funnels into
 * OnInvalidateControl, which raises InvalidateControl. Whatever draws the badge subscribes to that
 * event and re-reads the properties to repaint. The same event fires for every property, so a
 * handler cannot tell which value changed.
 */
using System;
using WelvaDex.Core.UI.Controls.Fonts;
using Xamarin.Forms;

namespace WelvaDex.Core.UI.Controls
{
	public class Badge : BindableObject
	{
		/// <summary>
		/// Defaults: a border width of 2.5, the classic kind, the spinner_alt_2 icon, an icon size
		/// of 12, a black icon, a Color.Default badge colour, a white background, and visible.
		/// </summary>
		public static BindableProperty BorderWidthProperty = BindableProperty.Create("BorderWidth", typeof(float), typeof(Badge), 2.5f
			, BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) =>
			{
				(bindable as Badge).OnInvalidateControl();
			});
		public static BindableProperty KindProperty = BindableProperty.Create("Kind", typeof(BadgeKind), typeof(Badge), BadgeKind.classic
			, BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) =>
			{
				(bindable as Badge).OnInvalidateControl();
			});
		public static BindableProperty IconProperty = BindableProperty.Create("Icon", typeof(IcoFont), typeof(Badge), IcoFont.spinner_alt_2
			, BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) =>
			{
				(bindable as Badge).OnInvalidateControl();
			});
		/// <summary>
		/// IconSize, IconColor, BackgroundBadgeColor and IsVisible default to TwoWay binding;
		/// BorderWidth, Kind, Icon and BadgeColor default to OneWay.
		/// </summary>
		public static BindableProperty IconSizeProperty = BindableProperty.Create("IconSize", typeof(double), typeof(Badge), 12.0
			, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
			{
				(bindable as Badge).OnInvalidateControl();
			});
		public static BindableProperty IconColorProperty = BindableProperty.Create("IconColor", typeof(Color), typeof(Badge), Color.Black
			, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
			{
				(bindable as Badge).OnInvalidateControl();
			});
		public static BindableProperty BadgeColorProperty = BindableProperty.Create("BadgeColor", typeof(Color), typeof(Badge), Color.Default
			, BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) =>
			{
				(bindable as Badge).OnInvalidateControl();
			});
		public static BindableProperty BackgroundBadgeColorProperty = BindableProperty.Create("BackgroundBadgeColor", typeof(Color), typeof(Badge), Color.White
			, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
			{
				(bindable as Badge).OnInvalidateControl();
			});
		/// <summary>
		/// This IsVisible belongs to this BindableObject, not to a view, so changing it hides
		/// nothing by itself; it only raises InvalidateControl for the subscriber to act on.
		/// </summary>
		public static BindableProperty IsVisibleProperty = BindableProperty.Create("IsVisible", typeof(bool), typeof(Badge), true
			, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
			{
				(bindable as Badge).OnInvalidateControl();
			});

		/// <summary>
		/// Always raised with EventArgs.Empty, so handlers must re-read all properties rather than
		/// expect details of the change.
		/// </summary>
		public event EventHandler InvalidateControl;

		private void OnInvalidateControl()
		{
			// The null-conditional call means a property change with no subscribers is simply
			// ignored.
			InvalidateControl?.Invoke(this, EventArgs.Empty);
		}

		public float BorderWidth
		{
			get { return (float)GetValue(BorderWidthProperty); }
			set { SetValue(BorderWidthProperty, value); }
		}
		public BadgeKind Kind
		{
			get { return (BadgeKind)GetValue(KindProperty); }
			set { SetValue(KindProperty, value); }
		}
		public IcoFont Icon
		{
			get { return (IcoFont)GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}
		public double IconSize
		{
			get { return (double)GetValue(IconSizeProperty); }
			set { SetValue(IconSizeProperty, value); }
		}
		public Color IconColor
		{
			get { return (Color)GetValue(IconColorProperty); }
			set { SetValue(IconColorProperty, value); }
		}
		public Color BadgeColor
		{
			get { return (Color)GetValue(BadgeColorProperty); }
			set { SetValue(BadgeColorProperty, value); }
		}
		public Color BackgroundBadgeColor
		{
			get { return (Color)GetValue(BackgroundBadgeColorProperty); }
			set { SetValue(BackgroundBadgeColorProperty, value); }
		}
		public bool IsVisible
		{
			get { return (bool)GetValue(IsVisibleProperty); }
			set { SetValue(IsVisibleProperty, value); }
		}
		/// <summary>
		/// Nested inside Badge, so outside code refers to it as Badge.BadgeKind; KindProperty
		/// defaults to classic.
		/// </summary>
		public enum  BadgeKind {
			none,
			classic,
			icon
		}
	}
}
