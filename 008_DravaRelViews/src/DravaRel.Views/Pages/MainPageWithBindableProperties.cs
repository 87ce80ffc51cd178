/*
 * Tab page with a bindable bool that defaults to true and binds one-way, plus a helper that shows
 * or hides a child tab by adding or removing it.
 */
using DravaRel.Models;
using DravaRel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Pages
{
	public class MainPageWithBindableProperties : TabbedPage
	{
		public static readonly BindableProperty ShowBerichtenTabProperty =
			BindableProperty.Create("ShowBerichtenTab", typeof(bool), typeof(MainPageWithBindableProperties), true, BindingMode.OneWay);

		public bool ShowBerichtenTab
		{
			get => (bool)GetValue(ShowBerichtenTabProperty);
			set => SetValue(ShowBerichtenTabProperty, value);
		}

		internal void ToggleVisibility(Page page, bool isVisible)
		{
			if (isVisible)
			{
				// The Contains check keeps a page from being added twice. A page shown again is
				// appended, so it lands last among the tabs.
				if (!Children.Contains(page))
				{
					Children.Add(page);
				}
			}
			else
			{
				Children.Remove(page);
			}
		}
	}
}
