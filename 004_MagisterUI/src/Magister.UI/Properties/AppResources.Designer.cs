namespace Magister.UI.Properties
{
    public class AppResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal AppResources()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("Magister.UI.Properties.AppResources", typeof(AppResources).Assembly));

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static string PaginaNietGevonden => ResourceManager.GetString("PaginaNietGevonden", Culture);

        public static string Vandaag => ResourceManager.GetString("Vandaag", Culture);

        public static string Nieuw => ResourceManager.GetString("Nieuw", Culture);
    }
}
