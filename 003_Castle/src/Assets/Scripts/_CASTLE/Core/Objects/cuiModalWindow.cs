/*
 * A window that pops up over others and closes itself when the user clicks or touches outside it
 * while it is open. The factories prefix the name with "modal.", and one of them can wrap an
 * existing window as a hidden, full-size child. ShowWindow and HideWindow set visibility together
 * with the Open/Closed state, and hiding raises onDismiss. Every cuiAnchoredWindow member is
 * implemented explicitly by forwarding to the inherited cuiWindow member.
 */
using System;
using Castle.Units;
using UnityEngine;

namespace Castle
{
	/*
	*	cuiModalWindow
	*	Description: Basic modal window class. E.g. context menus, pop-up windows
	*/
	public class cuiModalWindow : cuiWindow, cuiAnchoredWindow
	{
		static public cuiModalWindow makeModalWindow(cuiWindow parent, string name = "")
		{
			cuiModalWindow window = null;
			// The prefix is added only when it is missing: "menu" becomes "modal.menu", while
			// "modal.menu" stays unchanged.
			if(!name.StartsWith("modal."))
				name = "modal." + name;
			
			window = new cuiModalWindow(parent, name);
			
			return window;
		}
		static public cuiModalWindow makeModalWindow(cuiWindow window, cuiWindow parent, string name = "")
		{
			cuiModalWindow result = null;
			if(!name.StartsWith("modal."))
				name = "modal." + name;
			
			result = new cuiModalWindow(parent, name);
			// The wrapper fills its parent and starts hidden; the first overload leaves size and
			// visibility as the base sets them.
			result.RelativeSize = new Vector2f(1, 1);
			
			result.addSubWindow(window);
			
			result.Show = false;
			
			return result;
		}
		public enum ModalWindowState{
			Closed,
			Open,
			CLOSED = Closed // a name other versions of the code use
		}
		public cuiWindowAnchor Anchor {
			get{ return anchor;}
		}
		/// <summary>
		/// Starts Closed, so outside clicks and touches are ignored until ShowWindow runs.
		/// </summary>
		private ModalWindowState state = ModalWindowState.Closed;
		virtual public ModalWindowState State{
			get{ return state; }
			set { state = value; }
		}
		
		protected cuiWindowAnchor_Unity3DOrtho anchor;
		protected cuiModalWindow(cuiWindow parent, string name = "") : base(parent, name)
		{
			anchor = new cuiWindowAnchor_Unity3DOrtho(this);
		}
		
		#region cuiWindow implementation
		public event Defines.BasicWindowDelegate onDismiss;
		public void ShowWindow()
		{
			Show = true;
			state = ModalWindowState.Open;
		}
		public void HideWindow()
		{
			Show = false;
			state = ModalWindowState.Closed;
			// onDismiss is raised with a null argument on every HideWindow call, including the
			// automatic hide after an outside click or touch.
			if(onDismiss != null) {
				onDismiss(null);
			}
		}
		#endregion
		
		#region cuiAnchoredWindow implementation
		public cuiWindow getWindow()
		{
			return this;
		}
		
		#endregion
		public cuiAnchoredWindow Parent{
			// Returns null when the parent window does not implement cuiAnchoredWindow.
			get{ if(parent is cuiAnchoredWindow) return (cuiAnchoredWindow)parent; else return null;}
		}
		
		protected override void drawThis()
		{
		}
		
		protected override void receiveMouseInput(cuiMouseEvent mouseEvent)
		{
			// Closes only on a button-0 press that lands outside the window's screen bounds while
			// it is open and is not already used. The event is marked used before the base handler
			// runs, so the base and later receivers see it as consumed. The event is passed to the
			// base in every case.
			if(State != ModalWindowState.Closed && !containsScreenPos(mouseEvent.Pos) && mouseEvent.button(0) == cuiMouseEvent.MouseState.PRESS && !mouseEvent.Used) {
				mouseEvent.use();
				HideWindow();
			}
			base.receiveMouseInput(mouseEvent);
		}
		
		protected override void receiveTouchInput(cuiTouchEvent touchEvent)
		{
			// Touch counterpart of the mouse check; the touch position is converted to a Vector2i
			// before the bounds test.
			if(State != ModalWindowState.Closed && !containsScreenPos(new Vector2i(touchEvent.Pos)) && touchEvent.touchDown() && !touchEvent.Used){
				touchEvent.use();
				HideWindow();
			}
			base.receiveTouchInput(touchEvent);
		}
		
		protected override void destroyThis()
		{
			base.destroyThis();
			anchor.destroyAnchor();
		}
		public override cuiWindowDataType getWindowData ()
		{
			// TrimStart treats "Castle." as a set of characters and strips any leading run of
			// them. A name such as "Castle.cuiModalWindow" yields "cuiModalWindow", because
			// lowercase c is not in the set.
			return new cuiWindowDataType(null, getUnityType().ToString().TrimStart("Castle.".ToCharArray()), Name){attributes = getWindowDataAttributes()};
		}
		#region cuiAnchoredWindow implementation
		Vector2i cuiAnchoredWindow.getScreenPos ()
		{
			return getScreenPos();
		}
		
		Castle.Generics.ObservableEvent<cuiWindow, bool> cuiAnchoredWindow.onWindowShowEvent 
		{get{return onWindowShowEvent;} set{onWindowShowEvent = value;} }
		
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnParentEvent {
			add {
				// Each explicit accessor forwards to the matching inherited event, so subscribing
				// through the interface is the same as subscribing on the window.
				OnParentEvent += value;
			}
			remove {
				OnParentEvent -= value;
			}
		}
	
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnSizeEvent {
			add {
				OnSizeEvent += value;
			}
			remove {
				OnSizeEvent -= value;
			}
		}
	
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnPosEvent {
			add {
				OnPosEvent += value;
			}
			remove {
				OnPosEvent -= value;
			}
		}
	
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnScreenPosEvent {
			add {
				OnScreenPosEvent += value;
			}
			remove {
				OnScreenPosEvent -= value;
			}
		}
	
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnRotEvent {
			add {
				OnRotEvent += value;
			}
			remove {
				OnRotEvent -= value;
			}
		}
	
		event Defines.OnWindowShow cuiAnchoredWindow.OnShowEvent {
			add {
				OnShowEvent += value;
			}
			remove {
				OnShowEvent -= value;
			}
		}
	
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnWindowOrderChange {
			add {
				OnWindowOrderChange += value;
			}
			remove {
				OnWindowOrderChange -= value;
			}
		}
	
		event Defines.OnWindowUpdate cuiAnchoredWindow.OnUpdateEvent {
			add {
				OnUpdateEvent += value;
			}
			remove {
				OnUpdateEvent -= value;
			}
		}
	
		event Defines.BasicObjectDelegate cuiAnchoredWindow.OnNameEvent {
			add {
				OnNameEvent += value;
			}
			remove {
				OnNameEvent -= value;
			}
		}
		
		event Defines.OnWindowFocus cuiAnchoredWindow.onWindowFocus {
			add {
				onWindowFocus += value;
			}
			remove {
				onWindowFocus -= value;
			}
		}
	
		event Defines.BasicObjectDelegate cuiAnchoredWindow.OnWindowManagerChange {
			add {
				OnWindowManagerChange += value;
			}
			remove {
				OnWindowManagerChange -= value;
			}
		}
	
		string cuiAnchoredWindow.Name {
			get {
				return Name;
			}
		}
	
		bool cuiAnchoredWindow.Show {
			get {
				return Show;
			}
		}
	
		bool cuiAnchoredWindow.WindowShow {
			get {
				return WindowShow;
			}
		}
		#endregion
	}
}
