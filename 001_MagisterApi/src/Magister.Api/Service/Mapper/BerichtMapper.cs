/*
 * Turns message, contact, attachment and folder DTOs into their Bericht models. The message mapper
 * uses the contact mapper for the sender and recipients and the attachment mapper for files. The
 * folder mapper calls its own list overload for the children, so it walks the folder tree
 * recursively. Every list overload returns an empty list for null input.
 */
using Magister.Api.Enum;
using Magister.Api.Model;
using Magister.Api.Service.Dto.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Magister.Api.Service.Mapper
{
    public static class BerichtMapper
    {
        /// <summary>
        /// Afzender must be non-null, because the single-contact mapper reads its fields directly;
        /// the recipient and attachment lists may be null. IsNieuw is the inverse of IsGelezen, so
        /// an unread message (IsGelezen false) is marked new.
        /// </summary>
        public static Bericht ToModel(this Dto.BerichtDto bericht)
        {
            var model = new Bericht
            {
                Id = bericht.Id,
                MapId = bericht.MapId,
                MapTitel = bericht.MapTitel,
                Onderwerp = bericht.Onderwerp,
                Afzender = bericht.Afzender.ToModel(),
                IngekortBericht = bericht.IngekortBericht,
                VerstuurdOp = bericht.VerstuurdOp,
                IsGelezen = bericht.IsGelezen,
                HeeftPrioriteit = bericht.HeeftPrioriteit,
                HeeftBijlagen = bericht.HeeftBijlagen,
                Ontvangers = bericht.Ontvangers.ToModel(),
                Begin = bericht.Begin,
                Einde = bericht.Einde,
                Bijlagen = bericht.Bijlagen.ToBerichtModel(),
                Inhoud = bericht.Inhoud,
                IsNieuw = !bericht.IsGelezen,
                Soort = bericht.Soort
            };

            return model;
        }

        public static List<Bericht> ToModel(this List<Dto.BerichtDto> berichten)
        {
            if (berichten == null)
            {
                return new List<Bericht>();
            }

            return berichten.Select(item => item.ToModel()).ToList();
        }

        /// <summary>
        /// Copies the name parts and the type as given; VolledigeNaam is taken over from the DTO,
        /// not built from the other parts.
        /// </summary>
        public static Contact ToModel(this Dto.ContactDto contact)
        {

            var model = new Contact
            {
                Id = contact.Id,
                Achternaam = contact.Achternaam,
                Voorletters = contact.Voorletters,
                Tussenvoegsels = contact.Tussenvoegsels,
                VolledigeNaam = contact.VolledigeNaam,
                Type = contact.Type
            };

            return model;
        }

        public static List<Contact> ToModel(this List<Dto.ContactDto> contacten)
        {
            if (contacten == null)
            {
                return new List<Contact>();
            }

            return contacten.Select(bijlage => bijlage.ToModel()).ToList();
        }

        /// <summary>
        /// Unlike the appointment attachment mapping, Url comes from the link whose Rel is exactly
        /// "Self". It is null when Links is null or has no such link.
        /// </summary>
        public static BerichtBijlage ToBerichtModel(this BijlageDto bijlage)
        {
            var model = new BerichtBijlage
            {
                Id = bijlage.Id,
                Naam = bijlage.Naam,
                ContentType = bijlage.ContentType,
                Grootte = bijlage.Grootte,
                BronSoort = BronSoort.Bestand,
                ModuleSoort = ModuleSoort.Bijlage,
                Url = bijlage.Links?.Find(item => item.Rel == "Self")?.Href,
            };

            return model;
        }

        public static List<BerichtBijlage> ToBerichtModel(this List<BijlageDto> bijlages)
        {
            if (bijlages == null)
            {
                return new List<BerichtBijlage>();
            }

            return bijlages.Select(bijlage => bijlage.ToBerichtModel()).ToList();
        }

        /// <summary>
        /// Children is mapped through the list overload, which recurses into each child folder; a
        /// leaf with null Children gets an empty list. HasChildren is copied as given, not derived
        /// from Children.
        /// </summary>
        public static BerichtMap ToModel(this Dto.MapDto map)
        {
            var model = new BerichtMap
            {
                Id = map.Id,
                Naam = map.Naam,
                OngelezenBerichten = map.OngelezenBerichten,
                Level = map.Level,
                Children = map.Children.ToModel(),
                ParentId = map.ParentId,
                HasChildren = map.HasChildren
            };

            return model;
        }

        /// <summary>
        /// Null gives an empty list; otherwise the whole tree below each folder is mapped as well.
        /// </summary>
        public static List<BerichtMap> ToModel(this List<Dto.MapDto> mappen)
        {
            if (mappen == null)
            {
                return new List<BerichtMap>();
            }

            return mappen.Select(bijlage => bijlage.ToModel()).ToList();
        }
    }
}
