/*
 * Holds a list of KindDto items together with a total count.
 */
using Magister.Api.Service.Dto;
using System.Collections.Generic;

namespace Magister.Api.Service.Response
{
    public class KinderenResponse
    {
        public List<KindDto> Items { get; set; }

        public int TotalCount { get; set; }
    }
}
