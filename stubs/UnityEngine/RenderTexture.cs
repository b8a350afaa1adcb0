// A plain stand-in for Unity's RenderTexture: keeps its size, depth and format; nothing is rendered.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_Width = width;
			m_Height = height;
			this.depth = depth;
			this.format = format;
		}

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		public bool Create()
		{
			// Always true in this stub, with nothing made; Unity's Create returns false when the
			// texture cannot be created.
			return true;
		}

		public void DiscardContents()
		{
		}

		public void Release()
		{
		}
	}
}
