/*
 * Provides the Unity-backed scrolling window, which creates its
 * cuiScrollingWindowAnchor_Unity3DOrtho in the constructor and destroys it with the window. Anchor
 * code sees the window only through cuiAnchoredScrollingWindow and cuiAnchoredWindow. Both are
 * implemented explicitly, and each member forwards to the inherited member of the same name, so
 * state and event subscriptions made through an interface are the window's own.
 */
using System;
using UnityEngine;
using Castle.Units;

namespace Castle
{
    /// <summary>
    /// represents a [window to screen abstraction]
    /// Provides a Window that can be used on the screen.
    /// </summary>
public class cuiScrollingWindow_Unity3D : cuiScrollingWindow, cuiAnchoredScrollingWindow, cuiAnchoredWindow
{
	/// <summary>
	/// Created once per window and destroyed in destroyThis.
	/// </summary>
	private cuiScrollingWindowAnchor_Unity3DOrtho anchor;
	
	protected cuiScrollingWindow_Unity3D(cuiWindow parent, string name = "")
	:base(parent, name){
		// The anchor is built after the base constructor has run, so its first mask build can
		// already read this window's screen position and size.
		anchor = new cuiScrollingWindowAnchor_Unity3DOrtho(this);
	}
	
	/// <summary>
	/// The constructor is protected, so instances are made through this factory.
	/// </summary>
	public static cuiScrollingWindow_Unity3D makeScrollingWindow_Unity3D(cuiWindow parent, string name= "")
	{
		cuiScrollingWindow_Unity3D win = new cuiScrollingWindow_Unity3D(parent, name);
		return win;
	}
	
	public cuiWindow getWindow(){
		return this;
	}
	
    public cuiAnchoredWindow Parent{
        get{
          // Returns null when the parent does not implement cuiAnchoredWindow, and also when there
          // is no parent, since `is` is false for null.
          if(base.Parent is cuiAnchoredWindow)
            return (cuiAnchoredWindow)(object)base.Parent;
          else
            return null;
        }
    }

	public cuiWindowAnchor Anchor{
		get{return anchor;}
	}
	
	public override Type getUnityType(){
		// Reports the base scrolling-window type, not this Unity3D subclass.
		return typeof(cuiScrollingWindow);
	}
	
	
	protected override void destroyThis ()
	{
		// The base window is torn down first and the anchor afterwards.
		base.destroyThis ();
		anchor.destroyAnchor();
	}

    #region cuiAnchoredWindow
    /// <summary>
    /// From here on, each explicit interface member forwards to the class's own member of the same
    /// name.
    /// </summary>
    Vector2i cuiAnchoredWindow.getScreenPos()
    {
        return this.getScreenPos();
    }

    Vector2i cuiAnchoredScrollingWindow.ScrollSize
    {
        get { return this.ScrollSize; }
    }

    /// <summary>
    /// The setter replaces the whole event object, so subscribers held by the old object are no
    /// longer reached through it.
    /// </summary>
    Generics.ObservableEvent<cuiScrollingWindow> cuiAnchoredScrollingWindow.onScrollPosChange
    {
        get
        {
            return this.onScrollPosChange;
        }
        set
        {
            this.onScrollPosChange = value;
        }
    }

    Vector2i cuiAnchoredScrollingWindow.ScrollPos
    {
        get { return this.ScrollPos; }
    }

    /// <summary>
    /// Handlers added through the interface are attached to the window's own onScrollSizeChange,
    /// and removing them works the same way.
    /// </summary>
    event Defines.BasicWindowDelegate cuiAnchoredScrollingWindow.onScrollSizeChange
    {
        add { this.onScrollSizeChange += value; }
        remove { this.onScrollSizeChange -= value; }
    }

    Generics.ObservableEvent<cuiWindow, bool> cuiAnchoredWindow.onWindowShowEvent
    {
        get
        {
            return this.onWindowShowEvent;
        }
        set
        {
            this.onWindowShowEvent = value;
        }
    }

    string cuiAnchoredWindow.Name
    {
        get
        {
            return this.Name;
        }
    }

    bool cuiAnchoredWindow.Show
    {
        get
        {
            return this.Show;
        }
    }

    bool cuiAnchoredWindow.WindowShow
    {
        get
        {
            return this.WindowShow;
        }
    }

    event Defines.BasicWindowDelegate cuiAnchoredWindow.OnParentEvent
    {
        add
        {
            this.OnParentEvent += value;
        }
        remove
        {
            this.OnParentEvent -= value;
        }
    }

    event Defines.BasicWindowDelegate cuiAnchoredWindow.OnSizeEvent
    {
        add
        {
            this.OnSizeEvent += value;
        }
        remove
        {
            this.OnSizeEvent -= value;
        }
    }

    event Defines.BasicWindowDelegate cuiAnchoredWindow.OnPosEvent
    {
        add
        {
            this.OnPosEvent += value;
        }
        remove
        {
            this.OnPosEvent -= value;
        }
    }

    event Defines.BasicWindowDelegate cuiAnchoredWindow.OnScreenPosEvent
    {
        add
        {
            this.OnScreenPosEvent += value;
        }
        remove
        {
            this.OnScreenPosEvent -= value;
        }
    }

    event Defines.BasicWindowDelegate cuiAnchoredWindow.OnRotEvent
    {
        add
        {
            this.OnRotEvent += value;
        }
        remove
        {
            this.OnRotEvent -= value;
        }
    }

    event Defines.OnWindowShow cuiAnchoredWindow.OnShowEvent
    {
        add
        {
            this.OnShowEvent += value;
        }
        remove
        {
            this.OnShowEvent -= value;
        }
    }

    /// <summary>
    /// Forwards subscriptions to OnWindowOrderChange, the event for window-order changes.
    /// </summary>
    event Defines.BasicWindowDelegate cuiAnchoredWindow.OnWindowOrderChange
    {
        add
        {
            this.OnWindowOrderChange += value;
        }
        remove
        {
            this.OnWindowOrderChange -= value;
        }
    }

    event Defines.OnWindowUpdate cuiAnchoredWindow.OnUpdateEvent
    {
        add
        {
            this.OnUpdateEvent += value;
        }
        remove
        {
            this.OnUpdateEvent -= value;
        }
    }

    event Defines.BasicObjectDelegate cuiAnchoredWindow.OnNameEvent
    {
        add
        {
            this.OnNameEvent += value;
        }
        remove
        {
            this.OnNameEvent -= value;
        }
    }

    event Defines.OnWindowFocus cuiAnchoredWindow.onWindowFocus
    {
        add
        {
            this.onWindowFocus += value;
        }
        remove
        {
            this.onWindowFocus -= value;
        }
    }

    event Defines.BasicObjectDelegate cuiAnchoredWindow.OnWindowManagerChange
    {
        add
        {
            this.OnWindowManagerChange += value;
        }
        remove
        {
            this.OnWindowManagerChange -= value;
        }
    }
    #endregion
}
}
