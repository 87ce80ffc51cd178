/*
 * A Grid whose layout is loaded from its XAML and which exposes one bindable delete command, so a
 * containing view can supply that action through data binding.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Views.BerichtenWidgets
{
	using System.Windows.Input;
	
	public partial class BestandView : Grid 
	{
		public BestandView ()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// The binding flows one way, from the source to this view, and the command is null until
		/// something sets or binds it.
		/// </summary>
		public static readonly BindableProperty DeleteBestandCommandProperty = BindableProperty.Create("DeleteBestandCommand", typeof(ICommand), typeof(BestandView), default(ICommand), BindingMode.OneWay);public ICommand DeleteBestandCommand
			{ 
				get { return (ICommand)GetValue(DeleteBestandCommandProperty); }
				set { SetValue(DeleteBestandCommandProperty, value); }
			}
	}
}
