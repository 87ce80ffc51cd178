/*
 * Holds a list of OpdrachtDto items together with a total count, as one result.
 */
using Magister.Api.Service.Dto.Opdrachten;
using System.Collections.Generic;

namespace Magister.Api.Service.Response
{
    public class OpdrachtenResponse
    {
        public List<OpdrachtDto> Items { get; set; }

        public int TotalCount { get; set; }
    }
}
