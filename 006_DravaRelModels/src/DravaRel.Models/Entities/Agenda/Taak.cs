/*
 * Holds a task attached to an appointment: its content, an optional type, an attachment flag,
 * links and the owning appointment id. The type drives three derived values: a short label for
 * test kinds and the IsTest and IsHuiswerk flags. For that reason its setter announces all of them
 * along with the type itself. TaakTypeExtensions supplies the test rule that IsTest uses.
 */
using System;
using DravaRel.Models.Repos.Links;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Agenda {
    public class Taak : EntityBase {
        [JsonProperty(PropertyName = "inhoud")]
        public string Inhoud {
            get => inhoud;
            internal set {
                if (string.Equals(inhoud, value, StringComparison.Ordinal)) return;
                inhoud = value;
                OnPropertyChanged(nameof(Inhoud));
            }
        }
        private string inhoud;

        [JsonProperty(PropertyName = "type")]
        public TaakType? Type {
            get => type;
            internal set {
                if (type == value) return;
                type = value;
                OnPropertyChanged(nameof(ToetsTypeOmschrijving));
                OnPropertyChanged(nameof(IsHuiswerk));
                OnPropertyChanged(nameof(IsTest));
                OnPropertyChanged(nameof(Type));
            }
        }
        private TaakType? type;

        public string ToetsTypeOmschrijving {
            get {
                // Only four test kinds get a label; Huiswerk, Anders, null and any other value
                // give an empty string.
                switch (Type) {
                    case TaakType.Proefwerk:
                        return "Proefwerk";
                    case TaakType.SchriftelijkeOverhoring:
                        return "SO";
                    case TaakType.Tentamen:
                        return "Tentamen";
                    case TaakType.MondelingeOverhoring:
                        return "MO";
                }

                return string.Empty;
            }
        }

        [JsonProperty(PropertyName = "heeftBijlagen")]
        public bool HeeftBijlagen {
            get => heeftBijlagen;
            internal set {
                if (heeftBijlagen == value) return;
                heeftBijlagen = value;
                OnPropertyChanged(nameof(HeeftBijlagen));
            }
        }
        private bool heeftBijlagen;

        [JsonProperty(PropertyName = "links")]
        public TaakLinks Links {
            get => links;
            internal set {
                // Static object.Equals handles null on either side before deferring to the
                // instance's Equals.
                if (Equals(links, value)) return;
                links = value;
                OnPropertyChanged(nameof(Links));
            }
        }
        /// <summary>
        /// Starts as an empty TaakLinks, so Links is not null until a null is assigned.
        /// </summary>
        private TaakLinks links = new TaakLinks();
        
        [JsonIgnore]
        public bool IsHuiswerk => Type == TaakType.Huiswerk || IsTest;
        
        [JsonIgnore]
        public bool IsTest => Type.HasValue && Type.Value.IsTest();
        
        /// <summary>
        /// Newtonsoft serializes this internal property because it carries an explicit JsonProperty
        /// attribute.
        /// </summary>
        [JsonProperty(PropertyName = "afspraakId")]
        internal int AfspraakId {
            get => afspraakId;
            set {
                if (afspraakId == value) return;
                afspraakId = value;
                OnPropertyChanged(nameof(AfspraakId));
            }
        }
        private int afspraakId;

        internal Taak() { }

        internal Taak(Taak source) {
            source.CopyProperties(this);
        }

        public override object Clone() {
            return new Taak(this);
        }
    }

    public static class TaakTypeExtensions {
        public static bool IsTest(this TaakType type) {
            // Defined by exclusion: every value except Huiswerk and Anders counts as a test,
            // including any value not named here.
            return type != TaakType.Huiswerk && type != TaakType.Anders;
        }
    }
}
