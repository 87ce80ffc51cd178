/*
 * Answers whether a to-do feature is enabled for the active account by reading a small root
 * document through BaseRepo's cached endpoint mechanism.
 */
using DravaRel.Models.Repos;
using System;
using System.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Magister.Api.Providers.Interfaces;
using DravaRel.Utils.Services;
using Magister.Api.Service.Interface;
using Magister.Api.Interface;
using System.Reactive.Linq;

namespace Magister.Api.Providers
{
    public class AccountAccessProvider : BaseRepo, IAccountAccessProvider
    {
        private readonly IRequestProviderActiveUserAccount requestProvider;

        public AccountAccessProvider(IRequestProviderActiveUserAccount requestProvider, IConnectivity connectivity, IObjectCache objectCache) : base(connectivity, objectCache)
        {
            this.requestProvider = requestProvider;
        }

        /// <summary>
        /// CacheAndRemote may serve cached data; ToTask completes with the last value emitted.
        /// </summary>
        public Task<bool> IsToDoEnabled() => base.Get(ToDoRootEndpoint(), RepoGetType.CacheAndRemote).Select(x => x.IsMagisterToDoEnabled).ToTask();

        /// <summary>
        /// Binds the address, fetch function and a ten-minute refresh interval into one endpoint
        /// for BaseRepo.
        /// </summary>
        internal Endpoint<ToDoRootDto> ToDoRootEndpoint() => EndPoint<ToDoRootDto>("https://calendar.schoolportal.example/api/to-do", GetToDoRoot, DataRefresh.TenMinutes);
        private IObservable<ToDoRootDto> GetToDoRoot(string uri) => requestProvider.GetAsync<ToDoRootDto>(uri);

        /// <summary>
        /// Only this one flag is read from the response.
        /// </summary>
        internal class ToDoRootDto
        {
            public bool IsMagisterToDoEnabled { get; set; }
        }
    }
}
