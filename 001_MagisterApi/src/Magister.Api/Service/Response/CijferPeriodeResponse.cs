/*
 * Holds a list of CijferPeriodeDto items together with a total count, as one result.
 */
using System.Collections.Generic;
using Magister.Api.Service.Dto;

namespace Magister.Api.Service.Response
{

    public class CijferPeriodeResponse
    {
        public List<CijferPeriodeDto> Items { get; set; }

        public int TotalCount { get; set; }
    }
}
