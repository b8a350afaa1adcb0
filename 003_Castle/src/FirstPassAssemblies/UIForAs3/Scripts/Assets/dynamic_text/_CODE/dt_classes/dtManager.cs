#define UNITY_5_5

using System;
using System.Security;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Castle.Utilities;

/*!
 * \addtogroup dynamic_text
 * @{
 * \defgroup dtManager
 * @{
 */

namespace Castle
{
    /// <summary>
    /// Handles holding the live instances of font and text objects. There are 2 instances, one being the GeneralSingleton. This is the only manager accessable to the public, the singleton used when newing a dtText object. the other is handled automatically by XXXX_dtComponent classes (like label/sprite/text mesh). Both types can link into Source (file based) managers (dtSourceManager) wherein the live objects reference the info in the file, (like color/layout/string text). 
    /// </summary>
    /*! \sa dtSourceManager*/
    public class dtManager
    {   
        /// <summary>
        /// Lazily created singleton returned by getDTManager. allManagers holds every constructed
        /// manager so AllManagersContainSourceManager can search them.
        /// </summary>
        protected    static dtManager manager                = null;
        protected    static List<dtManager> allManagers      = new List<dtManager>();
        protected    List<dtManager> linkedManagers          = new List<dtManager>();
        protected    Dictionary<string, dtFontInterface> fontDict = new  Dictionary<string, dtFontInterface>();
        protected    Dictionary<string, dtTextInterface> textDict = new  Dictionary<string, dtTextInterface>();
        protected    string name                             = "NullName";

        /// <summary>Default constructor. </summary>
        public dtManager()
        {
            // Registration in the static list keeps this instance reachable, so the finalizer does
            // not run while it is listed. destroy() is what removes it.
            if (!allManagers.Contains(this)) allManagers.Add(this);
        }

        /// <summary>Constructor optionally takes a name parameter mostly for debugging purposes. </summary>
        /// <param name="_name">The value to set the Name property to.</param>
        public dtManager(string _name)
        {           
            name = _name;
            if(!allManagers.Contains(this)) allManagers.Add(this);
        }
        
        /// <summary>Returns the GenericSingletonInstance of the Manager</summary>
        public static dtManager getDTManager()
        {
            if (manager == null)
            {
                // The field is assigned before autoload runs, so a call to getDTManager made
                // during autoload gets this instance and does not create a second one.
                manager = new dtManager();
                manager.name = "GeneralSingleton";
                dtAutoLoader.autoload();
            }
            return manager;
        }

        //Creates dtText objects on the manager from a user data file
        public static void LoadDTUserData(string path)
        {
            dtReader_CSharpXML reader = new dtReader_CSharpXML();
            // read() only runs when loadFromPath succeeded.
            if(reader.loadFromPath(path) && reader.read())
            {
                List<dtTextData> textData = reader.getTexts();
                foreach(dtTextData data in textData)
                {
                    // If the singleton already holds this uid, addText copies the new raw value
                    // into the existing instance instead of replacing it.
                    getDTManager().addText(dtText.makeText(data._uid,data._value));
                }

                Debug.Log("dt user data loaded from: "+path);
            }
            else
            {
                Debug.Log("no dt user data to load");
            }
        }

        public static void SaveDTUserData(string path)
        {
            // A null or empty path returns without writing anything.
            if (String.IsNullOrEmpty(path))
            {
                return;
            }

            string directory = System.IO.Path.GetDirectoryName(path);
            if (!Directory.Exists(directory) )
            {
                Directory.CreateDirectory(directory);
            }

            // Any exception from the writer or from reading the singleton's texts is caught here,
            // and the method returns without reporting it.
            try
            {
                dtWriter_CSharpXML writer = new dtWriter_CSharpXML();

                List<dtTextInterface> texts = new List<dtTextInterface>();
                // This reads the singleton field directly and saves only its own texts. Texts held
                // by linked source managers are not written.
                texts.AddRange(manager.textDict.Values);

                writer.addText(texts);
                writer.saveToPath( path );

            }
            catch (Exception )
            {
            }
        }

        public static string dtCheck(string uid)
        {
          // getTextValue already returns the uid for a missing text. This check also maps an
          // existing text whose value is empty to its uid, e.g. uid "title" with an empty value
          // returns "title".
          string result = getDTManager().getTextValue(uid);
                if (result == System.String.Empty) { result = uid; }
          return result;
        }

        /// <summary>Destructor removes this manager from the allManagers list.</summary>
        ~dtManager()
        {
            allManagers.Remove(this);
        }

        /// <summary>Destroys a manager removing it from the allManagers list, unlinking any linked managers and clearing references to itself.</summary>
        public void destroy()
        {
            allManagers.Remove(this);

            // unlinkManager removes entries from linkedManagers, so the loop iterates over a copy
            // to avoid modifying the list it enumerates.
            List<dtManager> linkArray = new List<dtManager>(linkedManagers);
            foreach(dtManager man in linkArray) { man.unlinkManager(this); }

            // setManager(null) on a dtText calls removeText on this manager, which mutates
            // textDict. A copy is iterated for that reason.
            List<dtTextInterface> textArray = new List<dtTextInterface>(textDict.Values);
            foreach(dtTextInterface text in textArray) { text.setManager(null); }

            List<dtFontInterface> fontArray = new List<dtFontInterface>(fontDict.Values);
            foreach(dtFontInterface font in fontArray) { font.setManager(null); }

            fontDict.Clear();
            textDict.Clear();
        }

        /// <summary>Links the 2 managers together. </summary>
        /// <param name="linkTo">The manager to link to.</param>
        public void linkManager(dtManager linkTo)
        {
            // Links are always kept symmetric. Each side lists the other once, and the Contains
            // checks stop duplicates on repeated calls.
            if (!linkTo.linkedManagers.Contains(this)) linkTo.linkedManagers.Add(this);
            if (!this.linkedManagers.Contains(linkTo)) this.linkedManagers.Add( linkTo); 
        }

        /// <summary>Unlinks 2 linked Managers</summary>
        /// <param name="unlink">The manager to unlink.</param>
        public void unlinkManager(dtManager unlink)
        {
            linkedManagers.Remove(unlink);
            unlink.linkedManagers.Remove(this);
        }

        /// <summary>Returns true if this manager is linked to: path</summary>
        /// <param name="pathToFile">The path of the the file you are looking to verify is linked to the manager.</param>
        public bool linksTo(string pathToFile)
        {
            foreach(dtManager man in linkedManagers)
            {
                if (man is dtSourceManager)
                {
                    dtSourceManager souman = (dtSourceManager)man;
                    if (souman.isSourcePath(pathToFile)) return true;
                }
            }
            return false;
        }

        /// <summary>returns a dtFontInterface by uid from this manager. </summary>
        /// <param name="uid">Lookup uid.</param>
        public dtFontInterface getFont(string uid)
        {
            // This manager's own fonts win. After that, linked managers are searched in link
            // order, and the first match is returned.
            if (hasFont(uid)) { return fontDict[uid]; }
            for (int i = 0; i < linkedManagers.Count; i++)
            {
                if (linkedManagers[i].hasFont(uid)) { return linkedManagers[i].getFont(uid); }
            }
            return null;
        }

        /// <summary>returns a dtText by uid from this manager. </summary>
        /// <param name="uid">Lookup uid.</param>
        /// <param name="createIfDNE">If true in the case of the uid not existing, this function will create and return a new dtText. Default is TRUE. </param>
        public dtTextInterface getText(string uid, bool createIfDNE = true)
        {
            // For the singleton, linked managers such as loaded source files are searched before
            // its own dictionary, so a source text overrides a singleton text with the same uid.
            // Any other manager checks its own dictionary first.
            if (this == dtManager.getDTManager())
            {
                for (int i = 0; i < manager.linkedManagers.Count; i++)
                {
                    if (manager.linkedManagers[i].hasText(uid)) { return manager.linkedManagers[i].getText(uid); }
                }
                if (textDict.ContainsKey(uid)) { return textDict[uid]; }
            }
            else
            {
                if (textDict.ContainsKey(uid)) { return textDict[uid]; }
                for (int i=0; i < linkedManagers.Count; i++)
                {
                    if (linkedManagers[i].hasText(uid)) { return linkedManagers[i].textDict[uid]; }
                }
            }

            // The new text registers itself in this manager. makeText replaces spaces in the uid
            // with '\0', so the stored key can differ from the uid that was looked up.
            if (createIfDNE) { return dtText.makeText(this, uid); }
            return null;
        }

        /// <summary>Alias for textDict.ContainsKey(uid). </summary>
        /// <param name="uid">Lookup uid.</param>
        public bool hasText(string uid)
        {
            return textDict.ContainsKey(uid);
        }

        /// <summary>Alias for fontDict.ContainsKey(uid). </summary>
        /// <param name="uid">Lookup uid.</param>
        public bool hasFont(string uid)
        {
            return fontDict.ContainsKey(uid);
        }

        /// <summary>returns true if dtText by uid exists in this manager and or linked manager. </summary>
        /// <param name="uid">Lookup uid.</param>
        public bool existsText(string uid)
        {
            // Only one level of links is searched, because hasText checks a linked manager's own
            // dictionary and not that manager's links.
            if (textDict.ContainsKey(uid)) { return true; }
            for (int i = 0; i < linkedManagers.Count; i++) { if (linkedManagers[i].hasText(uid)) { return true; } }
            return false;
        }

        /// <summary>returns true if dtFont by uid exists in this manager and or linked manager. </summary>
        /// <param name="uid">Lookup uid.</param>
        public bool existsFont(string uid)
        {
            if (fontDict.ContainsKey(uid)) { return true; }
            for (int i = 0; i < linkedManagers.Count; i++)
            { if (linkedManagers[i].hasFont(uid)) { return true; } }
            return false;
        }

        /// <summary>Returns the rendered value of the dtText by uid, or the uid itself if no such text exists. </summary>
        /// <param name="uid">Lookup uid.</param>
        public string getTextValue(string uid)
        {
            // Passing false means a lookup miss never creates a text.
            dtTextInterface t = getText(uid, false);
            if (t != null) {return t.Value; }
            return uid;
        }

        /// <summary>Returns the instances of all the dtText objects of this manager</summary>
        public List<dtTextInterface> getTexts()
        {
            List<dtTextInterface> texts = new List<dtTextInterface>();
            texts.AddRange(textDict.Values);// New Copy

            return texts;
        }

        /// <summary>Returns the instances of all the dtFont objects of this manager. </summary>
        public List<dtFontInterface> getFonts()
        {
            List<dtFontInterface> fonts = new List<dtFontInterface>();
            fonts.AddRange(fontDict.Values);// New Copy
            return fonts;
        }

        /// <summary>Returns the instances of all the dtText objects of this managers and all linked managers. </summary>
        public List<dtTextInterface> getAllText()
        {
            List<dtTextInterface> texts = new List<dtTextInterface>();
            texts.AddRange(textDict.Values);

            for (int i = 0; i < linkedManagers.Count; i++)
            {
                texts.AddRange(linkedManagers[i].textDict.Values);
            }
            return texts;
        }

        /// <summary>Returns the instances of all the dtFont objects of this manager and all linked managers. </summary>
        public List<dtFontInterface> getAllFont()
        {
            List<dtFontInterface> fonts = new List<dtFontInterface>();
            fonts.AddRange(fontDict.Values);

            for (int i = 0; i < linkedManagers.Count; i++)
            {fonts.AddRange(linkedManagers[i].fontDict.Values);}
            return fonts;
        }

        /// <summary>Adds an instance of dtFont to this manager. </summary>
        /// <param name="font">A font instance, either dtFontAlias or dtFont.</param>
        public void addFont(dtFontInterface font)
        {
            // Fonts with an empty uid are not stored. A font with an existing uid replaces the
            // earlier entry.
            if ( font.getUID() != System.String.Empty) { fontDict[font.getUID()] = font; }
        }

        /// <summary>Adds an instance of dtText to this manager, replacing the old value if uid matches. </summary>
        /// <param name="text">A text instance.</param>
        public void addText(dtTextInterface text)
        {
            // Texts with an empty uid are never stored.
            if (text.getUID() != System.String.Empty) 
            {
                // The manager check stops a loop. dtText.setManager calls back into addText after
                // setting its manager to this.
                if(!textDict.ContainsKey(text.getUID()))
                {
                    // only set if we are not already managed by this manager
                    if( text.Manager != this )
                    {
                        text.setManager(this);
                    }
                    textDict[text.getUID()] = text; 
                }
                else
                {
                    // For a uid that already exists, the stored instance keeps its identity and
                    // only takes the new raw value. For a dtText that reinterprets it and raises
                    // OnValueChange. The passed object is not stored.
                    textDict[text.getUID()].RawValue = text.RawValue;
                }
            }
        }

        /// <summary>Removes a managed font instance. </summary>
        /// <param name="font">A font instance the is to be removed.</param>
        public void removeFont(dtFontInterface font) { fontDict.Remove(font.getUID()); }

        /// <summary>Removes a managed text instance. </summary>
        /// <param name="text">A text instance the is to be removed.</param>
        public void removeText(dtTextInterface text)
        {
            // The manager reference is cleared only when this manager owns the text. The
            // dictionary entry under the uid is removed either way.
            if (text.Manager == this) { text.setManager(null); }
            if (text.getUID() != System.String.Empty) { textDict.Remove(text.getUID()); }
        }

        /// <summary>Changes the uid of a font ensuring it is safely re-positioning in the managers dictionary. </summary>
        /// <param name="font">A font instance to change the uid of.</param>
        /// <param name="newUID">The new uid to set.</param>
        public void changeFontUID(dtFontInterface font, string newUID) 
        {
            // The rename is skipped when newUID already exists here or in a linked manager. The
            // font must be a dtFont for the cast to succeed.
            if (getFont(newUID) == null)
            {
                removeFont(font);
                ((dtFont)font).setUID(newUID);
                addFont(font);
            }
        }

        /// <summary>Changes the uid of a text safely ensuring it properly re-valued in the manager it currently resides in. </summary>
        /// <param name="text">A text instance to change the uid of.</param>
        /// <param name="newUID">The new uid to set.</param>
        public static void changeTextUID(dtTextInterface text, string newUID) 
        {
            dtManager manager = text.Manager;
            if (manager == null) { return; }

            // Only this manager's own dictionary is checked for a collision. If the uid is taken,
            // the text keeps its old uid.
            if (!manager.hasText(newUID))
            {
                // The dictionary is keyed by uid, so the entry is removed under the old uid before
                // setUID and re-added under the new one.
                manager.removeText(text);
                ((dtText)text).setUID(newUID);
                manager.addText(text);
            }
        }

        /*!
         *  \memberof dtSourceManager
         */
        /// <summary>Creates a new dtSourceManager with a dtReader_CSharpXML instance made from the resource file. If the source file was already loaded, its source manager is reloaded instead. </summary>
        /// <param name="path">Resource path to a .txt containing xml content.</param>
        public static bool loadSourceFromResource(string path)
        {
            // The existence check searches every registered manager, but the reload branch below
            // searches only the singleton's links. A matching source manager that is not linked to
            // the singleton makes this return false.
            if (!AllManagersContainSourceManager(path))
            {
                dtReaderInterface reader = new dtReader_CSharpXML();
                bool result = reader.loadFromResource(path);
                if (result)
                {
                    // The new source manager stays reachable through allManagers and through its
                    // two-way link with the singleton.
                    new dtSourceManager(reader).linkManager( dtManager.getDTManager() );
                    return true;
                } 
                else 
                {
                    return false;
                }
            }
            else
            {
                // Reloading keeps the existing source manager and its links instead of creating a
                // second one for the same path.
                dtManager manager = null;
                for (int i = 0; i < dtManager.manager.linkedManagers.Count; i++)
                {
                    manager = dtManager.manager.linkedManagers[i];
                    if (manager is dtSourceManager && ((dtSourceManager)manager).isSourcePath(path))
                    {
                        ((dtSourceManager)manager).Reload();
                        return true;
                    }
                }
            }
            return false;
        }

        /*!
         *  \memberof dtSourceManager
         */
        /// <summary>Creates a new dtSourceManager with a dtReader_CSharpXML instance made from external source file. </summary>
        /// <param name="path">Path to a .txt containing xml content.</param>
        public static bool loadSourceFromPath(string path)
        {
            if (!AllManagersContainSourceManager(path))
            {
                dtReaderInterface reader = new dtReader_CSharpXML();
                bool result = reader.loadFromPath(path);
                if (result) 
                {
                    new dtSourceManager(reader).linkManager( dtManager.getDTManager() );
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                dtManager manager = null;
                for (int i = 0; i < dtManager.manager.linkedManagers.Count; i++)
                {
                    manager = dtManager.manager.linkedManagers[i];
                    if (manager is dtSourceManager && ((dtSourceManager)manager).isSourcePath(path))
                    {
                        ((dtSourceManager)manager).Reload();
                        return true;
                    }
                }
            }
            return false;
        }

        /*!
         *  \memberof dtSourceManager
         */
        /// <summary>Creates a new dtSourceManager with a dtReader_CSharpXML instance made from a string value literal. </summary>
        /// <param name="text">Xml in the form of a string.</param>
        public static bool loadSourceFromValue(string text)
        {
            dtReaderInterface reader = new dtReader_CSharpXML();
            // The result of loadValue is not checked, and no duplicate check is made, so every
            // call adds another linked source manager and returns true.
            reader.loadValue(text);
            new dtSourceManager(reader).linkManager( dtManager.getDTManager() );
            return true;
        }

        /*!
         *  \memberof dtManager
         */
        /// <summary>Clears all fonts and texts from this manager and the singleton's linked managers. </summary>
        public void clearAll()
        {
            clearText();
            clearFont();
        }

        /*!
         *  \memberof dtManager
         */
        /// <summary>Clears all texts from this manager and the singleton's linked managers. </summary>
        public void clearText()
        {
            clearThisText();
            // This clears the singleton's linked managers whichever instance it is called on.
            // Those texts keep their manager reference because only the dictionaries are cleared.
            for (int i = 0; i < manager.linkedManagers.Count; i++) { manager.linkedManagers[i].textDict.Clear(); }
        }

        /*!
         *  \memberof dtManager
         */
        /// <summary>Clears all texts from this manager. </summary>
        public void clearThisText()
        {
            // Keys are copied first because setManager(null) removes each text from textDict
            // during the loop.
            string[] keys = (from x in textDict.Keys select (string)x.ToString()).ToArray();
            for (int i = 0; i < keys.Length; i++) { textDict[keys[i]].setManager(null); }
            textDict.Clear();
        }

        /*!
         *  \memberof dtManager
         */
        /// <summary>Clears all fonts from this manager and the singleton's linked managers. </summary>
        public void clearFont()
        {
            clearThisFont();
            for (int i = 0; i < manager.linkedManagers.Count; i++) { manager.linkedManagers[i].fontDict.Clear(); }
        }

        /*!
         *  \memberof dtManager
         */
        /// <summary>Clears all fonts from this manager. </summary>
        public void clearThisFont()
        {
            string[] keys = (from x in fontDict.Keys select (string)x.ToString()).ToArray();
            // removeFont only drops the dictionary entry. Unlike clearThisText, the font's manager
            // reference is left as it was.
            for (int i = 0; i < keys.Length; i++) { this.removeFont(fontDict[keys[i]]); }
            fontDict.Clear();
        }

        /// <summary>Returns a string of the uids of all dtText objects this manager is holding. </summary>
        public string getAllUID()
        {
            string result = System.String.Empty;
            // Each uid is followed by a newline, e.g. "a\nb\n". The result is empty when there are
            // no texts.
            foreach (dtTextInterface t in textDict.Values) { result = result + t.getUID() + "\n"; }
            return result;
        }

        /// <summary>Returns a list of serializable values to reconstruct all text objects. </summary>
        public List<dtTextData> getTextData()
        {
            List<dtTextData> result = new List<dtTextData>();
            // Every stored text must be a dtText for this cast to succeed.
            foreach (dtTextInterface t in textDict.Values) { result.Add(((dtText)t).getTextData()); }
            return result;
        }

        /// <summary>Returns a list of serializable values to reconstruct all text objects of all linked managers. </summary>
        public List<dtTextData> getAllTextData()
        {
            List<dtTextData> resultList = getTextData();
            List<dtTextInterface> textList = null;
            for (int i = 0; i < linkedManagers.Count; i++)
            {
                textList = new List<dtTextInterface>(linkedManagers[i].textDict.Values);
                for (int j = 0; j < textList.Count; j++) {resultList.Add(((dtText)textList[j]).getTextData());}
            }
            return resultList;
        }

        /// <summary>Returns a list of serializable values to reconstruct all font objects. </summary>
        public List<dtFontData> getFontData()
        {
            List<dtFontData> result = new List<dtFontData>();
            foreach (dtFontInterface font in fontDict.Values)
            {
                // Only dtFont instances are collected here. Aliases are gathered by
                // getFontAliasData.
                if (font is dtFont) { result.Add(((dtFont)font).getFontData()); }
            }
            return result;
        }

        /// <summary>Returns a list of serializable values to reconstruct all font objects in all linked managers. </summary>
        public List<dtFontData> getAllFontData()
        {
            List<dtFontData> result = getFontData();
            foreach (dtManager manager in linkedManagers)
            {
                foreach (dtFontInterface font in manager.fontDict.Values)
    {
                    if (font is dtFont) { result.Add(((dtFont)font).getFontData()); }
                }
            }
            return result;
        }

        /// <summary>Returns a list of serializable values to reconstruct all fontAlias objects. </summary>
        public List<dtFontAliasData> getFontAliasData()
        {
            List<dtFontAliasData> result = new List<dtFontAliasData>();
            foreach (dtFontInterface font in fontDict.Values)
                {if (font is dtFontAlias) { result.Add(((dtFontAlias)font).getFontAliasData()); }}
            return result;
        }

        /// <summary>Returns a list of serializable list of values to reconstruct all fontAlias in all linked managers. </summary>
        public List<dtFontAliasData> getAllFontAliasData()
        {
            List<dtFontAliasData> result = getFontAliasData();
            foreach (dtManager manager in linkedManagers)
            {
                foreach (dtFontInterface font in manager.fontDict.Values)
                {
                    if (font is dtFontAlias) { result.Add(((dtFontAlias)font).getFontAliasData()); }
                }
            }
            return result;
        }

        /// <summary>Returns a list of all the dtManagers in the Application. </summary>
        public static List<dtManager> AllManagers { get { return allManagers; } }

        /// <summary>Returns a bool indicating if there is currently a manager with SourcePath. </summary>
        /// <param name="path">Path to match to SourcePath.</param>
        public static bool AllManagersContainSourceManager(string path)
        {
            // Every registered manager is searched, including managers not linked to the
            // singleton.
            foreach (dtManager manager in AllManagers)
            {
                if( manager is dtSourceManager )
                {
                    if ( ((dtSourceManager)manager).isSourcePath(path) )
                    {
                        return true;
                    }
                }

            }
            return false;
        }

        public virtual string Name { get { return name; } }
    }
    /*! @} */
}

/*! @} */
