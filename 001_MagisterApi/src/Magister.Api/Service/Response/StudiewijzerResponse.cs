/*
 * Describes a single studiewijzer: its id, a Van to TotEnMet date range, vak codes, title and two
 * visibility flags, with its onderdelen nested inside.
 */
using Magister.Api.Service.Dto;
using Magister.Api.Service.Dto.Opdrachten;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Magister.Api.Service.Response
{

    public class StudiewijzerResponse
    {
        public int Id { get; set; }

        public DateTime Van { get; set; }

        public DateTime TotEnMet { get; set; }

        public List<string> VakCodes { get; set; }

        public string Titel { get; set; }

        public bool InLeerlingArchief { get; set; }

        public bool IsZichtbaar { get; set; }

        /// <summary>
        /// The onderdelen come wrapped in their own items-and-count object, OnderdelenResponse,
        /// rather than as a bare list.
        /// </summary>
        public OnderdelenResponse Onderdelen { get; set; }
    }

    public class OnderdelenResponse
    {
        public List<StudiewijzerOnderdeelDto> Items { get; set; }

        public int TotalCount { get; set; }
    }
}
