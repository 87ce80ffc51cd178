/*
 * Turns assignment DTOs into Opdracht models, along with their attachments, version navigation
 * items and single versions. It also derives a coarse status group from the status of the latest
 * version. Attachment DTOs become OpdrachtBijlage objects tagged as ModuleSoort.Bijlage, with a
 * content address taken from their links. The list overloads return an empty list for null input,
 * so absent collections reach the model as empty lists.
 */
using System.Collections.Generic;
using System.Linq;
using Magister.Api.Enum;
using Magister.Api.Model.Opdrachten;
using Magister.Api.Service.Dto.Common;
using Magister.Api.Service.Dto.Opdrachten;
using Opdracht = Magister.Api.Model.Opdrachten.Opdracht;

namespace Magister.Api.Service.Mapper
{
    public static class OpdrachtMapper
    {
        /// <summary>
        /// OpdrachtStatusGroep is not copied from the response. MapVersieStatusNaarGroepStatus
        /// derives it from Afgesloten and StatusLaatsteOpdrachtVersie, so it is computed afresh on
        /// every mapping.
        /// </summary>
        public static Opdracht ToModel(this OpdrachtDto dto)
        {
            return new Opdracht
            {
                Id = dto.Id,
                Titel = dto.Titel,
                Vak = dto.Vak,
                StatusLaatsteOpdrachtVersie = dto.StatusLaatsteOpdrachtVersie,
                InleverenVoor = dto.InleverenVoor,
                IngeleverdOp = dto.IngeleverdOp,
                LaatsteOpdrachtVersienummer = dto.LaatsteOpdrachtVersienummer,
                Bijlagen = dto.Bijlagen == null ? new List<OpdrachtBijlage>() : dto.Bijlagen.ToOpdrachtModel(),
                Docenten = dto.Docenten.ToModel(),
                Omschrijving = dto.Omschrijving,
                Beoordeling = dto.Beoordeling,
                BeoordeeldOp = dto.BeoordeeldOp,
                OpnieuwInleveren = dto.OpnieuwInleveren,
                Afgesloten = dto.Afgesloten,
                MagInleveren = dto.MagInleveren,
                OpdrachtStatusGroep = MapVersieStatusNaarGroepStatus(dto),
                Links = dto.Links.ToModel(),
                VersieNavigatieItems = dto.VersieNavigatieItems.ToModel()
            };
        }

        public static List<Opdracht> ToModel(this List<OpdrachtDto> dtos)
        {
            if (dtos == null)
            {
                return new List<Opdracht>();
            }

            return dtos.Select(item => item.ToModel()).ToList();
        }

        /// <summary>
        /// ModuleSoort is always set to Bijlage, whatever the source. Url is the Href of the first
        /// link whose Rel equals "Contents" under exact, case-sensitive string comparison. If Links
        /// is null or no link matches, Url is null.
        /// </summary>
        public static OpdrachtBijlage ToOpdrachtModel(this BijlageDto bijlage)
        {
            return new OpdrachtBijlage
            {
                Id = bijlage.Id,
                Naam = bijlage.Naam,
                BronSoort = bijlage.BronSoort,
                ModuleSoort = ModuleSoort.Bijlage,
                ContentType = bijlage.ContentType,
                Grootte = bijlage.Grootte,
                Url = bijlage.Links?.Find(item => item.Rel == "Contents")?.Href
            };
        }

        /// <summary>
        /// The IEnumerable and List overloads produce the same result. For an argument typed as
        /// List&lt;BijlageDto&gt;, C# overload resolution picks the List version, and any other
        /// sequence of BijlageDto comes here.
        /// </summary>
        public static List<OpdrachtBijlage> ToOpdrachtModel(this IEnumerable<BijlageDto> bijlages)
        {
            if (bijlages == null)
            {
                return new List<OpdrachtBijlage>();
            }

            return bijlages.Select(bijlage => bijlage.ToOpdrachtModel()).ToList();
        }        
        
        public static List<OpdrachtBijlage> ToOpdrachtModel(this List<BijlageDto> bijlages)
        {
            if (bijlages == null)
            {
                return new List<OpdrachtBijlage>();
            }

            return bijlages.Select(bijlage => bijlage.ToOpdrachtModel()).ToList();
        }

        public static List<VersieNavigatieItem> ToModel(this List<VersieNavigatieDto> versieNavigatieItems)
        {
            if (versieNavigatieItems == null)
            {
                return new List<VersieNavigatieItem>();
            }

            return versieNavigatieItems.Select(item => item.ToModel()).ToList();
        }

        /// <summary>
        /// Expects a non-null item. Id and Omschrijving are copied, and the item's Links are
        /// converted with the ToModel overload for its link list.
        /// </summary>
        public static VersieNavigatieItem ToModel(this VersieNavigatieDto versieNavigatieDto)
        {
            return new VersieNavigatieItem
            {
                Id = versieNavigatieDto.Id,
                Omschrijving = versieNavigatieDto.Omschrijving,
                Links = versieNavigatieDto.Links.ToModel()
            };  
        }

        /// <summary>
        /// Student and feedback attachments go through ToOpdrachtModel, so a missing attachment
        /// list becomes an empty list. IsTeLaat is copied from the DTO and is not computed from
        /// InleverenVoor and IngeleverdOp.
        /// </summary>
        public static OpdrachtVersie ToModel(this OpdrachtVersieDto dto)
        {
            return new OpdrachtVersie
            {
                Id = dto.Id,
                Links = dto.Links.ToModel(),
                Vak = dto.Vak,
                Status = dto.Status,
                OpdrachtId = dto.OpdrachtId,
                LeerlingOpmerking = dto.LeerlingOpmerking,
                DocentOpmerking = dto.DocentOpmerking,
                LeerlingBijlagen = dto.LeerlingBijlagen.ToOpdrachtModel(),
                FeedbackBijlagen = dto.FeedbackBijlagen.ToOpdrachtModel(),
                InleverenVoor = dto.InleverenVoor,
                IngeleverdOp = dto.IngeleverdOp,
                GestartOp = dto.GestartOp,
                Beoordeling = dto.Beoordeling,
                BeoordeeldOp = dto.BeoordeeldOp,
                VersieNummer = dto.VersieNummer,
                IsTeLaat = dto.IsTeLaat
            };
        }

        private static OpdrachtStatusGroep MapVersieStatusNaarGroepStatus(OpdrachtDto opdrachtDto)
        {
            // This check runs before the switch. A closed assignment is therefore Afgerond
            // whatever its status: Afgesloten true with status Ingeleverd still yields Afgerond.
            // NietIngeleverd also yields Afgerond even when the assignment is not closed.
            if (opdrachtDto.Afgesloten || opdrachtDto.StatusLaatsteOpdrachtVersie == OpdrachtStatus.NietIngeleverd)
            {
                return OpdrachtStatusGroep.Afgerond;
            }

            switch (opdrachtDto.StatusLaatsteOpdrachtVersie)
            {
                // Started and not-started both fall under Openstaand. Herkansing and
                // OpnieuwInleveren are grouped together with Beoordeeld.
                case OpdrachtStatus.Gestart:
                case OpdrachtStatus.NietGestart:
                    return OpdrachtStatusGroep.Openstaand;
                case OpdrachtStatus.Ingeleverd:
                    return OpdrachtStatusGroep.Ingeleverd;
                case OpdrachtStatus.Beoordeeld:
                case OpdrachtStatus.Herkansing:
                case OpdrachtStatus.OpnieuwInleveren:
                    return OpdrachtStatusGroep.Beoordeeld;
            }

            // Any status value not handled above falls back to Openstaand.
            return OpdrachtStatusGroep.Openstaand;
        }
    }
}
