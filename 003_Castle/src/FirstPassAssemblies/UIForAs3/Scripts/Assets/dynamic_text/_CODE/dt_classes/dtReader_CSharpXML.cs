/*
 * Reads a dynamic-text XML document into three lists: text entries, fonts and font aliases. A
 * document must be loaded first by one of the load methods, which set xmlDoc and record how it was
 * loaded. read then walks every castle_dynamictext element and dispatches each child to a parse
 * method, which appends one entry per child that has a uid. refresh clears the lists and reloads
 * from the recorded source, so read must be called again afterwards to refill them.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Castle;
using Castle.Utilities;

/*!
 * \addtogroup dynamic_text
 * @{
 */

namespace Castle
{
    public class dtReader_CSharpXML : dtReaderInterface
    {
        /// <summary>
        /// Records the source of the last load, so that refresh knows how to repeat it.
        /// </summary>
        protected enum LoadType { RESOURCE, PATH, VALUE }

        protected String filePath = String.Empty;
        protected LoadType loadType;
        /// <summary>
        /// These lists are appended to on each read, so calling read twice without clearing them
        /// adds each entry twice.
        /// </summary>
        protected List<dtFontData> fontDataList = new List<dtFontData>();
        protected List<dtFontAliasData> fontAliasDataList = new List<dtFontAliasData>();
        protected List<dtTextData> textDataList = new List<dtTextData>();

        /// <summary>
        /// Set by every load method and consumed by read; read relies on a load method having run
        /// first.
        /// </summary>
        private XmlDocument xmlDoc;

        public dtReader_CSharpXML()
        {}

        public String Path{ get{ return filePath; } }

        /// <summary>
        /// The interface load always goes through the resource route.
        /// </summary>
        public bool load( String filename )
        {
            return loadFromResource(filename);
        }

        /// <summary>Loads Xml from resource. </summary>
        public bool loadFromResource( String filename )
        {
            // Type and path are recorded before any I/O, so a failed load still leaves refresh
            // pointed at this resource.
            loadType = LoadType.RESOURCE;
            filePath = filename;

            String xmlString = String.Empty;
            TextAsset xmlAsset = null;
            // In edit mode the file is read straight from disk via its full path, and filePath
            // keeps that full path.
            if (!Application.isPlaying) // resource pool wont work outside of play mode
            {
                filePath = UnityPaths.makeFullPathFromResource( filePath );
                StreamReader sr = new StreamReader( filePath );
                xmlString = sr.ReadToEnd();
            }
            else
            {
                // In play mode the name is converted to a resource path and fetched from the pool,
                // and filePath keeps the unconverted name.
                filename = UnityPaths.getResourcePathFrom(filename);
                xmlAsset = caResourcePool.withdraw<TextAsset>(filename, true, true);
                if (xmlAsset != null) { xmlString = xmlAsset.text; }
                else
                {
                    Debug.LogError("dtReader_CSharpXML.LoadFromResource Error in File: " + filename);
                    return false;
                }
            }

            caResourcePool.deposit<TextAsset>(ref xmlAsset);

            //Parse Xml Document from string
            try
            {
                xmlDoc = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched while parsing.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xmlString);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("dtReader_CSharpXML.LoadFromResource Error in File:" + filename + "\n Error:" + e.Message);
                return false;
            }
        }

        /// <summary>Loads Xml from path relative to Application.dataPath. </summary>
        public bool loadFromPath( String path )
        {
            try
            {
                // Relative paths are tried against Application.dataPath: for example,
                // "Text/en.xml" becomes dataPath + "/Text/en.xml" when only that combined file
                // exists.
                if (!File.Exists(path) && File.Exists(System.IO.Path.Combine(Application.dataPath,path)))
                {
                    path = System.IO.Path.Combine(Application.dataPath, path);
                }
                else if (File.Exists(Application.dataPath + path))
                {
                    path = Application.dataPath + path;
                }

                loadType = LoadType.PATH;
                filePath = path;
                xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(path);
                return true;
            
            }catch(Exception e)
            {
                // A failure is logged as a warning and returns false, leaving loadType and
                // filePath unchanged if the exception came before they were set.
                Debug.Log("Warning: Failed loadFromPath() [" + path + "] - " + e.Message);
                return false;
            }
        }

        /// <summary>Loads Xml from string. </summary>
        public bool loadValue( String xmlString )
        {
            // filePath is not updated here, and refresh handles only PATH and RESOURCE, so a
            // document loaded from a string is never reloaded.
            loadType = LoadType.VALUE;

            //Parse Xml Document from string
            xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xmlString);
            return true;
        }

        /// <summary>Reloads xml from source, and from configured load method. </summary>
        public void refresh()
        {
            // Only the text and font lists are cleared here. The reload replaces xmlDoc but does
            // not parse it.
            textDataList.Clear();
            fontDataList.Clear();
            if (loadType == LoadType.PATH) { loadFromPath(filePath); }
            else if (loadType == LoadType.RESOURCE) { loadFromResource(filePath); }
        }

        /// <summary>Executed after a load method. Parses xml for data. </summary>
        public bool read()
        {
            try
            {
                // Matches castle_dynamictext elements at any depth, and reads each match.
                XmlNodeList typeElements = xmlDoc.GetElementsByTagName("castle_dynamictext");

                XmlNode element = null;
                XmlNode subelement = null;
                
                for (int i = 0; i < typeElements.Count; i++)
                {
                    element = typeElements[i];
                    for (int j = 0; j < element.ChildNodes.Count; j++)
                    {
                        subelement = element.ChildNodes[j];
                        // Children are matched by exact element name, and any other names are
                        // ignored.
                        if (subelement.Name == "text") { parseText(subelement); }
                        if (subelement.Name == "font") { parseFont(subelement); }
                        if (subelement.Name == "fontalias") { parseFontAlias(subelement); }
                    }
                }
                return true;
            }
            catch (Exception e) 
            {
                // An exception stops parsing, but entries added before it stay in the lists.
                Debug.LogError("dtReader_CSharpXML cannot read file: "+filePath+" - "+e.Message);
                return false;
            }
        }

        //Parsing functions----------------------------------------------
        private void parseText(XmlNode node)
        {
            dtTextData data;
            data = new dtTextData();

            XmlNode subelement = null;
            for (int i=0; i<node.ChildNodes.Count; i++)
            {
                subelement = node.ChildNodes[i];
                switch (subelement.Name)
                {
                    case "uid"   : data._uid   = subelement.InnerText; break;
                    // InnerXml keeps any markup inside the value element as text, unlike
                    // InnerText.
                    case "value" : data._value = subelement.InnerXml; break;
                }
            }
            // An entry is kept only when its uid differs from String.Empty. Entries with duplicate
            // uids are all added.
            if (data._uid != String.Empty) { textDataList.Add(data); }
        }

        private void parseFont(XmlNode node)
        {
            dtFontData data;
            data = new dtFontData();

            XmlNode subelement = null;
            for (int i=0; i<node.ChildNodes.Count; i++)
            {
                subelement = node.ChildNodes[i];
                switch (subelement.Name)
                {
                    case "uid":data._uid = subelement.InnerText;break;
                    case "file":data._file = subelement.InnerText;break;
                    // int.Parse throws on non-numeric or out-of-range text. That exception is
                    // caught in read, which then returns false.
                    case "size": data._size = int.Parse(subelement.InnerText); break;
                    // Color, style and alignment values are lowercased, so "Left" and "left" are
                    // stored the same way.
                    case "color": data._color = subelement.InnerText.ToLower(); break;
                    case "style": data._style = subelement.InnerText.ToLower(); break;
                    case "h-align": data._hAlign = subelement.InnerText.ToLower(); break;
                    case "v-align": data._vAlign = subelement.InnerText.ToLower(); break;
                }
            }
            if (data._uid != String.Empty) { fontDataList.Add(data); }
        }

        private void parseFontAlias(XmlNode node)
        {
            dtFontAliasData data;
            data = new dtFontAliasData();

            XmlNode subelement = null;
            for (int i=0; i<node.ChildNodes.Count; i++)
            {
                subelement = node.ChildNodes[i];
                switch (subelement.Name)
                {
                    case "uid":data._uid = subelement.InnerText;break;
                    case "alias":data._aliasedFont = subelement.InnerText;break;
                }
            }
            // Aliases are kept by the same uid rule and store only the name of the font they point
            // to.
            if (data._uid != String.Empty) { fontAliasDataList.Add(data); }
        }

        /// <summary>Returns a Serializable List of dtFontData. </summary>
        public List<dtFontData> getFonts() { return fontDataList; }

        /// <summary>Returns a Serializable List of dtFontAliasData objects. </summary>
        public List<dtFontAliasData> getFontAliases() { return fontAliasDataList; }

        /// <summary>Returns a Serializable List of dtText objects. </summary>
        public List<dtTextData> getTexts() { return textDataList;}
    }
} //end castle::dynamictext
/*! @} */
