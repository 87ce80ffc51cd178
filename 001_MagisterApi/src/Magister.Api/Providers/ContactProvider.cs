/*
 * Returns the contact list for a person, searched by type and query text. Only the External source
 * sends a request. The Internal source and any other value return an empty list and make no
 * network call.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;

using Magister.Api.Enum;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using Magister.Api.Service.Interface;
using Magister.Api.Service.Mapper;
using Magister.Api.Service.Response;

namespace Magister.Api.Providers
{
    public class ContactProvider : IContactProvider
    {
        private readonly IRequestProviderActiveUserAccount requestProvider;

        public ContactProvider(IRequestProviderActiveUserAccount requestProvider)
        {
            this.requestProvider = requestProvider ?? throw new ArgumentNullException();
        }

        public async Task<List<Contact>> GetContactenAsync(string type, string zoekQuery, Source source, int personId)
        {
            switch (source)
            {
                case Source.Internal:
                    return new List<Contact>();
                case Source.External:
                    // The contact-persons endpoint is built from the person id, type and query.
                    // The awaited response's Items are mapped to Contact models by BerichtMapper.
                    return await requestProvider.GetAsync<ContactResponse>(EndPoints.GetContactpersonen(personId, type, zoekQuery)).Select(response => 
                                  BerichtMapper.ToModel(response.Items));
                default:
                    return new List<Contact>();
            }
        }
    }
}
