using System;
using System.Collections.Generic;
using System.Linq;
using Magister.Api.Service.Dto.Ouderavonden;
using Newtonsoft.Json;

namespace Magister.Api.Model.Ouderavonden
{
    /// <summary>
    /// Represents an appointment evening (Ouderavond).
    /// </summary>
    public class Ouderavond
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Ouderavond" /> class.
        /// </summary>
        internal Ouderavond() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Ouderavond" /> class.
        /// </summary>
        /// <param name="dto">The data transfer object (DTO).</param>
        internal Ouderavond(OuderavondDto dto)
        {
            // A null DTO gives an instance with default values and null lists instead of throwing.
            if (dto == null)
            {
                return;
            }

            Id = dto.Id;
            EindeInschrijven = dto.EindeInschrijven;
            Titel = dto.Titel;
            // Each part of the day is wrapped in a new Dagdeel, and a null DagDelen in the DTO
            // throws here. GespreksVerzoeken is not set by this constructor and stays null.
            DagDelen = dto.DagDelen.Select(dagdeel => new Dagdeel(dagdeel)).ToList();

            if (dto.OuderavondConfiguratie != null)
                OuderavondConfiguratie = new OuderavondConfiguratie(dto.OuderavondConfiguratie);
        }

        /// <summary>
        /// Gets or sets the identifier of this appointment evening.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the title of this appointment evening.
        /// </summary>
        public string Titel { get; set; }

        /// <summary>
        /// Gets or sets the point in time the subscription has to be completed.
        /// </summary>
        public DateTime EindeInschrijven { get; set; }

        /// <summary>
        /// Gets or sets the configuration of the appointment evening.
        /// </summary>
        public OuderavondConfiguratie OuderavondConfiguratie { get; set; }

        /// <summary>
        /// Gets or sets a list of parts of the day.
        /// </summary>
        public List<Dagdeel> DagDelen { get; set; }

        /// <summary>
        /// Gets or sets a list of 'gespreksverzoeken' in response to the subscription.
        /// </summary>
        public List<OuderavondGespreksverzoek> GespreksVerzoeken { get; set; }

        /// <summary>
        /// Gets the part of the day with the specified identifier.
        /// </summary>
        /// <param name="dagdeelId">The part of the day identifier.</param>
        /// <returns>The part of the day.</returns>
        public Dagdeel GetDagdeel(int dagdeelId)
        {
            // Returns null when no part of the day has this id. A null DagDelen throws here.
            return DagDelen.Find(d => d.Id == dagdeelId);
        }

        /// <summary>
        /// Updates this appointment evening's properties with the specified DTO
        /// </summary>
        /// <param name="dto">The data transfer object (DTO) to update from.</param>
        internal void Update(OuderavondDto dto)
        {
            // Id and GespreksVerzoeken keep their current values. DagDelen is replaced by new
            // objects, so Dagdeel references held from before no longer belong to this evening.
            EindeInschrijven = dto.EindeInschrijven;
            Titel = dto.Titel;
            DagDelen = dto.DagDelen.Select(dagdeel => new Dagdeel(dagdeel)).ToList();

            // A DTO without configuration leaves the current configuration in place rather than
            // clearing it.
            if (dto.OuderavondConfiguratie != null)
                OuderavondConfiguratie = new OuderavondConfiguratie(dto.OuderavondConfiguratie);
        }
    }
}
