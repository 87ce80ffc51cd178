/*
 * Holds a list of VerantwoordingDto items together with a total count, as one result.
 */
using Magister.Api.Service.Dto;
using System.Collections.Generic;

namespace Magister.Api.Service.Response
{
    public class VerantwoordingResponse
    {
        public List<VerantwoordingDto> Items { get; set; }

        public int TotalCount { get; set; }
    }
}
