/*
 * Holds the app-relative folder path used for object packages.
 */
namespace VelbeTo.Core.Constants
{
    public static class Package
    {
        public const string Path = "~/CMSModules/GARRENORToolkit/ObjectPackages/";
    }
}
