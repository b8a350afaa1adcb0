using System;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;
using System.Globalization;
using Castle.Units;
using Castle;

namespace Castle {
/// <summary>
/// cui factory is used to make new windows, by default it can create most basic windows
/// bases on the data dictionary passed in. New windows can be registered with makeDict in order
/// to extend the tool set.  
/// </summary>
public class cuiFactory {
    //A factory for cuiWindows
    protected static cuiFactory factory = null;

    ///what char can separate the properties
    private static char[] delimiterChars = { ',', '\t' };

    public IList<KeyValuePair<string, cuiFactory.MakeStylerType>> StylerList {
        get {
            List<KeyValuePair<string, cuiFactory.MakeStylerType>> dictList = new List<KeyValuePair<string, cuiFactory.MakeStylerType>>();
            foreach (KeyValuePair<string, cuiFactory.MakeStylerType> pair in makeStylerDict) {
                dictList.Add(pair);
            }
            return dictList;
        }
    }

    public IList<KeyValuePair<string, cuiFactory.MakeWindowType>> WindowList {
        get {
            List<KeyValuePair<string, cuiFactory.MakeWindowType>> dictList = new List<KeyValuePair<string, cuiFactory.MakeWindowType>>();
            foreach (KeyValuePair<string, cuiFactory.MakeWindowType> pair in makeDict) {
                dictList.Add(pair);
            }
            return dictList;
        }
    }
    
    //defines the type of function that will be called to create a new window
    public delegate cuiWindow MakeWindowType(string name = "", List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null);
    //Dictionary that allows registration of inheritted classes. Must be a function of form MakeWindowType
    protected Dictionary<string, MakeWindowType> makeDict = new Dictionary<string, MakeWindowType>();

    //defines the type of function that will be used to create a new styler
    public delegate cuiStyler MakeStylerType(List<cuiAttributePair> attributes = null, cuiWindow parent = null);
    //Dictionary to register stylers
    protected Dictionary<string, MakeStylerType> makeStylerDict = new Dictionary<string, MakeStylerType>();
    
    protected cuiFactory() {
        //Make dictionary for window type
        makeDict["cuiWindow"] = new MakeWindowType(makeCuiWindow);
        makeDict["cuiMovieTexturedWindow"] = new MakeWindowType(makeCuiMovieTexturedWindow);
        makeDict["cuiImageSequenceWindow"] = new MakeWindowType(makeCuiImageSequenceWindow);
        makeDict["cuiRadioButtonGroupLegacy"] = new MakeWindowType(makeCuiRadioButtonGroupLegacy);
        makeDict["cuiRadioButtonGroup"] = new MakeWindowType(makeCuiRadioButtonGroup);
        makeDict["cuiButton"] = new MakeWindowType(makeCuiButton);
        makeDict["cuiRadioButton"] = new MakeWindowType(makeCuiRadioButton);
        makeDict["cuiLabel"] = new MakeWindowType(makeCuiLabel);
        makeDict["cuiTextArea"] = new MakeWindowType(makeCuiTextArea);
        makeDict["cuiTextField"] = new MakeWindowType(makeCuiTextField);
        makeDict["cuiGraphicControl"] = new MakeWindowType(makeCuiGraphicControl);
        makeDict["cuiTexturedWindow"] = new MakeWindowType(makeCuiTexturedWindow);
        makeDict["cuiColorWindow"] = new MakeWindowType(makeCuiColorWindow);
        makeDict["cuiGameObjectWindow"] = new MakeWindowType(makeCuiGameObjectWindow);
        makeDict["cuiScrollingWindow"] = new MakeWindowType(makeCuiScrollingWindow);
        makeDict["cuiCameraWindow"] = new MakeWindowType(makeCuiCameraWindow);
        makeDict["cuiPopupButton"] = new MakeWindowType(makeCuiPopupButton);
        makeDict["cuiModalWindow"] = new MakeWindowType(makeCuiModalWindow);
        makeDict["cuiAnimatedGameObjectWindow"] = new MakeWindowType(makeCuiAnimatedGameObjectWindow);
        makeDict["cuiAnimatedPerspectiveGameObjectWindow"] = new MakeWindowType(makeCuiAnimatedPerspectiveGameObjectWindow);
        makeDict["cuiDraggableWindow"] = new MakeWindowType(makeCuiDraggableWindow);
        makeDict["cuiSnappableDraggableWindow"] = new MakeWindowType(makeCuiSnappableDraggableWindow);
        makeDict["cuiWindowReference"] = new MakeWindowType(makeCuiWindowReference);

//Make dictionary for Styler Type
        makeStylerDict["cuiStylerAnchor"] = new MakeStylerType(makeStylerAnchor);
        makeStylerDict["cuiStylerAnchorTo"] = new MakeStylerType(makeStylerAnchorTo);
        makeStylerDict["cuiStylerAnimation"] = new MakeStylerType(makeStylerAnimation);
        makeStylerDict["cuiStylerSimpleTextSize"] = new MakeStylerType(makeStylerSimpleTextSize);
        makeStylerDict["cuiStylerRelativeTo"] = new MakeStylerType(makeStylerRelativeTo);
        makeStylerDict["cuiStylerScreenRelative"] = new MakeStylerType(makeStylerScreenRelative);
        makeStylerDict["cuiStylerTextWidthSize"] = new MakeStylerType(makeStylerTextWidthSize);
        makeStylerDict["cuiStylerAnchorVector3"] = new MakeStylerType(makeStylerAnchorVector3);
        makeStylerDict["cuiStylerAnchorToGameObject"] = new MakeStylerType(makeStylerAnchorToGameObject);
        makeStylerDict["cuiStylerFontFitToSize"] = new MakeStylerType(makeStylerFontFitToSize);
    }
    
    /// <summary>
    /// get the global cui factory used to make windows and stylers
    /// </summary>
    /// <returns>the factory</returns>
    public static cuiFactory getFactory() {
        //Only creates a factory if there was not one already.
        if (factory == null) {
            factory = new cuiFactory();
        }
        return factory;
    }
    
    /// <summary>
    /// Registers all the non-menu derrived classes found in the assemblies loaded during the dynamic application execution.
    /// Due to the use of a factory functions need to be added to the dictionaries in each class in order to be able to properly create and set their
    /// data. Exhaustive manual definitions for all the base classes (cuiWindow, and all its derivatives) are included in this file.
    /// </summary>
    static bool runDetected = false;
    public static void detectMakeTypeFunction() {
        if (!runDetected) {
            List<Type> list = Castle.Serialization.SerializationInfo.InheritableClassesFrom(typeof(cuiWindow));
            for (int i = 0; i < list.Count; i++) {
                Type type = list[i];
                try {
                    MethodInfo method = type.GetMethod("registerFactoryMethod");
                    
                    if (method != null) {
                        type.InvokeMember("registerFactoryMethod", BindingFlags.Static | BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.FlattenHierarchy, null, null, null);
                    }
                } catch(Exception exp) {
                }
            }
        }

        runDetected = true;
    }
    
    /// <summary>
    /// Adds a make cuiWindow function to the factories Window make dictionary.. The name should match the window classes name e.g. "cui[WindowType]" to ensure consistency.
    /// This should be the primary method for detectMakeTypeFunctions to add functions.
    /// </summary>
    /// <param name="type">The class name and key to access in the dictionary</param>
    /// <param name="mDelegate">The function that creates the new cuiWindow of the given class</param>
    public static void addMakeTypeFunction(string type, cuiFactory.MakeWindowType mDelegate) {
        cuiFactory.getFactory().makeDict[type] = mDelegate;
    }

    static bool once = true;

    /// <summary>
    /// The wrapper for creating all windows using a cuiWindowDataType heirarchy. This function iterates through to create all
    /// the windows. It will also call deligates that create the appropriate stylers.
    /// </summary>
    /// <param name="windowDataType">A windowData tree which describes a window.</param>
    /// <param name="parent">An optional parent to attach the newly created window</param>
    public static cuiWindow make(cuiWindowDataType windowDataType, cuiWindow parent = null) {
        //In order for all the functions in the factory to be registered prior to creating the first window we need to be sure that
        //the detection has occured.
        detectMakeTypeFunction();

        LinkedList<KeyValuePair<cuiWindow, List<cuiStylerDataType>>> applyStylers = new LinkedList<KeyValuePair<cuiWindow, List<cuiStylerDataType>>>();
        //Since we need to apply the stylers at the end of creation after all managament we delay the application
        cuiWindow parentWindow = startMake(windowDataType, parent, applyStylers);

        LinkedListNode<KeyValuePair<cuiWindow, List<cuiStylerDataType>>> node = null;
        cuiStylerDataType styler = null;

        //apply Styles to all windows
        node = applyStylers.First;
        while (node != null) {
            for (int i = 0; i < node.Value.Value.Count; i++) {
                styler = node.Value.Value[i];                
                if (getFactory().makeStylerDict.ContainsKey(styler.type)) {
                    cuiStyler newStyler = getFactory().makeStylerDict[styler.type](styler.attributes, node.Value.Key);
                    if (styler.name != null) {
                        newStyler.Name = styler.name;
                    }
                }
            }            
            node = node.Next;
        }
        return parentWindow;
    }

    /// <summary>
    /// Recursive Node creation called by make. Stores the styler refereances in the supplied applyStylerList to later apply once 
    /// all windows are created. 
    /// </summary>
    /// <param name="windowDataType">The current node to create a window</param>
    /// <param name="parent">The parent window to attach to</param>
    /// <param name="stylerApplyList">List of stylers to apply at end of make</param>
    protected static cuiWindow startMake(cuiWindowDataType windowDataType, cuiWindow parent, LinkedList<KeyValuePair<cuiWindow, List<cuiStylerDataType>>> stylerApplyList) {

        //Nothing to make
        if (windowDataType == null) {
            return null;
        }

        cuiWindowDataType window_dt = windowDataType.getDereferenceDataType();

        cuiWindow newWindow=null;
        try {
            //Do make first
            if (getFactory().makeDict.ContainsKey(window_dt.Type)) {
                
                newWindow = getFactory().makeDict[window_dt.Type](window_dt.Name, window_dt.attributes, window_dt.children, parent);
                newWindow.Parent = parent; 
            } else {  
                if (once) {
                    once = false;

                    foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
                        try {
#pragma warning disable 168
                            foreach (Type m in a.GetTypes()) {
                                var mi = m; //resolve lameness in compiler

                                if (m != null) {
                                    if (mi.GetMethod("registerFactoryMethod") != null) {
                                        m.InvokeMember("registerFactoryMethod", BindingFlags.Static | BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.FlattenHierarchy, null, null, null);
                                    }
                                } else {
                                    throw new Exception(string.Format("Could not instantiate window of Type: {0}", window_dt.Type));

                                }

                            }
#pragma warning restore 168
                        } catch (Exception exp) {
                        }

                    } 

                }

                try {
                    newWindow = getFactory().makeDict[window_dt.Type](window_dt.Name, window_dt.attributes, window_dt.children, parent);
                    newWindow.Parent = parent;
                } catch (Exception e) {
                    throw;
                }
            }

            //make sure all the children are built in case they are not handled by the above deligate
            for (int i = 0; i < window_dt.children.Count; i++) {
                startMake(window_dt.children[i], newWindow, stylerApplyList);
            }

            //store the Stylers for application to the window
            if (window_dt.stylers != null && window_dt.stylers.Count > 0) {
                stylerApplyList.AddLast(new KeyValuePair<cuiWindow, List<cuiStylerDataType>>(newWindow, window_dt.stylers));
            }
        } catch (Exception e) {
            string key_list = string.Empty;
            foreach (string s in getFactory().makeDict.Keys) {
                key_list += " " + s + "\n";
            }
            
            Debug.LogError("cuiFactory Error: could not create window from data [" + window_dt.Name + " type " + window_dt.Type + "] \n " + e.Message + " \n Consider using CastleSetup.detectCustomClasses*() \n\n Only Support \n" +  key_list +"\n");
        }
        return newWindow;
    }

#region make function delegates

    //make functions take parent, name, and dataSource and return a valid cuiWindow of the appropriate type.

    public static cuiWindow makeCuiWindow(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
        cuiWindow window = cuiWindow.makeWindow(parent, name);
        window.setWindowDataAttributes(attributes);
        return window;
    }

    public static cuiMovieTexturedWindow makeCuiMovieTexturedWindow(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
        cuiMovieTexturedWindow window = cuiMovieTexturedWindow.makeMovieTexturedWindow(parent, string.Empty, name);
        window.setWindowDataAttributes(attributes);
        return window;
    }

    public static cuiImageSequenceWindow makeCuiImageSequenceWindow(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
        cuiImageSequenceWindow window = cuiImageSequenceWindow.makeImageSequenceWindow(parent, name, null);
        window.setWindowDataAttributes(attributes);
        return window;
    }

    public static cuiRadioButtonGroup makeCuiRadioButtonGroup(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
        cuiRadioButtonGroup window = cuiRadioButtonGroup.makeRadioButtonGroup(parent, string.Empty, name);
        window.setWindowDataAttributes(attributes);
        return window;
    }
    
    public static cuiRadioButtonGroupLegacy makeCuiRadioButtonGroupLegacy(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
        string groupType = null;
        int rows = 0;
        int columns = 0;
        List<dtTextInterface> textList = null; // this is set elsewere
        List<dtTextInterface> pgTextList = null; // set elsewere
        dtTextInterface blankText = null; // set elsewhere
        cuiRadioButtonGroupLegacy window = null;

        ///parse attributes to 
        parseRadioButtonGroupAttributes(attributes, out groupType, out rows, out columns);

        switch (groupType) {
            case "Row":
                window = cuiRadioButtonGroupLegacy.makeRow(parent, rows, textList, blankText, name);
                break;
            case "Column":
                window = cuiRadioButtonGroupLegacy.makeColumn(parent, columns, textList, blankText, name);
                break;
            case "Grid":
                window = cuiRadioButtonGroupLegacy.makeGrid(parent, columns, rows, textList, pgTextList, name);
                break;
            case "MutexGrid":
                window = cuiRadioButtonGroupLegacy.makeMutuallyExclusive(parent, columns, textList, pgTextList, name);
                break;
            default:
                window = cuiRadioButtonGroupLegacy.makeGrid(parent, 2, 2, textList, pgTextList, name);
                break;
        }

        //additional attributes
        foreach (cuiAttributePair pair in attributes) {
            if (pair.Key == "Pos") {
                window.Pos = parsePos(pair.Value);
            } else if (pair.Key == "Size") {
                window.Size = parseSize(pair.Value);
            } else if (pair.Key == "GroupSize") {
                window.GroupWindowSize = parseSize(pair.Value);
            }            
        }

        return window;
    }

    public static cuiButton makeCuiButton(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
        cuiButton window = cuiButton.makeButton(parent, string.Empty, name);
        window.setWindowDataAttributes(attributes);
        return window;
    }

    public static cuiRadioButton makeCuiRadioButton(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
        cuiRadioButton window = cuiRadioButton.makeRadioButton(parent, string.Empty, name);
        window.setWindowDataAttributes(attributes);
        return window;
    }

    public static cuiLabel makeCuiLabel(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
        cuiLabel window = cuiLabel.makeLabel(parent, string.Empty, name);
        window.setWindowDataAttributes(attributes);
        return window;
    }

    public static cuiTextArea makeCuiTextArea(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
        cuiTextArea window = cuiTextArea.makeTextArea(parent, string.Empty, name);
        window.setWindowDataAttributes(attributes);
        return window;
    }

    public static cuiTextField makeCuiTextField(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
        cuiTextField window = cuiTextField.makeTextField(parent, string.Empty, name);
        window.setWindowDataAttributes(attributes);
        return window;
    }
    
    public static cuiGraphicControl makeCuiGraphicControl(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
        cuiGraphicControl window = cuiGraphicControl.makeGraphicControl(parent, string.Empty, name);
        window.setWindowDataAttributes(attributes);
        return window;
    }

    public static cuiTexturedWindow makeCuiTexturedWindow(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
        cuiTexturedWindow window = cuiTexturedWindow.makeTexturedWindow(parent, string.Empty, name);
        window.setWindowDataAttributes(attributes);
        return window;
    }

    public static cuiColorWindow makeCuiColorWindow(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
        cuiColorWindow window = cuiColorWindow.makeColorWindow(parent, string.Empty, name);
        window.setWindowDataAttributes(attributes);
        return window;
    }

    public static cuiGameObjectWindow makeCuiGameObjectWindow(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
        cuiGameObjectWindow window = cuiGameObjectWindow.makeGameObjectWindow(parent, string.Empty, name);
        window.setWindowDataAttributes(attributes);
        return window;
    }
        
    public static cuiScrollingWindow makeCuiScrollingWindow(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
        cuiScrollingWindow window = cuiScrollingWindow.makeScrollingWindow(parent, name);
        window.setWindowDataAttributes(attributes);
        return window;
    }

    public static cuiCameraWindow makeCuiCameraWindow(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
        cuiCameraWindow window = cuiCameraWindow.makeCameraWindow(parent, name);
        window.setWindowDataAttributes(attributes);
        return window;
    }

    public static cuiPopupButton makeCuiPopupButton(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
        cuiPopupButton window = cuiPopupButton.makePopupButton(parent, name);
        window.setWindowDataAttributes(attributes);
        return window;
    }

    public static cuiModalWindow makeCuiModalWindow(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
        cuiModalWindow window = cuiModalWindow.makeModalWindow(parent, name);
        window.setWindowDataAttributes(attributes);
        return window;
    }

    
    public static cuiAnimatedGameObjectWindow makeCuiAnimatedGameObjectWindow(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
        cuiAnimatedGameObjectWindow window = cuiAnimatedGameObjectWindow.makeAnimatedGameObjectWindow(parent, string.Empty, name);
        window.setWindowDataAttributes(attributes);
        return window;
    }

    
    public static cuiAnimatedPerspectiveGameObjectWindow makeCuiAnimatedPerspectiveGameObjectWindow(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
        cuiAnimatedPerspectiveGameObjectWindow window = cuiAnimatedPerspectiveGameObjectWindow.makeAnimatedGameObjectWindow(parent, string.Empty, name);
        window.setWindowDataAttributes(attributes);
        return window;
    }

    
    public static cuiDraggableWindow makeCuiDraggableWindow(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
        cuiDraggableWindow window = cuiDraggableWindow.makeDraggableWindow(parent, name);
        window.setWindowDataAttributes(attributes);
        return window;
    }

    
    public static cuiSnappableDraggableWindow makeCuiSnappableDraggableWindow(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
        cuiSnappableDraggableWindow window = cuiSnappableDraggableWindow.makeSnappableDraggableWindow(parent, name);
        window.setWindowDataAttributes(attributes);
        return window;
    }

    public static cuiWindowReference makeCuiWindowReference(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null) {
        cuiWindowReference window = cuiWindowReference.makeWindowReference(parent,name );
        window.setWindowDataAttributes(attributes);
        return window; 
    }
    #endregion

    #region XML Attribute Parse Utilities

    /// <summary>
    /// Parses a string in form "[xHundredth],[yHundredth]" to corresponding castle.Vector2i, returns a (0,0) vector on error.
    /// </summary>
    /// <param name="attribute">The string to be parsed</param>
    /// <returns>Vector2i</returns>

    public static Vector2i parseSize(string attribute) {
        return parseVector2i(attribute);
    }

    public static Vector2i parsePos(string attribute) {
        return parseVector2i(attribute);
    }


    public static Vector2 parseRelativePos(string attribute) {
        return parseUnityVector2(attribute);
    }

    public static Vector2 parseRelativeSize(string attribute) {
        return parseUnityVector2(attribute);
    }

    /// <summary>
    /// Parses string in form "[vec.x],[vec.y]" to corresponding castle.Vector2i, returns a (0,0) vector on error.
    /// </summary>
    /// <param name="attribute">The string to be parsed</param>
    /// <returns>Vector2i</returns>
    static public Vector2i parseVector2i (string attribute) {
        int x,y;
        string[] data = attribute.Split(delimiterChars);
        try {
            x = int.Parse(data[0]);
            y = int.Parse(data[1]);
        }
        catch (Exception exp) {
            return new Vector2i(0, 0);
        }		
		return new Vector2i(x,y);
    }
/// <summary>
/// Parses string in form "[vec.x],[vec.y]" to corresponding castle.Vector2f, returns a (0,0) vector on error.
/// </summary>
/// <param name="attribute">The string to be parsed</param>
/// <returns>Vector2f</returns>
    static public Vector2f parseVector2f (string attribute) {
        float x,y;
        string[] data = attribute.Split(delimiterChars);
        try {
            x = float.Parse(data[0], CultureInfo.InvariantCulture);
            y = float.Parse(data[1], CultureInfo.InvariantCulture);
        }
        catch (Exception exp) {
            return new Vector2f(0f, 0f);
        }		
		return new Vector2f(x, y);
    }

    /// <summary>
    /// Parses a string in form "[x],[y],[z]" to corresponding x y z out parameters, and returns true if successfull
    /// </summary>
    /// <param name="attribute"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="z"></param>
    /// <returns></returns>
    static public bool parse3f(string attribute, out float x, out float y, out float z) {
        x = 0f; y = 0f; z = 0f;
        string[] data = attribute.Split(delimiterChars);
        try {
            x = float.Parse(data[0]);
            y = float.Parse(data[1]);
            z = float.Parse(data[2]);
        } catch (Exception exp) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Parses string in form "[vec.x],[vec.y]" to corresponding Unity Vector2, returns a (0,0) vector on error.
    /// </summary>
    /// <param name="attribute">The string to be parsed</param>
    /// <returns>Vector2</returns>
    static public UnityEngine.Vector2 parseUnityVector2(string attribute) {
        float x, y;
        string[] data = attribute.Split(delimiterChars);
        try {
            x = float.Parse(data[0]);
            y = float.Parse(data[1]);
        } catch (Exception exp) {
            return new Vector2(0f, 0f);
        }
        return new Vector2(x, y);
    }

    static public UnityEngine.Vector3 parseUnityVector3 (string attribute) {
        float x, y, z;
		string[] data = attribute.Split(delimiterChars);
        try {
            x = float.Parse(data[0], CultureInfo.InvariantCulture);
            y = float.Parse(data[1], CultureInfo.InvariantCulture);
            z = float.Parse(data[2], CultureInfo.InvariantCulture);
        } catch (Exception exp) {
            Debug.Log("UnityVector3 cannot be parsed, format error, returned as default (0,0,0) \nException message: " + exp.Message);
            return new Vector3(0f, 0f, 0f);
        }		
		return new Vector3(x, y, z);
	}
    
    /// <summary>
    /// Parses a string into a float. Returns 0 on failure
    /// </summary>
    /// <param name="attribute"></param>
    /// <returns></returns>
	static public float parseFloat(string attribute) {
        float x;
        string[] data = attribute.Split(delimiterChars);
        try {
            x = float.Parse(data[0]);
        }
        catch (Exception exp) {
            return 0f;
        }

        return x;
    }

	/// <summary>
	/// Parses a string into an integer. Returns 0 on failure.
	/// </summary>
	/// <param name="attribute"></param>
	/// <returns></returns>
	static public int parseInt(string attribute) {        
        int x;
        try {
            x = int.Parse(attribute);
        }
        catch (Exception exp) {
            return 0;
        }

        return x;
    }

	/// <summary>
	/// parses a string for a boolean. Returns false on failure.
	/// </summary>
	/// <param name="attribute"></param>
	/// <returns></returns>
	static public bool parseBool(string attribute) {
		if (attribute.Equals("true", StringComparison.OrdinalIgnoreCase) || attribute.Equals("yes", StringComparison.OrdinalIgnoreCase)) {
			return true;
		}
		else {
			return false;
		}
    }
    
    //List<string> of filenames e.g. "[filename.png],[filename2.png]"  
    static public List<string> parseStringList(string attribute) {
        List<string> retList = new List<string>();
        string[] data = attribute.Split(delimiterChars);

        foreach (string fileName in data) {
            retList.Add(fileName);
        }
        
        return retList;
    }

    /// <summary>
    /// Parses an attribute string resource path to a dtFont.
    /// </summary>
    /// <param name="attribute"></param>
    /// <returns></returns>
    static public dtFontInterface parseFont(string attribute) {
        dtFontInterface retVal = dtManager.getDTManager().getFont(attribute);
        if (retVal == null) {
            retVal = dtFont.makeFont(dtManager.getDTManager(), attribute);
        }
        return retVal;
    }

 	#endregion

    /// <summary>
    /// Convenience method to pull the radio button attributes to be created in js/c#
    /// </summary>
    /// <param name="attributes">List of attributes</param>
    /// <param name="type">type to return</param>
    /// <param name="rows">row cout to return</param>
    /// <param name="columns">column count to return</param>
    static public void parseRadioButtonGroupAttributes(List<cuiAttributePair> attributes, out string type, out int rows, out int columns) {
        type = null;
        rows = 0;
        columns = 0;
        foreach (cuiAttributePair pair in attributes) {
            switch (pair.Key) {
                case "Group Type":
                    type = pair.Value;
                    break;
                case "Columns":
                    columns = parseInt(pair.Value);
                    break;
                case "Rows":
                    rows = parseInt(pair.Value);
                    break;

            }
        }
    }


    #region cuiAttribute parse/make factory functions

    /// <summary>
    /// Creates a pair from a Vector2i to the scroll size
    /// </summary>    
    static public cuiAttributePair makeScrollSizeAttr(Vector2i size) {
        return new cuiAttributePair("ScrollSize", makeVector2i(size));
    }

    /// <summary>
    /// Creates a pair from a Vector2i to the scroll pos
    /// </summary>    
    static public cuiAttributePair makeScrollPosAttr(Vector2i pos) {
        return new cuiAttributePair("ScrollPos", makeVector2i(pos));
    }

    /// <summary>
    /// Creates a pair from a Vector2i to the window size
    /// </summary>    
    static public cuiAttributePair makeSizeAttr(Vector2i size) {
        //needs to match the key in cuiWindow.setWindowDataBase
        return new cuiAttributePair("Size", makeVector2i(size));
    }

    /// <summary>
    /// Creates a pair from a Vector2i to the window pos
    /// </summary>
    static public cuiAttributePair makePosAttr(Vector2i pos) {
        //needs to match the key in cuiWindow.setWindowDataBase
        return new cuiAttributePair("Pos", pos.x.ToString() + "," + pos.y.ToString());
    }

    /// <summary>
    /// Creates a pair from a Vector2f to the window relative size
    /// </summary>
    static public cuiAttributePair makeRelativeSizeAttr(Vector2f size) {
        //needs to match the key in cuiWindow.setWindowDataBase
        return new cuiAttributePair("RelativeSize", size.x.ToString(CultureInfo.InvariantCulture) + "," + size.y.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Creates a pair from a Vector2f to the window relative pos
    /// </summary>
    static public cuiAttributePair makeRelativePosAttr(Vector2f pos) {
        //needs to match the key in cuiWindow.setWindowDataBase
        return new cuiAttributePair("RelativePos", makeVector2f(pos));
    }

    /// <summary>
    /// Creates the rotation attribute from a value
    /// </summary>
    static public cuiAttributePair makeRotationAttr(float rot) {
        return new cuiAttributePair("Rotation", rot.ToString());
    }

    /// <summary>
    /// Shortcut to version the Vector2i to a "[xHundredths],[yHundredths]" styled string.
    /// </summary>
    /// <param name="pos"></param>
    /// <returns>A string in form "[xHundredths],[yHundredths]"</returns>
    static public string makeVector2i(Vector2i pos) {
        string scrollSize = pos.x.ToString() + "," + pos.y.ToString();
        return scrollSize;
    }
    /// <summary>
    /// Shortcut to version the Vector2f to a "[x],[y]" styled string.
    /// </summary>
    /// <param name="pos"></param>
    /// <returns>A string in form "[x],[y]"</returns>
    static public string makeVector2f(Vector2f pos) {
        string scrollSize = pos.x.ToString(CultureInfo.InvariantCulture) + "," + pos.y.ToString(CultureInfo.InvariantCulture);
        return scrollSize;
    }

    ///<summary>
    /// Make an attribute for cuiScrollingWindow.setUseAutoScrollSize();
    /// </summary>
    static public cuiAttributePair makeAutoScrollSizeAttr(bool auto) {
        string autoValue = boolValue(auto);
        return new cuiAttributePair("AutoScrollSize", autoValue);
    }

    /// <summary>
    /// Make attribute to assist in the Descendant Priority colliding with parent windows.
    /// </summary>
    public static cuiAttributePair makeDescendantPriorityOverrideAttr(bool priorityOverride) {
        string priorityOverrideValue = boolValue(priorityOverride);
        return new cuiAttributePair("DescendantPriorityOverride", priorityOverrideValue);
    }

    ///<summary>
    /// Make an attribute with a Vector2i such as "Size" or "RelativeSize" that need two parameters
    /// </summary>
    /// <param name="key">the key string for the setter</param>
    /// <param name="v">Vector2i to convert to string</param>
    static public cuiAttributePair makeAttr(string key, Vector2i v) {
        return new cuiAttributePair(key, v.x.ToString() + "," + v.y.ToString());
    }

    ///<summary>
    /// Make an attribute with a Vector2f such as "Size" or "RelativeSize" that need two parameters
    /// </summary>
    /// <param name="key">the key string for the setter</param>
    /// <param name="v">Vector2f to convert to string</param>
    static public cuiAttributePair makeAttr(string key, Vector2f v) {
        return new cuiAttributePair(key, makeVector2f(v));
    }

    /// <summary>
    /// Make a string attribute
    /// </summary>
    static public cuiAttributePair makeAttr(string key, string text) {
        return new cuiAttributePair(key, text);
    }

    ///<summary>
    /// Make an attribute string from X Y Z floats
    /// </summary>
    static public cuiAttributePair makeAttr(string key, float x, float y, float z) {
        return new cuiAttributePair(key, x.ToString() + "," + y.ToString() + "," + z.ToString());
    }

    static public cuiAttributePair makeAttr(string key, bool val) {
        return new cuiAttributePair(key, val.ToString());
    }

    static public cuiAttributePair makeAttr(string key, float val) {
        return new cuiAttributePair(key, val.ToString());
    }

    static public cuiAttributePair makeAttr(string key, int val) {
        return new cuiAttributePair(key, val.ToString());
    }

    /// <summary>
    /// shortcut function to get the string "[background.resourcePath]" from class.
    /// </summary>
    static public cuiAttributePair makeBackgroundAttr(cuiGraphicControl background) {
        return new cuiAttributePair("Background", background.ResourcePath);
    }

    ///<summary>
    /// Make cuiAttributePair to set the visibility in creation
    /// </summary>
    static public cuiAttributePair makeShowAttr(bool show) {
        string showValue = boolValue(show);
        return new cuiAttributePair("Show", showValue);
    }
    
    static public cuiAttributePair makeFrameListAttr(List<cuiTexturedWindow> sequence) {
        string attrValue = string.Empty;
        for (int i = 0, cnt = sequence.Count; i < cnt; i++) {
            attrValue += sequence[i].TexturePath;
            if (i != cnt-1) {
                attrValue += ",";
            }
        }
        return new cuiAttributePair("FrameList", attrValue);
    }

    static public cuiAttributePair makeListAttr(string key, List<string> sequence) {
        string attrValue = string.Empty;
        for (int i = 0, cnt = sequence.Count; i < cnt; i++) {
            attrValue += sequence[i];
            if (i != cnt - 1) {
                attrValue += ",";
            }
        }
        return new cuiAttributePair(key, attrValue);
    }

    static public cuiAttributePair makeFramerateAttr(float frameRate) {
        return new cuiAttributePair("FrameRate", frameRate.ToString());
    }

    static public cuiAttributePair makeTexturePathAttr(string path) {
        return new cuiAttributePair("TexturePath", path);
    }

    static public cuiAttributePair makeResourcePathAttr(string path) {
        return new cuiAttributePair("ResourcePath", path);
    }

    static public cuiAttributePair makeFitStyleAttr(string style) {
        return new cuiAttributePair("FitStyle", style);
    }

    static public cuiAttributePair makePrefabPathAttr(string path) {
        return new cuiAttributePair("PrefabPath", path);
    }

    static public cuiAttributePair makeAlignHorizontalAttr(string style) {
        return new cuiAttributePair("AlignHorz", style);
    }

    static public cuiAttributePair makeAlignVerticalAttr(string style) {
        return new cuiAttributePair("AlignVert", style);
    }

    static public cuiAttributePair makeLoopAttr(bool loop) {
        string loopValue = boolValue(loop);
        return new cuiAttributePair("Loop", loopValue);
    }

    static public cuiAttributePair makeAnimationStateAttr(string state) {
        return new cuiAttributePair("AnimationState", state);
    }

    /// <summary>
    /// make shortcut for textworking from a text window
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    static public cuiAttributePair makeTextAttr(string text) {
        return new cuiAttributePair("Text", text);
    }

    static public cuiAttributePair makeDTTextAttr(dtTextInterface text) {
        return new cuiAttributePair("dtText", text.getUID());
    }

    static public cuiAttributePair makeFontAttr(dtFontInterface font) {
        return new cuiAttributePair("Font", font.getUID());
    }

    /// <summary>
    /// Construct a list of cui attribute pairs for a cuiButton
    /// </summary>
    /// <param name="button">The button to construct from</param>
    /// <returns> a fill set of attributes to build that button from</returns>
    static public List<cuiAttributePair> makeButtonTextureList(cuiButton button) {
        //List of attributes to build
        List<cuiAttributePair> retList = new List<cuiAttributePair>();

        //iterate over button states and pull out textured window as an attribute if the button state has one
        foreach (cuiButton.ButtonState state in System.Enum.GetValues(typeof(cuiButton.ButtonState))) {
            if (button.getTexture(state) != null) {
                retList.Add(new cuiAttributePair(state.ToString(), button.getTexture(state).ResourcePath));
            }
        }

        return retList;
    }

    static public cuiAttributePair makeButtonStateAttr(cuiButton.ButtonState state) {
        return new cuiAttributePair("State", state.ToString());
    }
    
    static public cuiAttributePair makeReadOnlyAttr(bool readOnly) {
        return new cuiAttributePair("ReadOnly", readOnly.ToString());
    }

    static public cuiAttributePair makeShowValueLabelAttr(bool showValueLable) {
        return new cuiAttributePair("ShowValueLabel", showValueLable.ToString());
    }

    static public cuiAttributePair makeGroupTypeAttr(string groupType) {
        return new cuiAttributePair("Group Type", groupType);
    }

    static public cuiAttributePair makeColumnsAttr(int columns) {
        return new cuiAttributePair("Columns", columns.ToString());
    }

    static public cuiAttributePair makeRowAttr(int rows) {
        return new cuiAttributePair("Rows", rows.ToString());
    }

    static public cuiAttributePair makeGroupSizeAttr(Vector2i groupSize) {
        return new cuiAttributePair("GroupSize", groupSize.x.ToString() + "," + groupSize.y.ToString());
    }

    static public cuiAttributePair makeAutoPlayAttr(bool autoPlay) {
        return new cuiAttributePair("AutoPlay", autoPlay.ToString());
    }

    static public cuiAttributePair makeSpeedMagnitudeAttr(float speed) {
        return new cuiAttributePair("SpeedMagnitude", speed.ToString());
    }

    static public cuiAttributePair makePlayDelayMSAttr(float delay) {
        return new cuiAttributePair("PlayDelayMS", delay.ToString());
    }

    static public cuiAttributePair makeTurnableAttr(bool turnable) {
        return new cuiAttributePair("Turnable", turnable.ToString());
    }
    static public cuiAttributePair makeScalableAttr(bool scalable) {
        return new cuiAttributePair("Scalable", scalable.ToString());
    }

    static string boolValue(bool boolToString) {
        string boolValue = "";
        if (boolToString) {
            boolValue = "Yes";
        } else {
            boolValue = "No";
        }
        return boolValue;
    }

    #endregion

    #region cuiStyler Parse/make factory functions

    static public void makeStyler(cuiStylerDataType stylerDT, cuiWindow window) {
        try {
            cuiStyler styler = getFactory().makeStylerDict[stylerDT.type](stylerDT.attributes, window);
            styler.Name = stylerDT.name;
        }
        catch (Exception e) {
            Debug.LogWarning(string.Format("cuiFactory.makeStyler could not make styler [{0}] Exception {1}", stylerDT.type, e.Message));
        }
    }

    public static cuiStyler makeStylerAnchor(List<cuiAttributePair> attributes = null, cuiWindow relativeTo = null) {
        cuiStyler anchor = new cuiStylerAnchor();
        if (attributes == null) attributes = new List<cuiAttributePair>();
        ((cuiStylerSerializable)anchor).setSerialAttributes(attributes, relativeTo);
        return anchor;
    }

    public static cuiStyler makeStylerAnchorVector3(List<cuiAttributePair> attributes = null, cuiWindow relativeTo = null) {
        cuiStyler anchor = new cuiStylerAnchorVector3();
        if (attributes == null) attributes = new List<cuiAttributePair>();
        ((cuiStylerSerializable)anchor).setSerialAttributes(attributes, relativeTo);
        return anchor;
    }


    public static cuiStyler makeStylerAnchorToGameObject(List<cuiAttributePair> attributes = null, cuiWindow relativeTo = null) {
        cuiStyler anchor = new cuiStylerAnchorToGameObject();
        if (attributes == null) attributes = new List<cuiAttributePair>();
        ((cuiStylerSerializable)anchor).setSerialAttributes(attributes, relativeTo);
        return anchor;
    }

    
    public static cuiStyler makeStylerAnchorTo(List<cuiAttributePair> attributes = null, cuiWindow relativeTo = null) {
        cuiStyler anchor = new cuiStylerAnchorTo();
        if (attributes == null) attributes = new List<cuiAttributePair>();
        ((cuiStylerSerializable)anchor).setSerialAttributes(attributes, relativeTo);
        return anchor;
    }

    public static cuiStyler makeStylerAnimation(List<cuiAttributePair> attributes = null, cuiWindow relativeTo = null) {
        cuiStyler anchor = new cuiStylerAnimation();
        if (attributes == null) attributes = new List<cuiAttributePair>();
        ((cuiStylerSerializable)anchor).setSerialAttributes(attributes, relativeTo);
        return anchor;
    }

    public static cuiStyler makeStylerRelativeTo(List<cuiAttributePair> attributes = null, cuiWindow relativeTo = null) {
        cuiStyler anchor = new cuiStylerRelativeTo();
        if (attributes == null) attributes = new List<cuiAttributePair>();
        ((cuiStylerSerializable)anchor).setSerialAttributes(attributes, relativeTo);
        return anchor;
    }

    public static cuiStyler makeStylerScreenRelative(List<cuiAttributePair> attributes = null, cuiWindow relativeTo = null) {
        cuiStyler anchor = new cuiStylerScreenRelative();
        ((cuiStylerSerializable)anchor).setSerialAttributes(attributes, relativeTo);
        return anchor;
    }


    public static cuiStyler makeStylerTextWidthSize(List<cuiAttributePair> attributes = null, cuiWindow relativeTo = null) {
        cuiStyler anchor = new cuiStylerTextWidthSize();
        if (attributes == null) attributes = new List<cuiAttributePair>();
        ((cuiStylerSerializable)anchor).setSerialAttributes(attributes, relativeTo);
        return anchor;
    }

    public static cuiStyler makeStylerFontFitToSize(List<cuiAttributePair> attributes = null, cuiWindow relativeTo = null) {
        cuiStyler anchor = new cuiStylerFontFitToSize();
        if (attributes == null) attributes = new List<cuiAttributePair>();
        ((cuiStylerSerializable)anchor).setSerialAttributes(attributes, relativeTo);
        return anchor;
    }
    public static cuiStyler makeStylerSimpleTextSize(List<cuiAttributePair> attributes = null, cuiWindow relativeTo = null) {
        cuiStyler anchor = new cuiStylerSimpleTextSize();
        if (attributes == null) attributes = new List<cuiAttributePair>();
        ((cuiStylerSerializable)anchor).setSerialAttributes(attributes, relativeTo);
        return anchor;
    }

    #endregion
}

}
