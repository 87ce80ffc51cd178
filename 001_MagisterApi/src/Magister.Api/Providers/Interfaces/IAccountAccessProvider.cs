/*
 * Declares one asynchronous check whose bool answer tells whether to-do is enabled.
 */
using System.Threading.Tasks;

namespace Magister.Api.Providers.Interfaces {
    public interface IAccountAccessProvider {
        Task<bool> IsToDoEnabled();
    }
}
