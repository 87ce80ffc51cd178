/*
 * Absence detail items grouped under a header Title, which is taken from the first item's date or,
 * when the group is empty, from a month number.
 */
using Magister.Core.ViewModels;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Magister.Core.ObservableCollection
{
    public class AfwezigheidGroupObservableCollection : MagisterObservableCollection<AfwezigheidDetailViewModel>
    {
        private readonly string headerDateLayout;

        public int CompareValue { get; }

        public AfwezigheidGroupObservableCollection(int compareValue, string headerDateLayout)
        {
            CompareValue = compareValue;
            this.headerDateLayout = headerDateLayout;
            // Every change to the items raises PropertyChanged for Title, so a bound header
            // refreshes when the first item changes.
            CollectionChanged += (sender, e) => OnPropertyChanged(new PropertyChangedEventArgs(nameof(Title)));
        }

        public string Title
        {
            get
            {
                var eerste = this.FirstOrDefault();
                // When empty, CompareValue is read as a month: 3 gives the culture's name for
                // March, upper-cased; with no DefaultThreadCurrentCulture the title is empty, and
                // values outside 1 to 13 throw.
                var titel = eerste == null
                    ? CultureInfo.DefaultThreadCurrentCulture?.DateTimeFormat.GetMonthName(CompareValue) ?? string.Empty
                    : eerste.LocalBegin.ToString(headerDateLayout, CultureInfo.DefaultThreadCurrentCulture);
                return titel.ToUpper();
            }
        }
    }
}
