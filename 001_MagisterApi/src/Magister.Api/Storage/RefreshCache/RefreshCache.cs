/*
 * An empty class with only a parameterless constructor; it holds no state.
 */
namespace Magister.Api.Storage.RefreshCache
{
    public class RefreshCache
    {
        public RefreshCache()
        {
        }
    }
}
