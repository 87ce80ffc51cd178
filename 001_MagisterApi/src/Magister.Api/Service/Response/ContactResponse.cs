/*
 * Holds a list of ContactDto items together with a total count.
 */
using Magister.Api.Service.Dto;
using System.Collections.Generic;

namespace Magister.Api.Service.Response
{
    public class ContactResponse
    {
        public List<ContactDto> Items { get; set; }

        public int TotalCount { get; set; }
    }
}
