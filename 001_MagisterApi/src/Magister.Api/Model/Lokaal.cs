/*
 * Room record whose optional MaxDeelnemers KeuzewerktijdKeuze sums, counting null as 0.
 */
using Magister.Api.Model.Base;

namespace Magister.Api.Model
{
    public class Lokaal : BaseModel
    {
        public int Id { get; set; }

        public string Naam { get; set; }

        public int? MaxDeelnemers { get; set; }
    }
}
