// A plain stand-in for Unity's Font: a dynamic font with fixed metrics (advance = round(size * 0.55)), the same every run. Characters are "in the texture" once requested.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Font : Object
	{
		public delegate void FontTextureRebuildCallback();

		public static event Action<Font> textureRebuilt;

		private Dictionary<long, CharacterInfo> m_Characters = new Dictionary<long, CharacterInfo>();
		private List<CharacterInfo> m_CharacterList = new List<CharacterInfo>();
		private Material m_Material;
		private int m_FontSize = 16;

		public Font()
		{
		}

		public int fontSize { get { return m_FontSize; } }

		public Material material
		{
			get
			{
				if (m_Material == null)
				{
					// as Unity: a dynamic font's material holds the font texture
					m_Material = new Material(new Shader());
					m_Material.mainTexture = new Texture2D(1, 1);
				}
				return m_Material;
			}
			set { m_Material = value; }
		}

		public CharacterInfo[] characterInfo
		{
			get { return m_CharacterList.ToArray(); }
		}

		private static long Key(char ch, int size, FontStyle style)
		{
			return ((long)ch << 32) | ((long)(size & 0xFFFFFF) << 8) | (long)style;
		}

		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
		{
			if (size == 0)
				size = m_FontSize;
			return m_Characters.TryGetValue(Key(ch, size, style), out info);
		}

		public void RequestCharactersInTexture(string characters, int size, FontStyle style)
		{
			if (characters == null)
				return;
			if (size == 0)
				size = m_FontSize;
			foreach (char ch in characters)
			{
				long key = Key(ch, size, style);
				if (m_Characters.ContainsKey(key))
					continue;
				CharacterInfo info = Metrics(ch, size, style, m_Characters.Count);
				m_Characters.Add(key, info);
				m_CharacterList.Add(info);
			}
		}

		// fixed metrics: advance round(size*0.55), ascent round(size*0.8), descent round(size*0.2); uv cells on a 64x64 grid.
		private static CharacterInfo Metrics(char ch, int size, FontStyle style, int slot)
		{
			CharacterInfo info = new CharacterInfo();
			float advance = (float)Math.Round(size * 0.55f);
			float ascent = (float)Math.Round(size * 0.8f);
			float descent = (float)Math.Round(size * 0.2f);
			info.index = ch;
			info.size = size;
			info.style = style;
			info.width = advance;
			info.vert = new Rect(0f, ascent, advance, -(ascent + descent));
			float cell = 1f / 64f;
			info.uv = new Rect((slot % 64) * cell, ((slot / 64) % 64) * cell, cell, cell);
			info.flipped = false;
			return info;
		}
	}
}
