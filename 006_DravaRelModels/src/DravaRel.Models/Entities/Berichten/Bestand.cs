/*
 * File entity with an id, a name, a size, a location and an optional thumbnail, each raising a
 * change notification only when its value changes. The first four properties have no JSON
 * attributes, so Newtonsoft maps them by property name. The thumbnail is kept out of JSON.
 * BestandInfo carries just a size, and BestandResponse an id and a name.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace DravaRel.Models.Entities.Berichten
{
    public class Bestand : EntityBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int blh;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string bli;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        long blj;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string blk;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        byte[] bll;

        public Bestand()
        {
        }

        internal Bestand(Bestand source)
        {
            EntityExtension.CopyProperties(source, this, true);
        }

        public int BestandId
        {
            get => blh;
            set
            {
                if (blh == value) return;
                blh = value;
                OnPropertyChanged(nameof(BestandId));
            }
        }

        public string Naam
        {
            get => bli;
            set
            {
                if (string.Equals(bli, value, StringComparison.Ordinal)) return;
                bli = value;
                OnPropertyChanged(nameof(Naam));
            }
        }

        public long Grootte
        {
            get => blj;
            set
            {
                if (blj == value) return;
                blj = value;
                OnPropertyChanged(nameof(Grootte));
            }
        }

        public string Locatie
        {
            get => blk;
            set
            {
                if (string.Equals(blk, value, StringComparison.Ordinal)) return;
                blk = value;
                OnPropertyChanged(nameof(Locatie));
            }
        }

        [ExternalData, JsonIgnore]
        public byte[] Thumb
        {
            get => bll;
            internal set
            {
                // For byte arrays object.Equals compares references, so assigning a new array with
                // the same bytes still raises both notifications.
                if (Equals(Thumb, value)) return;
                bll = value;
                // HasThumb is derived from Thumb, so its notification is raised here and bindings
                // on it can update.
                OnPropertyChanged(nameof(HasThumb));
                OnPropertyChanged(nameof(Thumb));
            }
        }

        [JsonIgnore]
        public bool HasThumb => Thumb != null;

        public override object Clone() => new Bestand(this);
    }

    public class BestandInfo
    {
        /// <summary>
        /// Wraps a size in bytes or another unit, as the caller chooses. The constructor just
        /// stores it, and it stays settable afterwards.
        /// </summary>
        public BestandInfo(long size)
        {
            Size = size;
        }

        public long Size { get; set; }
    }

    public class BestandResponse
    {
        public int Id { get; set; }

        public string Naam { get; set; }

        public BestandResponse()
        {
        }
    }
}
