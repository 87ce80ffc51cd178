/*
 * Observable reads of a DiscoveryDocument by client id and of WebHostMetadata by relation, each
 * with an optional forceFetch flag.
 */
using DravaRel.Models.Entities;
using DravaRel.Utils.Auth;
using System;

namespace DravaRel.Models.Repos
{
    public interface IWellKnownRepo
    {
        IObservable<DiscoveryDocument> GetDiscoveryDocument(string clientId, bool forceFetch = false);

        IObservable<WebHostMetadata> GetWebHostMetadata(string relation, bool forceFetch = false);
    }
}
