using System;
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
    /// <summary>
    /// Extends dtManager, This class readers from a xml file (from one of the dtReaders). The instances of data contained there in are the 'Source'. These instances are not usable in the public interface. However, the live instances of dtText created by managers that link into source managers, refer to an instance of the source. 
    /// </summary>
    public class dtSourceManager : dtManager
    {
        protected dtReaderInterface dtReader;

        /// <summary>Default constructor. </summary>
        public dtSourceManager()
        {
        }

        /// <summary>Constructor taking a dtReaderInterface parameter. </summary>
        /// <param name="_dtReader">The reader to reader information from.</param>
        public dtSourceManager(dtReaderInterface _dtReader)
        {
            readSourceFile(_dtReader);
        }

        /// <summary>Constructor taking a string resource path parameter. </summary>
        /// <param name="resourcePath">The path to the asset.</param>
        public dtSourceManager(String resourcePath)
        {
            dtReader_CSharpXML _dtReader = new dtReader_CSharpXML();
            _dtReader.load(resourcePath);
            readSourceFile(_dtReader);
            this.name = _dtReader.Path;
        }

        /// <summary>Function is executed after construction. Pumps the resulting dtReader into this manager, making instances of dt live objects with supplied data. </summary>
        /// <param name="_dtReader">The reader to reader information from.</param>
        public void readSourceFile(dtReaderInterface _dtReader)
        {
            name = _dtReader.Path;
            _dtReader.read();

            List<dtFontData> fonts = _dtReader.getFonts();
            List<dtFontAliasData> fontAliases = _dtReader.getFontAliases();
            List<dtTextData> texts = _dtReader.getTexts();

            foreach (dtFontData data in fonts)
            {
                dtFactory.makeFont(this, data);
            }
            foreach (dtFontAliasData data in fontAliases)
            {
                dtFactory.makeFontAlias(this, data);
            }
            foreach (dtTextData data in texts)
            {
                dtFactory.makeText(this, data);
            }

            dtReader = _dtReader;
        }

        /// <summary>Returns true if the dtReader is associated with the supplied path</summary>
        /// <param name="path">The path to the asset.</param>
        public bool isSourcePath(string path)
        {
            return dtReader.Path == UnityPaths.makeFullPathFromResource(path) || UnityPaths.getResourcePathFrom(path) == UnityPaths.getResourcePathFrom(dtReader.Path);
        }

        /// <summary>Saves an Xml serializable list of the contents of this manager to the path that source manager was initialized with. </summary>
        public void Save()
        {
            try
            {
                dtWriter_CSharpXML writer = new dtWriter_CSharpXML();
                writer.addText(this.getTextData());
                writer.addFontAlias(this.getFontAliasData());
                writer.addFont(this.getFontData());
                writer.saveToPath(dtReader.Path);
            }
            catch(System.Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>Clears this manager of all instances, then makes new ones by reading the file agian. </summary>
        public void Reload()
        {
            dtReader.refresh();
            this.clearThisText();
            this.clearThisFont();
            this.readSourceFile(dtReader);
        }


        public dtReaderInterface DtReader{ get{return dtReader;} }
    }
}
/*! @} */
