// Stand-in for Plugin.CurrentActivity (not served): the namespace is imported by the Android host files but no
// member is used; it holds one small type.
namespace Plugin.CurrentActivity
{
    /// <summary>
    /// Static here; the plug-in reaches Activity through CrossCurrentActivity.Current.
    /// </summary>
    public static class CrossCurrentActivity
    {
        public static object Activity { get; set; }
    }
}
