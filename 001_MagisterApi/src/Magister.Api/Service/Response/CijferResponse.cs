/*
 * Holds a list of CijferDto items together with a total count.
 */
using Magister.Api.Service.Dto;
using System.Collections.Generic;

namespace Magister.Api.Service.Response
{
    public class CijferResponse
    {
        public List<CijferDto> Items { get; set; }

        public int TotalCount { get; set; }
    }
}
