/*
 * A personeelslid as id, name and docentcode, used by three of the ouderavond classes.
 */
namespace Magister.Api.Service.Dto.Ouderavonden
{
    internal class PersoneelslidDto
    {
        public int Id { get; set; }

        public string Naam { get; set; }

        public string Docentcode { get; set; }
    }
}
