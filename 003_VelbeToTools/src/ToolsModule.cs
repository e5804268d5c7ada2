using CMS;
using VelbeTo.Core.Models;

[assembly: RegisterModule(typeof(VelbeTo.Tools.ToolsModule))]

namespace VelbeTo.Tools
{
    public class ToolsModule : ToolkitModule
    {
        /// <summary>
        /// "VelbeTo.Tools" is the name passed to the base module; all settings come from
        /// ToolsExtension.
        /// </summary>
        public ToolsModule()
            : base("VelbeTo.Tools", new ToolsExtension())
        {
        }
    }
}
