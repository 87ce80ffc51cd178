/*
 * Holds a list of LeermiddelenDto items together with a total count, as one result.
 */
using Magister.Api.Service.Dto;
using System.Collections.Generic;

namespace Magister.Api.Service.Response
{
    public class LeermiddelenResponse
    {
        public List<LeermiddelenDto> Items { get; set; }

        public int TotalCount { get; set; }
    }
}
