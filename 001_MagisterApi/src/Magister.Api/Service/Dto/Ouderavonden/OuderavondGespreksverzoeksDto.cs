/*
 * A gespreksverzoek tying an ouderavond id and a leerling id to one PersoneelslidDto as
 * Medewerker.
 */
namespace Magister.Api.Service.Dto.Ouderavonden
{
    internal class OuderavondGespreksverzoekDto
    {
        public int Id { get; set; }
        public int IdOuderavond { get; set; }
        public PersoneelslidDto Medewerker { get; set; }
        public int IdPersoonLeerling { get; set; }
    }
}
