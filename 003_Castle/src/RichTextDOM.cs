/*
 * Turns a markup string into a tree of TextNode objects whose styles nest, then keeps the leaves
 * in document order so a character index can be mapped to its styled run. The constructor either
 * builds one plain node or wraps the text in a root element, parses it with XmlDocument and hands
 * the tree to parseTextNode, which copies each parent's styles into its children.
 * createOrderedList then gathers the leaves, and getNodeAtIndex walks them summing text lengths.
 * Fonts are resolved lazily through the manager by fontID.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

namespace Castle {
    public class TextDOM {

        /// <summary>
        /// When false, the constructor treats the whole value as plain text even if it contains
        /// tags.
        /// </summary>
        public bool richText = true;
        public TextNode TopNode { get { return topNode; } }

        protected dtManager manager;
        public dtManager Manager { get { return manager; } }
        protected TextNode topNode;
        //node is a singly linked list representing all the rich text nodes in the dom, where orderedList.first is right after topNode.
        protected LinkedList<TextNode> orderedList = new LinkedList<TextNode>(); 

        //orginal text
        protected string domValue = string.Empty;
        /// <summary>
        /// Holds the string as passed (null becomes empty), before any escaping done by the retry
        /// path.
        /// </summary>
        public string DomValue { get { return domValue; } }

        //accessors
        public List<TextNode> OrderedList { 
            get { 
                // A fresh copy per call, so reordering the returned list leaves the DOM's order
                // alone; the nodes themselves are shared.
                return new List<TextNode>(orderedList); 
            } 
        }
        
        public TextDOM() {
            // No parse happens here, so orderedList stays empty and getNodeAtIndex returns null
            // for every index.
            topNode = new TextNode(this);
        }

        public TextDOM(string val, dtFontInterface font = null, dtManager manager = null, bool richText = true) {
            this.richText = richText;
            this.manager = manager;
            // TextNode.font looks fonts up through this manager, so a fallback is fetched when
            // none is passed.
            if (this.manager == null) {
                this.manager = dtManager.getDTManager();
            }
            if (val == null)
                val = string.Empty;

            domValue = val;

            // Text without '<' cannot hold tags; entities are still unescaped, e.g. "3 &lt; 4"
            // becomes "3 < 4".
            if (!val.Contains("<") || !richText) {
                //no rich text applicable, so skip the xml loading process to make this faster.
                topNode = new TextNode(this, font);
                topNode.text = Unescape(val);
            } else {
                XmlDocument xml = new XmlDocument();
                // Stops the parser from resolving external resources while loading the markup.
                xml.XmlResolver = null;

                try {
                    //this xml formatting shenanagans is to make sure we don't have more than one root element.
                    xml.LoadXml(string.Format("<root>{0}</root>", val));
                    topNode = parseTextNode(xml.DocumentElement, font);
                } catch (System.Exception) {
                    //there's more than one root element in this case, so make sure to wrap it completely and try again.
                    try {
                        // Any failure above lands here, including a bad size value; escaping every
                        // markup character makes the whole value one text child, so tags then show
                        // literally.
                        val = System.Security.SecurityElement.Escape(val);
                        xml.LoadXml("<root>" + val + "</root>");
                        topNode = parseTextNode(xml.DocumentElement, font);
                    } catch (System.Exception er) {
                        //otherwise it apparently was a false positive from something like 3>1, so we're just displaying this as plain unescaped text.
                        Debug.LogError(er.Message);
                        topNode = new TextNode(this);
                        // val was escaped just above, so Unescape restores the original
                        // characters; no default font is applied on this path.
                        topNode.text = Unescape(val);
                    }
                    
                }
                xml = null;
            }


            // On the plain path the single childless topNode becomes the only entry.
            createOrderedList(topNode, ref this.orderedList);
        }

        #region xml structure declassifier

        /// <summary>
        /// During the xml process, "<" and ">" may get joined back into the html string, so we need to unescape it at parse time.
        /// This is the code altering the rich text view specifically.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string Unescape(string val){
            // &amp; is replaced last so "&amp;lt;" yields "&lt;" rather than being decoded twice
            // into "<".
            if (val.Contains("&")) {
                System.Text.StringBuilder sb = new System.Text.StringBuilder(val, val.Length * 2);
                sb = sb.Replace("&lt;", "<");
                sb = sb.Replace("&gt;", ">");
                sb = sb.Replace("&quot;", "\"");
                sb = sb.Replace("&apos;", "'");
                sb = sb.Replace("&amp;", "&");

                return sb.ToString();                
            }else{
                return val;
            }
        }

        /// <summary>
        /// Parse the xml tree into our own tree with more useful properties.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        protected TextNode parseTextNode(XmlNode node, dtFontInterface defaultFont, TextNode parent = null) {
            // Children only add styles: flags are copied as true and never cleared, so
            // <b><i>x</i></b> makes x both bold and italic.
            TextNode tNode = new TextNode(this, defaultFont);
            if (parent != null) {
                tNode.parent = parent;
                if (parent.bold)
                    tNode.bold = true;
                if (parent.italic)
                    tNode.italic = true;
                if (parent.underline)
                    tNode.underline = true;
                if (parent.subscript)
                    tNode.subscript = true;
                if (parent.superscript)
                    tNode.superscript = true;
                // Empty strings and -1 mark unset values, so only set parent values overwrite the
                // default font's color and alignment.
                if (parent.color != string.Empty)
                    tNode.color = parent.color;
                if (parent.fontID != string.Empty)
                    tNode.fontID = parent.fontID;
                // Reading parent.font may trigger its lazy lookup; a later fontID change on this
                // node clears the copied font again.
                if (parent.font != null)
                    tNode.font = parent.font;
                if (parent.size != -1)
                    tNode.size = parent.size;
                if (parent.anchor != string.Empty)
                    tNode.anchor = parent.anchor;
            }

            // Exact names are checked before prefixes; the "a" prefix catches any remaining
            // element starting with a, and only the first attribute's value is read whatever its
            // name.
            if (node.Name == "b") {
                tNode.bold = true;
            } else if (node.Name == "i") {
                tNode.italic = true;
            } else if (node.Name == "u") {
                tNode.underline = true;
            } else if (node.Name == "sup") {
                tNode.superscript = true;
            } else if (node.Name == "sub") {
                tNode.subscript = true;
            } else if (node.Name == "text") {
                tNode.text = Unescape(node.InnerText);
            } else if (node.Name.StartsWith("font")) {
                if (node.Attributes.Count > 0) {
                    tNode.fontID = node.Attributes.Item(0).Value;
                }
            } else if (node.Name.StartsWith("size")) {
                if (node.Attributes.Count > 0) {
                    // Invariant culture makes "12.5" parse on any locale; malformed numbers throw
                    // into the constructor's retry.
                    tNode.size = float.Parse(node.Attributes.Item(0).Value, System.Globalization.CultureInfo.InvariantCulture);
                }
            } else if (node.Name.StartsWith("color")) {
                if (node.Attributes.Count > 0) {
                    tNode.color = node.Attributes.Item(0).Value;
                }
            } else if (node.Name.StartsWith("a")) {
                if (node.Attributes.Count > 0) {
                    tNode.anchor = node.Attributes.Item(0).Value;
                }
            } else {
            //no handler for this node type, so instead take the text in it's children (this assumes we're a text node type)
                if (node.ChildNodes.Count == 0) {
                    tNode.text = Unescape(node.InnerText);
                }
            }

            // Children are appended in document order, keeping the tree order equal to text order.
            for (int i = 0; i < node.ChildNodes.Count; i++) {
                tNode.children.Add(parseTextNode(node.ChildNodes[i], defaultFont, tNode));
            }
            return tNode;
        }

        protected void createOrderedList(TextNode node, ref LinkedList<TextNode> list) {
            // Only leaves are listed; a styled element's text lives in its #text child, so it is
            // not counted twice.
            if (node.children.Count == 0) {
                list.AddLast(node);
            } else {
                for (int i = 0; i < node.children.Count; i++) {
                    createOrderedList(node.children[i], ref list);
                }
            }
        }

        public TextNode getNodeAtIndex(int index) {
            int total = 0;

            for (LinkedListNode<TextNode> node = orderedList.First; node != null; node = node.Next) {
                // Example: leaves "ab" and "cde", index 3: 3 < 2 fails, total becomes 2, then 2 <=
                // 3 < 5 returns "cde"; empty leaves never match, and negative or too-large indexes
                // return null.
                if (total <= index && index < total + node.Value.text.Length) {
                    return node.Value;
                }
                total += node.Value.text.Length;
            }
            return null;
        }

        #endregion

        #region TextNode

        /// <summary>
        /// One run of text plus the styles it inherits; parent and children link the tree built by
        /// parseTextNode.
        /// </summary>
        public class TextNode {
            public string horz = string.Empty;
            public string vert = string.Empty;


            public bool underline = false;
            public bool bold = false;
            public bool italic = false;
            public bool subscript = false;
            public bool superscript = false;

            public string anchor = string.Empty;
            public string color = string.Empty;
            protected string _fontID = string.Empty;
            /// <summary>
            /// Cache for the font property; cleared whenever fontID changes.
            /// </summary>
            public dtFontInterface _font = null;

            public float size = -1;
            public string text = "";

            public TextDOM owner;
            public TextNode parent = null;
            public List<TextNode> children = new List<TextNode>();


            public TextNode(TextDOM owner) {
                this.owner = owner;
            }


            public TextNode(TextDOM owner, dtFontInterface defaultFont) {
                this.owner = owner;

                if (defaultFont != null) {
                    color = defaultFont.getFontColor();
                    horz = defaultFont.getHorAlign();
                    vert = defaultFont.getVertAlign();
                }
            }

            /// <summary>
            /// Deep copy: each child is copied recursively with its parent set to the new node,
            /// while this copy's own parent stays null.
            /// </summary>
            public TextNode(TextNode copy) {
                this.owner = copy.owner;

                this.horz = copy.horz;
                this.vert = copy.vert;
                this.bold = copy.bold;
                this.italic = copy.italic;
                this.anchor = copy.anchor;
                this.color = copy.color;
                this.underline = copy.underline;
                this.text = copy.text;
                this.subscript = copy.subscript;
                this.superscript = copy.superscript;
                this.size = copy.size;
                this.fontID = copy.fontID;
                // Assigned after fontID, because the fontID setter clears _font and would drop the
                // copied font otherwise.
                this.font = copy.font;

                for (int i = 0; i < copy.children.Count; i++) {
                    TextNode cp = new TextNode(copy.children[i]);
                    cp.parent = this;
                    this.children.Add(cp);
                }
            }

            public string fontID {
                get { 
                    return _fontID; 
                }
                set { 
                    // Setting the same ID keeps the cached font; a different ID forces a fresh
                    // lookup on the next read.
                    if (_fontID != value) {
                        _fontID = value;
                        _font = null;
                    }
                }
            }

            public dtFontInterface font {
                get {
                    // Lookup runs only when nothing is cached, so a null result from the manager
                    // is retried on every read.
                    if (_font == null && owner != null) {
                        _font = owner.Manager.getFont(fontID);
                    }
                    return _font;
                }
                set {
                    _font = value;
                }
            }


            string cached = "";
            public override string ToString() {
                // Computed once as own text followed by each child's; later edits are not
                // reflected unless the result was empty, in which case it is rebuilt on each call.
                if (cached == "") {
                    cached = text;
                    for (int i = 0; i < children.Count; i++) {
                        cached += children[i].ToString();
                    }
                }
                return cached;
            }

            #region debugging
            public string DebugString() {
                return DebugString(0);
            }
            /// <summary>
            /// Indents each level by one space per depth and appends only the styles that are set.
            /// </summary>
            private string DebugString(int depth) {
                string str = "";

                string padding = new string(' ', depth);
                str = padding + this.text + "\t\t";
                if (underline)
                    str += " underline";
                if (bold)
                    str += " bold";
                if (italic)
                    str += " italic";
                if (subscript)
                    str += " subscript";
                if (superscript)
                    str += " superscript";
                if (anchor != null)
                    str += " " + this.anchor;
                if (color != null)
                    str += " " + this.color;
                if (fontID != string.Empty)
                    str += " " + fontID;
                if (size != -1)
                    str += " " + size.ToString();

                for (int i = 0; i < children.Count; i++) {
                    str += "\n" + children[i].DebugString(depth + 1);
                }

                return str;
            }
            #endregion
        }
        #endregion
    }
}
