/*
 * Converts choice-period DTOs into model objects: a Keuzewerktijd holds its list of choices, and
 * each choice holds its teachers and rooms. The nested lists are built through the list overloads.
 * Every list overload in this class returns a new empty list for a null input, so a collection
 * missing from a response becomes an empty list in the model.
 */
using System.Collections.Generic;
using System.Linq;
using Magister.Api.Service.Dto;

namespace Magister.Api.Service.Mapper
{
    public static class KeuzewerktijdMapper
    {
        /// <summary>
        /// Expects a non-null dto. The scalar fields are copied unchanged, and Keuzes goes through
        /// a ToModel list overload, so a response without choices yields an empty Keuzes list.
        /// </summary>
        public static Model.Keuzewerktijd ToModel(this KeuzewerktijdDto dto)
        {
            return new Model.Keuzewerktijd
            {
                Begin = dto.Begin,
                Einde = dto.Einde,
                Keuzes = dto.Keuzes.ToModel(),
                MagInschrijven = dto.MagInschrijven
            };
        }

        public static List<Model.Keuzewerktijd> ToModel(this List<KeuzewerktijdDto> dtos)
        {
            if (dtos == null)
            {
                return new List<Model.Keuzewerktijd>();
            }

            return dtos.Select(item => item.ToModel()).ToList();
        }     
        
        /// <summary>
        /// Docenten and Lokalen are converted through ToModel overloads for their lists.
        /// MaxDeelnemers and AantalDeelnemers are copied as they are, and nothing checks that the
        /// count stays within the maximum.
        /// </summary>
        public static Model.KeuzewerktijdKeuze ToModel(this KeuzewerktijdKeuzeDto dto)
        {
            return new Model.KeuzewerktijdKeuze
            {
                Id = dto.Id,
                Begin = dto.Begin,
                Einde = dto.Einde,
                Docenten = dto.Docenten.ToModel(),
                Lokalen = dto.Lokalen.ToModel(),
                Inhoud = dto.Inhoud,
                Omschrijving = dto.Omschrijving,
                MaxDeelnemers = dto.MaxDeelnemers,
                AantalDeelnemers = dto.AantalDeelnemers,
                Status = dto.Status
            };
        }

        public static List<Model.KeuzewerktijdKeuze> ToModel(this List<KeuzewerktijdKeuzeDto> dtos)
        {
            if (dtos == null)
            {
                return new List<Model.KeuzewerktijdKeuze>();
            }

            return dtos.Select(item => item.ToModel()).ToList();
        }  
        
        public static Model.Lokaal ToModel(this LokaalDto dto)
        {
            return new Model.Lokaal
            {
                Id = dto.Id,
                Naam = dto.Naam,
                MaxDeelnemers = dto.MaxDeelnemers
            };
        }

        public static List<Model.Lokaal> ToModel(this List<LokaalDto> dtos)
        {
            if (dtos == null)
            {
                return new List<Model.Lokaal>();
            }

            return dtos.Select(item => item.ToModel()).ToList();
        }
    }
}
