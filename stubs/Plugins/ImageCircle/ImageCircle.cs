// Stand-in for ImageCircle (ImageCircle.Forms.Plugin; not served): only the Android renderer's Init is called.
namespace ImageCircle.Forms.Plugin.Droid
{
    public static class ImageCircleRenderer
    {
        public static void Init()
        {
        }
    }
}
