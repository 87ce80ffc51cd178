/*
 * Internal mappers for parent-evening data: a registration with its day-part preferences and staff
 * choices, and an invitation with its evening and day parts. Ids the child models lack are
 * supplied from their parents, such as the evening id passed in next to a registration and the
 * registration id copied into each staff choice. Unlike the other mappers, the list conversions
 * here have no null check, so every list on the model must be non-null or Select throws
 * ArgumentNullException.
 */
using Magister.Api.Model;
using Magister.Api.Model.Ouderavonden;
using Magister.Api.Service.Dto.Ouderavonden;
using System.Collections.Generic;
using System.Linq;

namespace Magister.Api.Model.Mapper
{
    internal static class OuderavondMapper
    {
        /// <summary>
        /// The evening is passed separately because its id fills IdOuderavond; model.Id is the
        /// registration's own id.
        /// </summary>
        internal static OuderavondInschrijvingDto ToDto(this OuderavondInschrijving model, Ouderavond ouderavond)
        {
            return new OuderavondInschrijvingDto()
            {
                Id = model.Id,
                IdOuderavond = ouderavond.Id,
                IdPersoon = model.IdPersoon,
                DagdeelVoorkeuren = ToDto(model.DagdeelVoorkeuren),
                Personeelkeuzes = ToDto(model.Personeelkeuzes, model),
                IsGeroosterd = model.IsGeroosterd,
                LocatieAdres = model.LocatieAdres,
                LocatieOmschrijving = model.LocatieOmschrijving
            };
        }

        /// <summary>
        /// Beschikbaarheid and GlobaleTijdwens are cast to int for the DTO; the four moments and
        /// the description are copied as is.
        /// </summary>
        private static List<DagdeelVoorkeurenDto> ToDto(this List<DagdeelVoorkeur> models)
        {
            return models
                .Select(model => new DagdeelVoorkeurenDto()
                {
                    Id = model.Id,
                    IdOuderavondDagdeel = model.IdOuderavondDagdeel,
                    Beginmoment = model.Beginmoment,
                    Vroegmoment = model.Vroegmoment,
                    Laatmoment = model.Laatmoment,
                    Eindmoment = model.Eindmoment,
                    Beschikbaarheid = (int)model.Beschikbaarheid,
                    GlobaleTijdwens = (int)model.GlobaleTijdwens,
                    Omschrijving = model.Omschrijving
                })
                .ToList();
        }

        /// <summary>
        /// Each staff choice takes IdOuderavondInschrijving from the registration passed in, and
        /// its staff member is converted by the PersoneelsLid overload.
        /// </summary>
        private static List<PersoneelkeuzeDto> ToDto(this List<Personeelkeuze> models, OuderavondInschrijving inschrijving)
        {
            return models
                .Select(model => new PersoneelkeuzeDto()
                {
                    Id = model.Id,
                    IdOuderavondInschrijving = inschrijving.Id,
                    IdPersoonLeerling = model.IdPersoonLeerling,
                    BeginTijd = model.BeginTijd,
                    EindTijd = model.EindTijd,
                    IsPersoneelslidVolgeboekt = model.IsPersoneelslidVolgeboekt,
                    Personeelslid = ToDto(model.Personeelslid),
                    Ruimte = model.Ruimte,
                    VakOmschrijving = model.VakOmschrijving,
                    DubbeleDuur = model.DubbeleDuur
                })
                .ToList();
        }

        /// <summary>
        /// Only id, teacher code and name are carried; a null staff member throws, since its
        /// members are read directly.
        /// </summary>
        private static PersoneelslidDto ToDto(this PersoneelsLid model)
        {
            return new PersoneelslidDto
            {
                Id = model.Id,
                Docentcode = model.Docentcode,
                Naam = model.Naam
            };
        }

        internal static OuderavondUitnodigingDto ToDto(this Uitnodiging model)
        {
            // The nested evening is converted with its day parts; HasInschrijvingen,
            // IdInschrijving and IsAfgemeld are copied as they are.
            return new OuderavondUitnodigingDto()
            {
                Id = model.Id,
                IdPersoon = model.IdPersoon,
                HasInschrijvingen = model.HasInschrijvingen,
                IdInschrijving = model.IdInschrijving,
                IsAfgemeld = model.IsAfgemeld,
                Ouderavond = ToDto(model.Ouderavond, false)
            };
        }

        private static OuderavondDto ToDto(this Ouderavond model, bool includeConfiguration)
        {
            // Carries the id, EindeInschrijven, the title and the converted day parts.
            return new OuderavondDto()
            {
                Id = model.Id,
                EindeInschrijven = model.EindeInschrijven,
                Titel = model.Titel,
                DagDelen = ToDto(model.DagDelen)
            };
        }

        private static List<DagDelenDto> ToDto(this List<Dagdeel> models)
        {
            // Order follows the model list; each day part keeps its four moments and description.
            return models
                .Select(model => new DagDelenDto()
                {
                    Id = model.Id,
                    Beginmoment = model.Beginmoment,
                    LaatMoment = model.Laatmoment,
                    VroegMoment = model.Vroegmoment,
                    Eindmoment = model.Eindmoment,
                    Omschrijving = model.Omschrijving
                })
                .ToList();
        }


    }
}
