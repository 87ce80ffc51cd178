/*
 * Holds a list of StudiewijzerDto items together with a total count, as one result.
 */
using Magister.Api.Service.Dto;
using System.Collections.Generic;

namespace Magister.Api.Service.Response
{
    public class StudiewijzersResponse
    {
        public List<StudiewijzerDto> Items { get; set; }

        public int TotalCount { get; set; }
    }
}
