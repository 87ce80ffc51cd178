/*
 * Converts appointment models and their nested subjects, teachers and attachments into service
 * DTOs, as extension methods named ToDto that are chosen by overload on the argument type. The
 * appointment mapping calls the list overloads for its collections. Each list overload returns an
 * empty list rather than null when handed null, so an appointment without subjects, teachers or
 * attachments still yields non-null DTO collections. Enum-typed fields are stored in the DTO as
 * their integer values.
 */
using System.Collections.Generic;
using System.Linq;
using Magister.Api.Model;
using Magister.Api.Service.Dto;
using Magister.Api.Service.Dto.Common;

namespace Magister.Api.Model.Mapper
{
    public static class AfspraakMapper
    {
        /// <summary>
        /// Copies fields one to one, except that Type, InfoType, Status and Subtype are cast to
        /// int, so the DTO holds the numeric enum value rather than its name.
        /// </summary>
        public static AfspraakDto ToDto(this Afspraak afspraak)
        {
            return new AfspraakDto
            {
                Id = afspraak.AfspraakId,
                Inhoud = afspraak.Inhoud,
                Begin = afspraak.Begin,
                Einde = afspraak.Einde,
                Type = (int) afspraak.Type,
                InfoType = (int) afspraak.InfoType,
                Status = (int) afspraak.Status,
                Onderwerp = afspraak.Onderwerp,
                Lokatie = afspraak.Lokatie,
                DuurtHeleDag = afspraak.DuurtHeleDag,
                HeeftBijlagen = afspraak.HeeftBijlagen,
                WeergaveType = afspraak.WeergaveType,
                Aantekening = afspraak.Aantekening,
                Afgerond = afspraak.Afgerond,
                Vakken = afspraak.Vakken.ToDto(),
                Docenten = afspraak.Docenten.ToDto(),
                OpdrachtId = afspraak.OpdrachtId,
                Bijlagen = afspraak.Bijlagen.ToDto(),
                IsOnlineDeelname = afspraak.IsOnlineDeelname,
                Subtype = (int) afspraak.Subtype
            };
        }

        /// <summary>
        /// An extension method can be invoked on a null reference, and that is what lets this check
        /// turn a missing list into an empty one.
        /// </summary>
        public static List<AfspraakDto> ToDto(this List<Afspraak> afspraken)
        {
            if (afspraken == null) return new List<AfspraakDto>();
            return afspraken.Select(item => item.ToDto()).ToList();
        }

        public static VakDto ToDto(this Vak vak)
        {
            return new VakDto
            {
                Id = vak.Id,
                Naam = vak.Naam,
                Code = vak.Code
            };
        }

        public static List<VakDto> ToDto(this List<Vak> vakken)
        {
            if (vakken == null) return new List<VakDto>();
            return vakken.Select(vak => vak.ToDto()).ToList();
        }

        public static DocentDto ToDto(this Docent docent)
        {
            return new DocentDto
            {
                Id = docent.Id,
                Naam = docent.Naam,
                Code = docent.Code
            };
        }

        public static List<DocentDto> ToDto(this List<Docent> docenten)
        {
            if (docenten == null) return new List<DocentDto>();
            return docenten.Select(vak => vak.ToDto()).ToList();
        }

        public static BijlageDto ToDto(this AfspraakBijlage bijlage)
        {
            return new BijlageDto
            {
                Id = bijlage.Id,
                Naam = bijlage.Naam,
                ContentType = bijlage.ContentType,
                Grootte = bijlage.Grootte,
                BronSoort = Enum.BronSoort.Bestand
            };
        }

        public static List<BijlageDto> ToDto(this List<AfspraakBijlage> bijlages)
        {
            if (bijlages == null) return new List<BijlageDto>();
            return bijlages.Select(bijlage => bijlage.ToDto()).ToList();
        }
    }
}
