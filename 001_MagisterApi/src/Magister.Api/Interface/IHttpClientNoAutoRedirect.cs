/*
 * Marker interface that extends IMHttpClient and adds no members of its own.
 */
namespace Magister.Api.Interface
{
    public interface IHttpClientNoAutoRedirect : IMHttpClient
    {
    }
}
