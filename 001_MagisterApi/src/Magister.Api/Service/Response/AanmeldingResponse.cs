/*
 * Holds a list of AanmeldingDto items together with a total count, as one result object.
 */
using Magister.Api.Service.Dto;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Magister.Api.Service.Response
{
    public class AanmeldingResponse
    {
        public List<AanmeldingDto> Items { get; set; }

        public int TotalCount { get; set; }
    }
}
