/*
 * Maps resource DTOs to Bron models, either one item at a time or as a list, which becomes empty
 * when the input is null.
 */
using Magister.Api.Enum;
using Magister.Api.Model;
using Magister.Api.Service.Dto;
using System.Collections.Generic;
using System.Linq;

namespace Magister.Api.Service.Mapper
{
    public static class BronMapper
    {
        /// <summary>
        /// Links must be non-null here, because FirstOrDefault is called on it directly; Url is the
        /// Href of the first "Contents" link, or null. Files (BronSoort.Bestand) get
        /// "?download=true" as their query string and other kinds get an empty string. Self is
        /// always empty and ParentGUID is always "nvt".
        /// </summary>
        public static Bron ToModel(this BronDto bron)
        {
            return new Bron
            {
                Id = bron.Id,
                Self = string.Empty,
                Privilege = bron.Privilege,
                Type = bron.Type,
                ParentId = bron.ParentId,
                ParentGUID = "nvt",
                BronSoort = bron.BronSoort,
                GeplaatstOp = bron.GewijzigdOp,
                GeplaatstDoor = bron.GeplaatstDoor,
                GewijzigdOp = bron.GewijzigdOp,
                VolgNr = bron.VolgNr,
                Naam = bron.Naam,
                ContentType = bron.ContentType,
                Grootte = bron.Grootte,
                ModuleSoort = ModuleSoort.Bijlage,
                Url = bron.Links.FirstOrDefault(c => c.Rel == "Contents")?.Href,
                UrlQueryStringParameters = bron.BronSoort == BronSoort.Bestand ? "?download=true" : string.Empty
            };
        }

        public static List<Bron> ToModel(this List<BronDto> bronnen)
        {
            if (bronnen == null)
            {
                return new List<Bron>();
            }

            return bronnen.Select(item => item.ToModel()).ToList();
        }
    }
}
