/*
 * Registers with Xamarin.Forms' DependencyService an IResourceHelper that gives shared code this
 * Android app's icon drawable id.
 */
using Magister.Core.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(Magister.Droid.Helpers.ResourceHelper))]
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
                // Returns the generated Android resource id, so shared code never references the
                // platform Resource class.
                return Resource.Drawable.icon;
            }
        }
    }
}
