/*
 * Converts choice-work-time models and their options into DTOs. Begin and Einde of the period pass
 * through Convert.ToDateTime, while each option's times are copied as they are; the list overloads
 * turn null into an empty list and keep input order.
 */
using Magister.Api.Helper;
using Magister.Api.Service.Dto;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Magister.Api.Model.Mapper
{
    public static class KeuzewerktijdMapper
    {
        /// <summary>
        /// A null model throws, since members are read directly.
        /// </summary>
        public static KeuzewerktijdDto ToDto(this Keuzewerktijd model)
        {
            return new KeuzewerktijdDto
            {
                Begin = Convert.ToDateTime(model.Begin),
                Einde = Convert.ToDateTime(model.Einde),
                Keuzes = model.Keuzes.ToDto(),
                MagInschrijven = model.MagInschrijven
            };
        }

        public static List<KeuzewerktijdDto> ToDto(this List<Keuzewerktijd> models)
        {
            return models == null ? new List<KeuzewerktijdDto>() : models.Select(item => item.ToDto()).ToList();
        }

        public static KeuzewerktijdKeuzeDto ToDto(this KeuzewerktijdKeuze models)
        {
            // Participant limit and current count are copied as is, with no check that one stays
            // within the other.
            return new KeuzewerktijdKeuzeDto
            {
                Id = models.Id,
                Begin = models.Begin,
                Einde = models.Einde,
                Omschrijving = models.Omschrijving,
                MaxDeelnemers = models.MaxDeelnemers,
                AantalDeelnemers = models.AantalDeelnemers,
                Status = models.Status
            };
        }

        public static List<KeuzewerktijdKeuzeDto> ToDto(this List<KeuzewerktijdKeuze> models)
        {

            return models == null ? new List<KeuzewerktijdKeuzeDto>() : models.Select(item => item.ToDto()).ToList();
        }


    }
}
