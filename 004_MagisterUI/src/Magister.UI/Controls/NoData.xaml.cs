/*
 * Shows a text message in a label, whose text can be set or bound through CustomMessage and is
 * copied to the label whenever the property changes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoData : ContentView
    {
		public static BindableProperty CustomMessageProperty = BindableProperty.Create("CustomMessage", typeof(string), typeof(NoData), "Geen gegevens gevonden",
			propertyChanged: (bindable, oldValue, newValue) =>
			{
				var label = ((NoData)bindable).geenGegevensLabel;
				// The label field can still be null before InitializeComponent has run, and then
				// the new text stays only in the property.
				if (label != null)
					label.Text = (string)newValue;
			});

        public string CustomMessage
        {
            set
            {
                SetValue(CustomMessageProperty, value);
                geenGegevensLabel.Text = value;
            }

            get
            {
                return (string)GetValue(CustomMessageProperty);
            }
        }

        public NoData()
        {
			InitializeComponent ();
        }
	}
}
