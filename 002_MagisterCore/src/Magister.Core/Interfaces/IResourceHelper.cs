/*
 * Exposes a single int resource value, MagisterIcon.
 */
namespace Magister.Core.Interfaces
{
    public interface IResourceHelper
    {
        int MagisterIcon { get; }
    }
}
