using System;
using Magister.Api.Service.Dto.Ouderavonden;
using Newtonsoft.Json;

namespace Magister.Api.Model.Ouderavonden
{
    /// <summary>
    /// Holds the availibilety of the parent and/or the prefered part of day for an appointment.
    /// </summary>
    public class DagdeelVoorkeur
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DagdeelVoorkeur" /> class.
        /// </summary>
        internal DagdeelVoorkeur() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DagdeelVoorkeur" /> class.
        /// </summary>
        /// <param name="dagdeel">The part of day.</param>
        internal DagdeelVoorkeur(Dagdeel dagdeel)
        {
            // Builds a default preference for a part of the day that has no stored one yet. Id
            // stays 0, the parent counts as not available and no global time wish is set.
            IdOuderavondDagdeel = dagdeel.Id;
            Beschikbaarheid = Beschikbaarheid.NietBeschikbaar;
            GlobaleTijdwens = GlobaleTijdwens.Geen;
            // Description and times are copied from the Dagdeel, so the preference can be shown
            // and its time window worked out without looking the Dagdeel up again.
            Omschrijving = dagdeel.Omschrijving;
            Beginmoment = dagdeel.Beginmoment;
            Eindmoment = dagdeel.Eindmoment;
            Vroegmoment = dagdeel.Vroegmoment;
            Laatmoment = dagdeel.Laatmoment;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DagdeelVoorkeur" /> class.
        /// </summary>
        /// <param name="dto">The data transfer object (DTO).</param>
        internal DagdeelVoorkeur(DagdeelVoorkeurenDto dto)
        {
            Id = dto.Id;
            // The DTO values are cast to the enums without a range check. A number the enum does
            // not define is kept as an undefined value, and then IsOuderBeschikbaar and
            // IsVoorkeursDagdeel both read false.
            Beschikbaarheid = (Beschikbaarheid)dto.Beschikbaarheid;
            GlobaleTijdwens = (GlobaleTijdwens)dto.GlobaleTijdwens;
            // IdOuderavondDagdeel links this preference to Dagdeel.Id. Lookups in
            // OuderavondInschrijving match on this field, not on Id.
            IdOuderavondDagdeel = dto.IdOuderavondDagdeel;
            Omschrijving = dto.Omschrijving;
            Beginmoment = dto.Beginmoment;
            Eindmoment = dto.Eindmoment;
            Vroegmoment = dto.Vroegmoment;
            Laatmoment = dto.Laatmoment;
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        [JsonProperty]
        public int Id { get; internal set; }

        /// <summary>
        /// Gets the availibility of the parent in this part of the day.
        /// </summary>
        [JsonProperty]
        public Beschikbaarheid Beschikbaarheid { get; internal set; }

        /// <summary>
        /// Gets the global date preference.
        /// </summary>
        [JsonProperty]
        public GlobaleTijdwens GlobaleTijdwens { get; internal set; }

        /// <summary>
        /// Gets the identifier of the part of the day.
        /// </summary>
        [JsonProperty]
        public int IdOuderavondDagdeel { get; internal set; }

        /// <summary>
        /// Gets the description of this part of the day.
        /// </summary>
        [JsonProperty]
        public string Omschrijving { get; internal set; }

        /// <summary>
        /// Gets the point in time that the appointment can start.
        /// </summary>
        [JsonProperty]
        public DateTime Beginmoment { get; internal set; }

        /// <summary>
        /// Gets the point in time at which the appointment must end.
        /// </summary>
        [JsonProperty]
        public DateTime Eindmoment { get; internal set; }

        /// <summary>
        /// Gets the earliest point in time that the appointment may start when globally early.
        /// </summary>
        [JsonProperty]
        public DateTime Vroegmoment { get; internal set; }

        /// <summary>
        /// Gets the latest point in time at which the appointment may end when globally late.
        /// </summary>
        [JsonProperty]
        public DateTime Laatmoment { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether this is the preferred part of day for this parent.
        /// </summary>
        [JsonIgnore]
        public bool IsVoorkeursDagdeel => Beschikbaarheid == Beschikbaarheid.Voorkeur;

        /// <summary>
        /// Gets a value indicating whether the parent is available this this part of the day.
        /// </summary>
        [JsonIgnore]
        public bool IsOuderBeschikbaar => Beschikbaarheid == Beschikbaarheid.Beschikbaar || Beschikbaarheid == Beschikbaarheid.Voorkeur;

        /// <summary>
        /// Gets the start point in time of this part of the day for use when <see cref="GlobaleTijdwens" /> is set.
        /// </summary>
        public DateTime GlobaleTijdwensBeginMoment => GlobaleTijdwens == GlobaleTijdwens.Laat ? Laatmoment : Beginmoment;

        /// <summary>
        /// Gets the stop point in time of this part of the day for use when <see cref="GlobaleTijdwens" /> is set.
        /// </summary>
        public DateTime GlobaleTijdwensEindMoment => GlobaleTijdwens == GlobaleTijdwens.Vroeg ? Vroegmoment : Eindmoment;
    }
}
