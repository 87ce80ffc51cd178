/*
 * Wraps an authenticated HTTP client to fetch the signed-in account and its group settings.
 * SetApiContext must run before the fetches, so that relative paths such as "api/account" resolve
 * against the account's API base address and log entries carry that host.
 */
using System;
using System.Threading.Tasks;
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Utils.Http.Interfaces;
using DravaRel.Utils.Logging;

namespace DravaRel.Models.Proxies {
  public class AccountsProxy : IAccountsProxy {
    const string ACCOUNTURI = "api/account";
    const string AppName = "OPApp";
    const string TeacherDimensionName = "docent";

    private readonly IAuthHttpClient authHttpClient;
    private readonly ILogger logger;

    public AccountsProxy(IAuthHttpClient authHttpClient, ILogger logger) {
      this.authHttpClient = authHttpClient ?? throw new ArgumentNullException(nameof(authHttpClient));
      this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    /// <summary>
    /// Both the shared HTTP client and the logger take their target from the same account, so a
    /// later account switch needs another call here.
    /// </summary>
    public void SetApiContext(UserAccount userAccount) {
      // Setup baseadddress for api calls.
      authHttpClient.SetBaseAddress(userAccount.ZenApiBaseUri);

      // Update the logger with context specific logging properties.
      logger.SetSchoolHost(userAccount.ZenApiBaseUri.Host, AppName, TeacherDimensionName);
    }

    /// <summary>
    /// The tick count differs on each call, so no two requests share a URL and a cache keyed on the
    /// URL cannot answer with an older account.
    /// </summary>
    public async Task<Account> GetAccountAsync() => await authHttpClient.GetAsync<Account>($"{ACCOUNTURI}?nocache={DateTime.UtcNow.Ticks}");
    public async Task<ZenApiList<GroepInstellingen>> GetInstellingen(string uri) => await authHttpClient.GetAsync<ZenApiList<GroepInstellingen>>(uri);
  }
}
