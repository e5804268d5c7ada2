// Stand-in for Kentico CMS: the version the stand-in reports as the host's version.
using System.Reflection;

[assembly: AssemblyVersion("12.0.0.0")]
[assembly: AssemblyFileVersion("12.0.0.0")]
