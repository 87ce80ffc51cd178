/*
 * Singleton that forwards InitRefreshCache to Api.Storage.Instance; the private constructor keeps
 * Instance as the only object.
 */
namespace Magister.Core.Resource
{
    public class Storage
    {
        public static Storage Instance { get; } = new Storage();

        private Storage()
        {
        }

        public void InitRefreshCache()
        {
            Api.Storage.Instance.InitRefreshCache();
        }
    }
}
