/*
 * Draws a frame of four edge strips around a window that resizes itself to match its parent. Each
 * strip is a graphic control found by name or created lazily with BorderResourcePath, and all four
 * are rebuilt when that path changes. setSizing turns BorderSize and Spacing, given as fractions
 * of screen width or height, into pixel thickness and outward offset. It runs on property changes,
 * parent resizes and the first update, but does nothing until setWindowDataAttributes has finished
 * once.
 */
using Castle;
using System;
using System.Collections.Generic;
using UnityEngine;
using Castle.Units;

public class Border : cuiWindow_Unity3D
{
	public enum ScreenOptionTypes { NONE, WIDTH, HEIGHT };
	
	cuiGraphicControl _top;
	cuiGraphicControl _left;
	cuiGraphicControl _right;
	cuiGraphicControl _bottom;

	/// <summary>
	/// NONE, the default, leaves thickness and spacing at zero pixels.
	/// </summary>
	protected ScreenOptionTypes screenOptions;
	/// <summary>
	/// Fraction of the screen dimension chosen by screenOptions; spacing uses the same dimension.
	/// </summary>
	protected float borderSize;
	protected float spacing;
	
	/// <summary>
	/// Reuses a child named "Top" if one exists, else creates it; the other three edges follow the
	/// same pattern.
	/// </summary>
	protected cuiGraphicControl top
	{
		get
		{
			if (_top == null)
			{
				_top = getSubWindowByName("Top") as cuiGraphicControl;
				if (_top==null){_top = cuiGraphicControl.makeGraphicControl(this, BorderResourcePath, "Top");}
			}
			return _top;
		}
	}
	protected cuiGraphicControl left
	{
		get
		{
			if (_left == null)
			{
				_left = getSubWindowByName("Left") as cuiGraphicControl;
				if (_left==null){_left = cuiGraphicControl.makeGraphicControl(this, BorderResourcePath, "Left");}
			}
			return _left;
		}
	}
	protected cuiGraphicControl right
	{
		get
		{
			if (_right == null)
			{
				_right = getSubWindowByName("Right") as cuiGraphicControl;
				if (_right==null){_right = cuiGraphicControl.makeGraphicControl(this, BorderResourcePath, "Right");}
			}
			return _right;
		}
	}
	protected cuiGraphicControl bottom
	{
		get
		{
			if (_bottom == null)
			{
				_bottom = getSubWindowByName("Bottom") as cuiGraphicControl;
				if (_bottom==null){_bottom = cuiGraphicControl.makeGraphicControl(this, BorderResourcePath, "Bottom");}
			}
			return _bottom;
		}
	}

	/// <summary>
	/// Parent size seen at the InitializeBorder check; starting at 0,0 means any non-empty parent
	/// triggers sizing.
	/// </summary>
	Vector2i parentSize = new Vector2i(0,0);
	
	protected string borderResourcePath = string.Empty;
	
	protected Border (cuiWindow parent, string name) : base(parent, name)
	{
		OnUpdateEvent += InitializeBorder;
	}

	public static void registerFactoryMethod () 
	{
		cuiFactory.addMakeTypeFunction("Border", makeBorder);
	}
	
	public static Border makeBorder (string name = "", List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
	{
		Border temp = new Border(parent, name);
		temp.setWindowDataAttributes(attributes ?? new List<cuiAttributePair>());
		return temp;
	}

	/// <summary>
	/// Runs once on the first update and sizes the frame only if the parent's size differs from
	/// parentSize.
	/// </summary>
	private void InitializeBorder()
	{
		if (parent != null && parentSize != parent.Size)
		{
			setSizing();
			parentSize = parent.Size;
		}
		OnUpdateEvent -= InitializeBorder;
	}

	protected override void onParentSizeChange(cuiWindow sender)
	{
		base.onParentSizeChange(sender);
		setSizing();
	}

	bool prevent_SetSize = true;   // Used to not evaluate set_size during startup ... it can cause null refs as dependant variables are not yet set
	public ScreenOptionTypes ScreenOptions
	{
		get{ return screenOptions; }
		set
		{
			screenOptions = value;
			setSizing();
		}
	}
	public float BorderSize
	{
		get{ return borderSize; }
		set
		{
			borderSize = value;
			setSizing();
		}
	}
	public float Spacing
	{
		get{ return spacing; }
		set
		{
			spacing = value;
			setSizing();
		}
	}
	/// <summary>
	/// A changed path destroys the current strips so the getters rebuild them with the new
	/// resource; setting the same path does nothing.
	/// </summary>
	public string BorderResourcePath
	{
		get
		{
			return borderResourcePath;
		}
		set
		{
			if (borderResourcePath!=value)
			{
				borderResourcePath = value;
				removeBorderWindows();
				setSizing();
			}
		}
	}
	
	protected void removeBorderWindows ()
	{
		if (_top!=null){_top.destroy();}
		if (_bottom!=null){_bottom.destroy();}
		if (_left!=null){_left.destroy();}
		if (_right!=null){_right.destroy();}
		_top = null;
		_bottom = null;
		_left = null;
		_right = null;
	}

	/// <summary>
	/// Reading top, left, right and bottom here creates any missing strip.
	/// </summary>
	protected override List<cuiWindow> getBackgroundWindows()
	{
		List<cuiWindow> backgrounds = base.getBackgroundWindows();
		backgrounds.Add(top);
		backgrounds.Add(left);
		backgrounds.Add(right);
		backgrounds.Add(bottom);
		return backgrounds;
	}
	/// <summary>
	/// The comparisons also go through the getters, so this call can create strips.
	/// </summary>
	public override bool isBackground(cuiWindow window)
	{
		return base.isBackground(window) ||
			window==top ||
			window==left ||
			window==right ||
			window==bottom;
	}

	public override List<cuiAttributePair> getWindowDataAttributes ()
	{
		List<cuiAttributePair> attributes = base.getWindowDataAttributes();
		// ScreenOptions is written as its enum name and the floats with the current culture,
		// matching how setWindowDataAttributes reads them.
		attributes.Add(cuiFactory.makeAttr("ScreenOptions",screenOptions.ToString()));
		attributes.Add(cuiFactory.makeAttr("BorderSize",borderSize.ToString()));
		attributes.Add(cuiFactory.makeAttr("Spacing",spacing.ToString()));
		attributes.Add(cuiFactory.makeAttr("BorderResourcePath",BorderResourcePath));
		return attributes;
	}
	
	public override void setWindowDataAttributes (List<cuiAttributePair> attributes)
	{
		prevent_SetSize = true;
		base.setWindowDataAttributes(attributes);
		cuiAttributePair a = null;		
		// The path is applied in its own first pass so strips get the right resource before the
		// sizing properties are set; while prevent_SetSize is true those setters only store
		// values.
		for (int i=0;i<attributes.Count;i++)
		{
			a = attributes[i]; 
			if (a.Key=="BorderResourcePath")
			{
				// The value is first looked up through dtManager; an empty result falls back to
				// the raw text.
				string value = dtManager.getDTManager().getTextValue(a.value);
				if (value == string.Empty)
					value = a.value;
				BorderResourcePath = value;
			}
		}
		for (int i=0;i<attributes.Count;i++)
		{
			a = attributes[i]; 
			if (a.Key=="ScreenOptions")
			{
			try 
				{
					// Accepts a number; a name such as "WIDTH", as written by
					// getWindowDataAttributes, fails Convert.ToInt32 and is parsed as an enum name
					// instead.
					ScreenOptions = (ScreenOptionTypes)Convert.ToInt32(a.value);
				} catch (Exception) {
					ScreenOptions = (ScreenOptionTypes)Enum.Parse(typeof(ScreenOptionTypes),a.value); 
			}
			}
			else if (a.Key=="BorderSize")
			{
				BorderSize = Convert.ToSingle(a.value);
			}
			else if (a.Key=="Spacing")
			{
				Spacing = Convert.ToSingle(a.value);
			}
		}
		// Sizing runs once here, after every attribute is in place.
		prevent_SetSize = false;
		setSizing();
	}
	
	private void setSizing ()
	{
		// Skipped while attributes load or while the window has no WindowManager.
		if (!prevent_SetSize && WindowManager!=null)
		{	
			int size = 0;
			// Pixel spacing, shadowing the fractional field read as this.spacing.
			int spacing = 0;
			if (screenOptions==ScreenOptionTypes.WIDTH)
			{
				size = (int)(WindowManager.getViewport().ScreenSize.x*borderSize);
				spacing = (int)(WindowManager.getViewport().ScreenSize.x*this.spacing);
			}
			if (screenOptions==ScreenOptionTypes.HEIGHT)
			{
				size = (int)(WindowManager.getViewport().ScreenSize.y*borderSize);
				spacing = (int)(WindowManager.getViewport().ScreenSize.y*this.spacing);
			}
			// Matches the parent's pixel size while keeping the window's own size coordinate mode.
			if(Parent != null)
			{
				Coordinates cs = SizeCoordinates;
				Size = Parent.Size;
				SizeCoordinates = cs;
			}
			// Top and bottom span the width plus spacing on each side; the sides fill the gap
			// between them with one pixel of overlap at each end. With Size 200x100, thickness 10
			// and spacing 5: top is 210x10 at (-5,-5), right 10x92 at (195,4), bottom 210x10 at
			// (-5,95), left 10x92 at (-5,4).
			top.Size = new Vector2i( Size.x + spacing*2, size);
			top.Pos = new Vector2i(0-spacing, 0-spacing);
			
			right.Size = new Vector2i(size,Size.y+spacing*2 - 2*size + 2);
			right.Pos = new Vector2i(Size.x-right.Size.x+spacing, 0 - spacing + size -1);
			
			bottom.Size = new Vector2i(Size.x+spacing*2, size); 
			bottom.Pos = new Vector2i(0-spacing, Size.y-bottom.Size.y+spacing);

			left.Size = new Vector2i(size, Size.y + spacing*2 - 2*size + 2);
			left.Pos = new Vector2i(0-spacing,0 - spacing + size - 1);

			// Corrects position when parent size changes
			for (int i = 0; i < SubWindows.Count; i ++)
			{
				SubWindows[i].PositionCoordinates = Coordinates.LocalRelative;
				SubWindows[i].SizeCoordinates = Coordinates.LocalRelative;
			}
		}
	}
				
	public override Type getUnityType ()
	{
		return typeof(Border);
	}
}
