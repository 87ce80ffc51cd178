/*
 * Shows a busy overlay driven by three bindable properties: InProgress shows or hides the control
 * and starts or stops its activity indicator, Message is copied into the label, and Transparency
 * changes only the alpha of the background color. Each change callback casts the bindable back to
 * the control and reads the property's current value instead of the callback arguments. The
 * constructor starts the overlay hidden, idle and empty, so nothing appears until InProgress
 * becomes true.
 */
using System;
using Xamarin.Forms;
using Magister.UI.Extension;
using Magister.UI.Properties;

namespace Magister.UI.Controls
{
  public partial class ActivityControl : ContentView
  {
    public static readonly BindableProperty InProgressProperty = BindableProperty.Create(
      nameof(InProgress),
      typeof(bool),
      typeof(ActivityControl),
      false,
      BindingMode.TwoWay,
      propertyChanged: OnInProgressPropertyChanging);

    public bool InProgress
    {
      get { return (bool)GetValue(InProgressProperty); }
      set { SetValue(InProgressProperty, value); }
    }

    public static readonly BindableProperty MessageProperty = BindableProperty.Create(
      nameof(Message),
      typeof(string),
      typeof(ActivityControl),
      String.Empty,
      BindingMode.TwoWay,
      propertyChanged: OnMessagePropertyChanging);

    public string Message
    {
      get { return (string)GetValue(MessageProperty); }
      set { SetValue(MessageProperty, value); }
    }

    public static readonly BindableProperty TransparencyProperty =
      BindableProperty.Create(
      nameof(Transparency),
      typeof(double),
      typeof(ActivityControl),
      1.0,
      BindingMode.TwoWay,
      propertyChanged: OnTransparencyPropertyChanging);

    public double Transparency
    {
      get { return (double)GetValue(TransparencyProperty); }
      set { SetValue(TransparencyProperty, value); }
    }

    public ActivityControl()
    {
      InitializeComponent();

      VerticalOptions = LayoutOptions.CenterAndExpand;
      IsVisible = false;
      Indicator.IsRunning = false;
      lblMessage.Text = String.Empty;
      // Touches pass through to the views beneath, even while the overlay is visible.
      InputTransparent = true;
    }

    private static void OnInProgressPropertyChanging(BindableObject bindable, object oldValue, object newValue)
    {
      var activityControl = (ActivityControl)bindable;
      // Visibility and spinning are set from the same value, so the indicator runs only while the
      // overlay is shown.
      activityControl.IsVisible = activityControl.InProgress;
      activityControl.Indicator.IsRunning = activityControl.InProgress;
    }

    private static void OnMessagePropertyChanging(BindableObject bindable, object oldValue, object newValue)
    {
      var activityControl = (ActivityControl)bindable;
      activityControl.lblMessage.Text = activityControl.Message;
    }

    private static void OnTransparencyPropertyChanging(BindableObject bindable, object oldValue, object newValue)
    {
      var activityControl = (ActivityControl)bindable;
      // Keeps the current red, green and blue and replaces only alpha, so an opaque black
      // background with Transparency 0.5 becomes half-transparent black. A BackgroundColor
      // assigned later brings its own alpha and undoes this, so set the color before Transparency.
      activityControl.BackgroundColor = Color.FromRgba(
        activityControl.BackgroundColor.R,
        activityControl.BackgroundColor.G,
        activityControl.BackgroundColor.B,
        activityControl.Transparency);
    }
  }
}
