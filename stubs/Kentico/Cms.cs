// Stand-in for Kentico CMS (namespace CMS): the registration attributes the host reads at start.
using System;

namespace CMS
{
    /// <summary>Registers a module class; the host creates it at start and calls its OnInit.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public partial class RegisterModuleAttribute : Attribute
    {
        public RegisterModuleAttribute(Type moduleType) { ModuleType = moduleType; }
        public Type ModuleType { get; }
    }

    /// <summary>Registers an info class for its object type.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public partial class RegisterObjectTypeAttribute : Attribute
    {
        public RegisterObjectTypeAttribute(Type infoType, string objectType) { InfoType = infoType; ObjectType = objectType; }
        public Type InfoType { get; }
        public string ObjectType { get; }
    }
}
