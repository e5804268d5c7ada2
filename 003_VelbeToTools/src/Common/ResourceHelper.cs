namespace VelbeTo.Tools.Common
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Web.UI;

    public static class ResourceHelper
    {
        /// <summary>The module whose UI elements the screens link to.</summary>
        public const string ModuleName = VelbeTo.Core.ToolkitConstants.BS_TOOLS_MODULE;

        /// <summary>The assembly (namespace) that holds the search screens' styles.</summary>
        public const string SearchSitesCss = "VelbeTo.Tools";

        /// <summary>The object names of the screens' resources (Common/css/{name}.css, Common/js/{name}.js).</summary>
        public static class Resources
        {
            public static class SearchResults
            {
                public const string CSS = "SearchSites";
            }
        }

        /// <summary>
        /// Convert file path to embedded resource class name.
        /// This method help us find the class namespace and name without hardcoding by developer.
        /// </summary>
        /// <param name="relativeFilePath">Relative file path</param>
        /// <param name="assemblyNamespace">Assembly Namespace</param>
        /// <returns>Full class name</returns>
        public static ResourceInfo ConvertPathToResourceClassName(string relativeFilePath, string assemblyNamespace)
        {
            //Convert the file path to embedded resource class name
            string resourceName = assemblyNamespace +
                                  relativeFilePath.Replace(ControlConstants.SLASH_SPACING, ControlConstants.PERIOD)
                                                  .Replace('/', '.');

            // Get assembly location of resource.
            Assembly assembly = AssemblyHelper.GetAssemblyByName(assemblyNamespace);

            // Assembly is null when no loaded assembly matches, and FirstType will then throw on
            // first use.
            return new ResourceInfo
                        {
                            Assembly = assembly,
                            ResourceName = resourceName,
                        };
        }


        /// <summary>
        /// Register Javascript. This method will find file resource path automatically.
        /// </summary>
        /// <param name="scriptManager"> ClientScript Manager. </param>
        /// <param name="relativeFilePath">Relative path from this assmbly class, eg:  /Common/js/main.js</param>
        /// <param name="assemblyNamespace">Assembly Namespace</param>
        public static void RegisterJavascript_Smart(ClientScriptManager scriptManager, string relativeFilePath, string assemblyNamespace = "VelbeTo.Tools")
        {
            ClientRegisterJavascript(scriptManager, ResourceHelper.ConvertPathToResourceClassName(relativeFilePath, assemblyNamespace), relativeFilePath);
        }


        /// <summary>
        /// Register Css. This method will find file resource path automatically.
        /// </summary>
        /// <param name="scriptManager"> ClientScript Manager. </param>
        /// <param name="relativeFilePath">Relative path from this assmbly class, eg:  /Common/css/main.css</param>
        /// <param name="assemblyNamespace">Assembly Namespace</param>
        public static void RegisterCss_Smart(ClientScriptManager scriptManager, string relativeFilePath, string assemblyNamespace = "VelbeTo.Tools")
        {
            ClientRegisterCss(scriptManager, ResourceHelper.ConvertPathToResourceClassName(relativeFilePath, assemblyNamespace), relativeFilePath);
        }


        //////////////////////////////////////////////////////////////////////////////////////////////////
        /// INTERNAL SUPPORT METHODS



        /// <summary>
        /// Register Javascript to the page.
        /// </summary>
        /// <param name="scriptManager"> ClientScript Manager. </param>
        /// <param name="resourceInfo">Resource Class Information. </param>
        private static void ClientRegisterJavascript(ClientScriptManager scriptManager, ResourceInfo resourceInfo, string fileName)
        {
            // The first type in the resource assembly serves as the key type, so duplicate
            // registration is keyed on that type plus the resource name.
            scriptManager.RegisterClientScriptResource(resourceInfo.FirstType, resourceInfo.ResourceName);
        }


        /// <summary>
        /// Register Javascript to the page if the file is in the webroot; typically in easy-load
        /// </summary>
        /// <param name="scriptManager"> ClientScript Manager. </param>
        /// <param name="resourceInfo">Resource Class Information. </param>
        private static void ClientRegisterJavascript(ClientScriptManager scriptManager, string resourceInfo)
        {
            // The path is used both as the registration key and as the script URL, so each path is
            // included once.
            scriptManager.RegisterClientScriptInclude(typeof(ResourceHelper), resourceInfo, resourceInfo);
        }


        /// <summary>
        /// Register Css to the page.
        /// </summary>
        /// <param name="scriptManager"> ClientScript Manager. </param>
        /// <param name="resourceInfo">Resource Class Information. </param>
        /// <param name="cssFileName">CSS File Name. We must provide this to make it compatible with resource manager loading. </param>
        private static void ClientRegisterCss(ClientScriptManager scriptManager, ResourceInfo resourceInfo, string cssFileName)
        {
            // The stylesheet is emitted as a link tag pointing at the web resource URL, wrapped by
            // the LINK_REL and R_TAG_CSS constants.
            var resourcePath = ControlConstants.LINK_REL
                               + scriptManager.GetWebResourceUrl(resourceInfo.FirstType, resourceInfo.ResourceName)
                               + ControlConstants.R_TAG_CSS;

            // The key is RESOURCE_BEGIN plus the resource name, so a stylesheet registered twice
            // appears only once; false means the markup is added as given, without script tags.
            scriptManager.RegisterClientScriptBlock(resourceInfo.FirstType, ControlConstants.RESOURCE_BEGIN + resourceInfo.ResourceName, resourcePath, false);
        }

        /// <summary>
        /// Register Css to the page if the file is in the Webroot. tyipcall via easy-load
        /// </summary>
        /// <param name="scriptManager"> ClientScript Manager. </param>
        /// <param name="resourceInfo">Resource Class Information. </param>
        private static void ClientRegisterCss(ClientScriptManager scriptManager, string resourceInfo)
        {
            // The given path is used directly as the link target, with no web resource lookup.
            var resourcePath = ControlConstants.LINK_REL + resourceInfo + ControlConstants.R_TAG_CSS;

            scriptManager.RegisterClientScriptBlock(typeof(ResourceHelper), ControlConstants.RESOURCE_BEGIN + resourceInfo, resourcePath, false);
        }

        /// <summary>
        /// Register CSS style manually 
        /// </summary>
        /// <param name="scriptManager">The script manager.</param>
        /// <param name="uniqueName">Name of the unique.</param>
        /// <param name="cssBlock">The CSS block.</param>
        public static void RegisterCssBlock(ClientScriptManager scriptManager, string uniqueName, string cssBlock)
        {
            // The STYLE_BEGIN prefix keeps these keys apart from stylesheet link keys; reusing a
            // uniqueName drops the later block.
            scriptManager.RegisterClientScriptBlock(typeof(ResourceHelper), ControlConstants.STYLE_BEGIN + uniqueName,
                   ControlConstants.S_TAG_CSS  + cssBlock + ControlConstants.S_TAG_CSS_END, false);
        }

        //////////////////////////////////////////////////////////////////////////////////////////////////
        /// USER INTERFACE REGISTRATION BLOCKS



        /// <summary>
        /// Registers the components that are required for all user controls/display items on the page.
        /// This includes the user controls loader and its associated CSS file. 
        /// </summary>
        /// <param name="scriptManager"></param>
        public static void Register_Common(ClientScriptManager scriptManager)
        {
            // Every Register_ helper calls this first. Registration is keyed, so repeated calls
            // add the script only once.
            ResourceHelper.RegisterJavascript_Smart(scriptManager, "/Common/js/BelnoVelUI.js");
         }


        /// <summary>
        /// Registers an appropriate javascript initializer based on the final object name. 
        /// Security should have already been verified on the class by the base UI loader. 
        /// </summary>
        /// <param name="scriptManager">The Page.ScriptManager object</param>
        /// <param name="objectName">The name of this object, e.g. ExampleUi(class.cs) should be "Example" (class is ExampleForm.cs), ExampleFormUserControl.cs is "ExampleFormUserControl"</param>
        /// <param name="assemblyNamespace">The namespace containing the Common and object-specific directories</param>
        public static void Register(ClientScriptManager scriptManager, string objectName, string assemblyNamespace = "VelbeTo.Tools", string initCall = null)
        {
            Register_Common(scriptManager);
            // The stylesheet for objectName is always registered, whether or not initCall is
            // given.
            ResourceHelper.RegisterCss_Smart(scriptManager, "/Common/css/" + objectName + ".css", assemblyNamespace);

            // Tell the page how to init this object when it's loaded, if an object is specified
            if (initCall != null)
            {
                // The object's script and its startup call are added only when initCall is
                // provided.
                ResourceHelper.RegisterJavascript_Smart(scriptManager, "/Common/js/" + objectName + ".js", assemblyNamespace);
                // Wraps the call in a jQuery ready handler, so jQuery must already be on the page.
                initCall = "jQuery(document).ready(function () {" + initCall + ";});";
                // The key includes objectName, so each object gets at most one startup block.
                scriptManager.RegisterStartupScript(typeof(Page), "CustomScriptBlock-Register-" + objectName, initCall, true);
            }
        }


        /// <summary>
        /// Registers the components that are required for all Connectors user controls/display items on the page.
        /// This includes the user controls loader and its associated CSS file. 
        /// </summary>
        /// <param name="scriptManager"></param>
        public static void Register_Connectors(ClientScriptManager scriptManager)
        {
            // Common should be there but just in case they aren't
            Register_Common(scriptManager);

            // Css file for Connectors
            ResourceHelper.RegisterCss_Smart(scriptManager, "/Common/css/Connectors.css");
        }

        /// <summary>
        /// Registers the components that are required for the Extensions installer (.../ExtensionsInstaller.aspx), mainly used in ObjectForms
        /// </summary>
        /// <param name="scriptManager"></param>
        public static void Register_ExtensionsInstaller(ClientScriptManager scriptManager)
        {
            // Common should be there but just in case they aren't
            Register_Common(scriptManager);

            // ExtensionsInstaller-specific CSS and JS
            ResourceHelper.RegisterCss_Smart(scriptManager, "/Common/css/ExtensionsInstaller.css");
            // Uses the default assembly name, so these resources must be embedded in
            // VelbeTo.Tools.
            ResourceHelper.RegisterJavascript_Smart(scriptManager, "/Common/js/ExtensionsInstaller.js");
        }

        public static void Register_ExtensionsList(ClientScriptManager scriptManager)
        {
            // Common should be there but just in case they aren't
            Register_Common(scriptManager);

            // ExtensionsInstaller-specific CSS and JS
            ResourceHelper.RegisterCss_Smart(scriptManager, "/Common/css/ExtensionsInstaller.css");
            ResourceHelper.RegisterJavascript_Smart(scriptManager, "/Common/js/ExtensionsList.js");
            // ExtensionsList.js is registered before ExtensionsInstaller.js, so it is emitted
            // first.
            ResourceHelper.RegisterJavascript_Smart(scriptManager, "/Common/js/ExtensionsInstaller.js");
        }


        /// <summary>
        /// Registers the components that are required for the Search Results Connector: the connector itself and any helper files
        /// </summary>
        /// <param name="scriptManager"></param>
        public static void Register_SearchResults(ClientScriptManager scriptManager)
        {
            // Common should be there but just in case they aren't
            Register_Common(scriptManager);

            // Common css for Object Filtering (not really needed here)
            ResourceHelper.Register_ObjectFilter(scriptManager);

            // Search-specific CSS and JS
            ResourceHelper.RegisterCss_Smart(scriptManager, "/Common/css/ReportConnector.css");

            ResourceHelper.RegisterJavascript_Smart(scriptManager, "/Common/js/ReportConnector.js");
            ResourceHelper.RegisterJavascript_Smart(scriptManager, "/Common/js/ExtensionsList.js");
            // This repeats what Register_Common already registered, so it is a duplicate key and
            // has no effect.
            ResourceHelper.RegisterJavascript_Smart(scriptManager, "/Common/js/BelnoVelUI.js");
        }


        /// <summary>
        /// Registers the components that are required for the Compare Results Connector: the connector itself and any helper files
        /// </summary>
        /// <param name="scriptManager"></param>
        public static void Register_CompareResults(ClientScriptManager scriptManager)
        {
            // Common should be there but just in case they aren't
            Register_Common(scriptManager);

            // Common css for Object Filtering (not really needed here)
            ResourceHelper.Register_ObjectFilter(scriptManager);

            // Compare-specific CSS and JS
            ResourceHelper.RegisterCss_Smart(scriptManager, "/Common/css/CompareConnector.css");

            ResourceHelper.RegisterJavascript_Smart(scriptManager, "/Common/js/ReportConnector.js");
            ResourceHelper.RegisterJavascript_Smart(scriptManager, "/Common/js/ExtensionsList.js");
            // The v2 script has a different resource name, so it is added alongside the one from
            // Register_Common.
            ResourceHelper.RegisterJavascript_Smart(scriptManager, "/Common/js/BelnoVelUI-v2.js");
        }

        /// <summary>
        /// Register the common object filter (in Common/objectFilter)
        /// </summary>
        /// <param name="scriptManager"></param>
        public static void Register_ObjectFilter(ClientScriptManager scriptManager)
        {
            // Common should be there but just in case they aren't
            Register_Common(scriptManager);

            // Connector-specific CSS and JS
            ResourceHelper.RegisterCss_Smart(scriptManager, "/Common/css/objectFilter.css");
        }

        /// <summary>
        /// Registers the components that are required for the Compare Details Connector: the connector itself and any helper files
        /// </summary>
        /// <param name="scriptManager"></param>
        public static void Register_CompareDetails(ClientScriptManager scriptManager)
        {
            // Common should be there but just in case they aren't
            Register_Common(scriptManager);

            // Connector-specific CSS and JS
            ResourceHelper.RegisterCss_Smart(scriptManager, "/Common/css/CompareObjectsUi.css");
            ResourceHelper.RegisterJavascript_Smart(scriptManager, "/Common/js/CompareObjectsUi.js");
        }


        /// <summary>
        /// Registers the components that are required for deployment report display before extensions installer
        /// </summary>
        /// <param name="scriptManager"></param>
        public static void Register_CompareDeploymentReport(ClientScriptManager scriptManager)
        {
            // Common should be there but just in case they aren't
            Register_Common(scriptManager);

            // Connector-specific CSS and JS
            ResourceHelper.RegisterCss_Smart(scriptManager, "/Common/css/DeploymentReportUI.css");
            ResourceHelper.RegisterJavascript_Smart(scriptManager, "/Common/js/DeploymentReportUI.js");
        }

    }




    public class ResourceInfo
    {
        private Assembly _assembly;
        private string _resourceName;

        public Assembly Assembly
        {
            get { return _assembly; }
            set { _assembly = value; }
        }

        public string ResourceName
        {
            get { return _resourceName; }
            set { _resourceName = value; }
        }

        /// <summary>
        /// The first type defined in the assembly is the anchor type for both web resource URLs and
        /// registration keys; this throws if Assembly is null.
        /// </summary>
        public Type FirstType { get { return this.Assembly.GetTypes()[0]; } }
    }
}
