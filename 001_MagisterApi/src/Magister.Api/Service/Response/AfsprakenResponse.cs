/*
 * Holds a list of AfspraakDto items together with a total count, as one result.
 */
using Magister.Api.Service.Dto;
using System.Collections.Generic;

namespace Magister.Api.Service.Response
{
    public class AfsprakenResponse
    {
        public List<AfspraakDto> Items { get; set; }

        public int TotalCount { get; set; }
    }
}
