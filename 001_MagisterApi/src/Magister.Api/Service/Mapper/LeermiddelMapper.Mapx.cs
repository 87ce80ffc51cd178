/*
 * Maps learning-material DTOs to Leermiddel models, reducing the subject to its abbreviation and
 * the link list to a single address.
 */
using System.Collections.Generic;
using System.Linq;
using Magister.Api.Service.Dto;

namespace Magister.Api.Service.Mapper
{
    public static class LeermiddelMapper
    {
        /// <summary>
        /// Only the first link is used. With links A and B, Link is A's Href. An empty list gives
        /// an empty string, a null first entry gives null, and a null Vak gives a null Vak.
        /// </summary>
        public static Model.Leermiddel ToModel(this LeermiddelenDto leermiddel)
        {
            return new Model.Leermiddel
            {
                EAN = leermiddel.EAN,
                Titel = leermiddel.Titel,
                Vak = leermiddel.Vak?.Afkorting,
                Link = leermiddel.Links.Count > 0 ? leermiddel.Links[0]?.Href : string.Empty
            };
        }

        public static List<Model.Leermiddel> ToModel(this List<LeermiddelenDto> leermiddelen)
        {
            if (leermiddelen == null)
            {
                return new List<Model.Leermiddel>();
            }

            return leermiddelen.Select(item => item.ToModel()).ToList();
        }
    }
}
