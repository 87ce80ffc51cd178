 /*
  * Fetches the version a host reports through the request provider and parses it into a Version,
  * returning null when that fails.
  */
 using Magister.Api.Helper;
 using Magister.Api.Interface;
 using Magister.Api.Providers.Interfaces;
 using Magister.Api.Service.Dto;
using Magister.Api.Service.Interface;
 using System;
using System.Reactive.Linq;
 using System.Threading.Tasks;

namespace Magister.Api.Providers
{
    public class VersieProvider : IVersieProvider
    {
        private readonly IRequestProvider requestProvider;

        public VersieProvider(IRequestProvider requestProvider)
        {
            this.requestProvider = requestProvider ?? throw new ArgumentNullException(nameof(requestProvider));
        }

        public async Task<Version> GetVersie(string host)
        {
            try
            {
                var dto = await requestProvider
                                .GetAsync<VersieDto>(host, EndPoints.GetVersie, null);

                // When dto.Api is not a parseable version, TryParse leaves parsed null, so the
                // caller gets null just as when the request fails.
                Version.TryParse(dto.Api, out var parsed);

                return parsed;
            }
            catch (Exception ex)
            {
                // Any failure, including a null dto, is reported here and swallowed, so callers
                // must check for null rather than catch.
                Helper.Helpers.ReportError(ex, "VersieProvider.GetVersieAsync", ex?.Message ?? "null");
                return null;
            }
        }
    }
}
