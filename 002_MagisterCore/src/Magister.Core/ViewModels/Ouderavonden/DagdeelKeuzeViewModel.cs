/*
 * Wraps one Dagdeel as a selectable row. It formats the session's weekday, date and local start
 * and end times into a display string, tracks whether the row is selected and whether its checkbox
 * is shown, and exposes a command that reports the requested new selection to a callback supplied
 * by the owner. Executing the command does not change IsSelected itself. The row changes state
 * only when Update or the IsSelected setter is called.
 */
using Magister.Api.Model.Ouderavonden;
using Magister.Core.ViewModels.Base;
using System;
using System.Globalization;
using Xamarin.Forms;
using DravaRel.Utils;

namespace Magister.Core.ViewModels.Ouderavonden
{
    public class DagdeelKeuzeViewModel : ExtendedBindableObject
    {
        /// <summary>
        /// Public so the owner's callback can tell which Dagdeel a row stands for. It is fixed at
        /// construction, and every formatted string is read from it.
        /// </summary>
        public readonly Dagdeel dagdeel;

        private string gespreksMomentFormatted;
        public string GespreksMomentFormatted
        {
            get
            {
                return gespreksMomentFormatted;
            }
            private set
            {
                // Ordinal comparison means identical text raises no change notification.
                if (string.Equals(gespreksMomentFormatted, value, StringComparison.Ordinal)) { return; }
                gespreksMomentFormatted = value;
                OnPropertyChanged();
            }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                if (isSelected == value) { return; }
                isSelected = value;
                // Also notifies under the command's name, so bindings to DagdeelSelectedCommand
                // re-read it when the selection changes.
                OnPropertyChanged("DagdeelSelectedCommand");
                OnPropertyChanged();
            }
        }

        private bool isCheckboxVisible;
        public bool IsCheckboxVisible
        {
            get
            {
                return isCheckboxVisible;
            }
            set
            {
                if (isCheckboxVisible == value) { return; }
                isCheckboxVisible = value;
                // The command's CanExecute returns this flag, so the command's property name is
                // notified as well.
                OnPropertyChanged("DagdeelSelectedCommand");
                OnPropertyChanged();
            }
        }

        private Command dagdeelSelectedCommand;
        private readonly Action<DagdeelKeuzeViewModel, bool> onDagdeelSelected;

        public Command DagdeelSelectedCommand
        {
            get
            {
                // Created once, on first read. Executing sends the inverse of the current
                // IsSelected, so a selected row reports false. CanExecute reads IsCheckboxVisible
                // each time it is queried.
                return dagdeelSelectedCommand ??
                        (dagdeelSelectedCommand = new Command(
                            _ => { onDagdeelSelected?.Invoke(this, !IsSelected); },
                            _ => IsCheckboxVisible));
            }
        }

        public DagdeelKeuzeViewModel(Dagdeel dagdeel, bool isSelected, bool isCheckboxVisible, Action<DagdeelKeuzeViewModel, bool> onDagdeelSelected)
        {

            this.dagdeel = dagdeel;
            this.onDagdeelSelected = onDagdeelSelected;

            IsCheckboxVisible = isCheckboxVisible;
            Update(isSelected);
        }

        /// <summary>
        /// Recomputes the text from the stored Dagdeel, then sets the selection. Both setters skip
        /// unchanged values, so repeating the same state raises no notifications.
        /// </summary>
        public void Update(bool isSelected)
        {
            GespreksMomentFormatted = FormatGespreksMoment();
            IsSelected = isSelected;
        }

        public string FormatGespreksMoment()
        {
            // ToLocalTime returns a Local-kind value unchanged and treats Unspecified as UTC.
            DateTime beginLocal = dagdeel.Beginmoment.ToLocalTime();
            DateTime eindLocal = dagdeel.Eindmoment.ToLocalTime();

            // Only the weekday name comes from this culture. The dd-MM and HH:mm parts are
            // formatted by the interpolation with the current thread culture.
            var huidigeTijdzone = CultureInfo.DefaultThreadCurrentCulture;

            // For example, begin 19:00 and end 19:15 on day 05 of month 03 give "<weekday> 05-03
            // van 19:00 - 19:15".
            return
                $"{huidigeTijdzone.DateTimeFormat.GetDayName(beginLocal.DayOfWeek)} {beginLocal:dd-MM} van {beginLocal:HH:mm} - {eindLocal:HH:mm}";
        }
    }
}
