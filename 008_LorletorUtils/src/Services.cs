using System;
using System.IO;

namespace Lorletor.Utils
{
	/// <summary>
	/// Depends on having .NET
	/// </summary>
	public static class Services
	{
		/// <summary>
		/// InstallUtil.exe is for this version of .NET?
		/// </summary>
		public static string sGetInstallUtilPath()
		{
            // Builds the framework folder from the running CLR version, e.g. 4.0.30319 gives
            // Microsoft.NET\Framework\v4.0.30319\InstallUtil.exe under the Windows folder.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), 
                                "Microsoft.NET",
                                "Framework",
                                String.Format("v{0}.{1}.{2}",
                                    Environment.Version.Major,
                                    Environment.Version.Minor,
                                    Environment.Version.Build), 
                                "InstallUtil.exe");
		}
	}
}
