/*
 * Converts grade DTOs and their related parts (periods, columns, subjects, extra info, related
 * columns and enrolled subjects) into models. The grade mapper calls the period, column and
 * subject mappers for its nested objects, so each of those must be present in the DTO. Every list
 * overload follows one pattern: null becomes an empty list, otherwise each item maps in order.
 * Most mappings copy fields one to one; the column mapper parses text numbers into integers and
 * the subject mapper fills Naam from Afkorting.
 */
using Magister.Api.Model;
using Magister.Api.Service.Dto;
using System.Collections.Generic;
using System.Linq;

namespace Magister.Api.Service.Mapper
{
    public static class CijferMapper
    {
        /// <summary>
        /// CijferPeriode, CijferKolom and Vak go through the single-item overloads, which read
        /// their fields directly. A null nested DTO therefore throws a NullReferenceException
        /// instead of yielding null.
        /// </summary>
        public static Cijfer ToModel(this CijferDto dto)
        {
            return new Cijfer
            {
                Id = dto.Id,
                CijferStr = dto.CijferStr,
                IsVoldoende = dto.IsVoldoende,
                IngevoerdDoor = dto.IngevoerdDoor,
                DatumIngevoerd = dto.DatumIngevoerd,
                Inhalen = dto.Inhalen,
                Vrijstelling = dto.Vrijstelling,
                TeltMee = dto.TeltMee,
                CijferKolomIdEloOpdracht = dto.CijferKolomIdEloOpdracht,
                Docentcode = dto.Docentcode,
                VakOntheffing = dto.VakOntheffing,
                VakVrijstelling = dto.VakVrijstelling,
                CijferPeriode = dto.CijferPeriode.ToModel(),
                CijferKolom = dto.CijferKolom.ToModel(),
                Vak = dto.Vak.ToModel()
            };
        }

        /// <summary>
        /// Null gives an empty list rather than null.
        /// </summary>
        public static List<Cijfer> ToModel(this List<CijferDto> dtos)
        {
            if (dtos == null)
            {
                return new List<Cijfer>();
            }

            return dtos.Select(item => item.ToModel()).ToList();
        }

        /// <summary>
        /// Copies Id, Naam and VolgNummer; VolgNummer is assigned directly, not parsed like the
        /// column numbers.
        /// </summary>
        public static CijferPeriode ToModel(this CijferPeriodeDto dto)
        {
            return new CijferPeriode
            {
                Id = dto.Id,
                Naam = dto.Naam,
                VolgNummer = dto.VolgNummer
            };
        }

        /// <summary>
        /// Same null-to-empty rule as the other list overloads.
        /// </summary>
        public static List<CijferPeriode> ToModel(this List<CijferPeriodeDto> dtos)
        {
            if (dtos == null)
            {
                return new List<CijferPeriode>();
            }

            return dtos.Select(item => item.ToModel()).ToList();
        }

        /// <summary>
        /// KolomNummer and KolomVolgNummer arrive as text and are parsed with int.TryParse. Any
        /// text that int.TryParse rejects, including null or empty, becomes 999: "3" gives 3, while
        /// "3a" or "" gives 999. The two parses are independent, so one can succeed while the other
        /// falls back.
        /// </summary>
        public static CijferKolom ToModel(this CijferKolomDto dto)
        {
            if (!int.TryParse(dto.KolomNummer, out int kolomNummer))
            {
                kolomNummer = 999;
            }

            if (!int.TryParse(dto.KolomVolgNummer, out int kolomVolgNummer))
            {
                kolomVolgNummer = 999;
            }

            return new CijferKolom
            {
                Id = dto.Id,
                KolomNaam = dto.KolomNaam,
                KolomNummer = kolomNummer,
                KolomVolgNummer = kolomVolgNummer,
                KolomKop = dto.KolomKop,
                KolomOmschrijving = dto.KolomOmschrijving,
                KolomSoort = dto.KolomSoort,
                IsHerkansingKolom = dto.IsHerkansingKolom,
                IsDocentKolom = dto.IsDocentKolom,
                HeeftOnderliggendeKolommen = dto.HeeftOnderliggendeKolommen,
                IsPTAKolom = dto.IsPTAKolom
            };
        }

        /// <summary>
        /// Each column goes through the parsing above, so several unparsable columns can all end up
        /// with 999.
        /// </summary>
        public static List<CijferKolom> ToModel(this List<CijferKolomDto> dtos)
        {
            if (dtos == null)
            {
                return new List<CijferKolom>();
            }

            return dtos.Select(item => item.ToModel()).ToList();
        }

        /// <summary>
        /// Naam is filled from Afkorting, not from Omschrijving; Omschrijving is copied to its own
        /// field.
        /// </summary>
        public static CijferVak ToModel(this CijferVakDto dto)
        {
            return new CijferVak
            {
                Id = dto.Id,
                Naam = dto.Afkorting,
                Omschrijving = dto.Omschrijving,
                VolgNummer = dto.VolgNummer
            };
        }

        /// <summary>
        /// Null gives an empty list.
        /// </summary>
        public static List<CijferVak> ToModel(this List<CijferVakDto> dtos)
        {
            if (dtos == null)
            {
                return new List<CijferVak>();
            }

            return dtos.Select(item => item.ToModel()).ToList();
        }

        /// <summary>
        /// Copies the column and work-information fields one to one; Weging is taken over
        /// unchanged, with no recalculation.
        /// </summary>
        public static CijferExtraInfo ToModel(this CijferExtraInfoDto dto)
        {
            return new CijferExtraInfo
            {
                KolomSoort = dto.KolomSoort,
                KolomNaam = dto.KolomNaam,
                KolomKopNaam = dto.KolomKopNaam,
                KolomOmschrijving = dto.KolomOmschrijving,
                Weging = dto.Weging,
                WerkInformatieDatumInvoer = dto.WerkInformatieDatumInvoer,
                WerkInformatieOmschrijving = dto.WerkInformatieOmschrijving
            };
        }

        public static List<CijferExtraInfo> ToModel(this List<CijferExtraInfoDto> dtos)
        {
            if (dtos == null)
            {
                return new List<CijferExtraInfo>();
            }

            return dtos.Select(item => item.ToModel()).ToList();
        }

        /// <summary>
        /// Each of the sixteen fields is copied unchanged, with no parsing or fallback like the
        /// column mapper's.
        /// </summary>
        public static CijferGerelateerdeKolom ToModel(this CijferGerelateerdeKolomDto dto)
        {
            return new CijferGerelateerdeKolom
            {
                Lesperiode = dto.Lesperiode,
                Studie = dto.Studie,
                Kolomnaam = dto.Kolomnaam,
                Kolomnr = dto.Kolomnr,
                Cijferperiode = dto.Cijferperiode,
                TypeWeegfactor = dto.TypeWeegfactor,
                Groep = dto.Groep,
                Weegfactor = dto.Weegfactor,
                Cijfer = dto.Cijfer,
                TeltMee = dto.TeltMee,
                CVak = dto.CVak,
                VolgNr = dto.VolgNr,
                SoortKolom = dto.SoortKolom,
                IsGeblokkeerd = dto.IsGeblokkeerd,
                Kolomkop = dto.Kolomkop,
                IsVoldoende = dto.IsVoldoende
            };
        }

        public static List<CijferGerelateerdeKolom> ToModel(this List<CijferGerelateerdeKolomDto> dtos)
        {
            if (dtos == null)
            {
                return new List<CijferGerelateerdeKolom>();
            }

            return dtos.Select(item => item.ToModel()).ToList();
        }

        /// <summary>
        /// Copies the enrolment subject fields unchanged, including the begin and end dates; the
        /// dates are not checked.
        /// </summary>
        public static AanmeldingVak ToModel(this AanmeldingVakDto dto)
        {
            return new AanmeldingVak
            {
                Id = dto.Id,
                Afkorting = dto.Afkorting,
                Omschrijving = dto.Omschrijving,
                Volgnr = dto.Volgnr,
                StudieVakId = dto.StudieVakId,
                StudieId = dto.StudieId,
                Vrijstelling = dto.Vrijstelling,
                HeeftOntheffing = dto.HeeftOntheffing,
                DocentCode = dto.DocentCode,
                BeginDatum = dto.BeginDatum,
                EindDatum = dto.EindDatum,
                HogerNiveau = dto.HogerNiveau
            };
        }

        /// <summary>
        /// Null gives an empty list; otherwise there is one AanmeldingVak per DTO, in order.
        /// </summary>
        public static List<AanmeldingVak> ToModel(this List<AanmeldingVakDto> dtos)
        {
            if (dtos == null)
            {
                return new List<AanmeldingVak>();
            }

            return dtos.Select(item => item.ToModel()).ToList();
        }
    }
}
