using Magister.UI.Controls;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Magister.UI.Views.Ouderavonden {
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views/Ouderavonden/OuderavondView.xaml")]
	public partial class OuderavondView : global::Xamarin.Forms.ScrollView {
		
		private global::Xamarin.Forms.ScrollView ouderavondView;
		private global::Magister.UI.Controls.Repeater repeaterDagdelen;
		private global::Magister.UI.Controls.Repeater repeater;
		
		private void __InitComponentRuntime() {
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(OuderavondView));
			ouderavondView = this.FindByName<global::Xamarin.Forms.ScrollView>("ouderavondView");
			repeaterDagdelen = this.FindByName<global::Magister.UI.Controls.Repeater>("repeaterDagdelen");
			repeater = this.FindByName<global::Magister.UI.Controls.Repeater>("repeater");
		}
		
		private CustomSelectedColorViewCell CreateKindFotoCell() {
			var image = new CachedImage {
				AutomationId = "KindFotoImage",
				HeightRequest = 40d,
				WidthRequest = 40d
			};
			image.SetBinding(CachedImage.SourceProperty, new Binding(".", converter: (IValueConverter)FindStaticResource("ByteArrayToImageSourceConverter")));
			image.Transformations.Add(new CircleTransformation {
				BorderHexColor = "#FFFFFF",
				BorderSize = 16d
			});
			
			var layout = new StackLayout {
				Padding = new Thickness(-8d)
			};
			layout.Children.Add(image);
			
			var cell = new CustomSelectedColorViewCell();
			cell.SetDynamicResource(CustomSelectedColorViewCell.BackgroundColorProperty, "MainMenuSelectionColor");
			cell.View = layout;
			return cell;
		}
		
		private CustomSelectedColorViewCell CreateGespreksMomentCell() {
			var label = new Label {
				LineBreakMode = LineBreakMode.WordWrap
			};
			label.SetBinding(Label.TextProperty, new Binding("GespreksMomentFormattedShort"));
			
			var cell = new CustomSelectedColorViewCell();
			cell.SetDynamicResource(CustomSelectedColorViewCell.BackgroundColorProperty, "MainMenuSelectionColor");
			cell.View = label;
			return cell;
		}
		
		private object FindStaticResource(string key) {
			if (Resources != null && Resources.TryGetValue(key, out var value)) {
				return value;
			}
			return Application.Current.Resources[key];
		}
	}
}
