/*
 * Declares one asynchronous lookup of a System.Version for a host string.
 */
using System;
using System.Threading.Tasks;

namespace Magister.Api.Providers.Interfaces
{
	public interface IVersieProvider
	{
		Task<Version> GetVersie(string host);
	}
}
