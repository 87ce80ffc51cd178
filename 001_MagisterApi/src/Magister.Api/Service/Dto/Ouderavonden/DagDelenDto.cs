/*
 * One entry of OuderavondDto.DagDelen, carrying an id, a description and four non-nullable
 * DateTime moments, with no logic.
 */
using System;

namespace Magister.Api.Service.Dto.Ouderavonden
{
    internal class DagDelenDto
    {
        public int Id { get; set; }
        public string Omschrijving { get; set; }
        public DateTime Beginmoment { get; set; }
        public DateTime Eindmoment { get; set; }
        public DateTime VroegMoment { get; set; }
        public DateTime LaatMoment { get; set; }
    }
}
