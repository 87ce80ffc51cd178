using Magister.Api.Service.Dto.Ouderavonden;
using Newtonsoft.Json;

namespace Magister.Api.Model.Ouderavonden
{
    /// <summary>
    /// Provides configuration of the appointment evening.
    /// </summary>
    public class OuderavondConfiguratie
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OuderavondConfiguratie" /> class.
        /// </summary>
        internal OuderavondConfiguratie() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OuderavondConfiguratie" /> class.
        /// </summary>
        /// <param name="dto">The data transfer object (DTO).</param>
        internal OuderavondConfiguratie(OuderavondConfiguratieDto dto)
        {
            // Plain copy of the DTO with no validation, so zero or negative maxima pass through
            // unchanged.
            OuderavondId = dto.OuderavondId;
            DubbeleDuurToestaan = dto.DubbeleDuurToestaan;
            MaximaalAantalGesprekKindPerOuder = dto.MaximaalAantalGesprekKindPerOuder;
            MaximaalAantalGesprekPersoneelPerOuder = dto.MaximaalAantalGesprekPersoneelPerOuder;
            TijdsWensToestaan = dto.TijdsWensToestaan;
            // Per the doc on Gespreksduur, a double conversation takes two of these units: for
            // example, Gespreksduur 10 with DubbeleDuurToestaan gives a slot of 20.
            Gespreksduur = dto.Gespreksduur;
            DagdeelVoorkeurToestaan = dto.DagdeelVoorkeurToestaan;
        }

        /// <summary>
        /// Gets or sets the identifier of the appointment evening these settings are for.
        /// </summary>
        public int OuderavondId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the parent can be appointed a conversation of double length.
        /// </summary>
        public bool DubbeleDuurToestaan { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of conversations per parent.
        /// </summary>
        public int MaximaalAantalGesprekKindPerOuder { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of conversations per teaching staff member.
        /// </summary>
        public int MaximaalAantalGesprekPersoneelPerOuder { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether preferences can be set by the parent for the hour of the conversation.
        /// </summary>
        public bool TijdsWensToestaan { get; set; }

        /// <summary>
        /// Gets or sets the duration of a conversation. If <see cref="DubbeleDuurToestaan"/> is set, this is halve the period of the conversation.
        /// </summary>
        public int Gespreksduur { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether preferences can be set by the parent for the part of the day.
        /// </summary>
        public bool DagdeelVoorkeurToestaan { get; set; }
    }
}
