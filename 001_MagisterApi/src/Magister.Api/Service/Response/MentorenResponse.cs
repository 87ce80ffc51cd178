/*
 * Holds a list of MentorDto items together with a total count.
 */
using Magister.Api.Service.Dto;
using System.Collections.Generic;

namespace Magister.Api.Service.Response
{
    public class MentorenResponse
    {
        public List<MentorDto> Items { get; set; }

        public int TotalCount { get; set; }
    }
}
