using System;
using System.Collections.Generic;
using System.Linq;
using Magister.Api.Service.Dto.Toestemmingen;
using Newtonsoft.Json;

namespace Magister.Api.Model.Toestemmingen
{
    /// <summary>
    /// Represents a consent from a Student.
    /// </summary>
    public class Toestemming
    {
        /// <summary>
        /// Gets the date and time when this model was last synchronized.
        /// </summary>
        [JsonProperty]
        public DateTime LastSynchronized { get; internal set; } = DateTime.MinValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="Toestemming" /> class.
        /// </summary>
        internal Toestemming() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Toestemming" /> class.
        /// </summary>
        /// <param name="dto">The DTO representation of this model.</param>
        internal Toestemming(ToestemmingDto dto)
        {
            // Vragen is not set by this constructor and stays null here. ToDto throws while it is
            // null.
            IdPersoonLeerling = dto.IdPersoonLeerling;
            Enabled = dto.Enabled;
            // Controle stays null when the DTO has none, and MoetInvullen reads that as no review
            // needed.
            Controle = dto.ControleDto != null ? new ToestemmingControle(dto.ControleDto) : null;
            // Saving is allowed only when the server sent an AntwoordenOpslaanLink. A missing
            // Links object also counts as not allowed.
            MagOpslaan = dto.Links?.AntwoordenOpslaanLink != null;
        }

        /// <summary>
        /// Gets the identifier of the student.
        /// </summary>
        [JsonProperty]
        public int IdPersoonLeerling { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the consents of this student are editable by the student (or a parent).
        /// </summary>
        [JsonProperty]
        public bool Enabled { get; internal set; }

        /// <summary>
        /// Gets the consent control that indicates whether the consents of this student need to be reviewed and possibly resigned.
        /// </summary>
        [JsonProperty]
        public ToestemmingControle Controle { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether changes to the consent can be saved.
        /// </summary>
        [JsonProperty]
        public bool MagOpslaan { get; internal set; }

        /// <summary>
        /// Gets a list of consent questions the student needs to review and possibly approve.
        /// </summary>
        [JsonProperty]
        public List<ToestemmingVraag> Vragen { get; internal set; }

        /// <summary>
        /// Determens whether this consent needs to be reviewed.
        /// </summary>
        [JsonIgnore]
        public bool MoetInvullen => Controle != null && Controle.MoetInvullen;

        /// <summary>
        /// Converts this <see cref="Toestemming"/> instance to its DTO representation.
        /// </summary>
        /// <returns>An array of <see cref="ToestemmingAntwoordDto"/>.</returns>
        internal ToestemmingAntwoordDto[] ToDto()
        {
            // Gives one answer per question, in the order of Vragen.
            return Vragen.Select(vraag => vraag.ToDto()).ToArray();
        }
    }
}
