using Magister.Api.Service.Dto.Toestemmingen;
using Newtonsoft.Json;

namespace Magister.Api.Model.Toestemmingen
{
    /// <summary>
    /// Represents a consent control that indicates whether the consents of a student need to be reviewed and possibly resigned.
    /// </summary>
    public class ToestemmingControle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ToestemmingControle" /> class.
        /// </summary>
        internal ToestemmingControle() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToestemmingControle" /> class.
        /// </summary>
        /// <param name="dto">The DTO representation of this model.</param>
        internal ToestemmingControle(ToestemmingControleDto dto)
        {
            // Copied as is. Reden is documented as set only when MoetInvullen is true, but no
            // check here enforces that pairing.
            MoetInvullen = dto.MoetInvullen;
            Reden = dto.Reden;
        }

        /// <summary>
        /// Gets a value indicating whether the consents of this student need to be reviewed and possibly resigned.
        /// </summary>
        [JsonProperty]
        public bool MoetInvullen { get; internal set; }

        /// <summary>
        /// Gets the reason why the consents of this student need to be reviewed. Only set if <see cref="MoetInvullen"/> is <code>true</code>.
        /// </summary>
        [JsonProperty]
        public string Reden { get; internal set; }
    }
}
