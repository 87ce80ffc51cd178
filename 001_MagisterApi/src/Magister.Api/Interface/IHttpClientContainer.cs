/*
 * Supplies IMHttpClient instances built around a token function, and sets default headers from an
 * app version string.
 */
namespace Magister.Api.Interface
{
    using global::Magister.Api.Storage;
    using global::System;
    using global::System.Threading.Tasks;

    public interface IHttpClientContainer
    {
        void SetDefaultHeaders(string appVersion);
        IMHttpClient GetClient(Func<string> getIamAccesToken);
    }
}
