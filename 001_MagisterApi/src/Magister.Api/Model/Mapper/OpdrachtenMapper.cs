/*
 * Converts assignment versions and assignment attachments into DTOs. A version's student and
 * feedback attachments both pass through ToOpdrachtBijlageDto, which fills each attachment's
 * download Url from its links and maps a null collection to an empty list.
 */
using Magister.Api.Enum;
using Magister.Api.Model;
using Magister.Api.Model.Opdrachten;
using Magister.Api.Service.Dto.Common;
using Magister.Api.Service.Dto.Opdrachten;
using System.Collections.Generic;
using System.Linq;

namespace Magister.Api.Model.Mapper
{
    public static class OpdrachtenMapper
    {
        public static OpdrachtVersieDto ToDto(this OpdrachtVersie opdrachtVersie)
        {
            // Status, dates, remarks, grade, version number and late flag are copied unchanged;
            // only the link and attachment collections are converted.
            return new OpdrachtVersieDto
            {
                Id = opdrachtVersie.Id,
                Links = opdrachtVersie.Links.ToDto(),
                Vak = opdrachtVersie.Vak,
                Status = opdrachtVersie.Status,
                OpdrachtId = opdrachtVersie.OpdrachtId,
                LeerlingOpmerking = opdrachtVersie.LeerlingOpmerking,
                DocentOpmerking = opdrachtVersie.DocentOpmerking,
                LeerlingBijlagen = opdrachtVersie.LeerlingBijlagen.ToOpdrachtBijlageDto(),
                FeedbackBijlagen = opdrachtVersie.FeedbackBijlagen.ToOpdrachtBijlageDto(),
                InleverenVoor = opdrachtVersie.InleverenVoor,
                IngeleverdOp = opdrachtVersie.IngeleverdOp,
                GestartOp = opdrachtVersie.GestartOp,
                Beoordeling = opdrachtVersie.Beoordeling,
                BeoordeeldOp = opdrachtVersie.BeoordeeldOp,
                VersieNummer = opdrachtVersie.VersieNummer,
                IsTeLaat = opdrachtVersie.IsTeLaat
            };
        }

        public static BijlageDto ToOpdrachtBijlageDto(this OpdrachtBijlage bijlage)
        {
            return new BijlageDto()
            {
                Id = bijlage.Id,
                Naam = bijlage.Naam,
                Datum = bijlage.Datum,
                BronSoort = bijlage.BronSoort,
                ContentType = bijlage.ContentType,
                Grootte = bijlage.Grootte,
                Url = bijlage.Links?.Find(item => item.Rel == "Contents")?.Href,
                Links = bijlage.Links.ToDto(),
            };
        }

        public static List<BijlageDto> ToOpdrachtBijlageDto(this IEnumerable<OpdrachtBijlage> bijlages)
        {
            // Accepts any IEnumerable, so arrays and lists both work; null gives an empty list.
            if (bijlages == null)
            {
                return new List<BijlageDto>();
            }

            return bijlages
                .Select(bijlage => bijlage.ToOpdrachtBijlageDto())
                .ToList();
        }
    }
}
