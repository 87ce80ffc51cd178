/*
 * Holds a Dagdeel's id and its begin, end, early and late moments converted to local time, and
 * derives two display strings from begin and end. Each time property notifies only on a real
 * change. The begin and end setters also raise notifications for the derived strings that read
 * them, so bound labels refresh. A parameterless instance starts with id zero and every moment at
 * DateTime.MinValue until its setters are called.
 */
using Magister.Api.Model.Ouderavonden;
using Magister.Core.ViewModels.Base;
using System;
using System.Globalization;
using DravaRel.Utils;

namespace Magister.Core.ViewModels.Ouderavonden
{
    public class DagdeelViewModel : ExtendedBindableObject
    {
        /// <summary>
        /// A public field, so assigning it raises no change notification. Only the Dagdeel
        /// constructor sets it here.
        /// </summary>
        public int dagdeelId;

        private DateTime beginmomentLocal;
        public DateTime BeginmomentLocal
        {
            get { return beginmomentLocal; }
            set
            {
                // DateTime.Equals compares Ticks only and ignores Kind. The same clock reading
                // with a different Kind therefore counts as unchanged.
                if(DateTime.Equals(beginmomentLocal, value))
                {
                    return;
                }
                beginmomentLocal = value;
                // Both derived strings read the begin moment, so both are notified. The end setter
                // notifies only the long form, the only one that reads it.
                OnPropertyChanged("GespreksMomentFormatted");
                OnPropertyChanged("GespreksMomentFormattedShort");
                OnPropertyChanged();
            }
        }

        private DateTime eindmomentLocal;
        public DateTime EindmomentLocal
        {
            get { return eindmomentLocal; }
            set
            {
                if (DateTime.Equals(eindmomentLocal, value))
                {
                    return;
                }
                eindmomentLocal = value;
                OnPropertyChanged("GespreksMomentFormatted");
                OnPropertyChanged();
            }
        }

        private DateTime vroegmomentLocal;
        public DateTime VroegmomentLocal
        {
            get { return vroegmomentLocal; }
            set
            {
                // No derived property reads the early or late moments, so only their own change is
                // raised.
                if (DateTime.Equals(vroegmomentLocal, value))
                {
                    return;
                }
                vroegmomentLocal = value;
                OnPropertyChanged();
            }
        }

        private DateTime laatmomentLocal;
        public DateTime LaatmomentLocal
        {
            get { return laatmomentLocal; }
            set
            {
                if (DateTime.Equals(laatmomentLocal, value))
                {
                    return;
                }
                laatmomentLocal = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Neither constructor takes this from the Dagdeel. It stays false until a caller sets it.
        /// </summary>
        private bool dubbeleDuur;
        public bool DubbeleDuur
        {
            get { return dubbeleDuur; }
            set
            {
                if (dubbeleDuur == value) { return; }

                dubbeleDuur = value;
                OnPropertyChanged();
            }
        }

        public string GespreksMomentFormatted
        {
            get
            {
                var arrivalTime = BeginmomentLocal;
                var departureTime = EindmomentLocal;
                var timeZoneName = CultureInfo.DefaultThreadCurrentCulture;
                // Uses "tot" where the selection rows use a dash. For example, 19:00 to 21:00 on
                // day 05 of month 03 gives "<weekday> 05-03 van 19:00 tot 21:00".
                var gespreksMoment = $"{timeZoneName.DateTimeFormat.GetDayName(arrivalTime.DayOfWeek)} {arrivalTime:dd-MM} van {arrivalTime:HH:mm} tot {departureTime:HH:mm}";
                return gespreksMoment;
            }
        }

        public string GespreksMomentFormattedShort
        {
            get
            {
                var arrivalTime = BeginmomentLocal;
                var timeZoneName = CultureInfo.DefaultThreadCurrentCulture;
                // MMM yields the current culture's abbreviated month name, so this reads
                // "<weekday> 05 <month> vanaf 19:00 uur". The end moment is not shown.
                var gespreksMoment = $"{timeZoneName.DateTimeFormat.GetDayName(arrivalTime.DayOfWeek)} {arrivalTime:dd MMM} vanaf {arrivalTime:HH:mm} uur";
                return gespreksMoment;
            }
        }

        public DagdeelViewModel()
        {
            
        }

        public DagdeelViewModel(Dagdeel dagdeel)
        {
            dagdeelId = dagdeel.Id;
            // Each value goes through its setter. Since the fields start at MinValue, any real
            // moment is stored and notified. ToLocalTime treats Unspecified kind as UTC.
            BeginmomentLocal = dagdeel.Beginmoment.ToLocalTime();
            EindmomentLocal = dagdeel.Eindmoment.ToLocalTime();
            VroegmomentLocal = dagdeel.Vroegmoment.ToLocalTime();
            LaatmomentLocal = dagdeel.Laatmoment.ToLocalTime();
        }
    }
}
