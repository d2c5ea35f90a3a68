using System.Reflection;

// The About box reads these attributes.
[assembly: AssemblyTitle("Phone Manager")]
[assembly: AssemblyProduct("DordeRix Phone Manager")]
[assembly: AssemblyCompany("DordeRix")]
[assembly: AssemblyTrademark("DordeRix is a trademark of its owner.")]
[assembly: AssemblyCopyright("Copyright (C) DordeRix")]
[assembly: AssemblyVersion("1.0.0.0")]
