/*
 * Holds a list of CijferGerelateerdeKolomDto items together with a total count, as one result
 * object.
 */
using Magister.Api.Service.Dto;
using System.Collections.Generic;

namespace Magister.Api.Service.Response
{
    public class CijferGerelateerdeKolomResponse
    {
        public List<CijferGerelateerdeKolomDto> Items { get; set; }

        public int TotalCount { get; set; }
    }
}
