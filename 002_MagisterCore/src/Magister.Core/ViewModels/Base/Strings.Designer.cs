namespace Magister.Core.ViewModels.Base
{
    public class Strings
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal Strings()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager => resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("Magister.Core.ViewModels.Base.Strings", typeof(Strings).Assembly));

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static string ERR_NOG_ONBEKEND => ResourceManager.GetString("ERR_NOG_ONBEKEND", Culture);
    }
}
