/*
 * Declares an asynchronous fetch of programme data with a Source argument, and a read of that data
 * from the cache.
 */
using System;
using System.Threading.Tasks;
using Magister.Api.Enum;
using Magister.Api.Model;

namespace Magister.Api.Providers.Interfaces
{
	public interface IOpleidingenProvider
	{
		Task<OpleidingGegevens> GetOpleidingsGegevensAsync(Source source, int personId);

		OpleidingGegevens GetFromCache();

		/// <summary>
		/// The caller passes both the allowed age and the moment to compare against, so it supplies
		/// the clock, for example DateTime.Now with TimeSpan.FromHours(1).
		/// </summary>
		bool IsOpleidingsGegevensCachedTimeExpired(TimeSpan expirationTime, DateTime pointInTime);
	}
}
