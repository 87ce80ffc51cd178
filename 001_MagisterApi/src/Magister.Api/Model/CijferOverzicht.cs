/*
 * Pairs a subject with two Cijfer records, one in the average slot and one in the latest slot.
 */
using Magister.Api.Model.Base;

namespace Magister.Api.Model
{
    public class CijferOverzicht : BaseModel
    {
        public CijferVak Vak { get; set; }

        public Cijfer GemiddeldeCijfer { get; set; }

        public Cijfer LaatsteCijfer { get; set; }
    }
}
