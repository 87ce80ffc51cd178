/*
 * Declares latest-grade access: a cached read per user account returning the model, Get and
 * Synchronize calls returning a DTO for a person and account, and a call that marks grades read.
 */
using System;
using System.Threading.Tasks;
using Magister.Api.Model;
using Magister.Api.Service.Dto;

namespace Magister.Api.Providers.Interfaces
{
	public interface ILaatsteCijferProvider
	{
		LaatsteCijfers GetCached(Guid userAccountId);
		Task<LaatsteCijfersDto> Get(int persoonId, Guid userAccountId);
		Task<LaatsteCijfersDto> Synchronize(int persoonId, Guid userAccountId);

		void ZetCijfersGelezen();
	}
}
