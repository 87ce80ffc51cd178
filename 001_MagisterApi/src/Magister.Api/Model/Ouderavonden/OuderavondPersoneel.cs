/*
 * Model of one staff option for an Ouderavond, built from OuderavondPersoneelDto. Its setters are
 * internal, and JsonProperty lets Json.NET still serialize and restore them.
 */
using Magister.Api.Service.Dto.Ouderavonden;
using Newtonsoft.Json;

namespace Magister.Api.Model.Ouderavonden
{
    public class OuderavondPersoneel
    {
        internal OuderavondPersoneel()
        { }

        internal OuderavondPersoneel(
            OuderavondPersoneelDto dto)
        {
            Id = dto.Id;
            Personeelslid = new PersoneelsLid(dto.Personeelslid);
            VakOmschrijving = dto.VakOmschrijving;
            IdPersoonLeerling = dto.IdPersoonLeerling;
        }

        [JsonProperty]
        public int Id { get; internal set; }
        [JsonProperty]
        public PersoneelsLid Personeelslid { get; internal set; }
        [JsonProperty]
        public string VakOmschrijving { get; internal set; }
        [JsonProperty]
        public int IdPersoonLeerling { get; internal set; }

        public bool Is(
            OuderavondGespreksverzoek verzoek)
        {
            // Matches a Gespreksverzoek when both the student id and the staff member's id equal
            // those of the request; other fields are ignored.
            return this.IdPersoonLeerling == verzoek.IdPersoonLeerling
                && this.Personeelslid.Id == verzoek.Medewerker.Id;
        }
    }
}
