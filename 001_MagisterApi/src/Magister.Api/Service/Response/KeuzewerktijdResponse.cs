/*
 * Holds a list of KeuzewerktijdDto items together with a total count, as one result object.
 */
using Magister.Api.Service.Dto;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Magister.Api.Service.Response
{
    public class KeuzewerktijdResponse
    {
        public List<KeuzewerktijdDto> Items { get; set; }

        public int TotalCount { get; set; }
    }
}
