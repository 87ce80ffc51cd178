/*
 * Holds a list of BerichtDto items together with a total count.
 */
using Magister.Api.Service.Dto;
using System.Collections.Generic;

namespace Magister.Api.Service.Response
{
    public class BerichtResponse
    {
        public List<BerichtDto> Items { get; set; }

        public int TotalCount { get; set; }
    }
}
