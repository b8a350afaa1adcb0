/*
 * Declares the window system's contracts. The main one is a window manager that raises window,
 * update, font-scale and input events, and that exposes cameras, viewport, focus and top-window
 * access. Derived contracts add several top windows and an explicit Update. Separate contracts
 * cover window serialization and stylers that compute a window's size, position or whole region.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Castle;
using Castle.Units;

namespace Castle {

public interface cuiWindowManager
{
    event Defines.BasicWindowDelegate 		OnSetTopWindow;
    event Defines.BasicWindowDelegate 		OnFocusWindow;
    event Defines.OnWindowUpdate			OnUpdate;
    event Defines.OnWindowUpdate			OnUpdateOnce; // called on the next call to update, never again after
    event Defines.OnWindowUpdate			OnNextFrameUpdate; // called on the next call to update, never again after

    event Defines.BasicDelegate 			OnFontSizeScaleFactorChange;

    // input
    event Defines.MouseEventDelegate        OnMouseEvent;
    event Defines.KeyEventDelegate          OnKeyEvent;
    event Defines.TouchGroupEventDelegate   OnTouchEvent;

    /// <summary>
    /// The base contract declares Start but no Update; Update appears only on
    /// cuiWindowManager_Editor.
    /// </summary>
    void Start();

    string 						Name			{ get; set; }
    float						FontSizeScaleFactor { get; set; }
    bool 						DebugWindows 	{ get; set; }
    GameObject					GuiHome			{ get; }

    float 						CastleCameraDepth{ get; set; }
    /// <summary>
    /// Exposed read-only as an int; Unity numbers its layers from 0 to 31.
    /// </summary>
    int 						CASTLE_LAYER	{ get; }
    Camera 						camera			{ get; }
    Camera 						GUICamera		{ get; }
    bool 						AutoResizeViewportToWindowSize { get; set; }
    float						CastleDepthIncrement { get; }

    bool 						isInUpdateLoop();

    /**
     * viewport
     */
    void 						setViewport( cuiViewport viewport );
    cuiViewport 				getViewport();
    /// <summary>
    /// Declared beside setViewport and getViewport, so implementers must supply both the property
    /// and the method forms.
    /// </summary>
    cuiViewport 				Viewport { get; set; }

    /**
     * top level (root) window support.
     */
    void 						setTopWindow( cuiWindow window );	// DEPRECATE
    cuiWindow 					getTopWindow();						// DEPRECATE
    bool 						isTopWindow( cuiWindow window ); 	// DEPRECATE

    /**
     * destroys the ui and reinits it to it's original state.  useful for level restarts.
     */
    void 						destroyAllWindows();
    void 						destroy(); 			// COMPLETE DESTRUCTION OF THE OBJECT.  A BOOKENDING "DESTRUCT"

    float 						getElapsedTime();

    void 						setWindowFocus( cuiWindow focusedWindow );
    /// <summary>
    /// Settable next to setWindowFocus, so focus can be changed by either member and both must be
    /// implemented.
    /// </summary>
    cuiWindow 					FocusedWindow { get; set; }

    void 						notifyWindowOrderChange();

    void 						UpdateRequest();
}

/// <summary>
/// Adds explicit adding and removing of top windows to the base contract's single setTopWindow.
/// </summary>
public interface cuiWindowManagerMulti : cuiWindowManager {

    void 						addTopWindow( cuiWindow window );
    void 						removeTopWindow( cuiWindow window );
}

/// <summary>
/// Lists cuiWindowManager directly even though cuiWindowManagerMulti already inherits it, which C#
/// allows; its only new member is a public Update.
/// </summary>
public interface cuiWindowManager_Editor : cuiWindowManager, cuiWindowManagerMulti {

    void 						Update();
}


public interface cuiWindowSerializable {
    Type 						getUnityType();
    cuiWindowDataType			getWindowData();
    List<cuiAttributePair>		getWindowDataAttributes();
    /// <summary>
    /// Attributes are read and written back as whole lists, while mergeWindowData takes a complete
    /// cuiWindowDataType instead.
    /// </summary>
    void 						setWindowDataAttributes( List<cuiAttributePair> attrList );
    void 						mergeWindowData( cuiWindowDataType wdt );
}



public interface cuiWindowSizeStyler {
    /// <summary>
    /// Each styler returns a bool and passes its result through an out WindowRegion, which every
    /// implementation must assign before it returns, whatever the bool.
    /// </summary>
    bool 		 calculateSize    ( cuiWindow window, WindowRegion region, out WindowRegion newRegion );
}

public interface cuiWindowPositionStyler {
    bool 		 calculatePosition( cuiWindow window, WindowRegion region, out WindowRegion newRegion );
}

/// <summary>
/// Inherits calculateSize and calculatePosition, so a region styler fits wherever either single
/// styler is expected, and adds calculateRegion with the same signature.
/// </summary>
public interface cuiWindowRegionStyler : cuiWindowSizeStyler, cuiWindowPositionStyler {
    bool 		 calculateRegion  ( cuiWindow window, WindowRegion region, out WindowRegion newRegion );
}

}
