/*
 * Groups PersoneelKindViewModel items under an OuderavondPersoneelKeuzeType key, with a header
 * Title derived from that key. It is built either empty from a key or from a LINQ grouping, in
 * which case the grouped items are copied in order.
 */
using Magister.Core.Enums;
using Magister.Core.ViewModels.Ouderavonden;
using System;
using System.ComponentModel;
using System.Linq;

namespace Magister.Core.ObservableCollection
{
    public class PersoneelKeuzeGroupObservableCollection : MagisterObservableCollection<PersoneelKindViewModel>
    {
        private OuderavondPersoneelKeuzeType _compareValue;

        public OuderavondPersoneelKeuzeType CompareValue
        {
            get => _compareValue;
            // The private setter fixes the key after construction. Title depends on the key, so a
            // change raises notifications for both.
            private set
            {
                // Setting the same value again raises nothing.
                if (_compareValue == value)
                {
                    return;
                }

                _compareValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Title)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CompareValue)));
            }
        }

        public PersoneelKeuzeGroupObservableCollection(OuderavondPersoneelKeuzeType compareValue)
        {
            CompareValue = compareValue;
        }

        public PersoneelKeuzeGroupObservableCollection(IGrouping<OuderavondPersoneelKeuzeType, PersoneelKindViewModel> vms)
        {
            this.CompareValue = vms.Key;
            foreach (var vm in vms)
            {
                // Add raises per-item events, but during construction there are no subscribers
                // yet.
                this.Add(vm);
            }
        }

        public string Title
        {
            get
            {
                // Only Gespreksverzoeken and Docenten have their own headers. Every other key
                // value falls back to "OVERIGE PERSONEELSLEDEN".
                switch (CompareValue)
                {
                    case OuderavondPersoneelKeuzeType.Gespreksverzoeken:
                        return "GESPREKSVERZOEKEN VAN DOCENTEN";

                    case OuderavondPersoneelKeuzeType.Docenten:
                        return "DOCENTEN";
                }
                return "OVERIGE PERSONEELSLEDEN";
            }
        }

        private string FirstCharacterUppercase(string input)
        {
            // Uppercases only the first character, for example "docenten" becomes "Docenten". An
            // empty string throws IndexOutOfRangeException.
            return char.ToUpper(input[0]) + input.Substring(1);
        }
    }
}
