// A plain stand-in for Unity's Texture2D: keeps its pixels in a Color array; Apply uploads nothing.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		private Color[] m_Pixels;

		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
			m_Pixels = new Color[width * height];
		}

		public Color GetPixel(int x, int y)
		{
			if (m_Pixels.Length == 0)
				return Color.clear;
			x = x < 0 ? 0 : (x >= m_Width ? m_Width - 1 : x);
			y = y < 0 ? 0 : (y >= m_Height ? m_Height - 1 : y);
			return m_Pixels[y * m_Width + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height)
				return;
			m_Pixels[y * m_Width + x] = color;
		}

		public void Apply()
		{
		}
	}
}
