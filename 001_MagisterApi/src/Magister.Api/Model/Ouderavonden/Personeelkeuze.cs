/*
 * Model of a staff choice tied to one student, created either locally through the public
 * constructor or from a PersoneelkeuzeDto through the internal one. The public constructor starts
 * a not-yet-stored choice: Id is 0, begin and end times are null, Ruimte is empty and the
 * volgeboekt flag is false. Only the staff member, subject text, student id and double-duration
 * flag come from the caller. The DTO constructor copies every field and wraps the nested staff DTO
 * in a new PersoneelsLid.
 */
using System;
using Magister.Api.Service.Dto.Ouderavonden;
using Newtonsoft.Json;

namespace Magister.Api.Model.Ouderavonden
{
    public class Personeelkeuze
    {
        internal Personeelkeuze()
        { }

        public Personeelkeuze(
            PersoneelsLid personeelsLid,
            string vakOmschrijving,
            int idPersoonLeerling,
            bool isDubbeleDuur)
        {
            this.Id = 0;
            this.Personeelslid = personeelsLid;
            this.VakOmschrijving = vakOmschrijving;
            this.IdPersoonLeerling = idPersoonLeerling;
            this.DubbeleDuur = isDubbeleDuur;
            this.BeginTijd = null;
            this.EindTijd = null;
            this.Ruimte = "";
            this.IsPersoneelslidVolgeboekt = false;
        }

        internal Personeelkeuze(
            PersoneelkeuzeDto dto)
        {
            this.Id = dto.Id;
            this.Personeelslid = new PersoneelsLid(dto.Personeelslid);
            this.VakOmschrijving = dto.VakOmschrijving;
            this.IdPersoonLeerling = dto.IdPersoonLeerling;
            this.DubbeleDuur = dto.DubbeleDuur;
            this.BeginTijd = dto.BeginTijd;
            this.EindTijd = dto.EindTijd;
            this.Ruimte = dto.Ruimte;
            this.IsPersoneelslidVolgeboekt = dto.IsPersoneelslidVolgeboekt;
        }

        /// <summary>
        /// The setters are internal; JsonProperty lets Json.NET set them when deserializing.
        /// </summary>
        [JsonProperty]
        public int Id { get; internal set; }
        [JsonProperty]
        public PersoneelsLid Personeelslid { get; internal set; }
        [JsonProperty]
        public string VakOmschrijving { get; internal set; }
        [JsonProperty]
        public int IdPersoonLeerling { get; internal set; }
        [JsonProperty]
        public bool DubbeleDuur { get; internal set; }
        [JsonProperty]
        public DateTime? BeginTijd { get; internal set; }
        [JsonProperty]
        public DateTime? EindTijd { get; internal set; }
        [JsonProperty]
        public string Ruimte { get; internal set; }
        [JsonProperty]
        public bool IsPersoneelslidVolgeboekt { get; internal set; }
    }
}
