/*
 * Base for models that carries local edit flags and a last-synchronization moment. The three flags
 * collapse into one ObjectState by priority, and the moment is kept as UTC ticks in Ticks, which
 * is the serialized form, while the derived members are excluded from JSON.
 */
using System;
using Magister.Api.Enum;
using Newtonsoft.Json;


namespace Magister.Api.Model.Base
{
    public class BaseModel
    {
        private bool _isGewijzigd;
        private bool _isVerwijderd;
        private bool _isNieuw;

        public bool IsGewijzigd
        {
            get { return _isGewijzigd; }
            set { _isGewijzigd = value; }
        }

        public bool IsVerwijderd
        {
            get { return _isVerwijderd; }
            set { _isVerwijderd = value; }
        }

        public bool IsNieuw
        {
            get { return _isNieuw; }
            set { _isNieuw = value; }
        }

        public long Ticks { get; set; }

        [JsonIgnore]
        public ObjectState ObjectState { get
            {
                // Checks run in fixed priority: a model flagged both new and deleted reports
                // IsNew, and changed outranks deleted.
                if (IsNieuw)
                {
                    return ObjectState.IsNew;
                }
                if (IsGewijzigd)
                {
                    return ObjectState.IsChanged;
                }
                if (IsVerwijderd)
                {
                    return ObjectState.IsDeleted;
                }
                return ObjectState.Default;
            }
        }

        [JsonIgnore]
        public DateTime LastSynchronized
        {
            get
            {
                // Ticks build a DateTime of unspecified kind, which ToLocalTime treats as UTC
                // before converting.
                return new DateTime(this.Ticks).ToLocalTime();
            }
            set
            {
                // A value of unspecified kind is treated as local by ToUniversalTime before its
                // ticks are stored.
                this.Ticks = value.ToUniversalTime().Ticks;
            }
        }

        [JsonIgnore]
        public bool IsNewOrChangedOrDeleted { get { return IsNieuw || IsGewijzigd || IsVerwijderd; } }
    }
}
