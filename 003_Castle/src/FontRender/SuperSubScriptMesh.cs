/*
 * Letter mesh for superscript and subscript runs that keeps a second style sized from the node's
 * own size, so lineHeight follows the full-size text while sublineHeight uses the base
 * preferredStyle, and the vertical offset is derived from both.
 */
using System;
using UnityEngine;


namespace Castle {
    //its inherited so we can override the style where it changes.
    public class SuperSubScriptMesh : LetterMesh {

        
        /// <summary>
        /// Stays null when built through the first constructor, so lineHeight then falls back to
        /// preferredStyle.
        /// </summary>
        private GUIStyle standardStyle;
        public SuperSubScriptMesh(dtFontInterface defaultFont, float ViewportHeight, float fontSizeScale) : base(defaultFont, ViewportHeight, fontSizeScale) { }

        public SuperSubScriptMesh(TextDOM.TextNode node, int nodePosition, dtFontInterface defaultFont, float ViewportHeight, float fontSizeScale)
            : base(node, nodePosition, defaultFont, ViewportHeight, fontSizeScale) {

            //the normal line height.
            standardStyle = new GUIStyle(preferredStyle);
            // A node with no size tag carries -1, which rounds to -1 and falls through to the
            // default font's size.
            standardStyle.fontSize = (int)Math.Round(node.size);
            if (standardStyle.fontSize <= 0)
                standardStyle.fontSize = (int)defaultFont.FontSize;
            standardStyle.fontSize = LetterMeshInfo.calcFontSizeByPixelDensity(standardStyle, ViewportHeight, fontSizeScale);
        }

        public override float lineHeight {
            get { return (standardStyle ?? preferredStyle).lineHeight; }
        }
        public float sublineHeight {
            get { return preferredStyle.lineHeight; }
        }

        public override float FontVerticalOffset {
            get {
                // Superscript example: lineHeight 20 and sublineHeight 12 give 20 - 13.2 = 6.8.
                if (superscript)
                    return lineHeight - sublineHeight * 1.1f;
                else if (subscript)
                    return -(lineHeight + info.vert.y) * 0.1f;
                else
                    return 0f;
            }
        }
    }
}
