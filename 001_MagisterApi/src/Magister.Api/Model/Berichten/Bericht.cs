/*
 * Holds one message as a bindable model whose setters compare the new value with the backing
 * field, store it and then raise change notifications for the property itself and for every
 * computed property that reads it. The computed members are marked JsonIgnore, so Json.NET skips
 * them. They convert the timestamps to local time, format them with the nl-NL culture, join
 * recipient and attachment names, and derive read and selection state. Selection has two parts:
 * IsSelected reads true only while IsSelectable is also true, so either flag can be set first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Magister.Api.Enum;
using Magister.Api.Helpers;
using Magister.Api.Model.Base;
using Newtonsoft.Json;
using ReactiveUI;

namespace Magister.Api.Model
{
    /// <summary>
    /// Implements IReactiveObject by hand so that ReactiveUI's RaisePropertyChanged extension can
    /// fire these events. The constructor calls SubscribePropertyChangedEvents to register this
    /// instance with ReactiveUI's change tracking.
    /// </summary>
    public class Bericht : BaseModel, IReactiveObject
    {
        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        void IReactiveObject.RaisePropertyChanging(System.ComponentModel.PropertyChangingEventArgs args) => PropertyChanging?.Invoke(this, args);
        void IReactiveObject.RaisePropertyChanged(System.ComponentModel.PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
        public Bericht() => this.SubscribePropertyChangedEvents();

        /// <summary>
        /// Backing fields for the properties below. Each setter compares against its field, so
        /// assigning an equal value raises no notification.
        /// </summary>
        private int _id;
        private int _mapId;
        private string _mapTitel;
        private string _onderwerp;
        private Contact _afzender;
        private string _ingekortBericht;
        private DateTime _verstuurdOp;
        private bool _isGelezen;
        private bool _heeftPrioriteit;
        private bool _heeftBijlagen;
        private List<Contact> _ontvangers;
        private DateTime _begin;
        private DateTime _einde;
        private Soort _soort;
        private List<BerichtBijlage> _bijlagen;
        private string _inhoud;
        private bool _isBeantwoorden;
        private bool _isDoorsturen;
        private string _nieuweInhoud;
        private bool _selectable;
        private bool _isSelected;

        public int Id
        {
            get { return _id; }
            set
            {
                if (_id == value) return;
                _id = value;
                this.RaisePropertyChanged("Id");
            }
        }

        public int MapId
        {
            get { return _mapId; }
            set
            {
                if (_mapId == value) return;
                _mapId = value;
                // DatumTijdVerzonden picks its format from MapId, so a change of MapId must
                // refresh it as well.
                this.RaisePropertyChanged("DatumTijdVerzonden");
                this.RaisePropertyChanged("MapId");
            }
        }

        public string MapTitel
        {
            get { return _mapTitel; }
            set
            {
                if (string.Equals(_mapTitel, value, StringComparison.Ordinal)) return;
                _mapTitel = value;
                this.RaisePropertyChanged("MapTitel");
            }
        }

        public string Onderwerp
        {
            get { return _onderwerp; }
            set
            {
                if (string.Equals(_onderwerp, value, StringComparison.Ordinal)) return;
                _onderwerp = value;
                this.RaisePropertyChanged("Onderwerp");
            }
        }

        public Contact Afzender
        {
            get { return _afzender; }
            set
            {
                if (Equals(_afzender, value)) return;
                _afzender = value;
                this.RaisePropertyChanged("Afzender");
            }
        }

        public string IngekortBericht
        {
            get { return _ingekortBericht; }
            set
            {
                if (string.Equals(_ingekortBericht, value, StringComparison.Ordinal)) return;
                _ingekortBericht = value;
                this.RaisePropertyChanged("IngekortBericht");
            }
        }

        public DateTime VerstuurdOp
        {
            get { return _verstuurdOp; }
            set
            {
                if (DateTime.Equals(_verstuurdOp, value)) return;
                _verstuurdOp = value;
                // LocalVerstuurdOp, DatumVerzonden and DatumTijdVerzonden all read this timestamp,
                // so each one is refreshed along with it.
                this.RaisePropertyChanged("LocalVerstuurdOp");
                this.RaisePropertyChanged("DatumVerzonden");
                this.RaisePropertyChanged("DatumTijdVerzonden");
                this.RaisePropertyChanged("VerstuurdOp");
            }
        }
        
        public bool IsGelezen
        {
            get { return _isGelezen; }
            set
            {
                if (_isGelezen == value) return;
                _isGelezen = value;
                // MarkeerStatus and IsOngelezen both read IsGelezen, so they are refreshed
                // whenever it flips.
                this.RaisePropertyChanged("MarkeerStatus");
                this.RaisePropertyChanged("IsOngelezen");
                this.RaisePropertyChanged("IsGelezen");
            }
        }

        public bool HeeftPrioriteit
        {
            get { return _heeftPrioriteit; }
            set
            {
                if (_heeftPrioriteit == value) return;
                _heeftPrioriteit = value;
                this.RaisePropertyChanged("HeeftPrioriteit");
            }
        }

        public bool HeeftBijlagen
        {
            get { return _heeftBijlagen; }
            set
            {
                if (_heeftBijlagen == value) return;
                _heeftBijlagen = value;
                this.RaisePropertyChanged("HeeftBijlagen");
            }
        }

        public List<Contact> Ontvangers
        {
            get { return _ontvangers; }
            set
            {
                // List<T> does not override Equals, so this is a reference check. Assigning the
                // same list after changing its items in place raises nothing, while a new list
                // with identical contents still notifies.
                if (Equals(Ontvangers, value)) return;
                _ontvangers = value;
                this.RaisePropertyChanged("DisplayOntvangers");
                this.RaisePropertyChanged("VerzondenAan");
                this.RaisePropertyChanged("Ontvangers");
            }
        }

        public DateTime Begin
        {
            get { return _begin; }
            set
            {
                if (DateTime.Equals(_begin, value)) return;
                _begin = value;
                // TijdOntvangen formats Begin rather than VerstuurdOp, so it follows this
                // property.
                this.RaisePropertyChanged("LocalBegin");
                this.RaisePropertyChanged("TijdOntvangen");
                this.RaisePropertyChanged("Begin");
            }
        }

        public DateTime Einde
        {
            get { return _einde; }
            set
            {
                if (DateTime.Equals(_einde, value)) return;
                _einde = value;
                this.RaisePropertyChanged("LocalEinde");
                this.RaisePropertyChanged("Einde");
            }
        }

        public Soort Soort
        {
            get { return _soort; }
            set
            {
                if (_soort == value) return;
                _soort = value;
                this.RaisePropertyChanged("Soort");
            }
        }

        public List<BerichtBijlage> Bijlagen
        {
            get { return _bijlagen; }
            set
            {
                // Four attachment summaries read this list, so all of them are refreshed. As with
                // Ontvangers, the comparison is by reference.
                if (Equals(Bijlagen, value)) return;
                _bijlagen = value;
                this.RaisePropertyChanged("BijlagenLijst");
                this.RaisePropertyChanged("AantalBijlagen");
                this.RaisePropertyChanged("BijlagenText");
                this.RaisePropertyChanged("HasCount");
                this.RaisePropertyChanged("Bijlagen");
            }
        }

        public string Inhoud
        {
            get { return _inhoud; }
            set
            {
                if (string.Equals(_inhoud, value, StringComparison.Ordinal)) return;
                _inhoud = value;
                this.RaisePropertyChanged("HtmlInhoud");
                this.RaisePropertyChanged("Inhoud");
                // Notifications for the full text fire first. Text longer than 10000 characters is
                // then cut to its first 10000, and the same two notifications fire again so
                // listeners end up with the shortened value. A 12500-character body keeps 10000
                // characters; exactly 10000 is left as is, and null skips the check.
                if (_inhoud?.Length > 10000)
                {
                    _inhoud = _inhoud.Substring(0, 10000);
                    this.RaisePropertyChanged("HtmlInhoud");
                    this.RaisePropertyChanged("Inhoud");
                }
            }
        }

        #region Local
        /// <summary>
        /// DateTime.ToLocalTime treats Utc and Unspecified values as UTC and returns Local values
        /// unchanged, so a time read from JSON without a zone is taken as UTC.
        /// </summary>
        [JsonIgnore]
        public DateTime LocalBegin => Begin.ToLocalTime();

        [JsonIgnore]
        public DateTime LocalEinde => Einde.ToLocalTime();

        [JsonIgnore]
        public DateTime LocalVerstuurdOp => VerstuurdOp.ToLocalTime();

        #endregion Local

        #region Display
        [JsonIgnore]
        public string DisplayOntvangers
        {
            get
            {
                // A null list yields an empty string, and an empty list does too, because joining
                // no names gives an empty string.
                if (Ontvangers == null)
                {
                    return string.Empty;
                }

                return string.Join(", ", Ontvangers.Select(v => v.VolledigeNaam));
            }
        }
        #endregion Display

        #region Calculated
        [JsonIgnore]
        public string DatumVerzonden
        {
            get
            {
                // The nl-NL culture makes the month name come out in Dutch, in the layout
                // two-digit day, full month name, four-digit year. The second ToLocalTime leaves
                // an already local value unchanged.
                CultureInfo culture = new CultureInfo("nl-NL");
                return LocalVerstuurdOp.ToLocalTime().ToString("dd MMMM yyyy", culture);
            }
        }

        [JsonIgnore]
        public string DatumTijdVerzonden
        {
            get
            {
                // Both branches share the day-month-year layout, so map 4 differs only by dropping
                // the 24-hour HH:mm time.
                CultureInfo culture = new CultureInfo("nl-NL");
                // In map 4 we only display the date
                if (MapId == 4)
                {
                    return DatumVerzonden;
                }
               
                // In all other cases we display the date and time
                return LocalVerstuurdOp.ToLocalTime().ToString("dd MMMM yyyy HH:mm", culture);
               
            }
        }

        [JsonIgnore]
        public string TijdOntvangen
        {
            get
            {
                CultureInfo culture = new CultureInfo("nl-NL");
                // Picks the shortest label for Begin relative to the local date today: a 24-hour
                // time for today, gisteren for yesterday, then the fallbacks below.
                if (LocalBegin.Date == DateTime.Now.Date)
                {
                    return LocalBegin.ToString("HH:mm", culture);
                }
                if (LocalBegin.Date == DateTime.Now.AddDays(-1).Date)
                {
                    return "gisteren";
                }
                // Dates after the day seven days back show the weekday name. That covers the
                // previous six days and any later date, and the name follows the current thread
                // culture because no culture is passed. Older dates use the nl-NL short date
                // pattern. A message from six days ago shows its weekday; one from seven days ago
                // shows its short date.
                return LocalBegin.Date > DateTime.Now.AddDays(-7).Date ? LocalBegin.ToString("dddd") : LocalBegin.ToString("d", culture);
            }
        }

        /// <summary>
        /// Aggregate throws on an empty sequence, which is why the Count check comes first. Names
        /// are joined with a semicolon and no space, unlike the comma list in DisplayOntvangers.
        /// </summary>
        [JsonIgnore]
        public string VerzondenAan => Ontvangers != null && Ontvangers.Count > 0 ?
            Ontvangers
            .Select(i => i.VolledigeNaam)
            .Aggregate((i, j) => i + ";" + j) : string.Empty;
        #endregion Calculated

        #region Attachments

        /// <summary>
        /// Same guard for attachment names: null or empty gives an empty string, otherwise the
        /// names are joined by semicolons.
        /// </summary>
        [JsonIgnore]
        public string BijlagenLijst => Bijlagen != null && Bijlagen.Count > 0 ?
            Bijlagen.Select(i => i.Naam).Aggregate((i, j) => i + ";" + j) : string.Empty;

        /// <summary>
        /// A null list gives an empty string, while an empty list gives "0".
        /// </summary>
        [JsonIgnore]
        public string AantalBijlagen => Bijlagen?.Count.ToString() ?? string.Empty;

        /// <summary>
        /// Null counts as zero here, so the label always carries a number, for example Bijlagen
        /// (0).
        /// </summary>
        [JsonIgnore]
        public string BijlagenText => $"Bijlagen ({(Bijlagen?.Count ?? 0).ToString()})";

        /// <summary>
        /// False for both a null list and an empty list.
        /// </summary>
        [JsonIgnore]
        public bool HasCount => Bijlagen?.Any() ?? false;

        #endregion Attachments

        #region Content

        /// <summary>
        /// Computed on every read from Inhoud, whose setter raises this property's notification
        /// whenever the body changes.
        /// </summary>
        [JsonIgnore]
        public string HtmlInhoud => HtmlHelper.ReFormatHTML(Inhoud);
        #endregion Content

        #region Navigation
        /// <summary>
        /// IsBeantwoorden, IsDoorsturen and NieuweInhoud are local state. JsonIgnore keeps them out
        /// of serialized messages, and they stay at their defaults after deserialization.
        /// </summary>
        [JsonIgnore]
        public bool IsBeantwoorden
        {
            get { return _isBeantwoorden; }
            set
            {
                if (_isBeantwoorden == value) return;
                _isBeantwoorden = value;
                this.RaisePropertyChanged("IsBeantwoorden");
            }
        }

        [JsonIgnore]
        public bool IsDoorsturen
        {
            get { return _isDoorsturen; }
            set
            {
                if (_isDoorsturen == value) return;
                _isDoorsturen = value;
                this.RaisePropertyChanged("IsDoorsturen");
            }
        }

        [JsonIgnore]
        public string NieuweInhoud
        {
            get { return _nieuweInhoud; }
            set
            {
                if (string.Equals(_nieuweInhoud, value, StringComparison.Ordinal)) return;
                _nieuweInhoud = value;
                this.RaisePropertyChanged("NieuweInhoud");
            }
        }
        #endregion Navigation

        /// <summary>
        /// Returns the opposite of the current state: Gelezen while the message is unread and
        /// Ongelezen once it is read.
        /// </summary>
        [JsonIgnore]
        public string MarkeerStatus => IsGelezen == false ? "Gelezen" : "Ongelezen";

        [JsonIgnore]
        public bool IsSelectable
        {
            get { return _selectable; }
            set
            {
                // IsSelected and SelectedState both depend on this flag through the IsSelected
                // getter, so they are refreshed with it.
                if (_selectable == value) return;
                _selectable = value;
                this.RaisePropertyChanged("IsSelected");
                this.RaisePropertyChanged("SelectedState");
                this.RaisePropertyChanged("IsSelectable");
            }
        }

        [JsonIgnore]
        public bool IsSelected
        {
            // Reads true only when the stored flag and IsSelectable are both true. The setter
            // compares against the stored flag, so a true set while the message is unselectable is
            // kept and shows up once IsSelectable turns true.
            get { return _isSelected && IsSelectable; }

            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                this.RaisePropertyChanged("SelectedState");
                this.RaisePropertyChanged("IsSelected");
            }
        }

        [JsonIgnore]
        public SelectedState SelectedState => IsSelected ? SelectedState.Selected : SelectedState.NotSelected;

        [JsonIgnore]
        public bool IsOngelezen => !IsGelezen;
    }
}
