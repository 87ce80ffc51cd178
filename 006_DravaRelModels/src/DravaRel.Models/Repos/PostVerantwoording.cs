/*
 * Request body pairing a pupil participant with a chosen reason: the constructor copies
 * deelnemer.Id and reden.Id, and Newtonsoft.Json writes them as persoonId and redenId.
 */
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Entities.Agenda.Verantwoordingen;
using Newtonsoft.Json;

namespace DravaRel.Models.Repos
{
    public class PostVerantwoording
    {
        public PostVerantwoording(LeerlingDeelnemer deelnemer, Reden reden)
        {
            PersoonId = deelnemer.Id;
            RedenId = reden.Id;
        }

        [JsonProperty(PropertyName = "persoonId")]
        public int PersoonId { get; internal set; }

        [JsonProperty(PropertyName = "redenId")]
        public int RedenId { get; internal set; }
    }
}
