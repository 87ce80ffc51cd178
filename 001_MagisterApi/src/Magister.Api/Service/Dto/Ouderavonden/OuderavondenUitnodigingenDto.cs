/*
 * Wraps a list of uitnodigingen with links; TotalCount is a separate value that nothing here keeps
 * equal to Items.Count.
 */
using System.Collections.Generic;
using Magister.Api.Service.Dto.Common;

namespace Magister.Api.Service.Dto.Ouderavonden
{
    internal class OuderavondenUitnodigingenDto
    {
        public List<OuderavondUitnodigingDto> Items { get; set; }
        public int TotalCount { get; set; }
        public List<LinkDto> Links { get; set; }
    }
}
