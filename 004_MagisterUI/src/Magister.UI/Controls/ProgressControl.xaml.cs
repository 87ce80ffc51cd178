/*
 * Wraps a ProgressBar declared in the XAML part in a StackLayout and exposes bindable properties
 * that drive it. Each property has a propertyChanged callback that calls the CLR setter again, so
 * a value set by a binding gets the same side effects as a direct assignment. In that second pass
 * SetValue receives an equal value, so the callback does not fire again. Progress only moves
 * forward until it is reset to 0. IsCompleted hides the bar, and BackgroundsColor paints both the
 * layout and the bar.
 */
using System;
using Xamarin.Forms;

namespace Magister.UI.Controls
{	
	public partial class ProgressControl : StackLayout
	{	    
	    /// <summary>
	    /// The bar is driven by this field, not by the bindable value; after a binding sets a lower
	    /// value, GetValue returns that value while the bar keeps the higher one.
	    /// </summary>
	    private double progress = 0;

	    public bool InProgress
	    {
	        get { return (bool) GetValue(InProgressProperty); }
	        set { SetValue(InProgressProperty, value); }
	    }

	    public double Progress
	    {
	        get { return (double) GetValue(ProgressProperty); }
	        set
	        {
	            // For example, with progress at 0.5, setting 0.3 is ignored and the bar stays at
	            // 0.5, while setting 0 resets both the field and the bar.
	            if (this.progress < value || value == 0)
	            {
	                this.progress = value;
	                SetValue(ProgressProperty, value);    
	            }
	            ProgressBar.Progress = progress;
            }
	    }

	    public bool IsCompleted
	    {
	        get { return (bool) GetValue(IsCompletedProperty); }
	        set
	        {
	            SetValue(IsCompletedProperty, value);       
                // Setting true hides the bar and false shows it again; the layout itself stays
                // visible.
                ProgressBar.IsVisible = !value;
            }
	    }

	    public Color BackgroundsColor
	    {
	        get { return (Color)GetValue(BackgroundsColorProperty); }
	        set
	        {
	            SetValue(BackgroundsColorProperty, value);
	            BackgroundColor = value;
	            ProgressBar.BackgroundColor = value;
	        }
	    }

	    /// <summary>
	    /// The command is only stored; no code in this class executes it.
	    /// </summary>
	    public Command ActionCommand
	    {
	        get { return (Command) GetValue(ActionCommandProperty); }
	        set { SetValue(ActionCommandProperty, value); }
	    }

        public ProgressControl()
		{
		    // InitializeComponent must run first because it creates ProgressBar, which the later
		    // setters use.
		    InitializeComponent();
		    ProgressBar.BackgroundColor = Color.Transparent;
		    BackgroundColor = Color.Transparent;
            InProgress = false;
            // Passes the guard because the value is 0, so the bar is explicitly set to 0.
            Progress = 0;
		}

	    public static BindableProperty InProgressProperty =
	        BindableProperty.Create(nameof(InProgress), typeof(bool), typeof(ProgressControl), false,
	            propertyChanged: OnInProgressPropertyChanging, defaultBindingMode: BindingMode.TwoWay);

	    public static BindableProperty ProgressProperty =
	        BindableProperty.Create(nameof(Progress), typeof(double), typeof(ProgressControl), 0.0,
            propertyChanged: OnProgressPropertyChanging, defaultBindingMode: BindingMode.TwoWay);

    public static BindableProperty BackgroundsColorProperty =
	        BindableProperty.Create(nameof(BackgroundsColor), typeof(Color), typeof(ProgressControl), Color.Transparent,
            propertyChanged: OnBackgroundsColorPropertyChanging, defaultBindingMode: BindingMode.TwoWay);

        public static BindableProperty IsCompletedProperty =
	        BindableProperty.Create(nameof(IsCompleted), typeof(bool), typeof(ProgressControl), false,
            propertyChanged: OnIsCompletedPropertyChanging, defaultBindingMode: BindingMode.TwoWay);

        public static BindableProperty ActionCommandProperty =
	        BindableProperty.Create(nameof(ActionCommand), typeof(Command), typeof(ProgressControl), null,
            propertyChanged: OnActionCommandPropertyChanging, defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Routes binding-driven changes through the CLR setter; the other callbacks below do the
        /// same for their properties.
        /// </summary>
        private static void OnInProgressPropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            ((ProgressControl)bindable).InProgress = (bool) newValue;
	    }

	    private static void OnProgressPropertyChanging(BindableObject bindable, object oldValue, object newValue)
	    {
	        ((ProgressControl) bindable).Progress = (double) newValue;
	    }

	    private static void OnBackgroundsColorPropertyChanging(BindableObject bindable, object oldValue, object newValue)
	    {
	        ((ProgressControl) bindable).BackgroundsColor = (Color) newValue;
	    }

	    private static void OnIsCompletedPropertyChanging(BindableObject bindable, object oldValue, object newValue)
	    {
	        ((ProgressControl) bindable).IsCompleted = (bool) newValue;
	    }

	    private static void OnActionCommandPropertyChanging(BindableObject bindable, object oldValue, object newValue)
	    {
	        ((ProgressControl) bindable).ActionCommand = (Command) newValue;
	    }
    }
}
