/*
 * A model carrying only a success flag on top of the base state.
 */
namespace Magister.Api.Model.Base
{
    public class BoolModel : BaseModel
    {
        public bool Success { get; set; }
    }
}
