/*
 * Converts study-guide DTOs into Studiewijzer models, together with their parts and each part's
 * attached sources. A part is built from one of two DTOs. The summary DTO carries Omschrijving and
 * gets an empty detail object, while the detail DTO puts its Html in the detail object and sets no
 * Omschrijving. Attachments get a display content type and a download query string, both derived
 * from their module and source kinds. A null response, a null item list or a null attachment list
 * each map to an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Magister.Api.Enum;
using Magister.Api.Service.Dto;
using Magister.Api.Service.Dto.Common;
using Studiewijzer = Magister.Api.Model.Studiewijzer;

namespace Magister.Api.Service.Mapper
{
    public static class StudiewijzerMapper
    {
        /// <summary>
        /// Onderdelen arrives wrapped in a response object. Both a missing response and a response
        /// without Items give an empty parts list.
        /// </summary>
        public static Studiewijzer ToModel(this StudiewijzerDto dto)
        {
            return new Studiewijzer
            {
                Id = dto.Id,
                Van = dto.Van,
                TotEnMet = dto.TotEnMet,
                Titel = dto.Titel,
                InLeerlingArchief = dto.InLeerlingArchief,
                Onderdelen = dto.Onderdelen.ToOnderdelenModel(),
                IsProject = dto.IsProject
            };
        }

        public static List<Studiewijzer> ToModel(this List<StudiewijzerDto> dtos)
        {
            if (dtos == null)
            {
                return new List<Studiewijzer>();
            }

            return dtos.Select(item => item.ToModel()).ToList();
        }

        /// <summary>
        /// Only this overload fills StudiewijzerOnderdeelDetail.Html. Omschrijving is left unset.
        /// </summary>
        public static Model.StudiewijzerOnderdeel ToModel(this StudiewijzerOnderdeelDetailDto onderdeel)
        {
            return new Model.StudiewijzerOnderdeel
            {
                Id = onderdeel.Id,
                Van = onderdeel.Van,
                TotEnMet = onderdeel.TotEnMet,
                Kleur = onderdeel.Kleur,
                StudiewijzerOnderdeelDetail = new Model.StudiewijzerOnderdeelDetail
                {
                    Html = onderdeel.Html,
                },
                Titel = onderdeel.Titel,
                Volgnummer = onderdeel.Volgnummer,
                IsZichtbaar = onderdeel.IsZichtbaar,
                Bronnen = onderdeel.Bronnen.ToOnderdeelBijlageModel()
            }; 
        }

        /// <summary>
        /// StudiewijzerOnderdeelDetail is set to a new, empty object rather than null, so code
        /// reading Detail needs no null check for parts built here.
        /// </summary>
        public static Model.StudiewijzerOnderdeel ToModel(this StudiewijzerOnderdeelDto onderdeel)
        {
            return new Model.StudiewijzerOnderdeel
            {
                Id = onderdeel.Id,
                Van = onderdeel.Van,
                TotEnMet = onderdeel.TotEnMet,
                Kleur = onderdeel.Kleur,
                Omschrijving = onderdeel.Omschrijving,
                StudiewijzerOnderdeelDetail = new Model.StudiewijzerOnderdeelDetail(),
                Titel = onderdeel.Titel,
                Volgnummer = onderdeel.Volgnummer,
                IsZichtbaar = onderdeel.IsZichtbaar,
                Bronnen = onderdeel.Bronnen.ToOnderdeelBijlageModel()
            };
        }

        /// <summary>
        /// ContentType depends on ModuleSoort: Opdracht gives "magister/opdracht", Map gives
        /// "bijlage/map", and any other module keeps the DTO's ContentType. Url is the Href of the
        /// first "Contents" link, or null if there is none. UrlQueryStringParameters is
        /// "?download=true" only when BronSoort is Bestand, and an empty string otherwise.
        /// </summary>
        public static Model.StudiewijzerOnderdeelBijlage ToStudiewijzerBijlagenModel(this StudiewijzerBijlageDto bijlage)
        {
            return new Model.StudiewijzerOnderdeelBijlage
            {
                Id = bijlage.Id,
                ParentId = bijlage.ParentId,
                Naam = bijlage.Naam,
                ContentType = bijlage.ModuleSoort == ModuleSoort.Opdracht ? "magister/opdracht" : bijlage.ModuleSoort == ModuleSoort.Map ? "bijlage/map" : bijlage.ContentType,
                Grootte = bijlage.Grootte,
                BronSoort = bijlage.BronSoort,
                ModuleSoort = bijlage.ModuleSoort,
                Referentie = bijlage.Referentie,
                Url = bijlage.Links?.Find(item => item.Rel == "Contents")?.Href,
                VolgNr = bijlage.Volgnr,
                UrlQueryStringParameters = bijlage.BronSoort == BronSoort.Bestand ?  "?download=true" : string.Empty
            };
        }

        public static List<Model.StudiewijzerOnderdeel> ToOnderdelenModel(this StudiewijzerOnderdelenResponse onderdelenResponse)
        {
            if (onderdelenResponse == null)
            {
                return new List<Model.StudiewijzerOnderdeel>();
            }

            if (onderdelenResponse.Items == null)
            {
                return new List<Model.StudiewijzerOnderdeel>();
            }

            return onderdelenResponse.Items.Select(onderdeel => onderdeel.ToModel()).ToList();
        }       
        
        public static List<Model.StudiewijzerOnderdeelBijlage> ToOnderdeelBijlageModel(this List<StudiewijzerBijlageDto> bijlagen)
        {
            if (bijlagen == null)
            {
                return new List<Model.StudiewijzerOnderdeelBijlage>();
            }

            return bijlagen.Select(bijlage => bijlage.ToStudiewijzerBijlagenModel()).ToList();
        }
    }
}
