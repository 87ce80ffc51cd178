using System;
using Magister.Api.Service.Dto.Ouderavonden;
using Newtonsoft.Json;

namespace Magister.Api.Model.Ouderavonden
{
    /// <summary>
    /// Represents a part of the day.
    /// </summary>
    public class Dagdeel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Dagdeel" /> class.
        /// </summary>
        internal Dagdeel() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Dagdeel" /> class.
        /// </summary>
        /// <param name="dto">The data transfer object (DTO).</param>
        internal Dagdeel(DagDelenDto dto)
        {
            // Copies every field of the DTO. The DTO spells VroegMoment and LaatMoment with a
            // capital M while this model does not, so a rename on either side must keep these
            // lines matched by hand.
            Id = dto.Id;
            Omschrijving = dto.Omschrijving;
            Beginmoment = dto.Beginmoment;
            Eindmoment = dto.Eindmoment;
            Vroegmoment = dto.VroegMoment;
            Laatmoment = dto.LaatMoment;
        }

        /// <summary>
        /// Gets the identifier of this part of the day.
        /// </summary>
        [JsonProperty]
        public int Id { get; internal set; }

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
    }
}
