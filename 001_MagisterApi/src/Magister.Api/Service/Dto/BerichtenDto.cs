/*
 * Page of messages: the Items on this page plus TotalCount, bound by property name.
 */
using System.Collections.Generic;

namespace Magister.Api.Service.Dto
{
    public class BerichtenDto
    {
        public List<BerichtDto> Items { get; set; }
        public int TotalCount { get; set; }
    }
}
