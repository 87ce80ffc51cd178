using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Magister.UI.Views.Base;
using Magister.UI.Controls;

namespace Magister.UI.Views
{
	[XamlFilePath("Views/AfwezigheidPage.xaml")]
	public partial class AfwezigheidPage : global::Magister.UI.Views.Base.BasePage
	{
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Grid grid;

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private MagisterListView listView;

		private sealed class GroupHeaderTemplateLoader
		{
			internal object[] parentValues;
			internal AfwezigheidPage root;

			internal object LoadDataTemplate()
			{
				var label = new Label
				{
					Margin = new Thickness(8.0, 0.0),
					FontAttributes = FontAttributes.Bold,
					AutomationId = "DatumGroupHeaderLabel",
					VerticalOptions = LayoutOptions.Center
				};
				label.SetBinding(Label.TextProperty, "Title");
				label.SetDynamicResource(VisualElement.StyleProperty, "MagisterLabelHeading");

				var content = new ContentView
				{
					Content = label
				};
				content.SetDynamicResource(VisualElement.StyleProperty, "MagisterGroupingHeaderContentView");

				var cell = new CustomSelectedColorViewCell
				{
					View = content
				};
				cell.SetDynamicResource(CustomSelectedColorViewCell.BackgroundColorProperty, "MainMenuSelectionColor");
				return cell;
			}
		}

		private sealed partial class ItemTemplateLoader
		{
			internal object[] parentValues;
			internal AfwezigheidPage root;
		}
	}
}
