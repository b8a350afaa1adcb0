// A plain stand-in for Unity's Cursor: keeps the visibility it is given.
namespace UnityEngine
{
	public static class Cursor
	{
		static bool s_Visible = true;

		public static bool visible
		{
			get { return s_Visible; }
			set { s_Visible = value; }
		}
	}
}
