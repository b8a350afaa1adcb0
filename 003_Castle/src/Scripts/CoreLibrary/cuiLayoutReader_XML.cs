using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Castle
{
	public class cuiLayoutReader_XML : cuiLayoutReader {
		protected bool isResourcePath = false;

		protected List<cuiWindowDataType> windowDataType = new List<cuiWindowDataType>();

		protected string sourcePath = string.Empty;


		public cuiLayoutReader_XML () {
		}

		/// <summary>
		/// Builds a new window through the factory on every call.
		/// </summary>
		public cuiWindow getTopWindow() {
			cuiWindow returnWindow = null;
			if(windowDataType!=null && windowDataType.Count > 0) {
				returnWindow = cuiFactory.make ( windowDataType[0] );
			}
			return returnWindow;
		}

		public cuiWindowDataType getTopWindowDataType() {
			if(windowDataType != null && windowDataType.Count > 0) {
				return windowDataType[0];
			}
			return null;
		}

		public List<cuiWindow> getWindows() {
			List<cuiWindow> returnWindows = new List<cuiWindow>();
			cuiWindow tempWin = null;
			cuiWindowDataType tempWDT = null;
			for (int i = 0; i < windowDataType.Count; i++) {
				tempWDT = windowDataType[i];
				tempWin = cuiFactory.make ( tempWDT );
				returnWindows.Add ( tempWin );
			}
			return returnWindows;
		}

		public List<cuiWindowDataType> getWindowsDataType() {
			// Returns the live list, so changes made by the caller affect this reader.
			return windowDataType;
		}

		public void loadFromResource(string filename, cuiWindowDataType parent = null) {
			// Only this loader clears. loadFromPath and loadValue append to what is already held.
			windowDataType.Clear();
			XmlDocument xmlDoc = new XmlDocument();
			// A null resolver means no external DTDs or entities are fetched while parsing.
			xmlDoc.XmlResolver = null;
			TextAsset ta = null;
			try {
				isResourcePath = true;
				sourcePath = filename;
				ta = caResourcePool.withdraw<TextAsset>(filename,true,true);
				xmlDoc.LoadXml(ta.text);
			}
			catch(System.Exception err) {
				Debug.LogError("cuiLayoutReader_XML cannot read resource file: [" + filename + "] or [" + sourcePath + "] \nError: " + err.Message);
				// The asset goes back to the pool on failure too.
				caResourcePool.deposit<TextAsset>(ref ta);
				return;
			}
			parseXML(xmlDoc, parent);
			caResourcePool.deposit<TextAsset>(ref ta);
		}

		public void loadFromPath(string path,cuiWindowDataType parent=null) {
			// The path under Application.dataPath is used only when the given path is missing and
			// the combined one exists. Otherwise the given path is kept as is.
			if(!System.IO.File.Exists(path)) {
				if(System.IO.File.Exists(System.IO.Path.Combine(Application.dataPath,path))) {
					path = System.IO.Path.Combine(Application.dataPath,path);
				}
			}

			sourcePath = path;
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.Load(path);
			parseXML(xmlDoc, parent);

		}

		public void loadValue(string xmlString, cuiWindowDataType parent = null) {
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(xmlString);
			parseXML(xmlDoc, parent);
		}

		protected cuiWindowDataType parseXML ( XmlDocument xmlDoc, cuiWindowDataType parent = null ) {
			XmlNodeList topNodes = xmlDoc.GetElementsByTagName("castleUiLayout");
			// Exactly one castleUiLayout element must exist anywhere in the document. With zero or
			// several, nothing is added.
			if(topNodes.Count != 1) {
				Debug.LogWarning ("XML file is formatted incorrectly. Expected TopNode '<castleUiLayout>' ");
				return null;
			}
			XmlNode node = null;
			// Text and comment nodes also reach read, which ignores names it does not know.
			for(int i=0;i<topNodes.Item(0).ChildNodes.Count;i++) {
				node = topNodes.Item(0).ChildNodes[i];
				read(node,parent);
			}
			return null;
		}

		protected void read(XmlNode node, cuiWindowDataType parent) {
			if(node.Name=="wdt") {
				readWDT(node,parent);
			}

			// Both spellings are accepted.
			if(node.Name=="wdtref" || node.Name == "wdt-ref") {
				readWDTRef(node,parent);
			}

			if(node.Name=="wdt-styler") {
				readWDTStyler(node,parent);
			}
		}

		protected void readWDT(XmlNode node, cuiWindowDataType parent) {
			if(node.Name=="wdt") {
				// The node is attached before its children are read, so siblings keep document
				// order and nested nodes get curWDT as parent.
				cuiWindowDataType curWDT = new cuiWindowDataType();
				if(parent==null) {
					windowDataType.Add ( curWDT );
				} else {
					parent.children.Add ( curWDT );
				}
				XmlAttribute attr = null;
				for(int j=0;j<node.Attributes.Count;j++) {
					attr = node.Attributes[j];
					switch(attr.Name) {
					case "name":
						curWDT.Name = attr.Value;
						break;
					case "type":
						curWDT.Type = attr.Value;
						break;
					}
				}

				XmlNode n = null;
				for(int j=0;j<node.ChildNodes.Count;j++) {
					n = node.ChildNodes[j];
					if(n.Name=="wdt-attr") {
						// Every wdt-attr must carry a key attribute. Without one, the indexer
						// gives null and .Value throws.
						curWDT.attributes.Add ( cuiFactory.makeAttr ( n.Attributes["key"].Value, n.InnerText ) );
					} else {
						read(n,curWDT);
					}
				}
			}
		}

		protected void readWDTRef(XmlNode node, cuiWindowDataType parent) {
			if(node.Name=="wdtref" || node.Name == "wdt-ref") {
				dtText t_path = dtText.makeText(string.Empty,string.Empty);
				string t_prefix = string.Empty;
				string t_name = string.Empty;

				XmlAttribute attr = null;
				for(int j=0;j<node.Attributes.Count;j++) {
					attr = node.Attributes[j];
					switch(attr.Name) {
					case "path":
						t_path.RawValue = attr.Value;
						break;
					case "prefix":
						t_prefix = attr.Value;
						break;
					case "name":
						t_name = attr.Value;
						break;
					}
				}

				cuiWindowReferenceType curWDRef = new cuiWindowReferenceType(parent, t_path.Value,t_name,t_prefix);
				// With an empty path the reference is never attached to parent or the list, but
				// the loop below still fills its attributes.
				if ( t_path.Value != string.Empty ) {
					TextAsset ta = null;
					cuiLayoutReader_XML lr = null;
					// A separate reader keeps the referenced file's top-level windows out of this
					// reader's list. Only its first top window is used below.
					lr = new cuiLayoutReader_XML();

						ta = caResourcePool.withdraw<TextAsset>(t_path.Value,true,true);
						if(ta != null) {
							// Resources are tried first, and the filesystem only when the withdraw
							// gives null.
							lr.loadValue ( ta.text, null );
						}
						else {
							Debug.Log ( 
							           string.Format ( "LayoutReader: could not find [{0}] path in Resources. Trying Filesystem.", 
							               Utilities.UnityPaths.getResourcePathFrom(t_path.Value) ) );
							if(!System.IO.File.Exists(t_path.Value)) {
								Debug.Log ( 
								           string.Format( "LayoutReader: could not find [{0}] in Filesystem.", t_path.Value ) );
								Debug.Log ( System.IO.Directory.GetCurrentDirectory ().ToString () );
							}
							lr.loadFromPath ( t_path.Value, null );
						}
						if ( lr.getTopWindowDataType() == null )
							Debug.Log ( t_path.RawValue + " layout did not result in windowdata \n" + 
							           Utilities.UnityPaths.getResourcePathFrom(t_path.Value));
						curWDRef.setDerefWindowDataType( lr.getTopWindowDataType ( ) );
						if ( parent != null ) {
							parent.children.Add ( curWDRef );
						} else {
							windowDataType.Add ( curWDRef );
						}
						caResourcePool.deposit<TextAsset>(ref ta);
				}

				cuiWindowDataType useWDT = curWDRef;
				if ( useWDT == null )
					useWDT = parent;
				XmlNode n = null;
				for(int j=0;j<node.ChildNodes.Count;j++) {
					n = node.ChildNodes[j];
					if(n.Name=="wdt-attr") {
						curWDRef.attributes.Add ( cuiFactory.makeAttr ( n.Attributes["key"].Value, n.InnerText ) );
					}
					else if (n.Name=="wdt-replace") {
						string t_name_x;
						string t_name_attr_x;
						t_name_x = n.Attributes["window"].Value;
						t_name_attr_x = n.Attributes["attr"].Value;
						curWDRef.addReplaceAttribute ( new cuiAttribute_Replacement ( t_name_x, t_name_attr_x, n.InnerText ) );
					}
					else if (n.Name=="wdt-add") {
						string t_name_x;
						string t_name_child_x;
						dtText t_path_x = dtText.makeText(string.Empty,string.Empty);
						t_name_x = n.Attributes["window"].Value;

						string [] addWindowPaths = t_name_x.Split(new char[] {':'});

						t_name_child_x = n.Attributes["child"].Value;
						t_path_x.RawValue = n.InnerText;

						// The window attribute is a colon-separated path. Each segment is resolved
						// from the previous result. For example, "a:b" finds a nearest curWDRef,
						// then b nearest a.
						cuiWindowDataType newParentParent = cuiWindowDataType.getNearestWDT ( addWindowPaths[0], curWDRef );
						for ( int c = 1; c < addWindowPaths.Length; ++c )
							newParentParent = cuiWindowDataType.getNearestWDT ( addWindowPaths[c], newParentParent );
						
						// The added reference reuses the prefix of the enclosing wdt-ref.
						cuiWindowReferenceType curWDRef_x = new cuiWindowReferenceType(newParentParent, t_path_x.Value,t_name_child_x,t_prefix);
						if ( t_path_x.Value != string.Empty ) {
							cuiLayoutReader_XML lr_x  = new cuiLayoutReader_XML();
							TextAsset temp_texta = caResourcePool.withdraw<TextAsset>(t_path_x.Value,true,true);
							if ( temp_texta != null ) {
								lr_x.loadValue ( temp_texta.text, null );
							} else {
								Debug.Log ( string.Format ( "LayoutReader: could not find [{0}] path in Resources. Trying Filesystem.", t_path_x.Value ) );
								lr_x.loadFromPath ( t_path_x.Value, null );
							}
							curWDRef_x.setDerefWindowDataType ( lr_x.getTopWindowDataType ( ) );
							newParentParent.children.Add ( curWDRef_x );
							caResourcePool.deposit<TextAsset>(ref temp_texta);
						}
					}
					else {
						read(n,useWDT);
					}
				}
			}
		}

		/// <summary>
		/// Looks among parent's direct children first and returns the first match at the current
		/// depth. Only if none matches does it recurse, keeping the shallowest hit; on a tie the
		/// earlier child wins, since only a strictly smaller depth replaces it. On return, depth
		/// holds the match depth, or -1 if nothing matched. For example, called with depth 0, a
		/// grandchild match returns depth 1. parent must not be null.
		/// </summary>
		protected cuiWindowDataType findClosestChild ( string name, cuiWindowDataType parent, ref int depth ) {
			cuiWindowDataType firstFound = null;
			int firstDepth = -1;
			cuiWindowDataType t_wdt_child = null;
			
			for (int i = 0; i < parent.children.Count; ++i) {
				t_wdt_child = parent.children[i];
				if ( t_wdt_child.Name == name ) {
					firstFound = t_wdt_child;
					firstDepth = depth;
					break;
				}
			}
			
			if ( firstFound == null ) {
				t_wdt_child = null;
				for ( int i = 0; i < parent.children.Count; ++i ) {
					t_wdt_child = parent.children[i];
					int t_depth = depth + 1;
					cuiWindowDataType t_wdt = findClosestChild( name, t_wdt_child, ref t_depth );
					if ( t_wdt != null ) {
						if ( firstDepth == -1 ) {
							firstFound = t_wdt;
							firstDepth = t_depth;
						} else {
							if ( t_depth < firstDepth ) {
								firstFound = t_wdt;
								firstDepth = t_depth;
							} else {
								continue;
							}
						}
					}
				}
			}
			
			depth = firstDepth;
			return firstFound;
		}

		public static cuiStylerDataType readWDTStyler(XmlNode node, cuiWindowDataType parent) {
			if(node.Name == "wdt-styler") {
				cuiStylerDataType currentStyler = new cuiStylerDataType();
				if(parent==null) {
				} else {
					parent.stylers.Add ( currentStyler );
				}

				XmlAttribute attr = null;
				for(int j=0;j<node.Attributes.Count;j++) {
					attr = node.Attributes[j];
					switch(attr.Name) {
					case "type":
						currentStyler.type = attr.Value;
						break;
					case "name":
						currentStyler.name = attr.Value;
						break;
					}
				}
				
				XmlNode n = null;
				for(int j=0;j<node.ChildNodes.Count;j++) {
					n = node.ChildNodes[j];
					if(n.Name=="wdt-attr") {
						// The first attribute is used as the key whatever its name, unlike
						// wdt-attr under a wdt.
						currentStyler.attributes.Add ( cuiFactory.makeAttr ( n.Attributes[0].Value, n.InnerText ) );
					}
				}

				return currentStyler;
			}
			return null;
		}

		/// <summary>
		/// Prepends prefix to every name in the subtree. For example, "p_" and "btn" give "p_btn".
		/// </summary>
		private void applyNamePrefix(cuiWindowDataType wdt, string prefix) {
			wdt.Name = prefix + wdt.Name;

			cuiWindowDataType temp_child = null;
			for(int i = 0; i < wdt.children.Count; ++i) {
				temp_child = wdt.children[i];
				applyNamePrefix ( temp_child, prefix );
			}
		}
	}
}
