using Magister.Core.Interfaces;

namespace Magister.Droid.Helpers
{
    /// <summary>
    /// Provides some resources
    /// </summary>
    public class ResourceHelper : IResourceHelper
    {
        public int MagisterIcon
        {
            get
            {
                return 2131230868;
            }
        }
    }
}
