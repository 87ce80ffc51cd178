/*
 * Error body with a description and messages, bound to JSON keys by property name.
 */
using System.Collections.Generic;

namespace Magister.Api.Service.Dto
{
    internal class BadRequestDto
    {
        public string Omschrijving { get; set; }
        public List<string> Meldingen { get; set; }
    }
}
