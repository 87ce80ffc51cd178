/*
 * Holds a measure that has only a description, with change notification like the other agenda
 * entities and cloning through its copy constructor.
 */
using Newtonsoft.Json;
using System;

namespace DravaRel.Models.Entities.Agenda {
    public class Maatregel : EntityBase {
        /// <summary>
        /// The JSON key comes from nameof, so renaming the property also changes the serialized
        /// key.
        /// </summary>
        [JsonProperty(nameof(Omschrijving))]
        public string Omschrijving {
            get => omschrijving;
            internal set {
                if (string.Equals(omschrijving, value, StringComparison.Ordinal)) return;
                omschrijving = value;
                OnPropertyChanged(nameof(Omschrijving));
            }
        }
        private string omschrijving;

        internal Maatregel() { }
        internal Maatregel(Maatregel source) => source.CopyProperties(this);

        public override object Clone() => new Maatregel(this);
    }
}
