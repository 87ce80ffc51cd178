/*
 * Generic page wrapper holding Items of the given type plus TotalCount, bound by property name.
 */
using System.Collections.Generic;

namespace Magister.Api.Service.Dto
{
    public class ListDto<ListItemType>
    {
        public List<ListItemType> Items { get; set; }
        public int TotalCount { get; set; }
    }
}
