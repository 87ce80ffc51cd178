using System;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto.Toestemmingen
{
    /// <summary>
    /// Object voor dataoverdracht rond een vraag van toestemming
    /// </summary>
    internal class ToestemmingVraagDto
    {
        /// <summary>
        /// Het ID van deze vraag
        /// </summary>
        [JsonProperty("vraagId")]
        public int Id { get; set; }

        /// <summary>
        /// De code van deze vraag
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// De vraag in zijn eigen woorden
        /// </summary>
        public string Omschrijving { get; set; }

        /// <summary>
        /// Extra uitleg bij de vraag, een doorverwijssysteem naar de leerlingkaartpagina's, bijvoorbeeld bij de 'toestemming medisch handelen'
        /// </summary>
        public string Uitleg { get; set; }

        /// <summary>
        /// Het volgnummer
        /// </summary>
        public int Volgnummer { get; set; }

        /// <summary>
        /// Datum en tijd waarop een vraag laatste is aangepast door de ouder
        /// </summary>
        public DateTime? DatumAangepast { get; set; }

        /// <summary>
        /// Het antwoord ten opzichte van de vraag
        /// </summary>
        public bool? Toestemming { get; set; }
    }
}
