using System;

[assembly: CLSCompliant(true)]
[assembly: System.Runtime.InteropServices.ComVisible(false)]

#region VersionningInfo
[assembly: System.Reflection.AssemblyVersion("3.9.0.3")]
#endregion VersionningInfo
