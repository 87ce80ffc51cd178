/*
 * Groups, per subject, the latest grade, the average grade, the grade period and an integer width
 * used for the average column.
 */
using Magister.Api.Model;
using Magister.Api.Model.Base;

namespace Magister.Core.Mapper
{
    public class VakGemiddeldeEnLaatsteCijfer : BaseModel
    {
        public CijferVak Vak { get; set; }

        public Cijfer LaatsteCijfer { get; set; }

        public Cijfer GemiddeldeCijfer { get; set; }

        public CijferPeriode CijferPeriode { get; set; }

        public int GemiddeldeKolomBreedte { get; set; }
    }
}
