// A plain stand-in for Unity's GUIStyle. Text measuring is monospace and the same every run:
// each character is round(size * 0.55) wide, a line round(size * 1.2) high (size = fontSize, 12 when 0); no padding.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GUIStyle
	{
		static readonly GUIStyle s_None = new GUIStyle();

		GUIStyleState m_Normal = new GUIStyleState();
		GUIStyleState m_Hover = new GUIStyleState();
		GUIStyleState m_Active = new GUIStyleState();

		public GUIStyle()
		{
			name = "";
		}

		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			m_Normal.textColor = other.m_Normal.textColor;
			m_Hover.textColor = other.m_Hover.textColor;
			m_Active.textColor = other.m_Active.textColor;
			alignment = other.alignment;
			clipping = other.clipping;
			fixedWidth = other.fixedWidth;
			fixedHeight = other.fixedHeight;
			font = other.font;
			fontSize = other.fontSize;
			fontStyle = other.fontStyle;
			wordWrap = other.wordWrap;
		}

		public static GUIStyle none
		{
			get { return s_None; }
		}

		public string name { get; set; }
		public GUIStyleState normal { get { return m_Normal; } }
		public GUIStyleState hover { get { return m_Hover; } }
		public GUIStyleState active { get { return m_Active; } }
		public TextAnchor alignment { get; set; }
		public TextClipping clipping { get; set; }
		public float fixedWidth { get; set; }
		public float fixedHeight { get; set; }
		/// <summary>
		/// font and fontStyle are kept but never used when measuring here; in Unity they change the
		/// measured sizes.
		/// </summary>
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public bool wordWrap { get; set; }

		int Size
		{
			get { return fontSize == 0 ? 12 : fontSize; }
		}

		int CharWidth
		{
			get { return (int)Math.Round(Size * 0.55, MidpointRounding.AwayFromZero); }
		}

		public float lineHeight
		{
			get { return (float)Math.Round(Size * 1.2, MidpointRounding.AwayFromZero); }
		}

		// Start index and length of each line of the text, wrapped at the width when wordWrap is on.
		List<int[]> Lines(string text, float width, bool wrap)
		{
			List<int[]> lines = new List<int[]>();
			int maxChars = Math.Max(1, (int)(width / CharWidth));
			int start = 0;
			while (true)
			{
				int end = text.IndexOf('\n', start);
				if (end < 0)
					end = text.Length;
				int pos = start;
				while (wrap && end - pos > maxChars)
				{
					int space = text.LastIndexOf(' ', pos + maxChars, maxChars + 1);
					if (space > pos)
					{
						lines.Add(new int[] { pos, space - pos });
						pos = space + 1;
					}
					else
					{
						lines.Add(new int[] { pos, maxChars });
						pos += maxChars;
					}
				}
				lines.Add(new int[] { pos, end - pos });
				if (end >= text.Length)
					break;
				start = end + 1;
			}
			return lines;
		}

		public Vector2 CalcSize(GUIContent content)
		{
			string text = content.text ?? "";
			int longest = 0;
			List<int[]> lines = Lines(text, 0f, false);
			foreach (int[] line in lines)
				longest = Math.Max(longest, line[1]);
			return new Vector2(fixedWidth != 0f ? fixedWidth : longest * CharWidth, fixedHeight != 0f ? fixedHeight : lines.Count * lineHeight);
		}

		public float CalcHeight(GUIContent content, float width)
		{
			if (fixedHeight != 0f)
				return fixedHeight;
			return Lines(content.text ?? "", width, wordWrap).Count * lineHeight;
		}

		public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth)
		{
			maxWidth = CalcSize(content).x;
			minWidth = maxWidth;
			if (wordWrap && fixedWidth == 0f)
			{
				int longestWord = 0;
				foreach (string word in (content.text ?? "").Split(' ', '\n'))
					longestWord = Math.Max(longestWord, word.Length);
				minWidth = longestWord * CharWidth;
			}
		}

		/// <summary>
		/// Alignment is ignored: columns always count from position.x and rows from position.y;
		/// Unity shifts the cursor for centred, right or bottom alignment.
		/// </summary>
		public Vector2 GetCursorPixelPosition(Rect position, GUIContent content, int cursorStringIndex)
		{
			List<int[]> lines = Lines(content.text ?? "", position.width, wordWrap);
			int row = 0;
			for (int i = 0; i < lines.Count; i++)
			{
				if (cursorStringIndex >= lines[i][0])
					row = i;
			}
			int column = Math.Min(Math.Max(cursorStringIndex - lines[row][0], 0), lines[row][1]);
			return new Vector2(position.x + column * CharWidth, position.y + row * lineHeight);
		}

		public int GetCursorStringIndex(Rect position, GUIContent content, Vector2 cursorPixelPosition)
		{
			List<int[]> lines = Lines(content.text ?? "", position.width, wordWrap);
			int row = (int)Math.Floor((cursorPixelPosition.y - position.y) / lineHeight);
			row = Math.Min(Math.Max(row, 0), lines.Count - 1);
			int column = (int)Math.Round((cursorPixelPosition.x - position.x) / CharWidth, MidpointRounding.AwayFromZero);
			column = Math.Min(Math.Max(column, 0), lines[row][1]);
			return lines[row][0] + column;
		}
	}
}
