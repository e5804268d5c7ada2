// Stand-in for Kentico CMS: the application start. The HTTP module (registered in the site's Web.config)
// runs once per application: it fills the store, registers the info classes and modules that the loaded
// assemblies name in [assembly: RegisterObjectType] and [assembly: RegisterModule], runs each module's
// OnInit, then fires ApplicationEvents.PostStart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using CMS.Base;
using CMS.DataEngine;
using Module = CMS.DataEngine.Module;

namespace CMS.Core
{
    public partial class StandInStartModule : IHttpModule
    {
        private static readonly object sync = new object();
        private static bool started;

        public void Init(HttpApplication application) => Start();

        public void Dispose() { }

        /// <summary>Starts the application once.</summary>
        public static void Start()
        {
            lock (sync)
            {
                if (started) return;
                InfoStore.EnsureLoaded();
                ModuleManager.StartModules(LoadApplicationAssemblies());
                ApplicationEvents.PostStart.StartEvent();
                started = true;
            }
        }

        private static IEnumerable<Assembly> LoadApplicationAssemblies()
        {
            string bin = HttpRuntime.BinDirectory ?? AppDomain.CurrentDomain.BaseDirectory;
            foreach (string file in Directory.GetFiles(bin, "*.dll"))
            {
                try { Assembly.Load(AssemblyName.GetAssemblyName(file)); } catch (BadImageFormatException) { }
            }
            return AppDomain.CurrentDomain.GetAssemblies();
        }
    }

    public static partial class ModuleManager
    {
        public static List<Module> Modules { get; } = new List<Module>();

        /// <summary>Registers the info classes and starts the modules the assemblies name.</summary>
        public static void StartModules(IEnumerable<Assembly> assemblies)
        {
            var list = assemblies.ToList();
            foreach (var attribute in list.SelectMany(a => a.GetCustomAttributes<RegisterObjectTypeAttribute>()))
            {
                InfoStore.TypeOf(attribute.InfoType);
            }
            foreach (var attribute in list.SelectMany(a => a.GetCustomAttributes<RegisterModuleAttribute>()))
            {
                if (Modules.Any(m => m.GetType() == attribute.ModuleType)) continue;
                var module = (Module)Activator.CreateInstance(attribute.ModuleType);
                Modules.Add(module);
                module.Init();
            }
        }
    }
}
