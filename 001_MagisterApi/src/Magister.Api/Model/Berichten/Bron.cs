/*
 * Extends the attachment base with metadata about a source item. Each property is bound to a
 * single-letter JSON key and raises its own change notification when the value differs. Two
 * computed members read inherited data: IsMap checks the inherited BronSoort, and FolderSortOrder
 * turns a handful of fixed negative Ids into ranks for ordering.
 */
using System;
using Magister.Api.Enum;
using Magister.Api.Model.Base;
using Newtonsoft.Json;
using ReactiveUI;

namespace Magister.Api.Model
{
    /// <summary>
    ///  Deze class representeert een bron in een bericht in Magister.
    /// </summary>
    public class Bron : BaseBijlageExtension
    {
        private string _self;
        private int _privilege;
        private int _type;
        private string _parentGuid;
        private DateTime? _gewijzigdOp;
        private string _geplaatstDoor;
        private DateTime? _geplaatstOp;

        /// <summary>
        /// Json.NET reads and writes the name given in JsonProperty, not the C# name, so changing
        /// the letter changes the wire format.
        /// </summary>
        [JsonProperty("b")]
        public string Self
        {
            get { return _self; }
            set
            {
                if (string.Equals(_self, value, StringComparison.Ordinal)) return;
                _self = value;
                this.RaisePropertyChanged("Self");
            }
        }

        [JsonProperty("c")]
        public int Privilege
        {
            get { return _privilege; }
            set
            {
                if (_privilege == value) return;
                _privilege = value;
                this.RaisePropertyChanged("Privilege");
            }
        }

        [JsonProperty("d")]
        public int Type
        {
            get { return _type; }
            set
            {
                if (_type == value) return;
                _type = value;
                this.RaisePropertyChanged("Type");
            }
        }

        [JsonProperty("f")]
        public string ParentGUID
        {
            get { return _parentGuid; }
            set
            {
                if (string.Equals(_parentGuid, value, StringComparison.Ordinal)) return;
                _parentGuid = value;
                this.RaisePropertyChanged("ParentGUID");
            }
        }

        [JsonProperty("g")]
        public DateTime? GewijzigdOp
        {
            get { return _gewijzigdOp; }
            set
            {
                // Compares the nullable values. Two nulls count as equal and raise nothing, while
                // null against a value counts as a change; GeplaatstOp behaves the same way.
                if (DateTime.Equals(GewijzigdOp, value)) return;
                _gewijzigdOp = value;
                this.RaisePropertyChanged("GewijzigdOp");
            }
        }

        [JsonProperty("h")]
        public string GeplaatstDoor
        {
            get { return _geplaatstDoor; }
            set
            {
                if (string.Equals(_geplaatstDoor, value, StringComparison.Ordinal)) return;
                _geplaatstDoor = value;
                this.RaisePropertyChanged("GeplaatstDoor");
            }
        }

        [JsonProperty("i")]
        public DateTime? GeplaatstOp
        {
            get { return _geplaatstOp; }
            set
            {
                if (DateTime.Equals(GeplaatstOp, value)) return;
                _geplaatstOp = value;
                this.RaisePropertyChanged("GeplaatstOp");
            }
        }

        #region Calculated
        /// <summary>
        /// True only when the inherited BronSoort is Map. JsonIgnore keeps this and FolderSortOrder
        /// out of serialized data.
        /// </summary>
        [JsonIgnore]
        public bool IsMap => BronSoort == BronSoort.Map;

        [JsonIgnore]
        public int FolderSortOrder
        {
            get
            {
                // Only the five listed Ids get low ranks, namely 0 and 2 through 5, and no Id gets
                // 1. Every other Id, positive or negative, gets 99, so an ascending sort puts the
                // listed ones first. For example, Id -12 ranks 3 and Id 57 ranks 99.
                switch (Id)
                {
                    case -1:
                        return 0;

                    case -9:
                        return 2;

                    case -12:
                        return 3;

                    case -18:
                        return 4;

                    case -99:
                        return 5;

                    default:
                        return 99;
                }
            }
        }
        #endregion Calculated
    }
}
