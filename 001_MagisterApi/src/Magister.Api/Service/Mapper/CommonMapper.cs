/*
 * Maps link DTOs to link models, turning the textual relation into a RelType value while Href is
 * copied as is.
 */
using Magister.Api.Model.Common;
using System.Collections.Generic;
using System.Linq;
using LinkModel = Magister.Api.Model.Common.Link;

namespace Magister.Api.Service.Mapper
{
    public static class CommonMapper
    {
        public static List<LinkModel> ToModel(this List<Service.Dto.Common.LinkDto> links)
        {
            if (links == null)
            {
                return new List<LinkModel>();
            }

            return links.Select(link => link.ToModel()).ToList();
        }

        public static LinkModel ToModel(this Service.Dto.Common.LinkDto link)
        {
            return new LinkModel
            {
                Href = link.Href,
                Rel = link.TransformToRelType()
            };
        }

        /// <summary>
        /// Rel is lowercased before matching, so "Self", "SELF" and "self" all give RelType.Self,
        /// and any other text, such as "Contents", gives RelType.Unkown. Rel must be non-null,
        /// because ToLower is called on it.
        /// </summary>
        private static RelType TransformToRelType(this Service.Dto.Common.LinkDto linkDto)
        {
            switch (linkDto.Rel.ToLower())
            {
                case "self":
                    return RelType.Self;
                case "next":
                    return RelType.Next;
                case "prev":
                    return RelType.Prev;
                default:
                    return RelType.Unkown;
            }
        }
    }
}
