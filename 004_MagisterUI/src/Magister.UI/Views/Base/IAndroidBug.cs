/*
 * Declares one parameterless void method, FireOnAppearingBugAndroid, for implementers.
 */
namespace Magister.UI.Views.Base
{
    public interface IAndroidBug
    {
        void FireOnAppearingBugAndroid();
    }
}
