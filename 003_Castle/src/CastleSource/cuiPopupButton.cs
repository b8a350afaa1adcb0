/*
 * A button that opens and closes a modal window whose content is loaded from an XML layout
 * resource. Setting ModalResourcePath loads the layout into modalLayout. The modal window is
 * created on demand in clicked or handleInput, or found again among the sub-windows. addSubWindow
 * places the layout inside the modal once a modal child is attached. Each click fires a
 * user-action event, plays the exit and enter sounds, and toggles the modal between shown and
 * hidden, raising onOpen or onClose first. getWindowData saves the button and its modal child, and
 * also writes the modal layout back to its resource path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Castle.Units;
using Castle.Generics;

namespace Castle
{
	public class cuiPopupButton : cuiButton, cuiAnchoredTextWindow, cuiAnchoredWindow
	{
		/// <summary>
		/// Path of the modal's XML layout; it is also written out as this button's resource-path
		/// attribute.
		/// </summary>
		private string modalResourcePath;
		private cuiModalWindow modalWindow;
		/// <summary>
		/// Top window of the layout loaded from modalResourcePath; it becomes the modal window's
		/// content.
		/// </summary>
		private cuiWindow modalLayout;
		protected cuiTextMeshWindowAnchor_Unity3DOrtho anchor;
		
		public bool clickSendsOnButtonAction = true;
		
		#region Delegate references
		/// <summary>
		/// Both events are raised with a null sender, just before the modal is shown or hidden.
		/// </summary>
		public event Defines.BasicWindowDelegate onOpen;
		public event Defines.BasicWindowDelegate onClose;
		#endregion
		
		#region Factory Methods
		
		protected cuiPopupButton (cuiWindow parent, string name) : 
			base(parent, name)
		{
			anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho (this);
		}
		
		public static cuiPopupButton makePopupButton (cuiWindow parent, string name = "")
		{
			cuiPopupButton popupButton = null;
			popupButton = new cuiPopupButton (parent, name);
			return popupButton;
		}
		
		#endregion

		public string ModalResourcePath
		{
			get
			{
				return modalResourcePath;
			}
			set
			{
				// An empty string is ignored, so the previous path and layout stay in place.
				if(value != string.Empty)
				{
					dtTextInterface textInterFace = 
						dtManager.getDTManager().getText("ModalResourcePath", true);
					// One assignment stores the path in the field and in the shared text value
					// named "ModalResourcePath".
					textInterFace.RawValue = modalResourcePath = value;
					cuiLayoutReader_XML modalReader = new cuiLayoutReader_XML();
					// The load happens at once, so each new path replaces modalLayout with a
					// freshly read window tree.
					modalReader.loadFromResource( value, null );
					modalLayout = modalReader.getTopWindow();
				}
			}
		}
		
		public cuiModalWindow ModalWindow
		{
			get
			{
				//**Mobile will re-instatiate PopupButton Obj!!!!
				if(modalWindow == null)
				{
					// Finds and caches the first cuiModalWindow among the sub-windows, so a modal
					// added through layout data is picked up.
					foreach(cuiWindow w in SubWindows)
					{
						if(w is cuiModalWindow)
						{
							modalWindow = (cuiModalWindow)w;
							return modalWindow;
						}
					}
					return null;
				}
				else
				{
					return modalWindow;
				}
			}
			
			set
			{
				modalWindow = value;
			}
		}
		
		public override void handleInput (List<cuiInputEvent> inputEvents)
		{
			base.handleInput (inputEvents);
			
			// Each input pass makes sure a modal exists, built from the current modalLayout.
			if(ModalWindow == null)
			{
				modalWindow = cuiModalWindow.makeModalWindow(modalLayout, this, Name);
			}
		}
		
		#region Mouse/Touch Input Overrides
		protected override void receiveMouseInput (cuiMouseEvent mouseEvent)
		{
			if( State != cuiButton.ButtonState.Disabled )
			{
				if( containsScreenPos( mouseEvent.Pos ) )
				{
					// A press while already Depressed falls through to the hover branch instead of
					// clicking again.
					if( State != cuiButton.ButtonState.Depressed && mouseEvent.button( 0 ) == cuiMouseEvent.MouseState.PRESS )
					{
						if( !mouseEvent.Used )
						{
							// The event is consumed before clicked runs, so windows handled later
							// do not act on the same press.
							mouseEvent.use();
							
							clicked();
						}
					}
					else if( State != cuiButton.ButtonState.Hover && !mouseEvent.Used )
					{
						mouseEvent.use();
						
						enterHover();
					}
				}
				else if( State == cuiButton.ButtonState.Hover )
				{
					exitHover();
				}
				
				// Checked after the press branch, so the same PRESS that set Depressed does not
				// release it; a later RELEASE or UP does.
				if( State == cuiButton.ButtonState.Depressed )
				{
					if( mouseEvent.button( 0 ) == cuiMouseEvent.MouseState.RELEASE || mouseEvent.button( 0 ) == cuiMouseEvent.MouseState.UP )
					{
						released();
					}
				}
			}
			else 
			{	//Button Disabled
				// A disabled button still swallows presses over it, so they do not reach windows
				// behind it.
				if( containsScreenPos( mouseEvent.Pos ) && mouseEvent.button( 0 ) == cuiMouseEvent.MouseState.PRESS && !mouseEvent.Used )
				{
					mouseEvent.use();
				}
			}
			
			base.receiveMouseInput (mouseEvent);
		}
		
		protected override void receiveTouchInput (cuiTouchEvent touchEvent)
		{
			if( State != cuiButton.ButtonState.Disabled )
			{
				// The touch position is converted to integer screen coordinates for the hit test.
				if( containsScreenPos(new Vector2i(touchEvent.Pos)))
				{
					if( State != cuiButton.ButtonState.Depressed && touchEvent.touchDown() )
					{
						if( !touchEvent.Used )
						{
							touchEvent.use();
							
							clicked();
						}
					}
					else if( State != cuiButton.ButtonState.Hover && !touchEvent.Used )
					{
						touchEvent.use();
						
						enterHover();
					}
				}
				else if( State == cuiButton.ButtonState.Hover )
				{
					exitHover();
				}
				
				if( State == cuiButton.ButtonState.Depressed )
				{
					// The touch counterpart of a mouse release is the ENDED state.
					if( touchEvent.State == cuiTouchEvent.TouchState.ENDED )
					{
						released();
					}
				}
			}
			else 
			{	//Button Disabled
				if( containsScreenPos(new Vector2i(touchEvent.Pos)) && touchEvent.touchDown() && !touchEvent.Used )
				{
					touchEvent.use();
				}
			}
			
			base.receiveTouchInput (touchEvent);
		}
		
		#endregion Mouse/Touch Input Overrides

		protected override void clicked()
		{
			if( State != cuiButton.ButtonState.Depressed )
			{
				// Queues a public user-action event keyed by the text value's UID and carrying
				// this button's Value.
				cmManager.get ().addEvent (cmEvent.makeEvent (textValue.getUID (), 
																cmEvent.EventClass.USER_ACTION,
																EventPriority,
																cmEvent.EventInstance.INSTANCE,
																"cuiButton.clicked", Value,
																cmEvent.EventAccess.PUBLIC));

				// The exit sound uses the old state and the enter sound below uses Depressed, so
				// the order of these calls matters.
				playSound( State, cuiButton.ButtonStateTransition.Exit );
				State = cuiButton.ButtonState.Depressed;
				
				sendOnClickDelegate();
				// Creates the modal if neither the cache nor the sub-windows has one, so the
				// toggle below has a window to act on.
				if(ModalWindow == null)
				{
					modalWindow = cuiModalWindow.makeModalWindow(modalLayout, this, Name);
				}
				// Toggle: a CLOSED modal is shown; in any other state it is hidden.
				if(ModalWindow.State == cuiModalWindow.ModalWindowState.CLOSED)
				{
					if(onOpen != null) 
					{
						onOpen(null);
					}
					ModalWindow.ShowWindow();
				}
				else
				{
					if(onClose != null) 
					{
						onClose(null);
					}
					ModalWindow.HideWindow();
				}

				playSound( State, cuiButton.ButtonStateTransition.Enter );
				
				if( WindowManager != null )
				{
					// Focus moves to this button only when it belongs to a window manager.
					WindowManager.setWindowFocus( this );
				}
			}
		}
		
		public override bool addSubWindow (cuiWindow window)
		{
			bool baseResult = base.addSubWindow (window);
			
			// Content is attached only when the added window is a modal and ModalWindow then
			// resolves to one.
			if(window is cuiModalWindow && ModalWindow != null)
			{
				modalWindow.addSubWindow(modalLayout);
			}
			
			return baseResult;
		}
		
		public override List<cuiAttributePair> getWindowDataAttributes ()
		{
			List<cuiAttributePair> attrs = base.getWindowDataAttributes ();
			attrs.Add(cuiFactory.makeResourcePathAttr (modalResourcePath));
			
			return attrs;
		}
		
		/// <summary>
		/// The type name has leading characters from the set C,a,s,t,l,e,. trimmed off; for example
		/// "Castle.cuiPopupButton" becomes "cuiPopupButton", since lowercase c is not in the set.
		/// The modal is added first, the loop skips background and modal windows so the modal is
		/// saved only once, and the modal layout file is written each time this runs.
		/// </summary>
		public override cuiWindowDataType getWindowData ()
		{
			//string thisType, string thisName
			cuiWindowDataType dat = new cuiWindowDataType (null, 
													this.getUnityType ().ToString ().TrimStart ("Castle.".ToCharArray()), 
													Name);
			dat.attributes = getWindowDataAttributes ();
			
			if(modalWindow != null)
			{
				dat.addChild(modalWindow.getWindowData());
			}
			
			foreach(cuiWindow w in SubWindows)
			{
				if(!isBackground(w) && !(w is cuiModalWindow))
				{
					dat.children.Add(w.getWindowData ());
				}
			}
			SaveModalLayout();
			
			return dat;
		}
		
		public void SaveModalLayout()
		{
			// Nothing is written until a non-empty path has been set and a layout has been loaded.
			if(modalResourcePath != string.Empty && modalLayout != null)
			{
				cuiLayoutWriter_XML modalWriter = new cuiLayoutWriter_XML();
				modalWriter.write(modalLayout.getWindowData());
				modalWriter.saveToPath(modalResourcePath);
			}
		}
		
		public override void setWindowDataAttributes (List<cuiAttributePair> attributes)
		{
			base.setWindowDataAttributes (attributes);
			cuiAttributePair attr = null;
			for (int i = 0; i < attributes.Count; i++) { 
				attr = attributes[i];
				switch (attr.Key)
				{
					// The key "ResourcePath" sets the modal layout path, which also loads the
					// layout at once.
					case "ResourcePath":
						ModalResourcePath = attr.Value;
						break;
				}
			}
		}
		
		#region cuiAnchoredWindow
		public cuiAnchoredWindow Parent 
		{
			get 
			{
				if(this.parent is cuiAnchoredWindow)
					return (cuiAnchoredWindow)parent;
				else
					return null;
			}
		}
		
		public cuiWindow getWindow ()
		{
			return this;
		}
		
		public cuiWindowAnchor Anchor
		{
			get
			{
				return anchor;
			}
		}
		#endregion

		protected override void destroyThis()
		{
			// Only the text-mesh anchor is released here.
			anchor.destroyAnchor();
		}
		
		#region cuiAnchoredTextWindow Explicit Implementation
		
		/// <summary>
		/// The explicit interface members below forward to members this button inherits.
		/// </summary>
		void cuiAnchoredTextWindow.sendNewRequiredHeight()
		{sendNewRequiredHeight();}
		bool cuiAnchoredTextWindow.DebugBorder 
		{
			get{return DebugBorder;}
		}
		ObservableEvent<string> cuiAnchoredTextWindow.onValueChange 
		{
			get{return onValueChange;}
			set{onValueChange = value;}
		}
		event Defines.SetDtTextDelegate cuiAnchoredTextWindow.onSetText 
		{
			add{onSetText += value;}
			remove{onSetText -= value;}
		}
		event Defines.SetDtFontDelegate cuiAnchoredTextWindow.onSetFont 
		{
			add{onSetFont += value;}
			remove{onSetFont -= value;}
		}
		
		#endregion
		
		#region cuiAnchoredWindow Explicit Implementation
		Vector2i cuiAnchoredWindow.getScreenPos()
		{return getScreenPos();}
		
		ObservableEvent<cuiWindow, bool> cuiAnchoredWindow.onWindowShowEvent
		{
			get
			{
				return onWindowShowEvent;
			}
			set
			{
				onWindowShowEvent = value;
			}
		}
		string cuiAnchoredWindow.Name
		{get{return Name;}}
		bool cuiAnchoredWindow.Show
		{get{return Show;}}
		bool cuiAnchoredWindow.WindowShow
		{get{return WindowShow;}}
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnParentEvent
		{
			add {OnParentEvent += value;}
			remove {OnParentEvent -= value;}
		}
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnSizeEvent
		{
			add {OnSizeEvent += value;}
			remove {OnSizeEvent -= value;}
		}
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnPosEvent
		{
			add {OnPosEvent += value;}
			remove {OnPosEvent -= value;}
		}
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnScreenPosEvent
		{
			add {OnScreenPosEvent += value;}
			remove {OnScreenPosEvent -= value;}
		}
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnRotEvent
		{
			add {OnRotEvent += value;}
			remove {OnRotEvent -= value;}
		}
		event Defines.OnWindowShow cuiAnchoredWindow.OnShowEvent
		{
			add {OnShowEvent += value;}
			remove {OnShowEvent -= value;}
		}
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnWindowOrderChange
		{
			add {OnWindowOrderChange += value;}
			remove {OnWindowOrderChange -= value;}
		}
		event Defines.OnWindowUpdate cuiAnchoredWindow.OnUpdateEvent
		{
			add {OnUpdateEvent += value;}
			remove {OnUpdateEvent -= value;}
		}
		event Defines.BasicObjectDelegate cuiAnchoredWindow.OnNameEvent
		{
			add {OnNameEvent += value;}
			remove {OnNameEvent -= value;}
		}
		event Defines.OnWindowFocus cuiAnchoredWindow.onWindowFocus
		{
			add {onWindowFocus += value;}
			remove {onWindowFocus -= value;}
		}
		
		event Defines.BasicObjectDelegate cuiAnchoredWindow.OnWindowManagerChange
		{
			add {OnWindowManagerChange += value;}
			remove {OnWindowManagerChange -= value;}
		}
		#endregion
	}
}
