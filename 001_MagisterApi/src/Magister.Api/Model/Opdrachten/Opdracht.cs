/*
 * Client-side model of an assignment that holds the fields read from JSON, plus JsonIgnore
 * properties deriving display text and status flags from them. The hand-in and grading dates are
 * nullable, and most derived values branch on whether they are null: a null date means not yet
 * handed in or not yet graded. The description passes through ReFormatHTML and then StripHTML
 * before it is displayed.
 */
using System;
using System.Collections.Generic;
using Magister.Api.Enum;
using Magister.Api.Helpers;
using Magister.Api.Model.Base;
using Magister.Api.Model.Common;
using Newtonsoft.Json;

namespace Magister.Api.Model.Opdrachten
{
    public class Opdracht : BaseModel
    {
        public int Id { get; set; }
        public string Titel { get; set; }
        public string Vak { get; set; }
        public OpdrachtStatus StatusLaatsteOpdrachtVersie { get; set; }
        public DateTime InleverenVoor { get; set; }
        public DateTime? IngeleverdOp { get; set; }
        public int LaatsteOpdrachtVersienummer { get; set; }
        public List<OpdrachtBijlage> Bijlagen { get; set; }
        public List<Docent> Docenten { get; set; }

        private string omschrijving;
        public string Omschrijving
        {
            get { return this.omschrijving; }
            // A value longer than 10000 characters is cut to its first 10000, so a 12000-character
            // text keeps characters 0 to 9999; null passes through because the null-conditional
            // comparison yields false.
            set
            {
                this.omschrijving = value;
                if (this.omschrijving?.Length > 10000)
                    this.omschrijving = this.omschrijving.Substring(0, 10000);
            }
        }

        public string Beoordeling { get; set; }
        public DateTime? BeoordeeldOp { get; set; }
        public bool OpnieuwInleveren { get; set; }

        public bool Afgesloten { get; set; }

        public bool MagInleveren { get; set; }

        public OpdrachtStatusGroep OpdrachtStatusGroep { get; set; }

        public List<Common.Link> Links { get; set; }

        public List<VersieNavigatieItem> VersieNavigatieItems { get; set; }
        public List<OpdrachtVersie> Versies { get; set; }

        [JsonIgnore]
        public string DisplayTitle
        {
            get
            {
                // With Vak "Wiskunde" and Titel "H3" this yields "Wiskunde - H3"; an empty or null
                // Vak gives just the title.
                if (!string.IsNullOrEmpty(this.Vak))
                    return $"{this.Vak} - {this.Titel}";
                return this.Titel;
            }
        }

        [JsonIgnore]
        public string DisplayOmschrijving
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.HtmlInhoud))
                    return this.HtmlInhoud.StripHTML();
                return "-";
            }
        }

        [JsonIgnore]
        public DateTime InleverenVoorLocal
            => this.InleverenVoor.ToLocalTime();

        /// <summary>
        /// A null date maps to DateTime.MinValue. The display properties check IsIngeleverd or
        /// IsBeoordeeld first, so that sentinel is not formatted.
        /// </summary>
        [JsonIgnore]
        public DateTime IngeleverdOpLocal
            => this.IngeleverdOp?.ToLocalTime() ?? DateTime.MinValue;

        [JsonIgnore]
        public DateTime BeoordeeldOpLocal
            => this.BeoordeeldOp?.ToLocalTime() ?? DateTime.MinValue;

        [JsonIgnore]
        public string DisplayInleverenVoor
            => this.InleverenVoorLocal.ToString("dd-MM-yyyy HH:mm");

        [JsonIgnore]
        public string DisplayIngeleverdOp
            => this.IsIngeleverd
            ? this.IngeleverdOpLocal.ToString("dd-MM-yyyy HH:mm")
            : "-";

        [JsonIgnore]
        public string DisplayBeoordeeld
            => this.IsBeoordeeld
            ? this.BeoordeeldOpLocal.ToString("dd-MM-yy")
            : "-";

        [JsonIgnore]
        public bool IsIngeleverd
            => this.IngeleverdOp != null;

        [JsonIgnore]
        public bool IsNietIngeleverd
            => this.IngeleverdOp == null;

        [JsonIgnore]
        public bool IsBeoordeeld
            => this.BeoordeeldOp != null;

        [JsonIgnore]
        public string DisplayStatusDatum
        {
            // Checks in priority order: a graded assignment shows its grade, otherwise a handed-in
            // one shows its hand-in time, otherwise the deadline.
            get
            {
                if (this.IsBeoordeeld)
                    return $"Beoordeling {this.Beoordeling}, beoordeeld op {this.DisplayBeoordeeld}";

                if (this.IsIngeleverd)
                    return $"Ingeleverd op {this.DisplayIngeleverdOp}";

                return $"Inleveren voor {this.DisplayInleverenVoor}";
            }
        }

        [JsonIgnore]
        public string HtmlInhoud
            => this.Omschrijving.ReFormatHTML();

        [JsonIgnore]
        public bool HeeftBijlagen => (this.Bijlagen?.Count ?? 0) > 0;

        /// <summary>
        /// Both sides are in local time, and the flag is only set while the status group is
        /// Openstaand; any other group is never flagged, even past the deadline.
        /// </summary>
        [JsonIgnore]
        public bool IsTelaatMetInleveren
            => DateTime.Now > this.InleverenVoorLocal
            && this.OpdrachtStatusGroep == OpdrachtStatusGroep.Openstaand;

        [JsonIgnore]
        public string DisplayBeoordeling
        {
            get
            {
                // With Beoordeling "7,5" and LaatsteOpdrachtVersienummer 2 this returns "7,5
                // (v2)"; a blank grade returns "-" without the version suffix.
                var welkeVersie = $" (v{this.LaatsteOpdrachtVersienummer})";
                if (!string.IsNullOrWhiteSpace(this.Beoordeling))
                    return this.Beoordeling + welkeVersie;
                else
                    return "-";
            }
        }
    }
}
