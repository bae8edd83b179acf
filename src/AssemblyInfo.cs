using System.Reflection;

[assembly: AssemblyVersion("21.5.7.18577")]
[assembly: AssemblyFileVersion("21.5.7.18577")]
