/*
 * Holds one recent record built from a LaatsteCijferDto, plus two flags marking it new or changed.
 * The flags start false and are set afterwards by ZetGelezen or ZetGelezenMet. ObjectState folds
 * both flags into a single value.
 */
using System;
using Magister.Api.Comparer;
using Magister.Api.Enum;
using Magister.Api.Service.Dto;
using Newtonsoft.Json;

namespace Magister.Api.Model
{
    public class LaatsteCijfer
    {
        public int KolomId { get; set; }

        public DateTime BehaaldOp { get; set; }

        public string Waarde { get; set; }

        public string Omschrijving { get; set; }

        public DateTime IngevoerdOp { get; set; }

        public decimal Weegfactor { get; set; }

        public string VakOmschrijving { get; set; }

        public bool IsVoldoende { get; set; }

        public bool TeltMee { get; set; }

        public bool MoetInhalen { get; set; }

        public bool HeeftVrijstelling { get; set; }

        public bool IsGewijzigd { get; set; }

        public bool IsNieuw { get; set; }

        /// <summary>
        /// IsNieuw takes precedence over IsGewijzigd, so a record with both flags set reports
        /// IsNew.
        /// </summary>
        [JsonIgnore]
        public ObjectState ObjectState
        {
            get
            {
                if (IsNieuw)
                    return ObjectState.IsNew;

                if (IsGewijzigd)
                    return ObjectState.IsChanged;

                return ObjectState.Default;
            }
        }

        public LaatsteCijfer()
        {
        }

        /// <summary>
        /// Missing dates become default(DateTime), and a missing Vak leaves VakOmschrijving null.
        /// </summary>
        public LaatsteCijfer(LaatsteCijferDto dto)
        {
            this.KolomId = dto.KolomId;
            this.BehaaldOp = dto.BehaaldOp ?? default(DateTime);
            this.HeeftVrijstelling = dto.HeeftVrijstelling;
            this.IngevoerdOp = dto.IngevoerdOp ?? default(DateTime);
            this.IsVoldoende = dto.IsVoldoende;
            this.MoetInhalen = dto.MoetInhalen;
            this.Omschrijving = dto.Omschrijving;
            this.TeltMee = dto.TeltMee;
            this.VakOmschrijving = dto.Vak?.Omschrijving;
            this.Waarde = dto.Waarde;
            this.Weegfactor = (decimal)dto.Weegfactor;
            this.IsGewijzigd = false;
            this.IsNieuw = false;
        }

        /// <summary>
        /// Sets both flags to the argument and returns this, so the call can be chained.
        /// </summary>
        public LaatsteCijfer ZetGelezen(bool isOngelezen)
        {
            IsNieuw = isOngelezen;
            IsGewijzigd = isOngelezen;
            return this;
        }

        /// <summary>
        /// Marks the record new when there is no earlier record. It marks it changed when
        /// LaatsteCijferWaardeComparerStatic.Equals reports that the two differ.
        /// </summary>
        public LaatsteCijfer ZetGelezenMet(LaatsteCijfer other)
        {
            IsNieuw = other == null;
            IsGewijzigd = !LaatsteCijferWaardeComparerStatic.Equals(this, other);
            return this;
        }
    }
}
