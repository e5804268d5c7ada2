namespace VelbeTo.Tools.Common.Constants
{
    /// <summary>
    /// URLs used by the VelbeTo Tools
    /// </summary>
    public static class Urls
    {
        /// <summary>
        /// The trailing slash lets relative request paths be appended directly.
        /// </summary>
        public const string VelbeToService = "https://services.extensions-hub.example/";
        /// <summary>
        /// The repository is a JSON file on the service host.
        /// </summary>
        public const string VelbeToRepository = "https://services.extensions-hub.example/extensions-repo.json";
    }
}
