/*
 * Draws a text cursor as a single letter quad. The cursor glyph is loaded into the font texture,
 * and all four UVs are pointed at the glyph's center so the quad draws one flat color. The
 * vertices form a thin bar spanning the line height. Width reports the bar width, so line layout
 * treats the cursor like a narrow character.
 */
using UnityEngine;


namespace Castle {
    public class CursorMesh : LetterMesh {
        private int cursorPosition = 0;
        private int cursorWidth = 2;
        public CursorMesh(TextDOM.TextNode node, dtFontInterface defaultFont, float ViewportHeight, float fontSizeScale)
            : base(defaultFont, ViewportHeight, fontSizeScale) {
            //setup uv and vert to enable only the cursor to be rendered.
            this.node = node;
            if (preferredStyle != null) {
                updateUV();
                setupVerts();
            }
        }

        //using the period makes a nice-looking text cursor.
        static char CURSOR_CHAR = '.';

        #region LetterMesh members
        public override void updateUV() {
            CharacterInfo info = new CharacterInfo();

            if (preferredStyle != null && preferredStyle.font != null && !preferredStyle.font.GetCharacterInfo(CURSOR_CHAR, out info, (int)fontSize, fontStyle)) {
                preferredStyle.font.RequestCharactersInTexture(CURSOR_CHAR.ToString(), (int)fontSize, fontStyle);
                preferredStyle.font.GetCharacterInfo(CURSOR_CHAR, out info, (int)fontSize, fontStyle);
            }

            // Half the glyph width, rounded, goes through the CursorWidth setter, which caps it at
            // 2 and rebuilds the vertices. A glyph 6 wide gives 3, which is stored as 2.
            CursorWidth = Mathf.RoundToInt(info.width / 2f);
            uv = LetterMeshInfo.generateUVs(info);
            // Collapsing all four UVs onto the midpoint of the glyph's UV box makes the quad
            // sample a single spot. Corners (0.1,0.3) and (0.2,0.1) give (0.15,0.2) everywhere.
            uv[0] = new Vector2((uv[BottomRight].x + uv[UpperLeft].x) / 2f, (uv[BottomRight].y + uv[UpperLeft].y) / 2f);
            uv[1] = uv[0];
            uv[2] = uv[0];
            uv[3] = uv[0];
        }

        protected void setupVerts() {
            // The bar rises 0.1 of the line height above the origin and drops 0.9 below it, so
            // with lineHeight 20 it runs from y=2 down to y=-18.
            vert[0] = new Vector3(0f, 0.1f * preferredStyle.lineHeight, 0f);
            vert[2] = new Vector3(0f, 0.9f * -preferredStyle.lineHeight, 0f);
            vert[1] = new Vector3((float)cursorWidth, 0.1f * preferredStyle.lineHeight, 0f);
            vert[3] = new Vector3((float)cursorWidth, 0.9f * -preferredStyle.lineHeight, 0f);
        }

        public override char ch {
            get { return CURSOR_CHAR; }
        }

        public int CursorWidth {
            get { return cursorWidth; }
            set {
                // Values under 2, including zero or negatives, are kept as given; anything 2 or
                // larger becomes 2.
                if (value < 2)
                    cursorWidth = value;
                else
                    cursorWidth = 2;

                setupVerts();
            }
        }

        public override float width {
            get { return (float)cursorWidth; }
        }
        #endregion

        public int CursorPosition {
            get { return cursorPosition; }
            set { cursorPosition = value; }
        }

        private bool showCursor = false;
        public bool ShowCursor {
            get { return showCursor; }
            set { showCursor = value; }
        }

        public override bool superscript {
            get { return false; }
        }

        public override bool subscript {
            get { return false; }
        }

        public override bool underline {
            get { return false; }
        }

        /// <summary>
        /// Unlike the base class, whose color comes from the node and ignores sets, the cursor
        /// keeps its own settable color.
        /// </summary>
        private string _color = "white";
        public override string color {
            get { return _color; }
            set { _color = value; }
        }
    }
}
