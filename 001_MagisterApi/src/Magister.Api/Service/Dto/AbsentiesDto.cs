/*
 * Absence list that extends VerantwoordingResponse with navigation links, each link a Rel/Href
 * pair.
 */
using System.Collections.Generic;
using Magister.Api.Service.Response;

namespace Magister.Api.Service.Dto
{
    public class AbsentiesDto : VerantwoordingResponse
    {

        public List<Link> Links { get; set; }

        public AbsentiesDto() : base()
        {

        }

        public AbsentiesDto(List<VerantwoordingDto> items, List<Link> links)
        {
            Items = items;
            Links = links;
            // TotalCount is taken from items.Count, so a null items throws NullReferenceException
            // here.
            TotalCount = items.Count;
        }
    }
    public class Link
    {
        public string Rel { get; set; }
        public string Href { get; set; }

        public Link()
        {

        }

        public Link(string rel, string href)
        {
            Rel = rel;
            Href = href;
        }

    }
}
