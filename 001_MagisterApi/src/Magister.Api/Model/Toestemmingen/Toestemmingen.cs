using System;
using System.Collections.Generic;
using System.Linq;
using Magister.Api.Service.Dto.Toestemmingen;
using Newtonsoft.Json;

namespace Magister.Api.Model.Toestemmingen
{
    /// <summary>
    /// Represents consents of a Student.
    /// </summary>
    public class Toestemmingen
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Toestemmingen" /> class.
        /// </summary>
        /// <param name="dtos">The DTO representation of this model.</param>
        /// <param name="lastSync">The last time the data was synchronized.</param>
        internal Toestemmingen(List<ToestemmingDto> dtos, DateTime lastSync)
        {
            // Each DTO becomes one Toestemming, and a null list throws. The LastSynchronized of
            // each item is not set here and keeps DateTime.MinValue.
            Items = dtos.Select<ToestemmingDto, Toestemming>(dto => new Toestemming(dto)).ToList();
            LastSynchronized = lastSync;
        }

        /// <summary>
        /// Initializes an empty instance of the <see cref="Toestemmingen" /> class.
        /// </summary>
        internal Toestemmingen()
        {
            // Starts with an empty list rather than null. LastSynchronized keeps its default,
            // DateTime.MinValue.
            Items = new List<Toestemming>();
        }

        /// <summary>
        /// Gets or sets a collection of consents that a student can be asked to approve or modify.
        /// </summary>
        [JsonProperty]
        public List<Toestemming> Items { get; internal set; }

        /// <summary>
        /// Gets the date and time when this model was last synchronized.
        /// </summary>
        [JsonProperty]
        public DateTime LastSynchronized { get; internal set; }
    }
}
