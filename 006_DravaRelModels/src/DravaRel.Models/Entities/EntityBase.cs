/*
 * Base for the model entities: an int Id, serialized as "id", drives equality, hashing and
 * ordering, and each subclass supplies its own Clone. The equality operators defer to
 * object.Equals and the ordering operators to Compare, so every comparison ends in the virtual
 * Equals or CompareTo, which subclasses may override.
 */
using System;
using System.Diagnostics;
using DravaRel.Utils;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities
{
    public abstract class EntityBase : ExtendedBindableObject, ICloneable, IComparable
    {
        protected const int HashPrime = 397;
        private static readonly Random random = new Random();

        /// <summary>
        /// Starts as a non-negative value from the shared Random, so instances that have not yet
        /// received an Id usually compare unequal to each other.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _id = random.Next();

        protected EntityBase()
        {
        }

        [JsonProperty(PropertyName = "id")]
        internal int Id
        {
            get => _id;
            set
            {
                if (_id == value)
                    return;

                _id = value;
                OnPropertyChanged();
            }
        }

        public static bool operator ==(EntityBase first, EntityBase second) => Equals(first, second);
        public static bool operator !=(EntityBase first, EntityBase second) => !Equals(first, second);
        public static bool operator <(EntityBase first, EntityBase second) => Compare(first, second) < 0;
        public static bool operator >(EntityBase first, EntityBase second) => Compare(first, second) > 0;
        public static bool operator <=(EntityBase first, EntityBase second) => Compare(first, second) <= 0;
        public static bool operator >=(EntityBase first, EntityBase second) => Compare(first, second) >= 0;

        /// <summary>
        /// A null first argument equals another null and sorts before anything non-null; otherwise
        /// first.CompareTo decides, and the base version returns -1 when second is null.
        /// </summary>
        public static int Compare(EntityBase first, EntityBase second)
        {
            if (first == null)
                return second == null ? 0 : -1;

            return first.CompareTo(second);
        }

        /// <summary>
        /// Mixes Id with the runtime type, so the same Id in two subclasses hashes apart; Id 2
        /// gives 794 XOR the type's hash.
        /// </summary>
        public override int GetHashCode() => (Id.GetHashCode() * HashPrime) ^ GetType().GetHashCode();

        public virtual int CompareTo(object obj)
        {
            if (!(obj is EntityBase objAsBase && obj != null))
                return -1;

            return Id.CompareTo(objAsBase.Id);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is EntityBase objAsBase))
                return false;

            if (GetType() != obj.GetType())
                return false;

            return GetHashCode() == obj.GetHashCode();
        }

        #region Cloning

        public abstract object Clone();

        #endregion
    }
}
