/*
 * Pairs one PersoneelslidDto with a vak description and the id of a leerling.
 */
namespace Magister.Api.Service.Dto.Ouderavonden
{
    internal class OuderavondPersoneelDto
    {
        public int Id { get; set; }
        public PersoneelslidDto Personeelslid { get; set; }
        public string VakOmschrijving { get; set; }
        public int IdPersoonLeerling { get; set; }
    }
}
