/*
 * Shows how many attachments the bound list holds and opens the attachments page when its command
 * runs. Setting Bijlagen hands the list to the view model that the child views bind to, and also
 * refreshes the count label. Navigation and view-model initialization take the same tuple: the
 * list, 0 and an empty string.
 */
using Magister.Api;
using Magister.Api.Enum;
using Magister.Api.Model.Base;
using Magister.Core;
using Magister.Core.Enums;
using Magister.Core.Interfaces;
using Magister.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Magister.UI.Controls
{
	public partial class HasBijlagenControl : StackLayout
	{
		public static readonly BindableProperty BijlagenProperty =
			BindableProperty.Create(nameof(Bijlagen),
				typeof(IEnumerable<BaseBijlageExtension>),
				typeof(BijlagenControl),
				new List<BaseBijlageExtension>(),
				BindingMode.OneWay,
				propertyChanged: OnBijlagenPropertyChanged);

		private ICommand onBijlageClickCommand;

		public IEnumerable<BaseBijlageExtension> Bijlagen
		{
			get { return (IEnumerable<BaseBijlageExtension>)GetValue(BijlagenProperty); }
			set { SetValue(BijlagenProperty, value); }
		}

		public int NrOfBijlagen
		{
			get;
			set;
		}

		public ICommand OnBijlagenClickCommand
		{
			get
			{
				// The command is built on first access and reused after that. Each run reads
				// Bijlagen again.
				return onBijlageClickCommand ??
					   (onBijlageClickCommand = new Command(() =>
					   {
						   DependencyContainer.Instance.Resolve<INavigationService>().NavigateToPageAsync(Pages.BijlagenPage, (Bijlagen.ToList(), 0, string.Empty), false);
					   }));
			}
		}

		public BijlagenViewModel BijlagenViewModel { get; set; }

		public HasBijlagenControl()
		{
			BijlagenViewModel = ViewModelLocator.BijlagenViewModel;

			InitializeComponent();

			// This runs after InitializeComponent because the children exist only then. Each child
			// binds to the view model instead of this control.
			foreach (var view in Children)
				view.BindingContext = BijlagenViewModel;
		}

		private static void OnBijlagenPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var changedControl = (HasBijlagenControl)bindable;
			// A null value becomes an empty list.
			changedControl.BijlagenViewModel.Initialize((((newValue as IEnumerable<BaseBijlageExtension>) ?? Enumerable.Empty<BaseBijlageExtension>()).ToList(), 0, string.Empty));
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			if (propertyName == nameof(Bijlagen))
			{
				// Items with ModuleSoort SWF are left out of the count. For example, three items
				// with one SWF show 2, and a null list shows 0.
				nrOfBijlagenLabel.Text = (Bijlagen?.Count(arg => arg.ModuleSoort != ModuleSoort.SWF) ?? 0).ToString();
			}
		}
	}
}
