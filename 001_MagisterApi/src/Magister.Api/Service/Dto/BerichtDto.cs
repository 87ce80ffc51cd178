/*
 * Holds one message read from JSON, with the sender and recipients as ContactDto, attachments as
 * BijlageDto and its kind as the Soort enum.
 */
using System;
using System.Collections.Generic;
using Magister.Api.Enum;
using Magister.Api.Service.Dto.Common;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class BerichtDto
    {
        [JsonProperty("Id")]
        public int Id { get; set; }
        [JsonProperty("MapId")]
        public int MapId { get; set; }
        [JsonProperty("MapTitel")]
        public string MapTitel { get; set; }
        [JsonProperty("Onderwerp")]
        public string Onderwerp { get; set; }
        [JsonProperty("Afzender")]
        public ContactDto Afzender { get; set; }
        [JsonProperty("IngekortBericht")]
        public string IngekortBericht { get; set; }
        [JsonProperty("VerstuurdOp")]
        public DateTime VerstuurdOp { get; set; }
        [JsonProperty("IsGelezen")]
        public bool IsGelezen { get; set; }
        [JsonProperty("HeeftPrioriteit")]
        public bool HeeftPrioriteit { get; set; }
        [JsonProperty("HeeftBijlagen")]
        public bool HeeftBijlagen { get; set; }
        /// <summary>
        /// Stays null when the key is absent, so check it before iterating; Bijlagen below behaves
        /// the same.
        /// </summary>
        [JsonProperty("Ontvangers")]
        public List<ContactDto> Ontvangers { get; set; }
        [JsonProperty("Begin")]
        public DateTime Begin { get; set; }
        [JsonProperty("Einde")]
        public DateTime Einde { get; set; }
        /// <summary>
        /// Newtonsoft fills this enum from either a number or a member name. An integer with no
        /// matching member is still stored, but an unknown name fails deserialization.
        /// </summary>
        [JsonProperty("Soort")]
        public Soort Soort { get; set; }
        [JsonProperty("ToonOpVandaagscherm")]
        public bool ToonOpVandaagscherm { get; set; }
        [JsonProperty("Bijlagen")]
        public List<BijlageDto> Bijlagen { get; set; }
        [JsonProperty("Inhoud")]
        public string Inhoud { get; set; }


    }
}
