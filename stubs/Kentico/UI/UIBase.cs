// Stand-in for Kentico CMS (CMS.Base, CMS.IO): the current HTTP context and the facts about the running
// application that the admin screens and services read; the file-name helper of CMS.IO.
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace CMS.Base
{
    public static partial class CMSHttpContext
    {
        /// <summary>The current request's context, or null outside a request.</summary>
        public static HttpContextBase Current => HttpContext.Current == null ? null : new HttpContextWrapper(HttpContext.Current);
    }

    public static partial class SystemContext
    {
        /// <summary>Azure App Service sets WEBSITE_INSTANCE_ID for its sites.</summary>
        public static bool IsRunningOnAzure => !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("WEBSITE_INSTANCE_ID"));

        /// <summary>A web site project compiles App_Code at run time; a web application project has none.</summary>
        public static bool IsWebSite => Directory.Exists(Path.Combine(WebApplicationPhysicalPath, "App_Code"));
        public static bool IsWebApplicationProject => !IsWebSite;

        /// <summary>A precompiled site carries PrecompiledApp.config in its root.</summary>
        public static bool IsPrecompiledWebsite => File.Exists(Path.Combine(WebApplicationPhysicalPath, "PrecompiledApp.config"));

        public static string MachineName => Environment.MachineName;

        /// <summary>The application's virtual path ("/" at the root).</summary>
        public static string ApplicationPath => HttpRuntime.AppDomainAppVirtualPath ?? "/";
        public static string WebApplicationVirtualPath => ApplicationPath;

        /// <summary>The hosting environment's application ID, else the machine name.</summary>
        public static string InstanceName => HostingEnvironment.IsHosted ? HostingEnvironment.ApplicationID : MachineName;

        /// <summary>A name that tells this application instance apart: machine and physical path.</summary>
        public static string GenerateUniqueInstanceName() =>
            MachineName + "_" + WebApplicationPhysicalPath.TrimEnd('\\', '/').Replace(':', '_').Replace('\\', '_').Replace('/', '_');
    }
}

namespace CMS.IO
{
    public static partial class Path
    {
        public static string GetFileName(string path) => System.IO.Path.GetFileName(path);
    }
}
