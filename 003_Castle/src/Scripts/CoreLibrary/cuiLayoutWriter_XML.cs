/*
 * Turns trees of window data into an XML document whose root element is castleUiLayout. Each write
 * overload starts a fresh document in the shared xmlDoc field. readWDT then adds one wdt element
 * per window, recursing through child windows and calling readWDTStyler for stylers.
 * saveToPath(string) and getValue read whatever the last write built, so one of the write
 * overloads must run first.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Castle
{
	public class cuiLayoutWriter_XML : cuiLayoutWriter {
		/// <summary>
		/// Each write call replaces this document, and until a write runs it is null.
		/// </summary>
		protected XmlDocument xmlDoc;
		
		public cuiLayoutWriter_XML () {
		}
		
		public void write(cuiWindowDataType topWindow) {
			xmlDoc = new XmlDocument();
			
			// The declaration is appended before the root element so it comes first in the saved
			// output.
			XmlNode docNode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, string.Empty, null);
			XmlNode firstNode = xmlDoc.CreateNode(XmlNodeType.Element, "castleUiLayout", null);
			xmlDoc.AppendChild(docNode);
			xmlDoc.AppendChild(firstNode);
			
			readWDT ( xmlDoc, firstNode, topWindow );
		}

		/// <summary>
		/// Every window in the list becomes a sibling wdt element under the same root. An empty
		/// list leaves only the root element.
		/// </summary>
		public void write(List<cuiWindowDataType> windows) {
			xmlDoc = new XmlDocument();
			
			XmlNode docNode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, string.Empty, null);
			XmlNode firstNode = xmlDoc.CreateNode(XmlNodeType.Element, "castleUiLayout", null);
			xmlDoc.AppendChild(docNode);
			xmlDoc.AppendChild(firstNode);

			foreach ( cuiWindowDataType w in windows ) {
				readWDT ( xmlDoc, firstNode, w );
			}
		}

		public void write(List<cuiWindow> windows) {
			xmlDoc = new XmlDocument();
			
			XmlNode docNode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, string.Empty, null);
			XmlNode firstNode = xmlDoc.CreateNode(XmlNodeType.Element, "castleUiLayout", null);
			xmlDoc.AppendChild(docNode);
			xmlDoc.AppendChild(firstNode);
			
			foreach ( cuiWindow w in windows ) {
				// Live windows are converted to their data form first, so the output matches that
				// of the data-type overloads.
				readWDT ( xmlDoc, firstNode, w.getWindowData() );
			}
		}


		public void saveToPath( cuiWindowDataType topWindow, string resourcePath ) {
			write(topWindow);
			xmlDoc.Save( resourcePath );
		}

		/// <summary>
		/// Saves the most recent write result; calling this before any write fails because xmlDoc
		/// is null.
		/// </summary>
		public void saveToPath ( string resourcePath ) {
			xmlDoc.Save ( resourcePath );
		}

		public string getValue () {
			return xmlDoc.OuterXml;
		}

		/// <summary>
		/// Builds the element for one window, attaching it to parent when one is given; with a null
		/// parent the node stays detached and is only returned.
		/// </summary>
		public static XmlNode readWDT(XmlDocument xmlDoc, XmlNode parent, cuiWindowDataType wdt) {
			XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element,"wdt", null);
			if ( parent != null ) {
				parent.AppendChild ( node );
			}

			XmlAttribute nameAttribute = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
			XmlAttribute typeAttribute = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
			nameAttribute.Value = wdt.Name;
			typeAttribute.Value = wdt.Type;
			node.Attributes.Append(nameAttribute);
			node.Attributes.Append(typeAttribute);
			
			// Each pair becomes its own child element, for example key "width" with value "100"
			// gives a wdt-attr element with key="width" and text 100.
			foreach(cuiAttributePair pair in wdt.attributes) {
				XmlNode tnode =  xmlDoc.CreateNode(XmlNodeType.Element,"wdt-attr", null);
				XmlAttribute tattribute = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "key", null);
				tattribute.Value = pair.Key;
				tnode.Attributes.Append(tattribute);
				tnode.InnerText = pair.Value;
				node.AppendChild(tnode);
			}
			
			// Child windows are written depth-first, so the XML nesting follows the window tree.
			foreach(cuiWindowDataType child in wdt.children) {
				readWDT ( xmlDoc, node, child );
			}

			// Stylers come after the child windows and attribute elements inside each wdt element.
			foreach(cuiStylerDataType s in wdt.stylers) {
				readWDTStyler ( xmlDoc, node, s );
			}

			return node;
		}

		/// <summary>
		/// Stylers use the same name, type and wdt-attr layout as windows but have no children to
		/// recurse into.
		/// </summary>
		public static XmlNode readWDTStyler(XmlDocument xmlDoc, XmlNode parent, cuiStylerDataType wdt) {
			XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element,"wdt-styler", null);
			if ( parent != null ) {
				parent.AppendChild ( node );
			}

			XmlAttribute nameAttribute = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "name", null);
			nameAttribute.Value = wdt.name;
			node.Attributes.Append(nameAttribute);

			XmlAttribute typeAttribute = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "type", null);
			typeAttribute.Value = wdt.type;
			node.Attributes.Append(typeAttribute);
			
			foreach(cuiAttributePair pair in wdt.attributes) {
				XmlNode tnode =  xmlDoc.CreateNode(XmlNodeType.Element,"wdt-attr", null);
				XmlAttribute tattribute = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "key", null);
				tattribute.Value = pair.Key;
				tnode.Attributes.Append(tattribute);
				tnode.InnerText = pair.Value;
				node.AppendChild(tnode);
			}
			
			return node;
		}

	}
}
