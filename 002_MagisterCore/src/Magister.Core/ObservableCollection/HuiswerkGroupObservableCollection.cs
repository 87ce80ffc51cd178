/*
 * Appointments grouped under a title taken from the first item's local start date.
 */
using Magister.Api.Model;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Magister.Core.ObservableCollection
{
    public class HuiswerkGroupObservableCollection : MagisterObservableCollection<Afspraak>
    {
        public int CompareDay { get; }

        public HuiswerkGroupObservableCollection(int compareDay)
        {
            CompareDay = compareDay;
            CollectionChanged += (sender, e) => OnPropertyChanged(new PropertyChangedEventArgs(nameof(Title)));
        }

        /// <summary>
        /// A first item starting Tuesday 5 March gives a title like "TUESDAY 5 MARCH" in the
        /// default thread culture; an empty group gives an empty string.
        /// </summary>
        public string Title => this.FirstOrDefault()?.LocalBegin.ToString("dddd d MMMM", CultureInfo.DefaultThreadCurrentCulture).ToUpper() ?? string.Empty;
    }
}
