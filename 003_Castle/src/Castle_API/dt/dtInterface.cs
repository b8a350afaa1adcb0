using UnityEngine;
using System.Xml.Serialization;

using System.Collections.Generic;
using System.IO;
using Castle;

namespace Castle {
public interface dtWriterInterface {

    /**
     * Appends passed in text
     */
    void addText( List<dtTextInterface> texts );

    /**
     * Appends passed in font elements
     */
    void addFont( List<dtFont> fonts );

    /**
     * Appends passed in font alias elements
     */
    void addFontAlias( List<dtFontAlias> fontAlia );


    void addText( List<dtTextData> texts );

    /**
     * Appends passed in font elements
     */
    void addFont( List<dtFontData> fonts );

    /**
     * Appends passed in font alias elements
     */
    void addFontAlias( List<dtFontAliasData> fontAlia );
}


public interface dtReaderInterface {

    /**
     * Loads, but does not interpret, data from a text file.
     */
    bool 						loadFromResource(string filename);

    /**
     * Loads, but does not interpret, data from a text file.
     */
    bool 						loadFromPath(string path);

    /**
     * Loads, but does not interpret, data from a native string.
     */
    bool 						loadValue( string xmlString );

    /**
     * Clear all cached data.
     */
    void 						refresh();

    /**
     * Interprets pre-loaded data.
     */
    bool 						read();

    /**
     * Returns xml path.
     */
    string 						Path { get; }

    /**
     * Returns all the fonts defined in the source file.
     */
    List<dtFontData>			getFonts();

    /**
    * Returns all the alias fonts defined in the source file.
    */
    List<dtFontAliasData>		getFontAliases();

    /**
     * Returns all the texts defined in the source file.
     */
    List<dtTextData> 			getTexts();
}


/**
 * Simple structure for passing font attributes around.
 */
public struct dtFontData {
    public string _uid;
    public string _file;
    public float _size;
    public string _color;
    public string _vAlign;
    public string _hAlign;
    public string _style;
};

/**
 * Simple structure for passing font alias attributes around.
 */
public struct dtFontAliasData {
    public string _uid;
    public string _aliasedFont;
};

/**
 * Simple structure for passing text element data around.
 */
public struct dtTextData {
    public string _uid;
    public string _value;
};



public interface dtAliasable {

    // overloaded for alias type classes to return false if the reference is invalid
    // and true if the reference is good
    bool isValid();
}

public interface dtFontInterface : dtAliasable {

    event FontDelegate 		OnAttributeChange;

    // accessor methods
    string 					getFontPath();
    float 					getSize();
    string 					getFontColor();
    string 					getUID();
    string 					getStyle();
    string 					getVertAlign();
    string 					getHorAlign();

    // setters and getters
    string 					FontPath{ get; set; }
    float 					FontSize{ get; set; }
    string 					FontColor{ get; set; }
    string 					FontStyle{ get; set; }
    string 					FontVertAlign{ get; set; }
    string 					FontHorAlign{ get; set; }
    dtManager 				Manager{ get; }
    void 					setManager( dtManager mgr );

    GUIStyle 				UnityStyle { get; }

    bool 					isLocal(); // extended from localizable
};



public interface dtTextInterface : dtAliasable {

    event Defines.SetStringDelegate OnValueChange;

    /// deprecateded, superceded by str setter
    void 					fileEvent( cmEvent.EventPriority prio = cmEvent.EventPriority.VERBOSE );

    /// poorly conceived interface deprecated for the property version of this which uses PropertyValue (which contains attributes)
    void 					addOnValueChangeDelegate( Defines.SetStringDelegate func );

    // accessor
    string 					getUID();
    dtTextData 				getTextData();

    bool 					isLocal(); // extended from localizable

    /**
     *  The raw value in the file which may contain references to other text tags in the data model
     */
    string					RawValue { get; set; }

    /**
     * A string with resolved references if that applies.
     */
    string 					Value { get; }

    string 					DomValue { get; } // deprecate

    TextDOM 				Dom { get; }

    // setters
    dtManager 				Manager { get; }

    bool 					AllowReferences { get; set; }

    void 					setManager( dtManager mgr );
};

}
