using System;
using System.ComponentModel;
using Magister.Api.Service.Dto.Toestemmingen;
using Newtonsoft.Json;

namespace Magister.Api.Model.Toestemmingen
{
    /// <summary>
    /// Represents a consent question a student can approve or decline.
    /// </summary>
    public class ToestemmingVraag : INotifyPropertyChanged
    {
        /// <summary>
        /// Each property has its own backing field, so a setter can skip a value that did not
        /// change and raise PropertyChanged only on a real change.
        /// </summary>
        private bool? toestemming;
        private int id;
        private string code;
        private string omschrijving;
        private string uitleg;
        private int volgnummer;
        private DateTime? datumAangepast;
        private bool isSynced;

        /// <summary>Initializes a new instance of the <see cref="ToestemmingVraag"/> class.</summary>
        internal ToestemmingVraag() { }

        /// <summary>Initializes a new instance of the <see cref="ToestemmingVraag"/> class.</summary>
        /// <param name="dto">The DTO.</param>
        internal ToestemmingVraag(ToestemmingVraagDto dto)
        {
            Id = dto.Id;
            Code = dto.Code;
            Omschrijving = dto.Omschrijving;
            Uitleg = dto.Uitleg;
            Volgnummer = dto.Volgnummer;
            DatumAangepast = dto.DatumAangepast;
            Toestemming = dto.Toestemming;
            // A question counts as synced only when the server already holds an answer. An
            // unanswered question (null) starts out unsynced.
            IsSynced = dto.Toestemming.HasValue;
        }

        /// <summary>Occurs when a property value changes.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Gets the identifier.</summary>
        [JsonProperty]
        public int Id
        {
            get { return id; }
            internal set
            {
                // Value compare for an int: assigning the same id raises no event.
                if (id == value)
                    return;

                id = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Id)));
            }
        }

        /// <summary>Gets the code.</summary>
        [JsonProperty]
        public string Code
        {
            get { return code; }
            internal set
            {
                // Ordinal compare, so a change in letter case alone counts as a change and raises
                // the event. Null equals null here.
                if (string.Equals(code, value, StringComparison.Ordinal))
                    return;

                code = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Code)));
            }
        }

        /// <summary>Gets the omschrijving.</summary>
        [JsonProperty]
        public string Omschrijving
        {
            get { return omschrijving; }
            internal set
            {
                if (string.Equals(omschrijving, value, StringComparison.Ordinal))
                    return;

                omschrijving = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Omschrijving)));
            }
        }

        /// <summary>Gets the uitleg.</summary>
        [JsonProperty]
        public string Uitleg
        {
            get { return uitleg; }
            internal set
            {
                if (string.Equals(uitleg, value, StringComparison.Ordinal))
                    return;

                uitleg = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Uitleg)));
            }
        }

        /// <summary>Gets the volgnummer.</summary>
        [JsonProperty]
        public int Volgnummer
        {
            get { return volgnummer; }
            internal set
            {
                if (volgnummer == value)
                    return;

                volgnummer = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Volgnummer)));
            }
        }

        /// <summary>Gets the datum aangepast.</summary>
        [JsonProperty]
        public DateTime? DatumAangepast
        {
            get { return datumAangepast; }
            set
            {
                // The getter returns the field, so this compares the stored value. Null against a
                // date counts as a change.
                if (DatumAangepast == value)
                    return;

                datumAangepast = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DatumAangepast)));
            }
        }

        /// <summary>Gets the toestemming.</summary>
        [JsonProperty]
        public bool? Toestemming
        {
            get { return toestemming; }
            set
            {
                // Nullable compare: going from null to true or false counts as a change, and so
                // does going back to null.
                if (Toestemming == value)
                    return;

                if(toestemming != value)
                {
                    toestemming = value;
                    // HasApproved and HasDeclined are derived from Toestemming, so bound views are
                    // told about them as well.
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(this.Toestemming)));
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(this.HasApproved)));
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(this.HasDeclined)));
                }

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(HasApproved)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(HasDeclined)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Toestemming)));
            }
        }

        /// <summary>Gets a value indicating whether this <see cref="ToestemmingVraag"/> is has approved.</summary>
        [JsonIgnore]
        public bool HasApproved => this.Toestemming == true;
        /// <summary>Gets a value indicating whether this <see cref="ToestemmingVraag"/> is has declined.</summary>
        [JsonIgnore]
        public bool HasDeclined => this.Toestemming == false;

        /// <summary>Gets a value indicating whether this instance is synced.</summary>
        [JsonProperty]
        public bool IsSynced
        {
            get { return isSynced; }
            set
            {
                // IsSynced is not changed by setting Toestemming. Whoever changes an answer
                // decides whether it is still synced.
                if (isSynced == value)
                    return;

                isSynced = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsSynced)));
            }
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public ToestemmingVraag Clone()
        {
            // Clone round-trips through JSON. The copy gets its own backing values and no
            // PropertyChanged subscribers. The JsonIgnore members are not written and are derived
            // again from Toestemming.
            return JsonConvert.DeserializeObject<ToestemmingVraag>(JsonConvert.SerializeObject(this));
        }

        /// <summary>
        /// Converts this <see cref="ToestemmingVraag"/> instance to its DTO representation.
        /// </summary>
        /// <returns><see cref="ToestemmingAntwoordDto"/>.</returns>
        internal ToestemmingAntwoordDto ToDto()
        {
            // The answer DTO is built from this question's current values.
            return new ToestemmingAntwoordDto(this);
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // With no subscribers the invoke is skipped, so raising is safe before any view binds.
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
