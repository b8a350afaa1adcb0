// A plain stand-in for Unity's SystemInfo: the operating system the program runs on, in Unity's words ("Linux ...", "Windows ...", "Mac OS X ...").
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string operatingSystem
		{
			get
			{
				string bits = System.Environment.Is64BitOperatingSystem ? " 64bit" : "";
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
					return "Windows " + System.Environment.OSVersion.Version + bits;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
					return "Mac OS X " + System.Environment.OSVersion.Version;
				return "Linux " + System.Environment.OSVersion.Version + bits;
			}
		}
	}
}
