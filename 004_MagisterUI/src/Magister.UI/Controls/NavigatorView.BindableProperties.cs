/*
 * Declares the bindable properties of the navigator control: a date command, a current date with
 * minimum and maximum bounds, and a theme name. Changes to the three dates are routed to static
 * callbacks on the partial class.
 */
using Xamarin.Forms;

using System;
using System.Windows.Input;

namespace Magister.UI.Controls {
	public partial class NavigatorView : ContentView {
		#region Bindable
		public static BindableProperty DateCommandProperty = BindableProperty.Create(
			"DateCommand",
			typeof(ICommand),
			typeof(NavigatorView),
			null,
			BindingMode.TwoWay);

		/// <summary>
		/// DateTime.Now is read once, when the static field is initialized, so every instance
		/// defaults to that same moment.
		/// </summary>
		public static BindableProperty DateProperty = BindableProperty.Create(
			"Date",
			typeof(DateTime),
			typeof(NavigatorView),
			DateTime.Now,
			propertyChanged: OnDatePropertyChanging);

		public static BindableProperty MinimumDateProperty = BindableProperty.Create(
			"MinimumDate",
			typeof(DateTime),
			typeof(NavigatorView),
			DateTime.Now,
			propertyChanged: OnMinimumDatePropertyChanging);

		public static BindableProperty MaximumDateProperty = BindableProperty.Create(
			"MaximumDate",
			typeof(DateTime),
			typeof(NavigatorView),
			DateTime.Now,
			propertyChanged: OnMaximumDatePropertyChanging);

		public static BindableProperty CurrentThemeProperty = BindableProperty.Create(
			"CurrentTheme",
			typeof(string),
			typeof(NavigatorView),
			string.Empty,
			BindingMode.TwoWay);
		#endregion
	}
}
