/*
 * Converts appointment DTOs from the API into Afspraak models, starting either from a regular
 * appointment or from a return-measure record, together with their attachments, teachers, subjects
 * and rooms. Each single-item ToModel builds a new model field by field and calls the nested
 * mappers for its child lists. Each list overload turns a null list into an empty one and
 * otherwise maps every element in order. Regular appointments get TerugkommmaatregelId 0 and
 * measures get AfspraakId 0, so the source id lands in only one of the two id fields.
 */
using Magister.Api.Enum;
using Magister.Api.Model;
using Magister.Api.Service.Dto;
using Magister.Api.Service.Dto.Common;
using System.Collections.Generic;
using System.Linq;

namespace Magister.Api.Service.Mapper
{
    public static class AfspraakMapper
    {
        /// <summary>
        /// Expects a non-null DTO. Its child lists may be null, because their list overloads return
        /// empty lists; Lokalen is only read when Lokatie is null or empty.
        /// </summary>
        public static Afspraak ToModel(this AfspraakDto afspraak)
        {
            // Lokatie falls back to the room names joined by comma and space, so rooms A1 and B2
            // give "A1, B2", and a null or empty Lokalen list gives an empty string. The enum
            // casts don't check range, so a value without a matching member passes through
            // unchanged. Studiewijzers always starts as a new empty list and TerugkommmaatregelId
            // as 0.
            return new Afspraak
            {
                AfspraakId = afspraak.Id,
                Inhoud = afspraak.Inhoud,
                Begin = afspraak.Begin,
                Einde = afspraak.Einde,
                Lesuur = afspraak.Lesuur,
                LesuurTM = afspraak.LesuurTM,
                Type = (AfspraakType)afspraak.Type,
                Subtype = (AfspraakSubtype)afspraak.Subtype,
                InfoType = (InfoType)afspraak.InfoType,
                Status = (Status)afspraak.Status,
                Onderwerp = afspraak.Onderwerp,

                // Als lokatie leeg is gebruik lokalen als waarde voor Lokatie
                Lokatie = string.IsNullOrEmpty(afspraak.Lokatie) ?
                            string.Join(", ", afspraak.Lokalen.ToModel().Select(l => l.Naam)) :
                            afspraak.Lokatie,

                DuurtHeleDag = afspraak.DuurtHeleDag,
                HeeftBijlagen = afspraak.HeeftBijlagen,
                Aantekening = afspraak.Aantekening,
                Afgerond = afspraak.Afgerond,
                WeergaveType = afspraak.WeergaveType,
                Bijlagen = afspraak.Bijlagen.ToAfspraakModel(),
                Docenten = afspraak.Docenten.ToModel(),
                Vakken = afspraak.Vakken.ToModel(),
                OpdrachtId = afspraak.OpdrachtId,
                Studiewijzers = new List<Studiewijzer>(),
                TerugkommmaatregelId = 0,
                TaakAangemaaktOp = afspraak.TaakAangemaaktOp,
                TaakGewijzigdOp = afspraak.TaakGewijzigdOp,
                IsOnlineDeelname = afspraak.IsOnlineDeelname
            };
        }

        /// <summary>
        /// Returns a new empty list for null input, so callers can enumerate the result without a
        /// null check; the elements themselves must be non-null.
        /// </summary>
        public static List<Afspraak> ToModel(this List<AfspraakDto> afspraken)
        {
            if (afspraken == null)
            {
                return new List<Afspraak>();
            }

            return afspraken.Select(item => item.ToModel()).ToList();
        }

        /// <summary>
        /// Url is the Href of the first link whose Rel is exactly "Contents" (case-sensitive). It
        /// stays null when Links is null or holds no such link. BronSoort and ModuleSoort are fixed
        /// for every attachment.
        /// </summary>
        public static AfspraakBijlage ToAfspraakModel(this BijlageDto bijlage)
        {
            return new AfspraakBijlage
            {
                Id = bijlage.Id,
                Naam = bijlage.Naam,
                ContentType = bijlage.ContentType,
                Grootte = bijlage.Grootte,
                BronSoort = BronSoort.Bestand,
                ModuleSoort = ModuleSoort.Bijlage,
                Url = bijlage.Links?.Find(item => item.Rel == "Contents")?.Href,
            };
        }

        /// <summary>
        /// Null gives an empty list; otherwise there is one AfspraakBijlage per DTO, in the same
        /// order.
        /// </summary>
        public static List<AfspraakBijlage> ToAfspraakModel(this List<BijlageDto> bijlages)
        {
            if (bijlages == null)
            {
                return new List<AfspraakBijlage>();
            }

            return bijlages.Select(bijlage => bijlage.ToAfspraakModel()).ToList();
        }

        public static Vak ToModel(this VakDto vak)
        {
            return new Vak
            {
                Id = vak.Id,
                Naam = vak.Naam,
                Code = vak.Code
            };
        }

        public static List<Vak> ToModel(this List<VakDto> vakken)
        {
            if (vakken == null)
            {
                return new List<Vak>();
            }

            return vakken.Select(vak => vak.ToModel()).ToList();
        }

        public static Docent ToModel(this DocentDto docent)
        {
            return new Docent
            {
                Id = docent.Id,
                Naam = docent.Naam,
                Code = docent.Code
            };
        }

        public static List<Docent> ToModel(this List<DocentDto> docenten)
        {
            if (docenten == null)
            {
                return new List<Docent>();
            }

            return docenten.Select(docent => docent.ToModel()).ToList();
        }

        /// <summary>
        /// Returns a new instance carrying only Id, Naam and MaxDeelnemers; any other properties
        /// are left at their defaults.
        /// </summary>
        public static Lokaal ToModel(this Lokaal lokaal)
        {
            return new Lokaal
            {
                Id = lokaal.Id,
                Naam = lokaal.Naam,
                MaxDeelnemers = lokaal.MaxDeelnemers
            };
        }

        public static List<Lokaal> ToModel(this List<Lokaal> lokalen)
        {
            if (lokalen == null)
            {
                return new List<Lokaal>();
            }

            return lokalen.Select(lokaal => lokaal.ToModel()).ToList();
        }

        /// <summary>
        /// A return measure becomes an appointment of type Maatregelen. Onderwerp takes the linked
        /// Maatregel's Omschrijving when it is present, and otherwise the measure's own
        /// Omschrijving, which also fills Inhoud; with Maatregel null, both fields hold the same
        /// text. Fields the measure lacks get empty strings, false or 0, and Bijlagen, Docenten and
        /// Vakken get empty lists rather than null.
        /// </summary>
        public static Afspraak ToModel(this TerugkommaatregelGetDto maatregel)
        {
            var afspraak = new Afspraak
            {
                TerugkommmaatregelId = maatregel.Id,
                Begin = maatregel.Begin,
                Einde = maatregel.Einde,
                Inhoud = maatregel.Omschrijving,
                Onderwerp = maatregel.Maatregel == null ? maatregel.Omschrijving : maatregel.Maatregel.Omschrijving,

                Type = AfspraakType.Maatregelen,
                AfspraakId = 0,
                Status = Status.GeenStatus,

                // overige velden vullen met lege/standaard waarde
                Lokatie = string.Empty,
                DuurtHeleDag = false,
                HeeftBijlagen = false,
                Aantekening = string.Empty,
                Afgerond = false,
                WeergaveType = 0,
                Bijlagen = new List<AfspraakBijlage>(),
                Docenten = new List<Docent>(),
                Vakken = new List<Vak>()
            };

            return afspraak;
        }

        /// <summary>
        /// Null gives an empty list; otherwise each measure maps to one appointment, in order.
        /// </summary>
        public static List<Afspraak> ToModel(this List<TerugkommaatregelGetDto> maatregelen)
        {
            if (maatregelen == null)
            {
                return new List<Afspraak>();
            }

            return maatregelen.Select(item => item.ToModel()).ToList();
        }
    }
}
