/*
 * Declares consent handling per user account: a cached read, and fetches of consents and of their
 * questions with a force flag that defaults to false. A separate call posts the answers for one
 * consent as a list of questions.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Magister.Api.Model;
using Magister.Api.Model.Toestemmingen;

namespace Magister.Api.Providers.Interfaces {
    public interface IToestemmingenProvider {
        Toestemmingen GetCachedToestemmingen(UserAccount userAccount);

        Task GetToestemmingen(UserAccount userAccount, bool force = false);

        Task GetToestemmingVragen(UserAccount userAccount, bool force = false);

        Task PostToestemmingVragen(UserAccount userAccount, Toestemming toestemming, List<ToestemmingVraag> vragen);
    }
}
