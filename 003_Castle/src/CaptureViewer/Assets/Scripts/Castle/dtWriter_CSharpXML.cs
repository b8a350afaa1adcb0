/*
 * Collects text, font and font-alias records and writes them as one XML file. Records come in as
 * source objects converted to data at add time, as lists of data, or as single items, and each
 * list keeps its add order. saveToPath builds a document whose root castle_dynamictext holds every
 * text element first, then the fonts, then the aliases. Each record becomes one element with fixed
 * child elements, and the document is saved to disk.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

namespace Castle
{
    public class dtWriter_CSharpXML : dtWriterInterface
    {
        /// <summary>
        /// Records are kept in add order and duplicates are not removed; saving does not empty
        /// these lists, so each save writes everything added so far.
        /// </summary>
        private List<dtTextData> texts = new List<dtTextData>();
        private List<dtFontData> fonts = new List<dtFontData>();
        private List<dtFontAliasData> fontAlia = new List<dtFontAliasData>();

        public dtWriter_CSharpXML()
        {

        }

        /// <summary>
        /// Each source is converted to its data record when added, not when the file is saved.
        /// </summary>
        public void addText(List<dtTextInterface> addText)
        {
            foreach (dtTextInterface t in addText)
            {
                texts.Add(t.getTextData());
            }
            
        }
        public void addFont(List<dtFont> addFonts)
        {
            foreach (dtFont f in addFonts)
            {
                fonts.Add(f.getFontData());
            }
        }
        public void addFontAlias(List<dtFontAlias> addFontAlia)
        {
            foreach (dtFontAlias fa in addFontAlia)
            {
                this.fontAlia.Add(fa.getFontAliasData());
            }
        }

        public void addText(List<dtTextData> addText)
        {
            foreach (dtTextData t in addText)
            {
                texts.Add(t);
            }

        }
        public void addFont(List<dtFontData> addFonts)
        {
            foreach (dtFontData f in addFonts)
            {
                fonts.Add(f);
            }
        }
        public void addFontAlias(List<dtFontAliasData> addFontAlia)
        {
            foreach (dtFontAliasData fa in addFontAlia)
            {
                this.fontAlia.Add(fa);
            }
        }


        public void addText(dtTextData addText)
        {
            texts.Add(addText);
        }
        public void addFont(dtFontData addFonts)
        {
            fonts.Add(addFonts);            
        }
        public void addFontAlias(dtFontAliasData addFontAlia)
        {
            fontAlia.Add(addFontAlia);
        }

        /// <summary>
        /// An empty path returns without writing or logging anything.
        /// </summary>
        public void saveToPath(string path)
        {
            if (path == string.Empty)
            {
                return;
            }

            // When UnityPaths.isResourcePath accepts the path, it is replaced by the result of
            // makeFullPathFromResource before saving.
            if (Utilities.UnityPaths.isResourcePath(path))
            {
                path = Utilities.UnityPaths.makeFullPathFromResource(path);
            }


            // Any failure while building or saving is logged with the path and is not rethrown, so
            // the caller returns normally either way.
            try
            {
                XmlDocument xmlDoc = generateXmlDoc();
                
                //write to the file
                xmlDoc.Save(path);
            }
            catch (System.Exception e)
            {
                Debug.LogError("dtWriter - Exception in writing: " + path);
                Debug.LogException(e);
            }
            
        }

        private XmlDocument generateXmlDoc()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlNode xmlHeader = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, string.Empty, null);

            //set up the document structure
            XmlNode rootNode = xmlDoc.CreateNode(XmlNodeType.Element, "castle_dynamictext", null);
            // The XML declaration has to be the document's first child, so it is appended before
            // the root element.
            xmlDoc.AppendChild(xmlHeader);
            xmlDoc.AppendChild(rootNode);

            //Add text, fonts and font alias to the document
            foreach (dtTextData tData in texts)
            {
                // Text elements always come before fonts and aliases, whatever order the add calls
                // were made in.
                makeNode(tData, rootNode, xmlDoc);
            }
            foreach (dtFontData fData in fonts)
            {
                makeNode(fData, rootNode, xmlDoc);
            }
            foreach (dtFontAliasData faData in fontAlia)
            {
                makeNode(faData, rootNode, xmlDoc);
            }
            return xmlDoc;
        }

        /// <summary>
        /// Builds a text element with uid and value children and appends it to parent; a null value
        /// becomes an empty value element.
        /// </summary>
        private static XmlNode makeNode(dtTextData data, XmlNode parent, XmlDocument xmlDoc)
        {
            XmlNode parNode = xmlDoc.CreateNode(XmlNodeType.Element, "text", null);
            XmlNode uidNode = xmlDoc.CreateNode(XmlNodeType.Element, "uid", null);
            XmlNode valNode = xmlDoc.CreateNode(XmlNodeType.Element, "value", null);

            uidNode.InnerText = data._uid;
            // InnerXml parses the value as markup: "a<b>c</b>" becomes a b child element, while
            // text that is not well-formed, such as "a < b", throws and saveToPath's catch
            // abandons the whole save.
            valNode.InnerXml = data._value != null ? data._value : string.Empty;

            parNode.AppendChild(uidNode);
            parNode.AppendChild(valNode);

            parent.AppendChild(parNode);
            
            return parNode;
        }

        /// <summary>
        /// Builds a font element with seven children in a fixed order, uid, file, size, color,
        /// style, h-align and v-align; size is the only field converted with ToString.
        /// </summary>
        private static XmlNode makeNode(dtFontData data, XmlNode parent, XmlDocument xmlDoc)
        {
            XmlNode parNode = xmlDoc.CreateNode(XmlNodeType.Element, "font", null);
            XmlNode uidNode = xmlDoc.CreateNode(XmlNodeType.Element, "uid", null);
            XmlNode fileNode = xmlDoc.CreateNode(XmlNodeType.Element, "file", null);
            XmlNode sizeNode = xmlDoc.CreateNode(XmlNodeType.Element, "size", null);
            XmlNode colNode = xmlDoc.CreateNode(XmlNodeType.Element, "color", null);
            XmlNode styleNode = xmlDoc.CreateNode(XmlNodeType.Element, "style", null);
            XmlNode hAlignNode = xmlDoc.CreateNode(XmlNodeType.Element, "h-align", null);
            XmlNode vAlignNode = xmlDoc.CreateNode(XmlNodeType.Element, "v-align", null);

            uidNode.InnerText = data._uid;
            fileNode.InnerText = data._file;
            sizeNode.InnerText = data._size.ToString();
            colNode.InnerText = data._color;
            styleNode.InnerText = data._style;
            hAlignNode.InnerText = data._hAlign;
            vAlignNode.InnerText = data._vAlign;

            parNode.AppendChild(uidNode);
            parNode.AppendChild(fileNode);
            parNode.AppendChild(sizeNode);
            parNode.AppendChild(colNode);
            parNode.AppendChild(styleNode);
            parNode.AppendChild(hAlignNode);
            parNode.AppendChild(vAlignNode);
            parent.AppendChild(parNode);

            return parNode;
        }

        /// <summary>
        /// Builds a fontalias element with uid and alias children and appends it to parent.
        /// </summary>
        private static XmlNode makeNode(dtFontAliasData data, XmlNode parent, XmlDocument xmlDoc)
        {
            XmlNode parNode = xmlDoc.CreateNode(XmlNodeType.Element, "fontalias", null);
            XmlNode uidNode = xmlDoc.CreateNode(XmlNodeType.Element, "uid", null);
            XmlNode aliasNode = xmlDoc.CreateNode(XmlNodeType.Element, "alias", null);

            uidNode.InnerText = data._uid;
            aliasNode.InnerText = data._aliasedFont;

            parNode.AppendChild(uidNode);
            parNode.AppendChild(aliasNode);
            parent.AppendChild(parNode);

            return parNode;
        }
    }
}
