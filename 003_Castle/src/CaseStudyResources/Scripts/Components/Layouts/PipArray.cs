using System;
using System.Collections.Generic;

using Castle.Units;

/// <summary>
/// Shows a row of pips, each a named cuiGraphicControl child whose image path follows its PipState.
/// A pip's index is the position of its child's name in pipSubWindowNames.
/// </summary>
public class PipArray : Castle.cuiWindow_Unity3D
{
	public enum PipState
	{
		/// <summary>
		/// Disabled is 0, so default(PipState) is Disabled.
		/// </summary>
		Disabled = 0,
		Unfilled,
		Filled,
		Active
	}//end enum, PipState

	protected string pipDisabled = string.Empty;
	protected string pipUnfilled = string.Empty;
	protected string pipFilled = string.Empty;
	protected string pipActive = string.Empty;

	protected List<string> pipSubWindowNames = new List<string>();

	protected PipArray(Castle.cuiWindow parent, string name)
		: base(parent, name)
	{}//end constructor

	/// <summary>
	/// Registers the function that creates type PipArray to the cuiFactory.
	/// This will allow the PipArray creation in data driven scripts / files.
	/// </summary>
	public static void registerFactoryMethod()
	{
		Castle.cuiFactory.addMakeTypeFunction(
				"PipArray",
				new Castle.cuiFactory.MakeWindowType(makePipArray)
			);
	}//end registerFactoryMethod

	/// <summary>
	/// create a PipArray object with the associated parent based on a WindowDataType name, attributes, and xml children.
	/// </summary>
	/// <returns>A PipArray object with the passed designations.</returns>
	/// <param name="name">Name you wish the cuiWindow to have.</param>
	/// <param name="attributes">
	/// the list of the key/value pairs that relate to the different xml attributes of the document.
	/// These pairs get associates as variables names and values to the window object.
	/// </param>
	/// <param name="children">a list of data types that stores the xmlchild nodes attributes.</param>
	/// <param name="parent">after the window instance is constructed, this will be its parent window.</param>
	public static PipArray makePipArray(
			 string name = ""
			,List<Castle.cuiAttributePair> attributes = null
			,List<Castle.cuiWindowDataType> children = null
			,Castle.cuiWindow parent = null
		)
	{
		PipArray pipArray = new PipArray(parent, name);
		pipArray.setWindowDataAttributes(attributes ?? new List<Castle.cuiAttributePair>());
		return pipArray;
	}//end makePipArray

	/// <summary>
	/// Errors are logged, not thrown. The catch handles an index past the registered names, a name
	/// with no matching child, and a child that is not a cuiGraphicControl.
	/// </summary>
	public void setPipState(int index, PipState state)
	{
		try
		{
			Castle.cuiGraphicControl gc = getSubWindowByName(pipSubWindowNames[index]) as Castle.cuiGraphicControl;
			gc.ResourcePath = getPipResourcePath(state);
		}//end try
		catch(Exception e)
		{
			UnityEngine.Debug.LogError(e.Message);
		}//end catch
	}//end setPipState

	public string PipDisabled
	{
		get { return pipDisabled; }
		set { pipDisabled = value; }
	}//end property PipDisabled

	public string PipUnfilled
	{
		get { return pipUnfilled; }
		set { pipUnfilled = value; }
	}//end property PipUnfilled

	public string PipFilled
	{
		get { return pipFilled; }
		set { pipFilled = value; }
	}//end property PipFilled

	public string PipActive
	{
		get { return pipActive; }
		set { pipActive = value; }
	}//end property PipActive

	protected string getPipResourcePath(PipState state)
	{
		switch(state)
		{
		case PipState.Active:
			return PipActive;
		case PipState.Disabled:
			return PipDisabled;
		case PipState.Unfilled:
			return PipUnfilled;
		case PipState.Filled:
			return PipFilled;
		// Values cast from outside the enum get an empty path.
		default:
			return string.Empty;
		}//end switch
	}//end getPipResourcePath

	public void clearPipSubWindows()
	{
		pipSubWindowNames.Clear();
	}//end clearPipSubWindows
	/// <summary>
	/// Duplicates are ignored, so each name keeps the index it got when first appended.
	/// </summary>
	public void appendPipSubWindow(string subWindowName)
	{
		if(!pipSubWindowNames.Contains(subWindowName))
			pipSubWindowNames.Add(subWindowName);
	}//end appendPipSubWindow
	public void appendPipSubWindow(Castle.cuiGraphicControl subWindow)
	{
		// The name is looked up among this window's subwindows, so the control is reparented here
		// first.
		if(subWindow.Parent != this)
		{
			subWindow.Parent = this;
		}//end if
		appendPipSubWindow(subWindow.Name);
	}//end appendPipSubWindow

	//////////
	// I/O Methods
	//////////
	public override List<Castle.cuiAttributePair> getWindowDataAttributes ()
	{
		List<Castle.cuiAttributePair> RetList = base.getWindowDataAttributes ();
		RetList.Add(Castle.cuiFactory.makeAttr("PipDisabled", PipDisabled));
		RetList.Add(Castle.cuiFactory.makeAttr("PipUnfilled", PipUnfilled));
		RetList.Add(Castle.cuiFactory.makeAttr("PipFilled", PipFilled));
		RetList.Add(Castle.cuiFactory.makeAttr("PipActive", PipActive));

		// One PipSubWindowName entry is written per pip, in index order, so reloading rebuilds the
		// same indices.
		foreach(string s in pipSubWindowNames)
		{
			RetList.Add(Castle.cuiFactory.makeAttr("PipSubWindowName", s));
		}//end foreach


		return RetList;
	}//end getWindowDataAttributes
	
	public override void setWindowDataAttributes (List<Castle.cuiAttributePair> attributes)
	{
		base.setWindowDataAttributes (attributes);
		Castle.cuiAttributePair ap = null;
		// Names are appended to any already registered, not cleared first. attributes must not be
		// null.
		for(int i = 0; i < attributes.Count; i++)
		{
			ap = attributes[i];
			if(ap.Key == "PipDisabled")
				PipDisabled = Castle.dtManager.getDTManager().getTextValue(ap.Value);
			if(ap.Key == "PipUnfilled")
				PipUnfilled = Castle.dtManager.getDTManager().getTextValue(ap.Value);
			if(ap.Key == "PipFilled")
				PipFilled = Castle.dtManager.getDTManager().getTextValue(ap.Value);
			if(ap.Key == "PipActive")
				PipActive = Castle.dtManager.getDTManager().getTextValue(ap.Value);
			if(ap.Key == "PipSubWindowName")
			{
				appendPipSubWindow(ap.Value);
			}//end if
		}//end for
	}//end setWindowAttributes
}//end PipArray
