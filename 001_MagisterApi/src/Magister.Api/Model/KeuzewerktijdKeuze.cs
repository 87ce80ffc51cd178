/*
 * Models one selectable option in a time slot: its status, capacity, teachers, rooms and content.
 * Selected maps the status to a bool in both directions. CanSelect, SelectedState and
 * DisplayMaxDeelnemers build on it together with MaxDeelnemersInclLokalen, which combines the
 * option's own limit with the room limits.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Magister.Api.Enum;
using Magister.Api.Helpers;
using Magister.Api.Model.Base;
using Newtonsoft.Json;

namespace Magister.Api.Model
{
    public class KeuzewerktijdKeuze : BaseModel
    {
        public int Id { get; set; }

        public DateTime Begin { get; set; }

        public DateTime Einde { get; set; }

        public List<Docent> Docenten { get; set; }

        public List<Lokaal> Lokalen { get; set; }

        public string Omschrijving { get; set; }

        public string Inhoud { get; set; }

        public int? MaxDeelnemers { get; set; }

        public int AantalDeelnemers { get; set; }

        public KeuzewerktijdStatus Status { get; set; }

        /// <summary>
        /// Reads true for both enrolled statuses. Writing true sets Ingeschreven and writing false
        /// sets NietIngeschreven, so writing true on a compulsory option replaces
        /// VerplichtIngeschreven.
        /// </summary>
        [JsonIgnore]
        public bool Selected
        {
            get
            {
                return Status == KeuzewerktijdStatus.Ingeschreven || Status == KeuzewerktijdStatus.VerplichtIngeschreven;
            }
            set
            {
                Status = value ? KeuzewerktijdStatus.Ingeschreven : KeuzewerktijdStatus.NietIngeschreven;
            }
        }

        [JsonIgnore]
        public SelectedState SelectedState
        {
            get
            {
                if (CanSelect)
                    return Selected ? SelectedState.Selected : SelectedState.NotSelected;

                return SelectedState.Disabled;
            }
        }

        private bool canSelect = true;

        /// <summary>
        /// When the private flag is off, or the option is full, only an option with status
        /// Ingeschreven stays selectable, so an enrolled user can still deselect. Full means a
        /// limit exists and AantalDeelnemers has reached MaxDeelnemersInclLokalen, for example 30
        /// of 30. A VerplichtIngeschreven option is not selectable in that case.
        /// </summary>
        [JsonIgnore]
        public bool CanSelect
        {
            get
            {
                if (!this.canSelect || MaxDeelnemers != null && AantalDeelnemers >= MaxDeelnemersInclLokalen)
                    return Status == KeuzewerktijdStatus.Ingeschreven;

                return true;
            }
            set
            {
                canSelect = value;
            }
        }

        [JsonIgnore]
        public string DisplayLokalen
        {
            get
            {
                if (Lokalen == null)
                    return string.Empty;
                else
                    return string.Join(",", Lokalen.Select(d => d.Naam));
            }
        }

        [JsonIgnore]
        public string DisplayDocenten
        {
            get
            {
                if (Docenten == null)
                    return string.Empty;
                else
                    return string.Join(",", Docenten.Select(d => d.Naam));
            }
        }

        /// <summary>
        /// With rooms, for example teachers "A,B" and room "L1", this gives "A,B (L1) " including
        /// the trailing space. Without rooms it gives only the teachers.
        /// </summary>
        [JsonIgnore]
        public string DisplayDocentenEnLokaties
        {
            get
            {
                if (!string.IsNullOrEmpty(DisplayLokalen))
                {
                    return DisplayDocenten + " (" + DisplayLokalen + ") ";
                }
                else
                    return DisplayDocenten;
            }
        }

        /// <summary>
        /// Sums the room limits, counting a missing one as 0. With no room total it returns the
        /// option's own limit; otherwise it returns the smaller of the two, so rooms of 20 and 15
        /// with a limit of 30 give 30. Callers in this class read it only when MaxDeelnemers is
        /// set.
        /// </summary>
        [JsonIgnore]
        public int MaxDeelnemersInclLokalen
        {
            get
            {
                var totalMaxDeelnemersLocation = Lokalen?.Sum(x => x.MaxDeelnemers ?? 0) ?? 0;
                if (totalMaxDeelnemersLocation == 0)
                    return MaxDeelnemers ?? 0;
                return Math.Min(totalMaxDeelnemersLocation, MaxDeelnemers ?? 0);
            }
        }

        /// <summary>
        /// Checks apply in this order. An unselected option whose Begin is at or before UTC now
        /// shows "gesloten", and a compulsory option shows "verplicht". A limited option shows
        /// "12/30" while below its effective limit and "vol" at that limit, and an unlimited option
        /// shows "onbeperkt".
        /// </summary>
        [JsonIgnore]
        public string DisplayMaxDeelnemers
        {
            get
            {
                if (!Selected && Begin <= DateTime.UtcNow)
                    return "gesloten";

                if (Status == KeuzewerktijdStatus.VerplichtIngeschreven)
                    return "verplicht";

                if (MaxDeelnemers != null)
                {
                    if (AantalDeelnemers < MaxDeelnemersInclLokalen)
                        return $"{AantalDeelnemers}/{MaxDeelnemersInclLokalen}";

                    return "vol";
                }
                return "onbeperkt";
            }
        }

        /// <summary>
        /// Counts free places against the option's own limit only, ignoring room limits; for
        /// example 30 - 12 = 18. Unlimited options get 999.
        /// </summary>
        [JsonIgnore]
        public int OrderByBeschikbarePlaatsen
        {
            get
            {
                if (MaxDeelnemers != null) return MaxDeelnemers.Value - AantalDeelnemers;
                return 999;
            }
        }

        /// <summary>
        /// Returns 0 for any limited option and 999 for an unlimited one, whatever the number of
        /// participants.
        /// </summary>
        [JsonIgnore]
        public int OrderByVol
        {
            get
            {
                if (MaxDeelnemers != null) return 0;
                return 999;
            }
        }

        [JsonIgnore]
        public bool HasInhoud
        {
            get
            {
                return !string.IsNullOrEmpty(Inhoud);
            }
        }

        /// <summary>
        /// Passes Inhoud through HtmlHelper.ReFormatHTML here and through StripHTML in
        /// DisplayInhoud below.
        /// </summary>
        [JsonIgnore]
        public string HtmlInhoud
        {
            get
            {
                return HtmlHelper.ReFormatHTML(Inhoud);
            }
        }

        [JsonIgnore]
        public string DisplayInhoud
        {
            get
            {
                return HtmlHelper.StripHTML(Inhoud);
            }
        }
    }
}
