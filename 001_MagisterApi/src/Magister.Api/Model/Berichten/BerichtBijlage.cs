using Magister.Api.Model.Base;
using Newtonsoft.Json;

namespace Magister.Api.Model
{
    /// <summary>
    ///  Deze class representeert een bijlage in een bericht in Magister.
    /// </summary>
    public class BerichtBijlage : BaseBijlageExtension
    {
    }
}
