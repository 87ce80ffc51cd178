/*
 * Holds a list of BronDto items together with a total count.
 */
using Magister.Api.Service.Dto;
using System.Collections.Generic;

namespace Magister.Api.Service.Response
{
    public class BronnenResponse
    {
        public List<BronDto> Items { get; set; }

        public int TotalCount { get; set; }
    }
}
