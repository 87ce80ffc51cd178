/*
 * Extension methods that turn message models into DTOs: messages, folders, contacts and message
 * attachments, each as a single item and, except folders, as a list. Every list overload turns a
 * null input into an empty list and keeps input order, while the single-item overloads read
 * members directly and throw on a null argument.
 */
using Magister.Api.Model;
using Magister.Api.Service.Dto;
using Magister.Api.Service.Dto.Common;
using System.Collections.Generic;
using System.Linq;

namespace Magister.Api.Model.Mapper
{
    public static class BerichtMapper
    {
        /// <summary>
        /// Sender, recipients and attachments are converted with their own ToDto calls; text
        /// fields, flags, dates and Soort are copied unchanged.
        /// </summary>
        public static BerichtDto ToDto(this Bericht bericht)
        {
            return new BerichtDto
            {
                Id = bericht.Id,
                MapId = bericht.MapId,
                MapTitel = bericht.MapTitel,
                Onderwerp = bericht.Onderwerp,
                Afzender = bericht.Afzender.ToDto(),
                IngekortBericht = bericht.IngekortBericht,
                VerstuurdOp = bericht.VerstuurdOp,
                IsGelezen = bericht.IsGelezen,
                HeeftPrioriteit = bericht.HeeftPrioriteit,
                HeeftBijlagen = bericht.HeeftBijlagen,
                Ontvangers = bericht.Ontvangers.ToDto(),
                Begin = bericht.Begin,
                Einde = bericht.Einde,
                Bijlagen = bericht.Bijlagen.ToDto(),
                Inhoud = bericht.Inhoud,
                Soort = bericht.Soort      
            };
        }

        public static MapDto ToDto(this BerichtMap map)
        {
            // Only id, name, unread count and parent id are carried over.
            return new MapDto()
            {
                Id = map.Id,
                Naam = map.Naam,
                OngelezenBerichten = map.OngelezenBerichten,
                ParentId = map.ParentId
            };
        }

        public static List<BerichtDto> ToDto(this List<Bericht> berichten)
        {
            // A null list yields an empty list rather than null, so callers can enumerate the
            // result directly.
            if (berichten == null)
            {
                return new List<BerichtDto>();
            }

            // Get all dtos
            return berichten
                .Select(item => item.ToDto())
                .ToList();
        }

        public static ContactDto ToDto(this Contact contact)
        {
            return new ContactDto
            {
                Id = contact.Id,
                Achternaam = contact.Achternaam,
                Voorletters = contact.Voorletters,
                Tussenvoegsels = contact.Tussenvoegsels,
                VolledigeNaam = contact.VolledigeNaam,
                Type = contact.Type
            };
        }

        public static List<ContactDto> ToDto(this List<Contact> contacten)
        {
            if (contacten == null)
            {
                return new List<ContactDto>();
            }

            // Each contact is mapped by the single-item overload, in input order.
            return contacten
                .Select(bijlage => bijlage.ToDto())
                .ToList();
        }

        /// <summary>
        /// Every message attachment is marked as file-sourced (Bestand); Url, Datum and Links are
        /// left unset.
        /// </summary>
        public static BijlageDto ToDto(this BerichtBijlage bijlage)
        {
            return new BijlageDto()
            {
                Id = bijlage.Id,
                Naam = bijlage.Naam,
                ContentType = bijlage.ContentType,
                Grootte = bijlage.Grootte,
                BronSoort = Enum.BronSoort.Bestand
            };
        }

        public static List<BijlageDto> ToDto(this List<BerichtBijlage> bijlages)
        {
            if (bijlages == null)
            {
                return new List<BijlageDto>();
            }

            return bijlages
                .Select(bijlage => bijlage.ToDto())
                .ToList();
        }
    }
}
