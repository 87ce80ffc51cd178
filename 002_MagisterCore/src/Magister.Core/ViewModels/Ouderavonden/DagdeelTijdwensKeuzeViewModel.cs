/*
 * Presents one Dagdeel together with the parent's stored preference for it. It shows the preferred
 * window's weekday, date and local times on two lines, plus the chosen GlobaleTijdwens and its
 * formatted label. Tapping runs a command that opens an action sheet built from the current wish's
 * options, converts the chosen text back to a GlobaleTijdwens and, when that succeeds, hands it to
 * the owner's callback. The row never writes the preference itself. Update re-reads all three
 * displayed values from the DagdeelVoorkeur it was given.
 */
using Magister.Api.Model.Ouderavonden;
using Magister.Core.ViewModels.Base;
using System;
using System.Globalization;
using Xamarin.Forms;
using Magister.Core.Interfaces;
using Magister.Core.Extension;
using DravaRel.Utils;

namespace Magister.Core.ViewModels.Ouderavonden
{
    public class DagdeelTijdwensKeuzeViewModel : ExtendedBindableObject
    {
        private readonly IDialogService dialogService;
        public readonly Dagdeel dagdeel;
        /// <summary>
        /// Held by reference and read on every Update. All displayed values come from here rather
        /// than from dagdeel.
        /// </summary>
        private readonly DagdeelVoorkeur dagdeelVoorkeur;
        private readonly Action<DagdeelTijdwensKeuzeViewModel, GlobaleTijdwens> onDagdeelTijdwensSelected;

        private string gespreksMomentFormatted;
        public string GespreksMomentFormatted
        {
            get
            {
                return gespreksMomentFormatted;
            }
            private set
            {
                if (string.Equals(gespreksMomentFormatted, value, StringComparison.Ordinal)) { return; }
                gespreksMomentFormatted = value;
                OnPropertyChanged();
            }
        }

        private GlobaleTijdwens globaleTijdwens;
        public GlobaleTijdwens GlobaleTijdwens
        {
            get
            {
                return globaleTijdwens;
            }
            private set
            {
                // GlobaleTijdwens is used as a nullable value type below, so this is a value
                // comparison that suppresses repeat notifications.
                if (globaleTijdwens == value) { return; }
                globaleTijdwens = value;
                OnPropertyChanged();
            }
        }

        private string globaleTijdwensFormatted;
        public string GlobaleTijdwensFormatted
        {
            get
            {
                return globaleTijdwensFormatted;
            }
            private set
            {
                if (string.Equals(globaleTijdwensFormatted, value, StringComparison.Ordinal)) { return; }
                globaleTijdwensFormatted = value;
                OnPropertyChanged();
            }
        }

        private Command dagdeelSelectedCommand;

        public Command DagdeelSelectedCommand
        {
            get
            {
                // Built once, on first read. No CanExecute is given, so it is always enabled. An
                // answer that does not convert yields null, so the callback is skipped and nothing
                // changes.
                return dagdeelSelectedCommand ??
                        (dagdeelSelectedCommand = new Command(
                            async _ =>
                            {
                                // The options are derived from the wish currently shown, read at
                                // the moment of tapping.
                                string response = await dialogService.ShowActionSheet(GlobaleTijdwens.ToOptions());
                                GlobaleTijdwens? tijdwense = response.TryConvertToGlobaleTijdwens();

                                if (tijdwense != null)
                                    onDagdeelTijdwensSelected?.Invoke(this, tijdwense.Value);

                            }));
            }
        }

        public DagdeelTijdwensKeuzeViewModel(Dagdeel dagdeel, DagdeelVoorkeur dagdeelVoorkeur, Action<DagdeelTijdwensKeuzeViewModel, GlobaleTijdwens> onDagdeelTijdwensSelected, IDialogService dialogService)
        {

            this.dagdeel = dagdeel;
            this.dagdeelVoorkeur = dagdeelVoorkeur;
            this.dialogService = dialogService;
            this.onDagdeelTijdwensSelected = onDagdeelTijdwensSelected;
            
            Update();
        }

        /// <summary>
        /// Each setter compares before raising, so an Update with unchanged data raises nothing.
        /// The label is computed from the preference directly, which holds the same value as the
        /// property just set.
        /// </summary>
        public void Update()
        {
            GlobaleTijdwens = dagdeelVoorkeur.GlobaleTijdwens;
            GlobaleTijdwensFormatted = dagdeelVoorkeur.GlobaleTijdwens.Formatted();
            GespreksMomentFormatted = GespreksMomentGlobaleTijdwensFormatted();
        }

        public string GespreksMomentGlobaleTijdwensFormatted()
        {
            // Uses the preference's own begin and end moments, not the Dagdeel's, so the text
            // shows the window that matches the chosen wish.
            DateTime beginLocal = dagdeelVoorkeur.GlobaleTijdwensBeginMoment.ToLocalTime();
            DateTime eindLocal = dagdeelVoorkeur.GlobaleTijdwensEindMoment.ToLocalTime();
            var huidigeTijdzone = CultureInfo.DefaultThreadCurrentCulture;

            // Same layout as the plain day-part row except for the line break before "van", for
            // example "<weekday> 05-03\nvan 19:00 - 19:30".
            return
               $"{huidigeTijdzone.DateTimeFormat.GetDayName(beginLocal.DayOfWeek)} {beginLocal:dd-MM}\nvan {beginLocal:HH:mm} - {eindLocal:HH:mm}";;
        }
    }
}
