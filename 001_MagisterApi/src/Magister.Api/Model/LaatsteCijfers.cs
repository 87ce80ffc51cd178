/*
 * Groups LaatsteCijfer items with a link text and the time of synchronization. The DTO constructor
 * maps the items and reads the link through null-conditional steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Magister.Api.Service.Dto;

namespace Magister.Api.Model
{
    public class LaatsteCijfers
    {
        public IEnumerable<LaatsteCijfer> Items { get; set; }
        public string VoortgangscijfersHref { get; set; }
        public DateTime LastSynchronized { get; set; }

        public LaatsteCijfers()
        {
        }

        public LaatsteCijfers(IEnumerable<LaatsteCijfer> items, string voortgangscijfersHref, DateTime lastSynchronized)
        {
            this.Items = items;
            this.VoortgangscijfersHref = voortgangscijfersHref;
            this.LastSynchronized = lastSynchronized;
        }

        /// <summary>
        /// A null dto leaves both Items and the link null. Otherwise Select is deferred, so each
        /// enumeration of Items builds new LaatsteCijfer objects. Flags set during one pass are
        /// lost on the next unless the sequence is materialized first.
        /// </summary>
        public LaatsteCijfers(LaatsteCijfersDto dto, DateTime lastSynchronized)
        {
            this.Items = dto != null
                ? dto.Items.Select(c => new LaatsteCijfer(c))
                : null;
            this.VoortgangscijfersHref = dto != null ? dto.Links?.Voortgangscijfers?.Href : null;
            this.LastSynchronized = lastSynchronized;
        }
    }
}
