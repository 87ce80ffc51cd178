using Magister.Api.Service.Dto.Ouderavonden;
using Newtonsoft.Json;

namespace Magister.Api.Model.Ouderavonden
{
    /// <summary>
    /// Represents a request for a conversation.
    /// </summary>
    public class OuderavondGespreksverzoek
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OuderavondGespreksverzoek" /> class.
        /// </summary>
        internal OuderavondGespreksverzoek() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OuderavondGespreksverzoek" /> class.
        /// </summary>
        /// <param name="gespreksVerzoek">The gespreksverzoek data transfer object (DTO).</param>
        internal OuderavondGespreksverzoek(OuderavondGespreksverzoekDto gespreksVerzoek)
        {
            // Only identifiers are copied. The staff member is the one part turned into a model
            // object.
            Id = gespreksVerzoek.Id;
            IdOuderavond = gespreksVerzoek.IdOuderavond;
            IdPersoonLeerling = gespreksVerzoek.IdPersoonLeerling;
            // A new PersoneelsLid is always created, even when the DTO carries no Medewerker. What
            // happens then is decided by the PersoneelsLid constructor.
            Medewerker = new PersoneelsLid(gespreksVerzoek.Medewerker);
        }

        /// <summary>
        /// Gets the identifier of this request.
        /// </summary>
        [JsonProperty]
        public int Id { get; internal set; }

        /// <summary>
        /// Gets the identifier of the appointment evening this request is for.
        /// </summary>
        [JsonProperty]
        public int IdOuderavond { get; internal set; }

        /// <summary>
        /// Gets the identifier of the student this request is for.
        /// </summary>
        [JsonProperty]
        public int IdPersoonLeerling { get; internal set; }

        /// <summary>
        /// Gets the staff member this request is for.
        /// </summary>
        [JsonProperty]
        public PersoneelsLid Medewerker { get; internal set; }
    }
}
