// A plain stand-in for Unity's Screen: its size is set by the host (Host.SetScreenSize) or SetResolution.
namespace UnityEngine
{
	public static class Screen
	{
		internal static int s_Width = 1024;
		internal static int s_Height = 768;

		public static int width
		{
			get { return s_Width; }
		}

		public static int height
		{
			get { return s_Height; }
		}

		public static float dpi
		{
			get { return 96f; }
		}

		public static bool fullScreen { get; set; }

		public static bool lockCursor { get; set; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_Width = width;
			s_Height = height;
			fullScreen = fullscreen;
		}
	}
}
