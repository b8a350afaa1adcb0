/*
 * Holds the drawable quad for one character: four vertices, four texture UVs, the GUIStyle the
 * glyph was looked up with, and an underline quad. The node-based constructor picks the node's
 * font or the default, then derives style and pixel size through LetterMeshInfo. It then fills in
 * glyph info and UVs; updateUV can run again whenever the font texture may have been rebuilt.
 * Every vertex read goes through alignmentShift, which LetterMeshLine sets per line, and the hit
 * tests compare points against those shifted corners.
 */
using UnityEngine;


namespace Castle {
    public class LetterMesh {
        #region data members
        /// <summary>
        /// Corner indices shared by the vert, uv and underlineuv arrays; generateUVs returns UVs in
        /// this same order.
        /// </summary>
        public const int UpperLeft = 0;
        public const int UpperRight = 1;
        public const int BottomLeft = 2;
        public const int BottomRight = 3;

        private float ViewportHeight;
        //reference back to the node instance
        public TextDOM.TextNode node;

        //info containing the uv, style setup from how we found it's rendering settings
        public GUIStyle defaultStyle;
        public GUIStyle preferredStyle;

        // the verts to render the mesh with.
        public Vector3[] vert = new Vector3[4];

        public CharacterInfo underlineInfo;
        public Vector3[] underlineVert = new Vector3[4];

        public CharacterInfo info;
        public Vector2[] uv = new Vector2[4];

        public Vector2[] underlineuv = new Vector2[4];
        #endregion

        public Castle.Units.Vector2f alignmentShift = new Castle.Units.Vector2f(0f, 0f);

        protected dtFontInterface _dtFont;

        /// <summary>
        /// Used without a node, as CursorMesh does. Here node stays null and nodePosition stays 0,
        /// so members that read node, such as the base ch, color or updateUV, rely on the caller
        /// setting it.
        /// </summary>
        public LetterMesh(dtFontInterface defaultFont, float ViewportHeight, float fontSizeScale) {
            this.ViewportHeight = ViewportHeight;
            this.defaultStyle = defaultFont.UnityStyle;
            _dtFont = defaultFont;
            preferredStyle = new GUIStyle(defaultStyle);
            preferredStyle.fontSize = LetterMeshInfo.calcFontSizeByPixelDensity(defaultFont.getSize(), ViewportHeight, fontSizeScale);
        }

        /// <summary>
        /// nodePosition indexes node.text and must lie within it. A node with its own font replaces
        /// the default both for _dtFont and for the copied style. Because the style is copied, size
        /// and style changes here leave the font's own UnityStyle untouched.
        /// </summary>
        public LetterMesh(TextDOM.TextNode node, int nodePosition, dtFontInterface defaultFont, float ViewportHeight, float fontSizeScale) {
            this.node = node;
            this.nodePosition = nodePosition;
            this.defaultStyle = defaultFont.UnityStyle;
            this.ViewportHeight = ViewportHeight;

            if (node.font == null) {
                _dtFont = defaultFont;
                preferredStyle = new GUIStyle(defaultStyle);
            } else {
                _dtFont = node.font;
                preferredStyle = new GUIStyle(node.font.UnityStyle);
            }


            preferredStyle.fontStyle = LetterMeshInfo.getNodeFontStyle(node);
            preferredStyle.fontSize = LetterMeshInfo.getNodeFontSize(node, preferredStyle, ViewportHeight, fontSizeScale);
            validCharacter = LetterMeshInfo.getCharacterInfo(node.text[nodePosition], node, preferredStyle, (int)fontSize, out info);
            updateUV();
        }

        public virtual void updateUV() {
            //we need to update this, since the font textures could have changed causing us to update our mesh.
            validCharacter = LetterMeshInfo.getCharacterInfo(node.text[nodePosition], node, preferredStyle, (int)fontSize, out info);
            uv = LetterMeshInfo.generateUVs(info);

            // The '.' glyph serves only as a color source for the underline: all four underline
            // UVs point at its center, the same approach CursorMesh uses for its bar.
            if (underline) {
                LetterMeshInfo.getCharacterInfo('.', node, preferredStyle, (int)fontSize, out underlineInfo);
                Vector2[] temp = LetterMeshInfo.generateUVs(underlineInfo);
                underlineuv[UpperLeft] = new Vector2((temp[3].x + temp[0].x) / 2f, (temp[3].y + temp[0].y) / 2f);
                underlineuv[UpperRight] = underlineuv[UpperLeft];
                underlineuv[BottomLeft] = underlineuv[UpperLeft];
                underlineuv[BottomRight] = underlineuv[UpperLeft];
            }
        }

        public virtual char ch {
            get { return node.text[nodePosition]; }
        }
        public Rect characterVertInfo {
            get { return info.vert; }
        }
        public virtual float width {
            get { return info.width; }
        }


        public virtual float lineHeight {
            get { return preferredStyle.lineHeight; }
        }
        public virtual float fontSize {
            get { return preferredStyle.fontSize; }
        }
        public virtual FontStyle fontStyle {
            get { return preferredStyle.fontStyle; }
        }
        public virtual dtFontInterface dtFont {
            get { return _dtFont; }
        }
        public virtual bool superscript {
            get { return node.superscript; }
        }
        public virtual bool subscript {
            get { return node.subscript; }
        }
        public virtual bool underline {
            get { return node.underline; }
        }

        public virtual string color {
            get { return node.color; }
            // Sets are ignored; the color always comes from the node.
            set { }
        }

        public virtual float FontVerticalOffset {
            get { return 0f; }
        }

        //functions --------------------------------------
        public Vector3 Vert(int index) {
            // Adds the line's alignment shift, so callers get the displayed position while vert
            // keeps the unshifted layout.
            return new Vector3(vert[index].x + alignmentShift.x, vert[index].y + alignmentShift.y, vert[index].z);
        }

        public string Verts() {
            return string.Format("1:[{0}] 2:[{1}]  3:[{2}]  4:[{3}]", new object[] { Vert(0), Vert(1), Vert(2), Vert(3) });
        }

        /// <summary>
        /// Index of this character within node.text. totalPosition is the value
        /// LetterMeshLine.getLetter builds caret indices from.
        /// </summary>
        public int nodePosition = 0;
        public int totalPosition = 0;
        public int line = 0;
        public bool validCharacter = false;

        public float topEdge = 0f;
        private float rightEdge = 0f;
        public float RightEdge {
            // Stored unshifted; reads add the current x alignment shift, matching Vert.
            get { return rightEdge + alignmentShift.x; }
            set { rightEdge = value; }
        }

        public int meshVert = 0;

        public Vector3 UnderlineVert(int index) {
            return new Vector3(underlineVert[index].x + alignmentShift.x, underlineVert[index].y + alignmentShift.y, underlineVert[index].z);
        }

        public bool containsX(float x) {
            // Half-open in x, so a point on the shared edge of two adjacent letters belongs to the
            // right-hand one.
            return Vert(UpperLeft).x <= x && x < Vert(BottomRight).x;
        }
        public bool containsY(float y) {
            // Here y grows upward: the upper-left y is the larger value, and both edges are
            // inclusive.
            return Vert(UpperLeft).y >= y && y >= Vert(BottomRight).y;
        }
        public bool contains(float x, float y) {
            return containsX(x) && containsY(y);
        }
        public bool collisionDetectX(float x) {
            return containsX(x);
        }
        public bool collisionDetectY(float y) {
            // Unlike containsY, this checks a band running from topEdge to topEdge plus
            // lineHeight, and it uses topEdge rather than the vertices.
            return topEdge <= y && y <= topEdge + lineHeight;
        }
        public bool collisionDetect(float x, float y) {
            return collisionDetectX(x) && collisionDetectY(y);
        }
    }
}
