/*
 * Declares an abstract task that subclasses implement, yielding an ApiErrorResult.
 */
using System.Threading.Tasks;
using Magister.Core.ViewModels.Base;

namespace Magister.Core.ViewModels
{
    public abstract partial class BaseGegevensEditViewModel
    {
        internal abstract Task<ApiErrorResult> PutPersoonlijkeGegevensApiCall();
    }
}
