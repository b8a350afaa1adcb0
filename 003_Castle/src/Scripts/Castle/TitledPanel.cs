using System;
using System.Collections.Generic;

namespace Castle
{
	/// <summary>
	/// Stacks a child named "TitleBar" above one named "ContentWindow"; the content fills the
	/// height left below the title.
	/// </summary>
	public class TitledPanel : cuiWindow_Unity3D
	{
		private cuiWindow title;
		private cuiWindow content;
		
		//title variables
		protected float titleHeight;
		protected float titleWidth;
		protected string titleResourcePath;
		
		//////////
		// Properties
		//////////
		public float TitleHeight
		{
			set
			{
				titleHeight = value;
				setSizing();
			}//end set
			get
			{
				return titleHeight;
			}//end get
		}//end title height
		public float TitleWidth
		{
			set
			{
				titleWidth = value;
				setSizing();
			}//end set
			get
			{
				return titleWidth;
			}//end get
		}//end title width
		public string TitleResourcePath
		{
			set
			{
				titleResourcePath = value;
				setSizing();
			}//end set
			get
			{
				return titleResourcePath;
			}//end get
		}//end title content
		
		/////////
		// Constructor
		/////////
		protected TitledPanel(cuiWindow parent, string name) : base(parent,name)
		{
			// setSizing does nothing until WindowManager is set, so it runs again on the first
			// update. Update then unsubscribes itself.
			OnUpdateEvent += Update;
		}//end constructor
		
		/// <summary>
		/// Registers the function that creates type TitledPanel to the cuiFactory.
		/// This will allow the TitledPanel creation in data driven scripts / files.
		/// </summary>
		public static void registerFactoryMethod()
		{
			cuiFactory.addMakeTypeFunction(
				"TitledPanel",
				new cuiFactory.MakeWindowType(makeTitledPanel)
				);
		}//end registerFactoryMethod

		/// <summary>
		/// create a TitledPanel object with the associated parent based on a WindowDataType name, attributes, and xml children.
		/// </summary>
		/// <returns>A TitledPanel object with the passed designations.</returns>
		/// <param name="name">Name you wish the cuiWindow to have.</param>
		/// <param name="attributes">
		/// the list of the key/value pairs that relate to the different xml attributes of the document.
		/// These pairs get associates as variables names and values to the window object.
		/// </param>
		/// <param name="children">a list of data types that stores the xmlchild nodes attributes.</param>
		/// <param name="parent">after the window instance is constructed, this will be its parent window.</param>
		public static TitledPanel makeTitledPanel(
			string name = ""
			,List<cuiAttributePair> attributes = null
			,List<cuiWindowDataType> children = null
			,cuiWindow parent = null
			)
		{
			TitledPanel panel = new TitledPanel(parent, name);
			panel.setWindowDataAttributes(attributes);
			return panel;
		}//end makeTitledPanel
		
		private void Update()
		{
			setSizing();
			OnUpdateEvent -= Update;
		}//end Update

		protected override void onParentSizeChange(cuiWindow sender)
		{
			base.onParentSizeChange(sender);
			setSizing();
		}//end onParentSizeChange
		
		//////////
		// I/O Methods
		//////////
		public override List<cuiAttributePair> getWindowDataAttributes ()
		{
			List<cuiAttributePair> retList = base.getWindowDataAttributes ();
			// Written with the current culture; Convert.ToSingle reads it back with the current
			// culture too.
			retList.Add(cuiFactory.makeAttr("TitleHeight", titleHeight.ToString()));
			retList.Add(cuiFactory.makeAttr("TitleWidth", titleWidth.ToString()));
			retList.Add(cuiFactory.makeAttr("TitleResourcePath", titleResourcePath));
			return retList;
		}//end getWindowDataAttributes
		
		public override void setWindowDataAttributes (List<cuiAttributePair> attributes)
		{
			base.setWindowDataAttributes (attributes);
			cuiAttributePair ap = null;
			// The loop tolerates a null list. Each recognised key goes through a property setter,
			// so every one triggers a sizing pass.
			for(int i = 0; attributes != null && i < attributes.Count; i++)
			{
				ap = attributes[i];
				if(ap.Key == "TitleHeight")
				{
					TitleHeight = Convert.ToSingle(ap.value);
				}//end if
				else if(ap.Key == "TitleWidth")
				{
					TitleWidth = Convert.ToSingle(ap.value);
				}//end else if
				else if(ap.Key == "TitleResourcePath")
				{
					string temp;
					// The value is tried as a text key first; if the lookup returns an empty
					// string, the raw value is used as the path.
					if(( temp = dtManager.getDTManager().getTextValue(ap.value)) == string.Empty)
					{
						temp = ap.value;
					}//end if
					TitleResourcePath = temp;
				}//end else if
			}//end for
		}//end setWindowAttributes
		
		private void setSizing()
		{
			if(WindowManager != null)
			{
				//find the title and content window pieces
				for(int i = 0; i < SubWindows.Count; i++)
				{
					// Matches are kept in fields, so a panel whose children change keeps the last
					// TitleBar and ContentWindow found.
					if(SubWindows[i].Name == "TitleBar")
					{
						title = SubWindows[i];
					}//end if
					else if(SubWindows[i].Name == "ContentWindow")
					{
						content = SubWindows[i];
					}//end else if
				}//end for
				int titlePixelHeight = 0;
				int titlePixelPos = 0;
				if(title != null)
				{
					// titleHeight is a fraction of screen height: 0.05 on a 1080-pixel screen
					// gives 54 pixels. This pixel height replaces the relative height of 0 set
					// below.
					titlePixelHeight = (int)(WindowManager.getViewport().ScreenSize.y * titleHeight);
					title.RelativeSize = new Castle.Units.Vector2f(titleWidth,0);
					title.Size = new Castle.Units.Vector2i(title.Size.x,titlePixelHeight);
					titlePixelPos = title.Pos.y;
					// The background is created once and fills the title; later path changes only
					// swap its ResourcePath.
					if(title.Background == null && titleResourcePath != null)
					{
						title.Background = cuiGraphicControl.makeGraphicControl(title,titleResourcePath,"TitleBarBackground");
						title.Background.RelativeSize = new Castle.Units.Vector2f(1,1);
						title.Background.RelativePos = new Castle.Units.Vector2f(0,0);
					}//end if
					else if(title.Background != null && titleResourcePath != title.Background.ResourcePath)
					{
						title.Background.ResourcePath = titleResourcePath;
					}//end else if
				}//end if
				if(content != null)
				{
					// Content starts where the title ends. For a panel 600 high with the title at
					// 0 and 54 high, relative height is 546/600 = 0.91 and position y is 54.
					content.RelativeSize = new Castle.Units.Vector2f(1,((float)(Size.y-(titlePixelHeight+titlePixelPos)))/(float)Size.y);
					content.Pos = new Castle.Units.Vector2i(0,titlePixelHeight+titlePixelPos);
				}//end if
			}//end if
		}//end setSizing
	}//end TitledPanel
}//end Castle
