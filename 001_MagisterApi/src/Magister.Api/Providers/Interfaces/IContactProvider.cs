/*
 * Declares one asynchronous contact search by type and query string for a person, with a Source
 * argument.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Magister.Api.Enum;
using Magister.Api.Model;

namespace Magister.Api.Providers.Interfaces
{
	public interface IContactProvider
	{
		Task<List<Contact>> GetContactenAsync(string type, string zoekQuery, Source source, int personId);
	}
}
