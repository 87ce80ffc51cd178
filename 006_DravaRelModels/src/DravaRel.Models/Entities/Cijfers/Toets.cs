/*
 * Models a test on top of ToetsBase, adding a finalized flag, who changed it and when, HTML
 * content, and MagOnderliggendeAanmaken. CanDelete, CanFinalize and CanRestore combine
 * IsGepubliceerd with IsAfgerond. IsAfgerond's setter raises them directly, while IsGepubliceerd
 * lives in ToetsBase, so every constructor chains to the parameterless one, which subscribes to
 * IsGepubliceerd changes and re-raises the three flags.
 */
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Entities.Schoolstructuur;
using DravaRel.Models.Repos.Links;
using DravaRel.Utils;
using DravaRel.Utils.Services;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Cijfers
{
    [DebuggerDisplay("{Titel} ({Id})")]
    public class Toets : ToetsBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isAfgerond;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? gewijzigdOp;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Medewerker gewijzigdDoor;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string inhoud;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool magOnderliggendeAanmaken;
        
        internal Toets()
        {
            // Volg PropertyChanged van IsGepubliceerd en update afgeleide properties hiervan
            this.WhenValueChanged(t => t.IsGepubliceerd)
                .Do(_ =>
                {
                    // The base setter for IsGepubliceerd only notifies CanWijzigKolommen and
                    // itself, so this subscription is what tells bindings the three derived flags
                    // may have changed.
                    this.RaisePropertyChanged(() => this.CanFinalize);
                    this.RaisePropertyChanged(() => this.CanDelete);
                    this.RaisePropertyChanged(() => this.CanRestore);
                })
                .Subscribe();
        }

        /// <summary>
        /// Les must be non-null; its Vak and Groep seed the collections, and the three assignments
        /// go through setters that raise notifications.
        /// </summary>
        internal Toets(ToetsType type, DateTime afnamedatum, string title, Les les) : this()
        {
            this.Type = type;
            this.AfnameOp = afnamedatum;
            this.Titel = title;

            this.VakkenInternal.Add(les.Vak);
            this.GroepenInternal.Add(les.Groep);
        }

        protected Toets(Toets source) : this()
        {
            // Chains to this() first so the copy gets its own IsGepubliceerd subscription before
            // the fields are copied over.
            source.CopyProperties<Toets>(this, copyPrivateProperties: true);
        }

        [JsonProperty(PropertyName = "isAfgerond")]
        public bool IsAfgerond
        {
            get => this.isAfgerond;
            internal set
            {
                if (this.isAfgerond == value) return;
                
                this.isAfgerond = value;
                this.OnPropertyChanged(nameof(CanDelete));
                this.OnPropertyChanged(nameof(CanFinalize));
                this.OnPropertyChanged(nameof(CanRestore));
                this.OnPropertyChanged(nameof(IsAfgerond));
            }
        }

        [JsonProperty(PropertyName = "gewijzigdOp")]
        public DateTime? GewijzigdOp
        {
            get => this.gewijzigdOp;
            internal set
            {
                // Nullable arguments route this to object.Equals, so null to null is treated as
                // unchanged.
                if (DateTime.Equals(this.GewijzigdOp, value)) return;

                this.gewijzigdOp = value;
                this.OnPropertyChanged(nameof(GewijzigdOp));
            }
        }

        [JsonProperty(PropertyName = "gewijzigdDoor")]
        public Medewerker GewijzigdDoor
        {
            get => this.gewijzigdDoor;
            internal set
            {
                if (Equals(this.gewijzigdDoor, value)) return;

                this.gewijzigdDoor = value;
                this.OnPropertyChanged(nameof(GewijzigdDoor));
            }
        }

        [JsonProperty(PropertyName = "inhoud")]
        public string Inhoud
        {
            get => this.inhoud;
            internal set
            {
                if (string.Equals(this.inhoud, value, StringComparison.Ordinal)) return;

                this.inhoud = value;

                // Inhoud is gevoelig voor ongewenste HTML-formatting
                this.OnPropertyChanged(nameof(HasInhoud));
                // HasInhoud derives from Inhoud, so its notification goes out on every change of
                // the text.
                this.OnPropertyChanged(nameof(Inhoud));
            }
        }

        [JsonProperty(PropertyName = "magOnderliggendeAanmaken")]
        public bool MagOnderliggendeAanmaken
        {
            get => this.magOnderliggendeAanmaken;
            internal set
            {
                if (this.magOnderliggendeAanmaken == value) return;
                
                this.magOnderliggendeAanmaken = value;
                this.OnPropertyChanged(nameof(MagOnderliggendeAanmaken));
            }
        }
        
        /// <summary>
        /// Truth table: unpublished and open gives only CanDelete, published and open only
        /// CanFinalize, published and finalized only CanRestore, unpublished but finalized none of
        /// the three.
        /// </summary>
        public bool CanDelete => !this.IsGepubliceerd && !this.IsAfgerond;
        public bool CanFinalize => this.IsGepubliceerd && !this.IsAfgerond;
        public bool CanRestore => this.IsGepubliceerd && this.IsAfgerond;

        /// <summary>
        /// Runs Inhoud through SanitizeHtml first, so only the sanitized result has to contain
        /// non-whitespace text for this to be true.
        /// </summary>
        [JsonIgnore]
        public bool HasInhoud => !string.IsNullOrWhiteSpace(this.Inhoud.SanitizeHtml());
        
        public override object Clone() => new Toets(this);
    }
}
