namespace Magister.Core.Resource
{
    public class ViewResourceStrings
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal ViewResourceStrings()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager => resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("Magister.Core.Resource.ViewResourceStrings", typeof(ViewResourceStrings).Assembly));

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static string BEWERKEN => ResourceManager.GetString("BEWERKEN", Culture);
        public static string DETAILS => ResourceManager.GetString("DETAILS", Culture);
        public static string HUISWERKOVERZICHT => ResourceManager.GetString("HUISWERKOVERZICHT", Culture);
        public static string MIJN_GEGEVENS => ResourceManager.GetString("MIJN_GEGEVENS", Culture);
        public static string ONDERDELEN => ResourceManager.GetString("ONDERDELEN", Culture);
        public static string OPDRACHTEN => ResourceManager.GetString("OPDRACHTEN", Culture);
        public static string STUDIEWIJZERS => ResourceManager.GetString("STUDIEWIJZERS", Culture);
    }
}
