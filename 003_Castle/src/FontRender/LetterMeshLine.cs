/*
 * Groups the letters laid out on one row. It keeps the tallest line height and the largest font
 * size among them, updating them on add and recomputing them after bulk changes. Alignment shifts
 * set on the line are pushed into each current letter's alignmentShift, which Vert reads.
 * containsY and getLetter use that same shifted frame to turn a point into a caret index based on
 * each letter's totalPosition.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Castle {

    public class LetterMeshLine {
        protected float lineVerticalStart = 0;
        protected float lineHeight = 0;

        protected float maxFontSize = 0f;
        /// <summary>
        /// Letter with the largest lineHeight; because the comparisons are strict, ties keep the
        /// earlier letter.
        /// </summary>
        protected LetterMesh maxLetter = null;
        protected float alignmentShiftX = 0;
        protected float alignmentShiftY = 0;

        protected List<LetterMesh> line = new List<LetterMesh>();

        public LetterMeshLine() {}

        #region modify
        /// <summary>
        /// Updates the maxima only; alignment shifts already set on the line are not applied to the
        /// new letter.
        /// </summary>
        public void add(LetterMesh letter) {
            line.Add(letter);
            if (letter.lineHeight > lineHeight) {
                maxLetter = letter;
                lineHeight = letter.lineHeight;
            }

            if (letter.fontSize > maxFontSize) {
                maxFontSize = letter.fontSize;
            }
        }

        public void addRange(LetterMeshLine line) {
            this.line.AddRange(line.line);
            updateLineHeight();
        }

        public void addRange(List<LetterMesh> line) {
            this.line.AddRange(line);
            updateLineHeight();
        }

        /// <summary>
        /// Removing letters can shrink the maxima, so they are rebuilt from scratch.
        /// </summary>
        public void removeRange(int startAt, int length) {
            line.RemoveRange(startAt, length);
            updateLineHeight();
        }
        #endregion

        #region getters

        public int getLetter(Vector3 pt) {
            if (containsY(pt.y)) {
                for (int i = 0; i < list.Count; i++) {
                    LetterMesh letter = list[i];
                    // Letters are scanned left to right, so a point left of this letter's left
                    // edge puts the caret before it.
                    if (pt.x <= letter.Vert(LetterMesh.UpperLeft).x) {
                        return letter.totalPosition - 1;
                    } else if (letter.Vert(LetterMesh.UpperLeft).x <= pt.x && pt.x <= letter.Vert(LetterMesh.BottomRight).x) {
                        // Within a letter, the midpoint decides. For a letter from x=10 to 20 with
                        // totalPosition 5, x=16 returns 5 and x=14 returns 4.
                        return (pt.x >= letter.Vert(LetterMesh.UpperLeft).x + (letter.Vert(LetterMesh.BottomRight).x - letter.Vert(LetterMesh.UpperLeft).x) / 2f) ? letter.totalPosition : letter.totalPosition - 1;
                    }
                }

                // Past the last letter the caret goes after it. A point outside the line, or in an
                // empty line, gives -1.
                if (line.Count > 0) {
                    return line[line.Count - 1].totalPosition + 1;
                }
            }
            return -1;
        }
        #endregion

        #region accessors

        public LetterMesh this[int i] {
            get {
                // Out-of-range indices return null rather than throwing.
                if (i >= 0 && i < line.Count) {
                    return line[i];
                } else
                    return null;
            }
        }

        public int Count {
            get { return line.Count; }
        }

        public float LineVerticalStart {
            get { return lineVerticalStart; }
            set {
                lineVerticalStart = value;
            }
        }

        public float LineHeight {
            get { return lineHeight; }
        }

        public float LineWidth {
            get {
                float width = 0;
                // Sum of the letter widths, so a cursor contributes its capped bar width.
                for (int i = 0; i < list.Count; i++) {
                    width += list[i].width;
                }
                return width;
            }
        }

        public float MaxFontSize {
            get { return maxFontSize; }
        }

        public LetterMesh MaxLetter {
            get { return maxLetter; }
        }

        public float AlignmentShiftX {
            get { return alignmentShiftX; }
            set {
                alignmentShiftX = value;
                // Only the letters present now are updated; letters added later keep their own
                // shift until this is set again.
                for (int i = 0; i < list.Count; i++) {
                    list[i].alignmentShift.x = value;
                }
            }
        }

        public float AlignmentShiftY {
            get { return alignmentShiftY; }
            set {
                alignmentShiftY = value;
                for (int i = 0; i < list.Count; i++) {
                    list[i].alignmentShift.y = value;
                }
            }
        }

        public bool containsY(float y) {
            // The line hangs down from its shifted start: with start 100, shift 0 and height 20, y
            // from 80 to 100 is accepted.
            return LineVerticalStart + AlignmentShiftY >= y && y >= LineVerticalStart + AlignmentShiftY - LineHeight;
        }
        #endregion

        public void updateLineHeight() {
            // Resets before rescanning. An empty line ends with both maxima at 0 and maxLetter
            // unchanged.
            lineHeight = 0f;
            maxFontSize = 0f;
            for (int i = 0; i < line.Count; i++) {
                LetterMesh lm = line[i];
                if (lm.lineHeight > lineHeight) {
                    lineHeight = lm.lineHeight;
                    maxLetter = lm;
                }

                if (lm.fontSize > maxFontSize) {
                    maxFontSize = lm.fontSize;
                }
            }
        }

        public string ToString() {
            string str = string.Empty;
            for (int i = 0; i < line.Count; i++) {
                str += line[i].ch;
            }
            return str;
        }

        public List<LetterMesh> list { get { return line; } }
    }
}
