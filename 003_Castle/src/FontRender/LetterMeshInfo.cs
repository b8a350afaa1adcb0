/*
 * Static helpers that turn a text node's formatting into Unity font lookups. They derive a font
 * style from the bold, italic and anchor flags and a pixel size scaled to the viewport. They also
 * produce glyph metrics and UVs, and request that missing glyphs be loaded into the font texture.
 * getCharacterInfo is the core path: it asks the font for a glyph and requests the node's whole
 * text when the glyph is absent. It also builds metrics for line breaks and tabs. Sizes pass
 * through calcFontSizeByPixelDensity so text keeps its proportion to the viewport height.
 */
using System;
using UnityEngine;

namespace Castle{
    public class LetterMeshInfo {

        /// <summary>
        /// Reference viewport height that requested sizes are scaled against.
        /// </summary>
        private static float baseHeight = 600f;
        public LetterMeshInfo() {
}

        #region Letter Mesh

        public static bool getCharacterInfo(char ch, TextDOM.TextNode node, GUIStyle style, int fontSize, out CharacterInfo info) {
            bool validChar = false;
            info = new CharacterInfo();
            try {
                FontStyle fontStyle = getNodeFontStyle(node);

                if (ch != 0 && ch != '\n' && ch != '\t' && ch != '\r') {
                    // If the glyph is missing, the node's whole text is requested at this size
                    // before the font is asked again. A bold or italic lookup that still fails
                    // falls back to Normal. A null style or font lands in the else branch and
                    // counts as valid with empty info.
                    if (style != null && style.font != null && !style.font.GetCharacterInfo(ch, out info, fontSize, fontStyle)) {
                        requestCharacters(node, style, fontSize);
                        validChar = style.font.GetCharacterInfo(ch, out info, fontSize, fontStyle);

                        if(!validChar){
                            validChar = style.font.GetCharacterInfo(ch, out info, fontSize, FontStyle.Normal);
                        }
                    } else {
                        validChar = true;
                    }
                    if (Configuration.EnableHighResolutionFonts) {
                        try {
                            // When the font's own size is larger than the glyph's size, the glyph
                            // is loaded at the font size and only its UVs are copied in, so the
                            // metrics stay at the requested size. Any exception here is swallowed,
                            // leaving the normal-size UVs.
                            if (style.font.fontSize > info.size) {
                                CharacterInfo hrSizeInfo;
                                if (!style.font.GetCharacterInfo(ch, out hrSizeInfo, style.font.fontSize, fontStyle)) {
                                    requestCharacters(node, style, style.font.fontSize);
                                    style.font.GetCharacterInfo(ch, out hrSizeInfo, style.font.fontSize, fontStyle);
                                }
                                info.uvTopLeft = hrSizeInfo.uvTopLeft;
                                info.uvTopRight = hrSizeInfo.uvTopRight;
                                info.uvBottomLeft = hrSizeInfo.uvBottomLeft;
                                info.uvBottomRight = hrSizeInfo.uvBottomRight;
                            }
                        } catch (Exception) {

                        }
                    }
                } else if (ch == '\n' || ch == '\r') {
                    // Line breaks get zero width but the vertical extent of the '|' glyph, so a
                    // caret placed on them still has height.
                    validChar = true;
                    CharacterInfo temp;
                    style.font.GetCharacterInfo('|', out temp, fontSize, fontStyle);
                    info.style = fontStyle;
                    info.flipped = false;
                    info.width = 0f;
                    info.vert = new Rect(0f, temp.vert.y, 0f, temp.vert.height);
                } else if (ch == '\t') {
                    validChar = true;
                    CharacterInfo temp;
                    style.font.GetCharacterInfo(' ', out temp, fontSize, fontStyle);
                    info.style = fontStyle;
                    info.flipped = false;
                    info.width = 0f;
                    // Tab width stays zero, but its vertex rectangle is four spaces wide.
                    info.vert = new Rect(0f, temp.vert.y, temp.vert.width * 4f, temp.vert.height);
                }
                // A null character matches no branch and returns false with empty info.
                return validChar;
            } catch (Exception e) {
                Debug.LogError(e.Message + " : " + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Used for letter mesh
        /// </summary>
        /// <param name="node"></param>
        /// <param name="style"></param>
        /// <returns></returns>
        public static int getNodeFontSize(TextDOM.TextNode node, GUIStyle style, float ViewportHeight, float fontSizeScale) {
            // A negative node size means the style's size is used. Superscript and subscript
            // shrink to 60%, truncated, so size 20 becomes 12 before viewport scaling.
            float fontSize = node.size;
            if (fontSize < 0)
                fontSize = style.fontSize;
            if (node.superscript || node.subscript)
                fontSize = (int)(fontSize * 0.6f);
            return calcFontSizeByPixelDensity(fontSize, ViewportHeight, fontSizeScale);
        }

        public static FontStyle getNodeFontStyle(TextDOM.TextNode node) {
            FontStyle style = FontStyle.Normal;

            // Any anchor value other than the empty string, null included, counts as a link and
            // adds bold; an italic link becomes bold and italic.
            if (node.bold && node.italic || (node.italic && node.anchor != string.Empty)) {
                style = FontStyle.BoldAndItalic;
            } else if (node.italic) {
                style = FontStyle.Italic;
            } else if (node.bold || node.anchor != string.Empty) {
                style = FontStyle.Bold;
            }
            return style;
        }

        public static void requestAllCharacter(TextDOM.TextNode node, GUIStyle style, float ViewportHeight, float fontSizeScale) {
            if (node != null && style != null && style.font != null) {
                FontStyle fontStyle = getNodeFontStyle(node);
                int fontSize = getNodeFontSize(node, style, ViewportHeight, fontSizeScale);
                // The passed style's font serves the whole subtree, and each node is requested at
                // its own size and style.
                style.font.RequestCharactersInTexture(node.ToString(), fontSize, fontStyle);
            }

            if (node != null) {
                foreach (TextDOM.TextNode child in node.children) {
                    requestAllCharacter(child, style, ViewportHeight, fontSizeScale);
                }
            }
        }

        /// <summary>
        /// request the characters inputed for the node.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="style"></param>
        /// <param name="fontSize"></param>
        public static void requestCharacters(TextDOM.TextNode node, GUIStyle style, int fontSize = -1) {
            if (node != null) {
                FontStyle fontStyle = getNodeFontStyle(node);
                requestCharacters(node.ToString(), style, fontStyle,fontSize);
            }
        }

        public static void requestCharacters(string requestCharacters, GUIStyle style, FontStyle fontStyle, int fontSize = -1) {
            if (style != null && style.font != null) {
                // A fontSize of -1 means the style's own fontSize is used.
                if (fontSize == -1)
                    style.font.RequestCharactersInTexture(requestCharacters, style.fontSize, fontStyle);
                else
                    style.font.RequestCharactersInTexture(requestCharacters, fontSize, fontStyle);
            }
        }


        public static Vector2[] generateUVs(CharacterInfo info) {
            Vector2[] uv = new Vector2[4] { info.uvTopLeft, info.uvTopRight, info.uvBottomLeft, info.uvBottomRight };
            return uv;
        }
        #endregion

        /// <summary>
        /// scaling the font size so that it appears roughly the same size in any pixel density.
        /// </summary>
        /// <param name="style"></param>
        /// <param name="ViewportHeight"></param>
        /// <param name="fontSizeScale"></param>
        /// <returns></returns>
        public static int calcFontSizeByPixelDensity(GUIStyle style, float ViewportHeight, float fontSizeScale) {
            // Rounds to the nearest integer, while the float overload floors.
            float fontSize = style.lineHeight / LetterMeshInfo.baseHeight * ViewportHeight;
            return Mathf.RoundToInt((fontSize / 1.161320019f) * fontSizeScale);
        }

        /// <summary>
        /// scaling the font size so that it appears roughly the same size in any pixel density.
        /// </summary>
        /// <param name="lineHeight"></param>
        /// <param name="ViewportHeight"></param>
        /// <param name="fontSizeScale"></param>
        /// <returns></returns>
        public static int calcFontSizeByPixelDensity(float lineHeight, float ViewportHeight, float fontSizeScale) {
            // With 20, viewport 1200 and scale 1: 20/600*1200 = 40, then 40/1.161320019 ≈ 34.44,
            // floored to 34. Callers in this code pass font sizes here despite the parameter name.
            float fontSize = lineHeight / LetterMeshInfo.baseHeight * ViewportHeight;
            int targetFontSize = Mathf.FloorToInt((fontSize / 1.161320019f) * fontSizeScale);
            return targetFontSize;
        }
    }
}
