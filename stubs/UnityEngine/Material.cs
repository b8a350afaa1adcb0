// A plain stand-in for Unity's Material: keeps shader, render queue and its properties in dictionaries; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		private Dictionary<string, Vector2> m_TextureOffsets = new Dictionary<string, Vector2>();
		private Dictionary<string, Vector2> m_TextureScales = new Dictionary<string, Vector2>();
		private int m_RenderQueue = -1;

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			m_RenderQueue = source.m_RenderQueue;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_TextureOffsets = new Dictionary<string, Vector2>(source.m_TextureOffsets);
			m_TextureScales = new Dictionary<string, Vector2>(source.m_TextureScales);
		}

		public Shader shader { get; set; }

		// Unity gives the shader's queue (Geometry, 2000) until one is set.
		public int renderQueue
		{
			// This stub gives 2000 for every shader, while Unity gives the queue the shader
			// declares, such as 3000 for a transparent one.
			get { return m_RenderQueue < 0 ? 2000 : m_RenderQueue; }
			set { m_RenderQueue = value; }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		// The stand-in has no shader source: a property exists once set, and _Color/_MainTex always (as in the standard shaders).
		public bool HasProperty(string propertyName)
		{
			return propertyName == "_Color" || propertyName == "_MainTex"
				|| m_Colors.ContainsKey(propertyName) || m_Textures.ContainsKey(propertyName)
				|| m_TextureOffsets.ContainsKey(propertyName) || m_TextureScales.ContainsKey(propertyName);
		}

		public void SetColor(string propertyName, Color color)
		{
			m_Colors[propertyName] = color;
		}

		private Color GetColor(string propertyName)
		{
			Color c;
			// Here an unset colour reads as white whatever the shader holds, while Unity gives the
			// shader's own default for that property.
			return m_Colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		private void SetTexture(string propertyName, Texture texture)
		{
			m_Textures[propertyName] = texture;
		}

		private Texture GetTexture(string propertyName)
		{
			Texture t;
			return m_Textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			m_TextureOffsets[propertyName] = offset;
		}

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 offset;
			return m_TextureOffsets.TryGetValue(propertyName, out offset) ? offset : new Vector2(0f, 0f);
		}

		public void SetTextureScale(string propertyName, Vector2 scale)
		{
			m_TextureScales[propertyName] = scale;
		}
	}
}
