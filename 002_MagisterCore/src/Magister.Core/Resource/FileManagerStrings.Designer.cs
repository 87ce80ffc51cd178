namespace Magister.Core.Resource
{
    public class FileManagerStrings
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal FileManagerStrings()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager => resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("Magister.Core.Resource.FileManagerStrings", typeof(FileManagerStrings).Assembly));

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static string ERROR_CONNECTION_CLOSED => ResourceManager.GetString("ERROR_CONNECTION_CLOSED", Culture);
        public static string ERROR_CONNECTION_GENERAL => ResourceManager.GetString("ERROR_CONNECTION_GENERAL", Culture);
        public static string ERROR_DIRECTORY_NOT_FOUND => ResourceManager.GetString("ERROR_DIRECTORY_NOT_FOUND", Culture);
        public static string ERROR_DOWNLOAD_GENERAL => ResourceManager.GetString("ERROR_DOWNLOAD_GENERAL", Culture);
        public static string ERROR_FILE_DELETE => ResourceManager.GetString("ERROR_FILE_DELETE", Culture);
        public static string ERROR_FILE_OPEN => ResourceManager.GetString("ERROR_FILE_OPEN", Culture);
    }
}
