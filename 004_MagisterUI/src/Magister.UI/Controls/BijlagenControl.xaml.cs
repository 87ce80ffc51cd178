/*
 * Hosts a XAML-built layout whose children bind to a BijlagenViewModel, and forwards a bindable
 * sequence of attachment items to that view model. The constructor takes the view model from
 * ViewModelLocator, builds the XAML, then sets it as each child's binding context. Each non-null
 * new Bijlagen value is copied to a list and passed to Initialize with 0 and an empty string.
 */
using System.Collections.Generic;
using System.Linq;

using Magister.UI.Extension;
using Magister.Core;
using Magister.Api.Model.Base;
using Magister.Core.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BijlagenControl : StackLayout
    {
        #region Properties

        /// <summary>
        /// The default list is a single instance passed to BindableProperty.Create.
        /// </summary>
        public static readonly BindableProperty BijlagenProperty = BindableProperty.Create(nameof(Bijlagen), typeof(IEnumerable<BaseBijlageExtension>), typeof(BijlagenControl), new List<BaseBijlageExtension>(), defaultBindingMode: BindingMode.OneWay, propertyChanged: OnBijlagenPropertyChanged);

        public IEnumerable<BaseBijlageExtension> Bijlagen
        {
            get => (IEnumerable<BaseBijlageExtension>)GetValue(BijlagenProperty);
            set => SetValue(BijlagenProperty, value);
        }

        public BijlagenViewModel BijlagenViewModel { get; set; }

        #endregion

        public BijlagenControl()
        {
            BijlagenViewModel = ViewModelLocator.BijlagenViewModel;

            InitializeComponent();

            // This runs after InitializeComponent because the children exist only once the XAML is
            // loaded. Only direct children get the context set here.
            foreach (var item in Children)
            {
                item.BindingContext = BijlagenViewModel;
            }
        }

        #region Methods

        private static void OnBijlagenPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null value is ignored, so the view model keeps whatever it was last given.
            if (newValue != null)
            {
                ((BijlagenControl)bindable).BijlagenViewModel.Initialize(((newValue as IEnumerable<BaseBijlageExtension>).ToList(), 0, string.Empty));
            }
        }

        #endregion
    }
}
