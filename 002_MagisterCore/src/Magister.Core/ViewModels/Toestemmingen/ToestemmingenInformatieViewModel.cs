/*
 * Shows the questions of one consent. Initialize takes a Toestemming from the navigation parameter
 * and copies its Vragen into an observable list for binding, and SluitenCommand returns to the
 * previous page.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Magister.Api.Model.Toestemmingen;
using Magister.Core.Enums;
using Magister.Core.Interfaces;
using Magister.Core.ViewModels.Base;
using Xamarin.Forms;

namespace Magister.Core.ViewModels.Toestemmingen
{
    public class ToestemmingenInformatieViewModel : BaseViewModel
    {
        #region Properties
        private ICommand sluitenCommand;
        /// <summary>
        /// Items are only appended and never cleared, so each Initialize call adds its parameter's
        /// questions to those already present.
        /// </summary>
        public ObservableCollection<ToestemmingVraag> Vragen { get; } = new ObservableCollection<ToestemmingVraag>();
        private Toestemming _toestemming;

        public Toestemming Toestemming
        {
            get => _toestemming;
            private set
            {
                if (Equals(_toestemming, value)) return;
                _toestemming = value;
                OnPropertyChanged(nameof(Toestemming));
            }
        }

        #endregion

        #region Magister.Core.ViewModels.Base overrides

        public override void Initialize(object parameter)
        {
            PageTitle = "Informatie";

            Toestemming = parameter as Toestemming;
            // Copies nothing when the parameter is not a Toestemming or it has no Vragen.
            Toestemming?.Vragen?.ForEach(Vragen.Add);
            base.Initialize(parameter);
        }

        #endregion


        /// <summary>
        /// Built on first read and reused after that.
        /// </summary>
        public ICommand SluitenCommand => sluitenCommand ?? (sluitenCommand = new Xamarin.Forms.Command(async () => await NavigationService.NavigateBackAsync()));
    }
}
