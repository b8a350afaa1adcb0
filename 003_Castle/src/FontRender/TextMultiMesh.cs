/*
 * Turns a TextDOM into one Unity mesh of letter quads, with one submesh per font. The constructor,
 * Resize and ApplyChangesToText all call build, which makes a LetterMesh per character and then,
 * in order, breaks them into lines, places them, places the cursor and fills the mesh. A rebuilt
 * font texture only refreshes the UVs and refills the mesh, keeping the layout. The instance hooks
 * the static Font.textureRebuilt event, so Dispose has to be called to unhook it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Castle.Units;

namespace Castle {
    // Lays out the letters of a TextDOM (one LetterMesh per character, wrapped into LetterMeshLines) and builds one mesh
    // for the text-mesh anchor. Local coordinates are pixels: x to the right, y up, (0,0) the upper left corner of the window.
    public class TextMultiMesh : IDisposable {
        // the mesh and the fonts its letters use (one material per font)
        public class FontMesh {
            public UnityEngine.Mesh Mesh = new UnityEngine.Mesh();
            /// <summary>
            /// The index in this list is the submesh index, and buildMesh keeps its triangle lists
            /// in the same order; the key is the font path, which identifies a font.
            /// </summary>
            public List<KeyValuePair<string, dtFontInterface>> SubMeshFonts = new List<KeyValuePair<string, dtFontInterface>>();
        }

        /// <summary>
        /// Raised after ApplyChangesToText and after a font texture rebuild, but not after Resize.
        /// </summary>
        public event Action onUpdateMeshEvent;

        private dtFontInterface font;
        private TextDOM textDOM;
        private float width;
        private float height;
        private float viewportHeight;
        private float fontScale;
        private bool multiline;
        /// <summary>
        /// The number of letters before the cursor: 0 puts it before the first letter, and
        /// placeCursor treats any value outside 1..letters.Count the same way.
        /// </summary>
        private int cursorPosition;
        private bool showCursor;

        /// <summary>
        /// Every character in text order, so an index here equals its totalPosition; the lines
        /// below hold these same LetterMesh objects.
        /// </summary>
        private List<LetterMesh> letters = new List<LetterMesh>();
        private List<LetterMeshLine> lines = new List<LetterMeshLine>();
        private CursorMesh cursorMesh;
        private FontMesh mesh = new FontMesh();
        /// <summary>
        /// Set by placeLetters as the positive sum of all line heights.
        /// </summary>
        private float textHeight;

        public TextMultiMesh(dtFontInterface font, TextDOM textDOM, float width, float height, float viewportHeight,
            bool showCursor, int cursorPosition, bool multiline, float fontScale) {
            this.font = font;
            this.textDOM = textDOM;
            this.width = width;
            this.height = height;
            this.viewportHeight = viewportHeight;
            this.showCursor = showCursor;
            this.cursorPosition = cursorPosition;
            this.multiline = multiline;
            this.fontScale = fontScale;
            // A static event holds this instance until Dispose removes the handler.
            Font.textureRebuilt += onFontTextureRebuilt;
            // Runs last because build reads every field set above.
            build();
        }

        // the width of the longest line of the text, unwrapped
        public static float calcWidth(GUIStyle style, TextDOM textDOM, float viewportHeight, float fontScale) {
            // Adds up each character's info.width and restarts at every newline, with no wrapping
            // or alignment. For example, "ab\ncde" with widths of 5 gives lines of 10 and 15, so
            // the result is 15.
            float longest = 0f;
            float lineWidth = 0f;
            if (textDOM == null)
                return 0f;
            foreach (TextDOM.TextNode node in textDOM.OrderedList) {
                // A copy, so setting fontStyle on it leaves the node's or caller's shared style
                // untouched.
                GUIStyle nodeStyle = new GUIStyle(node.font != null ? node.font.UnityStyle : style);
                nodeStyle.fontStyle = LetterMeshInfo.getNodeFontStyle(node);
                int size = LetterMeshInfo.getNodeFontSize(node, nodeStyle, viewportHeight, fontScale);
                for (int i = 0; i < node.text.Length; i++) {
                    if (node.text[i] == '\n' || node.text[i] == '\r') {
                        longest = Math.Max(longest, lineWidth);
                        lineWidth = 0f;
                        continue;
                    }
                    CharacterInfo info;
                    LetterMeshInfo.getCharacterInfo(node.text[i], node, nodeStyle, size, out info);
                    lineWidth += info.width;
                }
            }
            // The last line has no newline after it, so it is compared here.
            return Math.Max(longest, lineWidth);
        }

        #region accessors
        public float Height {
            get { return textHeight; }
        }

        public float ViewportHeight {
            get { return viewportHeight; }
            // Setting it does not rebuild; the new value is used at the next build.
            set { viewportHeight = value; }
        }

        public int CursorPosition {
            get { return cursorPosition; }
        }

        public bool ShowCursor {
            get { return showCursor; }
        }

        public CursorMesh CursorMesh {
            get { return cursorMesh; }
        }

        public FontMesh Mesh {
            get { return mesh; }
        }

        public int Lines {
            get { return lines.Count; }
        }

        public LetterMeshLine getLine(int index) {
            // Returns null for an index out of range rather than throwing.
            if (index >= 0 && index < lines.Count)
                return lines[index];
            return null;
        }

        // the line at the height of the point (the first or last line when the point is above or below the text)
        public LetterMeshLine getLine(Vector3 pt) {
            if (lines.Count == 0)
                return null;
            for (int i = 0; i < lines.Count; i++) {
                if (lines[i].containsY(pt.y))
                    return lines[i];
            }
            // LineVerticalStart plus the shift is the top of the first line (y grows upward), so a
            // point above it gets the first line; a point below the text, or between line ranges,
            // gets the last line.
            if (pt.y > lines[0].LineVerticalStart + lines[0].AlignmentShiftY)
                return lines[0];
            return lines[lines.Count - 1];
        }

        public Regionf getLineRegion(int index) {
            // The List indexer throws for a bad index. The region's y is the line's lower edge
            // (start + shift - height), so with y up the region spans the line.
            LetterMeshLine line = lines[index];
            return new Regionf(line.AlignmentShiftX, line.LineVerticalStart + line.AlignmentShiftY - line.LineHeight, line.LineWidth, line.LineHeight);
        }

        public LetterMesh getLetterByCoord(Vector3 pt) {
            // Only lines whose y range holds the point are searched; the result is null when x
            // falls past every letter, e.g. to the right of a line's end.
            for (int i = 0; i < lines.Count; i++) {
                if (!lines[i].containsY(pt.y))
                    continue;
                for (int j = 0; j < lines[i].Count; j++) {
                    LetterMesh letter = lines[i][j];
                    if (letter.Vert(LetterMesh.UpperLeft).x <= pt.x && pt.x < letter.Vert(LetterMesh.UpperLeft).x + letter.width)
                        return letter;
                }
            }
            return null;
        }
        #endregion

        #region changes
        public void Resize(float width, float height, float viewportHeight, float fontScale) {
            this.width = width;
            this.height = height;
            this.viewportHeight = viewportHeight;
            this.fontScale = fontScale;
            // Rebuilds without raising onUpdateMeshEvent.
            build();
        }

        public void ApplyChangesToText(TextDOM textDOM, int cursorPosition, bool showCursor) {
            this.textDOM = textDOM;
            this.cursorPosition = cursorPosition;
            this.showCursor = showCursor;
            build();
            if (onUpdateMeshEvent != null)
                onUpdateMeshEvent();
        }

        public void Dispose() {
            Font.textureRebuilt -= onFontTextureRebuilt;
            // Drops every listener as well, so a later texture rebuild would notify nobody.
            onUpdateMeshEvent = null;
            letters.Clear();
            lines.Clear();
        }

        // the glyph texture changed: take the new uvs
        private void onFontTextureRebuilt(Font f) {
            // Only the glyph UVs change, so the positions from the last layout are kept and only
            // the mesh arrays are refilled.
            for (int i = 0; i < letters.Count; i++)
                letters[i].updateUV();
            if (cursorMesh != null)
                cursorMesh.updateUV();
            buildMesh();
            if (onUpdateMeshEvent != null)
                onUpdateMeshEvent();
        }
        #endregion

        #region layout
        private void build() {
            letters.Clear();
            lines.Clear();
            // Without a font the lists stay empty and the layout, cursor and mesh steps are all
            // skipped, so the mesh keeps its previous content.
            if (font == null)
                return;

            int total = 0;
            if (textDOM != null) {
                foreach (TextDOM.TextNode node in textDOM.OrderedList) {
                    for (int i = 0; i < node.text.Length; i++) {
                        LetterMesh letter;
                        if (node.superscript || node.subscript)
                            letter = new SuperSubScriptMesh(node, i, font, viewportHeight, fontScale);
                        else
                            letter = new LetterMesh(node, i, font, viewportHeight, fontScale);
                        // Counts across all nodes, so the index matches the letter's index in
                        // letters, which placeCursor relies on.
                        letter.totalPosition = total++;
                        letters.Add(letter);
                    }
                }
            }

            // The order matters: placeLetters needs the line membership, placeCursor reads the
            // line index, RightEdge and shifts that placeLetters sets, and buildMesh reads the
            // vertices.
            breakLines();
            placeLetters();
            placeCursor();
            buildMesh();
        }

        private void breakLines() {
            // There is always at least one line, even for empty text; placeCursor indexes
            // lines[0].
            LetterMeshLine line = new LetterMeshLine();
            lines.Add(line);
            float x = 0f;
            for (int i = 0; i < letters.Count; i++) {
                LetterMesh letter = letters[i];
                bool newline = letter.ch == '\n' || letter.ch == '\r';
                // A wrap needs multiline, a positive width, a non-empty line and a non-space
                // letter that overflows. For example, width 100, x 95 and a letter 10 wide gives a
                // wrap. Spaces never wrap, so they can run past the width.
                if (multiline && !newline && width > 0f && line.Count > 0 && x + letter.width > width && letter.ch != ' ') {
                    // wrap at the last space of the line, or here when the word is longer than the line
                    int space = -1;
                    for (int j = line.Count - 1; j >= 0; j--) {
                        if (line[j].ch == ' ') {
                            space = j;
                            break;
                        }
                    }
                    LetterMeshLine next = new LetterMeshLine();
                    // Letters after the last space move to the new line while the space stays
                    // behind. With no space, or a space as the last letter, the new line starts
                    // empty and the word is broken at this letter.
                    if (space >= 0 && space < line.Count - 1) {
                        next.addRange(line.list.GetRange(space + 1, line.Count - space - 1));
                        line.removeRange(space + 1, line.Count - space - 1);
                    }
                    line = next;
                    lines.Add(line);
                    // x restarts at the width of the letters that were moved.
                    x = line.LineWidth;
                }
                // A newline character belongs to the line it ends.
                line.add(letter);
                x += letter.width;
                // In single-line mode newline characters stay in the one line.
                if (multiline && newline) {
                    line = new LetterMeshLine();
                    lines.Add(line);
                    x = 0f;
                }
            }
        }

        private void placeLetters() {
            // Used for empty lines; it is 0 when the font has no Unity style.
            float defaultLineHeight = font.UnityStyle != null ? new LetterMesh(font, viewportHeight, fontScale).lineHeight : 0f;
            float y = 0f;
            for (int l = 0; l < lines.Count; l++) {
                LetterMeshLine line = lines[l];
                // Must come before LineHeight and MaxLetter are read below.
                line.updateLineHeight();
                line.LineVerticalStart = y;
                float lineHeight = line.Count > 0 ? line.LineHeight : defaultLineHeight;
                // For example, y = 0 with a tallest fontSize of 20 gives a baseline of -20; an
                // empty line uses 80% of its height instead.
                float baseline = y - (line.MaxLetter != null ? line.MaxLetter.fontSize : lineHeight * 0.8f);
                float x = 0f;
                for (int i = 0; i < line.Count; i++) {
                    LetterMesh letter = line[i];
                    Rect v = letter.info.vert;
                    float top = baseline + v.y + letter.FontVerticalOffset;
                    letter.line = l;
                    letter.topEdge = y - lineHeight;
                    letter.vert[LetterMesh.UpperLeft] = new Vector3(x + v.x, top, 0f);
                    letter.vert[LetterMesh.UpperRight] = new Vector3(x + v.x + v.width, top, 0f);
                    letter.vert[LetterMesh.BottomLeft] = new Vector3(x + v.x, top + v.height, 0f);
                    letter.vert[LetterMesh.BottomRight] = new Vector3(x + v.x + v.width, top + v.height, 0f);
                    if (letter.underline) {
                        // The underline is a band 1 pixel thick, from 1 to 2 pixels below the
                        // baseline, spanning the letter's advance.
                        letter.underlineVert[LetterMesh.UpperLeft] = new Vector3(x, baseline - 1f, 0f);
                        letter.underlineVert[LetterMesh.UpperRight] = new Vector3(x + letter.width, baseline - 1f, 0f);
                        letter.underlineVert[LetterMesh.BottomLeft] = new Vector3(x, baseline - 2f, 0f);
                        letter.underlineVert[LetterMesh.BottomRight] = new Vector3(x + letter.width, baseline - 2f, 0f);
                    }
                    x += letter.width;
                    // This is the unshifted advance end; the alignment shift is kept on the line.
                    letter.RightEdge = x;
                }
                // Lines stack downward: heights of 20 and 24 give starts of 0 and -20 and a
                // textHeight of 44.
                y -= lineHeight;
            }
            textHeight = -y;

            // alignment from the font of the text
            float shiftY = 0f;
            // The shift applies only when the box is taller than the text, and it is negative,
            // i.e. downward. For example, height 100, text 44 and "middle" give -28.
            if (height > textHeight) {
                if (font.getVertAlign() == "middle")
                    shiftY = -(height - textHeight) / 2f;
                else if (font.getVertAlign() == "lower")
                    shiftY = -(height - textHeight);
            }
            for (int l = 0; l < lines.Count; l++) {
                float shiftX = 0f;
                // Each line is shifted on its own, and only when it is narrower than width;
                // "right" moves it by the full leftover width.
                if (width > lines[l].LineWidth) {
                    if (font.getHorAlign() == "center")
                        shiftX = (width - lines[l].LineWidth) / 2f;
                    else if (font.getHorAlign() == "right")
                        shiftX = width - lines[l].LineWidth;
                }
                lines[l].AlignmentShiftX = shiftX;
                lines[l].AlignmentShiftY = shiftY;
            }
        }

        private void placeCursor() {
            TextDOM.TextNode node = textDOM != null ? textDOM.TopNode : null;
            // A new cursor is made on every build, styled from the DOM's top node.
            cursorMesh = new CursorMesh(node, font, viewportHeight, fontScale);
            cursorMesh.CursorPosition = cursorPosition;
            cursorMesh.ShowCursor = showCursor;

            int lineIndex = 0;
            float x = 0f;
            if (cursorPosition > 0 && cursorPosition <= letters.Count) {
                LetterMesh before = letters[cursorPosition - 1];
                lineIndex = before.line;
                x = before.RightEdge - lines[lineIndex].AlignmentShiftX;
                // After a newline letter the cursor sits at the start of the next line, if there
                // is one.
                if (multiline && (before.ch == '\n' || before.ch == '\r') && lineIndex + 1 < lines.Count) {
                    lineIndex++;
                    x = 0f;
                }
            }
            LetterMeshLine line = lines[lineIndex];
            float lineHeight = line.Count > 0 ? line.LineHeight : cursorMesh.lineHeight;
            cursorMesh.line = lineIndex;
            cursorMesh.topEdge = line.LineVerticalStart - lineHeight;
            // The cursor's y is the shifted line start, lowered by 10% of the cursor's line
            // height.
            cursorMesh.alignmentShift = new Vector2f(x + line.AlignmentShiftX, line.LineVerticalStart + line.AlignmentShiftY - 0.1f * cursorMesh.lineHeight);
        }

        private void buildMesh() {
            List<Vector3> verts = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<Color> colors = new List<Color>();
            // One triangle list per submesh, in the same order as SubMeshFonts.
            List<List<int>> subTriangles = new List<List<int>>();
            mesh.SubMeshFonts.Clear();

            for (int i = 0; i < letters.Count; i++) {
                LetterMesh letter = letters[i];
                // Invalid characters get no quad but still take up space in the layout.
                if (!letter.validCharacter)
                    continue;
                List<int> triangles = trianglesFor(subTriangles, letter.dtFont);
                addQuad(verts, uvs, colors, triangles, letter.Vert, letter.uv, letter.color);
                if (letter.underline)
                    addQuad(verts, uvs, colors, triangles, letter.UnderlineVert, letter.underlineuv, letter.color);
            }
            // The cursor quad is added last, and only while it is shown.
            if (cursorMesh != null && showCursor) {
                List<int> cursorTriangles = trianglesFor(subTriangles, cursorMesh.dtFont);
                addQuad(verts, uvs, colors, cursorTriangles, cursorMesh.Vert, cursorMesh.uv, cursorMesh.color);
            }
            // Keeps at least one submesh and material even when the text is empty.
            if (mesh.SubMeshFonts.Count == 0)
                addFont(font);

            // Clears first so that old triangles never point past the new, possibly shorter,
            // vertex array.
            mesh.Mesh.Clear();
            mesh.Mesh.vertices = verts.ToArray();
            mesh.Mesh.uv = uvs.ToArray();
            mesh.Mesh.colors = colors.ToArray();
            mesh.Mesh.subMeshCount = mesh.SubMeshFonts.Count;
            for (int i = 0; i < subTriangles.Count; i++)
                mesh.Mesh.SetTriangles(subTriangles[i].ToArray(), i);
        }

        private List<int> trianglesFor(List<List<int>> subTriangles, dtFontInterface f) {
            if (f == null)
                f = font;
            addFont(f);
            string path = f.getFontPath();
            // Fonts are matched by path, so two font objects with the same path share a submesh.
            int index = mesh.SubMeshFonts.FindIndex(p => p.Key == path);
            // Pads the list so a font registered just now gets its own triangle list.
            while (subTriangles.Count <= index)
                subTriangles.Add(new List<int>());
            return subTriangles[index];
        }

        private void addQuad(List<Vector3> verts, List<Vector2> uvs, List<Color> colors, List<int> triangles, Func<int, Vector3> vert, Vector2[] uv, string color) {
            int start = verts.Count;
            // An empty color means white; otherwise the string is turned into a Color by
            // dtFactory.makeColor.
            Color c = string.IsNullOrEmpty(color) ? Color.white : dtFactory.makeColor(color);
            for (int k = 0; k < 4; k++) {
                verts.Add(vert(k));
                uvs.Add(uv[k]);
                colors.Add(c);
            }
            // Two triangles, (0,1,2) and (2,1,3) relative to start; for example start 8 gives
            // 8,9,10,10,9,11.
            triangles.AddRange(new int[] { start, start + 1, start + 2, start + 2, start + 1, start + 3 });
        }

        private void addFont(dtFontInterface f) {
            if (f == null)
                return;
            string path = f.getFontPath();
            for (int i = 0; i < mesh.SubMeshFonts.Count; i++) {
                if (mesh.SubMeshFonts[i].Key == path)
                    return;
            }
            mesh.SubMeshFonts.Add(new KeyValuePair<string, dtFontInterface>(path, f));
        }
        #endregion
    }
}
