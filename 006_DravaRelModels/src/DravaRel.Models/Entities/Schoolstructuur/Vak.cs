/*
 * Subject entity with a Code and Omschrijving read from "Code" and "Omschrijving". Each setter
 * compares with ordinal equality, leaving the field and listeners untouched for an equal value.
 * Clone returns a new Vak filled from this one by CopyProperties in the protected constructor.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Schoolstructuur
{
    public class Vak : EntityBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _code;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _omschrijving;

        internal Vak()
        {
        }

        protected Vak(Vak vak)
        {
            vak.CopyProperties(this);
        }

        #region Serialized Fields

        [JsonProperty(PropertyName = "Code")]
        public string Code
        {
            get => _code;
            internal set
            {
                // Ordinal comparison, so values that differ only in case still count as a change
                // and notify.
                if (string.Equals(_code, value, StringComparison.Ordinal))
                    return;

                _code = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "Omschrijving")]
        public string Omschrijving
        {
            get => _omschrijving;
            internal set
            {
                if (string.Equals(_omschrijving, value, StringComparison.Ordinal))
                    return;

                _omschrijving = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Cloning

        public override object Clone()
        {
            return new Vak(this);
        }

        #endregion
    }
}
