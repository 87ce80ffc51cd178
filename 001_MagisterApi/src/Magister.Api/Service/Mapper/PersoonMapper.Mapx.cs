/*
 * Maps person-related DTOs to models: persons, children, mentors, contact details and addresses.
 * PersoonDto and KindDto both produce a Model.Persoon with the same name and birth fields. The
 * child variant also trims the call name and carries ZichtbaarVoorOuder. The two address DTO types
 * are likewise merged into a single Model.Adres, and the list overloads turn a null list into an
 * empty one.
 */
using System.Collections.Generic;
using System.Linq;
using Magister.Api.Service.Dto;

namespace Magister.Api.Service.Mapper
{
    public static class PersoonMapper
    {
        /// <summary>
        /// Id and PersoonId both receive the DTO's Id, so the two model fields hold the same value
        /// after mapping. ZichtbaarVoorOuder is not set here and keeps the model's default.
        /// </summary>
        public static Model.Persoon ToModel(this PersoonDto persoon)
        {
            return new Model.Persoon
            {
                Id = persoon.Id,
                PersoonId = persoon.Id,
                Roepnaam = persoon.Roepnaam,
                Tussenvoegsel = persoon.Tussenvoegsel,
                Achternaam = persoon.Achternaam,
                OfficieleVoornamen = persoon.OfficieleVoornamen,
                Voorletters = persoon.Voorletters,
                OfficieleTussenvoegsels = persoon.OfficieleTussenvoegsels,
                OfficieleAchternaam = persoon.OfficieleAchternaam,
                Geboortedatum = persoon.Geboortedatum,
                GeboorteAchternaam = persoon.GeboorteAchternaam,
                GeboortenaamTussenvoegsel = persoon.GeboortenaamTussenvoegsel,
                GebruikGeboortenaam = persoon.GebruikGeboortenaam,
            };
        }        
        
        /// <summary>
        /// Roepnaam is trimmed at both ends, so " Jan " becomes "Jan", and a null Roepnaam stays
        /// null. The other name fields are copied untrimmed. As in the PersoonDto overload, Id is
        /// written to both Id and PersoonId.
        /// </summary>
        public static Model.Persoon ToModel(this KindDto persoon)
        {
            return new Model.Persoon
            {
                Id = persoon.Id,
                PersoonId = persoon.Id,
                Roepnaam = persoon?.Roepnaam?.TrimEnd().TrimStart(),
                Tussenvoegsel = persoon.Tussenvoegsel,
                Achternaam = persoon.Achternaam,
                OfficieleVoornamen = persoon.OfficieleVoornamen,
                Voorletters = persoon.Voorletters,
                OfficieleTussenvoegsels = persoon.OfficieleTussenvoegsels,
                OfficieleAchternaam = persoon.OfficieleAchternaam,
                Geboortedatum = persoon.Geboortedatum,
                GeboorteAchternaam = persoon.GeboorteAchternaam,
                GeboortenaamTussenvoegsel = persoon.GeboortenaamTussenvoegsel,
                GebruikGeboortenaam = persoon.GebruikGeboortenaam,
                ZichtbaarVoorOuder = persoon.ZichtbaarVoorOuder
            };
        }

        public static List<Model.Persoon> ToModel(this List<PersoonDto> personen)
        {
            if (personen == null)
            {
                return new List<Model.Persoon>();
            }

            return personen.Select(item => item.ToModel()).ToList();
        }

        public static List<Model.Persoon> ToModel(this List<KindDto> kinderen)
        {
            if (kinderen == null)
            {
                return new List<Model.Persoon>();
            }

            return kinderen.Select(item => item.ToModel()).ToList();
        }        

        /// <summary>
        /// Unlike the other single-item mappers, this one accepts null and returns null. The list
        /// overload below can therefore return null entries wherever the input list holds nulls.
        /// </summary>
        public static Model.Mentor ToModel(this MentorDto mentor)
        {
            if (mentor != null)
            {
                return new Model.Mentor
                {
                    Code = mentor.Code,
                    Naam = mentor.Naam
                };
            }

            return null;
        }

        public static List<Model.Mentor> ToModel(this List<MentorDto> mentoren)
        {
            if (mentoren == null)
            {
                return new List<Model.Mentor>();
            }

            return mentoren.Select(item => item.ToModel()).ToList();
        }

        /// <summary>
        /// Both e-mail addresses are kept apart, in Email and EmailPrive, next to the mobile
        /// number.
        /// </summary>
        public static Model.Communicatie ToModel(this CommunicatieDto communicatieDto)
        {
            return new Model.Communicatie
            {
                Email = communicatieDto.Email,
                EmailPrive = communicatieDto.EmailPrive,
                Mobiel = communicatieDto.Mobiel
            };
        }

        public static Model.Adres ToModel(this AdresDto adresDto)
        {
            return new Model.Adres
            {
                Straat = adresDto.Straat,
                Huisnummer = adresDto.Huisnummer,
                Toevoeging = adresDto.Toevoeging,
                Postcode = adresDto.Postcode,
                Woonplaats = adresDto.Woonplaats
            };
        }        
        
        /// <summary>
        /// Copies the same five fields as the AdresDto overload, so both address types end up as
        /// identical Model.Adres objects.
        /// </summary>
        public static Model.Adres ToModel(this AdresOuderDto adresDto)
        {
            return new Model.Adres
            {
                Straat = adresDto.Straat,
                Huisnummer = adresDto.Huisnummer,
                Toevoeging = adresDto.Toevoeging,
                Postcode = adresDto.Postcode,
                Woonplaats = adresDto.Woonplaats
            };
        }
    }
}
