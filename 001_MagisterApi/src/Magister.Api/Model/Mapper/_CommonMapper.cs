using Magister.Api.Model.Opdrachten;
using Newtonsoft.Json;

namespace Magister.Api.Model.Mapper
{
}
