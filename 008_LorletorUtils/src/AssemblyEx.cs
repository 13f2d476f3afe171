/*
 * Extension that returns the folder containing an assembly's file, taken from Assembly.Location.
 */
using System.IO;
using System.Reflection;

namespace Lorletor.Utils
{
	public static class AssemblyEx
	{
		public static string GetDirectory(this Assembly o)
		{
			return Path.GetDirectoryName(o.Location);
		}
	}
}
