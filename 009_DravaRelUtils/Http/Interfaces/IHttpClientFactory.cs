/*
 * Source of HttpClient instances, optionally bound to a base address, plus a user agent string.
 */
using System;
using System.Net.Http;

namespace DravaRel.Utils.Http.Interfaces
{
    public interface IHttpClientFactory
    {
        string UserAgent { get; }

        HttpClient CreateClient(Uri baseAddress = null);
    }
}
