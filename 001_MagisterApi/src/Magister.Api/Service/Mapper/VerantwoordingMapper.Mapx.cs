/*
 * Maps Verantwoording DTOs to models, flattening the optional linked Afspraak into plain fields. A
 * null list gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Magister.Api.Service.Mapper
{
    public static class VerantwoordingMapper
    {
        public static List<Model.Verantwoording> ToModel(
            this List<Dto.VerantwoordingDto> verantwoordingen)
        {
            if (verantwoordingen == null)
            {
                return new List<Model.Verantwoording>();
            }

            return verantwoordingen.Select(item => item.ToModel()).ToList();
        }

        /// <summary>
        /// When Afspraak is null, the appointment fields get fixed fallbacks instead of throwing.
        /// AfspraakId becomes 0, Onderwerp and Lokatie become empty strings, AfspraakStartDatum
        /// becomes DateTime.MinValue and LesuurTM becomes null. These values therefore mean that no
        /// appointment was linked. Lesuur itself always comes from the DTO, not from the
        /// appointment.
        /// </summary>
        public static Model.Verantwoording ToModel(this Dto.VerantwoordingDto verantwoording)
        {
            return new Model.Verantwoording
            {
                Id = verantwoording.Id,
                Start = verantwoording.Start,
                Eind = verantwoording.Eind,
                Lesuur = verantwoording.Lesuur,
                LesuurTM = verantwoording.Afspraak?.LesuurTM,
                Geoorloofd = verantwoording.Geoorloofd,
                Omschrijving = verantwoording.Omschrijving,
                VerantwoordingType = verantwoording.VerantwoordingType,
                Code = verantwoording.Code,
                AfspraakId = verantwoording.Afspraak == null ? 0 : verantwoording.Afspraak.Id,
                AfspraakOnderwerp = verantwoording.Afspraak == null ? string.Empty : verantwoording.Afspraak.Onderwerp,
                AfspraakLokatie = verantwoording.Afspraak == null ? string.Empty : verantwoording.Afspraak.Lokatie,
                AfspraakStartDatum = verantwoording.Afspraak == null ? DateTime.MinValue : verantwoording.Afspraak.Begin
            };
        }
    }
}
