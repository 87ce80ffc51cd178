/*
 * Maps link lists and single links to LinkDto, and returns an empty list when the list is null.
 */
using System.Collections.Generic;
using System.Linq;
using Magister.Api.Model.Common;
using Magister.Api.Service.Dto.Common;

namespace Magister.Api.Model.Mapper
{
    public static class CommonMapper
    {
        public static List<LinkDto> ToDto(this List<Common.Link> links)
        {
            if (links == null) return new List<LinkDto>();
            return links.Select(link => link.ToDto()).ToList();
        }

        public static LinkDto ToDto(this Common.Link link)
        {
            // Rel is turned into its ToString text here, while the unqualified Link overload below
            // copies Rel without conversion.
            return new LinkDto {Href = link.Href, Rel = link.Rel.ToString()};
        }

        public static List<LinkDto> ToDto(this List<Link> links)
        {
            if (links == null) return new List<LinkDto>();
            return links.Select(link => link.ToDto()).ToList();
        }

        public static LinkDto ToDto(this Link link)
        {
            return new LinkDto {Href = link.Href, Rel = link.Rel};
        }
    }
}
