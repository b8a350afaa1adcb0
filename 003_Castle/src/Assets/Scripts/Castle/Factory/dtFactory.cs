/*
 * Turns serialized data records and font settings into runtime objects. The make* methods build
 * texts, aliases and fonts, and makeGUIStyle converts a font's string settings into a Unity
 * GUIStyle through makeFontStyle, makeColor and makeTextAnchor. Colors made from strings are kept
 * in ColorCache, keyed by the original string, so repeat requests skip parsing.
 */
using System.Collections.Generic;
using UnityEngine;
using Castle;

namespace Castle
{
    public partial class dtFactory
    {
		/// <summary>
		/// Six hex digits with an optional two more for alpha, anchored only at the end;
		/// fullhexPattern also anchors the start and allows a 0x, x or # prefix.
		/// </summary>
		private const string hexPattern = "[A-Fa-f0-9]{6}([A-Fa-f0-9]{2})?$";
		private const string fullhexPattern = "^(0x|x|#)?[A-Fa-f0-9]{6}([A-Fa-f0-9]{2})?$";

		/// <summary>
		/// Shared by all callers; a string that fails to parse is cached too, as transparent black
		/// with all channels 0, so it is not tried again.
		/// </summary>
		static Dictionary<string, Color> ColorCache = new Dictionary<string, Color>();
		
		#region makes
		public static dtTextInterface makeText(dtManager dtm, dtTextData td)
		{
			return dtText.makeText (dtm, td._uid, td._value);
		}
		
		public static dtFontAlias makeFontAlias(dtManager dtm, dtFontAliasData fad) {
			return dtFontAlias.makeFontAlias (dtm, fad._uid, fad._aliasedFont);
		}
		
		public static dtFont makeFont(dtManager dtm, dtFontData fd) {
			dtFont ret = dtFont.makeFont(dtm, fd._uid, fd._file, fd._color, fd._size, fd._style, fd._vAlign, fd._hAlign);

			return ret;
		}

		/// <summary>
		/// Takes the font asset from caResourcePool by the font's path and truncates the float size
		/// to int; normal, hover and active share one text color, and after the first makeColor
		/// call the other two are cache hits.
		/// </summary>
		public static GUIStyle makeGUIStyle(dtFontInterface font) {
			GUIStyle style = new GUIStyle();
			style.name = font.getUID();
			style.font = (Font) caResourcePool.withdraw(font.getFontPath(), typeof(Font));

			
			style.fontStyle = makeFontStyle (font);
			style.fontSize = (int) font.getSize();
			
			style.normal.textColor = makeColor(font);
			style.hover.textColor = makeColor(font);
			style.active.textColor = makeColor(font);
			
			style.alignment = makeTextAnchor(font);
			style.wordWrap = true;

		
			return style;
		}

		/// <summary>
		/// Matches case-sensitive substrings: "normal" anywhere wins, so "normal bold" gives
		/// Normal, "bold italic" gives BoldAndItalic, and null or unrecognised text gives Normal.
		/// </summary>
		public static FontStyle makeFontStyle(dtFontInterface font) {
			var fontStyle = FontStyle.Normal;						
			if (font.getStyle() != null) {
				if(font.getStyle().Contains("normal")) {
					fontStyle = FontStyle.Normal;
				} else {
					if(font.getStyle().Contains("italic") && font.getStyle().Contains("bold")) {
						fontStyle = FontStyle.BoldAndItalic;
					} else if(font.getStyle().Contains("italic")) {
						fontStyle = FontStyle.Italic;
					} else if(font.getStyle().Contains("bold")) {
						fontStyle = FontStyle.Bold;
					}
				}
			} else {
				fontStyle = FontStyle.Normal;
			}
			return fontStyle;
		}
			
		public static Color makeColor (dtFontInterface font)
		{
			string str = font.getFontColor();
			return makeColor(str);
		}
			
		public static Color32 makeColor32(string fontColor) 
		{
			return (Color32) makeColor (fontColor);
		}
		
		/// <summary>
		/// fontColor must not be null, because Dictionary lookups throw on a null key; on a miss,
		/// the result of the ref overload of tryMakeColor, or new Color() when it returns false, is
		/// stored under fontColor.
		/// </summary>
		public static Color makeColor(string fontColor)
		{
			Color color = Color.black;
			if (ColorCache.TryGetValue (fontColor, out color)) {
				return color;
			}
  
			if (!tryMakeColor (fontColor, ref color)) {
				color = new Color();
			}
			ColorCache [fontColor] = color;
			return color;
			
		}		
			
		/// <summary>
		/// Reports whether fontColor can become a color without caching the result; null or empty
		/// input returns false before the cache is touched.
		/// </summary>
		public static bool tryMakeColor (string fontColor)
		{
			Color color = Color.black;
			if (fontColor != null && fontColor.Length > 0) {
				if (ColorCache.TryGetValue (fontColor, out color)) {
					return true;
				} else {
					if (!tryMakeColor (fontColor, ref color)) {
						return false;
					}
					return true;
				}
			}
			return false;
		}
			
		/// <summary>
		/// hex must hold at least six characters and no prefix, because the indexing happens before
		/// the try. For example, "FF8000" gives r 1, g 128/255 ≈ 0.502, b 0, and a 1 from the
		/// default "FF". On a parse error, channels already set keep their values and the rest stay
		/// at black's 0, 0, 0, 1.
		/// </summary>
		private static Color parseColorFromHex(string hex) {
			Color color = Color.black;
			hex = hex.ToUpper ();
			
			string r = string.Empty;
			string g = string.Empty;
			string b = string.Empty;
			string a = "FF"; //partial default
			
			r = hex [0] + "" + hex [1];
			g = hex [2] + "" + hex [3];
			b = hex [4] + "" + hex [5];
			
			if (hex.Length == 8) {
				a = hex [6] + "" + hex [7];
			}
			
			try {
				color.r = (float)int.Parse (r, System.Globalization.NumberStyles.HexNumber) / 255;
				color.g = (float)int.Parse (g, System.Globalization.NumberStyles.HexNumber) / 255;
				color.b = (float)int.Parse (b, System.Globalization.NumberStyles.HexNumber) / 255;
				color.a = (float)int.Parse (a, System.Globalization.NumberStyles.HexNumber) / 255;
			} catch (System.Exception e) {
				Debug.Log ("Cannot make Color Exception: " + e.Message);
			}
			
			return color;
		}
		
		/// <summary>
		/// Inverse of parseColorFromHex: (255, 128, 0, 255) gives "FF8000", while alpha 128 is
		/// appended, giving "FF800080".
		/// </summary>
		public static string parseHexFromColor(Color32 color) {
			string hex = color.r.ToString ("X2") + color.g.ToString ("X2") + color.b.ToString ("X2");
			if (color.a != 0xFF) {
				hex += color.a.ToString ("X2");	
			}			
			return hex;
		}
			
		/// <summary>
		/// Needs exact, case-sensitive matches of upper/middle/lower with left/center/right; any
		/// other pair, including null values, falls back to UpperLeft.
		/// </summary>
		public static TextAnchor makeTextAnchor(dtFontInterface font) {
			TextAnchor ret = TextAnchor.UpperLeft;
			if(font.getVertAlign() == "upper" && font.getHorAlign() == "left") {
				ret = TextAnchor.UpperLeft;
			} else if(font.getVertAlign() == "upper" && font.getHorAlign() == "center") {
				ret = TextAnchor.UpperCenter;
			} else if(font.getVertAlign() == "upper" && font.getHorAlign() == "right") {
				ret = TextAnchor.UpperRight;
			} else if(font.getVertAlign() == "middle" && font.getHorAlign() == "left") {
				ret = TextAnchor.MiddleLeft;
			} else if(font.getVertAlign() == "middle" && font.getHorAlign() == "center") {
				ret = TextAnchor.MiddleCenter;
			} else if(font.getVertAlign() == "middle" && font.getHorAlign() == "right") {
				ret = TextAnchor.MiddleRight;
			} else if(font.getVertAlign() == "lower" && font.getHorAlign() == "left") {
				ret = TextAnchor.LowerLeft;
			} else if(font.getVertAlign() == "lower" && font.getHorAlign() == "center") {
				ret = TextAnchor.LowerCenter;
			} else if(font.getVertAlign() == "lower" && font.getHorAlign() == "right") {
				ret = TextAnchor.LowerRight;
			}
			return ret;
		}	
		#endregion makes
    }
}
