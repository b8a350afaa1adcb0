/*
 * Makes a graphic control usable as an anchored window. It creates a window anchor at
 * construction, exposes it through Anchor, and destroys it after the base teardown. It draws
 * nothing of its own, and each explicit cuiAnchoredWindow member forwards to the class's own
 * member of the same name.
 */
using UnityEngine;
using Castle.Generics;
using Castle.Units;

namespace Castle {
	public class cuiGraphicControl_Unity3D : cuiGraphicControl, cuiAnchoredWindow
	{
		/// <summary>
		/// This uses the plain window anchor type, not the GameObject anchor used by
		/// cuiGameObjectWindow_Unity3D; it is set once in the constructor.
		/// </summary>
		protected cuiWindowAnchor_Unity3DOrtho anchor;
		
		/// <summary>
		/// The constructor is public, unlike the GameObject window, so callers construct this class
		/// directly; the anchor is created only after the base constructor has run.
		/// </summary>
		public cuiGraphicControl_Unity3D( cuiWindow parent, string name) : base(parent, name)
		{
			this.anchor = new cuiWindowAnchor_Unity3DOrtho(this);
		}
		
		/// <summary>
		/// Empty override: this control adds no drawing to whatever the base drawing path does.
		/// </summary>
		protected override void drawThis()
		{
		}
		
		/// <summary>
		/// Returns null when there is no parent or the parent is not an anchored window.
		/// </summary>
		public cuiAnchoredWindow Parent { get { return parent as cuiAnchoredWindow; } }
		public cuiWindowAnchor Anchor { get { return this.anchor; } } 
		public cuiWindow getWindow() { return this; }
		
		
		protected override void destroyThis ()
		{
			// The anchor is destroyed only after the base teardown completes.
			base.destroyThis ();
			this.anchor.destroyAnchor();
		}
		
		
		// Fullfill cuiAnchoredWindow
		
		Vector2i cuiAnchoredWindow.getScreenPos() {
			// Inside an explicit implementation this.getScreenPos() binds to the class method, not
			// to this interface method, so the call forwards instead of recursing.
			return this.getScreenPos();
		}
		
		/// <summary>
		/// Setting this property through the interface replaces the window's own observable.
		/// </summary>
		ObservableEvent<cuiWindow, bool> cuiAnchoredWindow.onWindowShowEvent {
			get {
				return this.onWindowShowEvent;
			}
			set {
				this.onWindowShowEvent = value;
			}
		}
		
		string cuiAnchoredWindow.Name {
			get {
				return this.Name;
			}
		}
		
		bool cuiAnchoredWindow.Show {
			get {
				return this.Show;
			}
		}
		
		bool cuiAnchoredWindow.WindowShow {
			get {
				return this.WindowShow;
			}
		}
		
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnParentEvent {
			add {
				this.OnParentEvent += value;
			}
			remove {
				this.OnParentEvent -= value;
			}
		}
		
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnSizeEvent {
			add {
				this.OnSizeEvent += value;
			}
			remove {
				this.OnSizeEvent -= value;
			}
		}
		
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnPosEvent {
			add {
				this.OnPosEvent += value;
			}
			remove {
				this.OnPosEvent -= value;
			}
		}
		
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnScreenPosEvent {
			add {
				this.OnScreenPosEvent += value;
			}
			remove {
				this.OnScreenPosEvent -= value;
			}
		}
		
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnRotEvent {
			add {
				this.OnRotEvent += value;
			}
			remove {
				this.OnRotEvent -= value;
			}
		}
		
		event Defines.OnWindowShow cuiAnchoredWindow.OnShowEvent {
			add {
				this.OnShowEvent += value;
			}
			remove {
				this.OnShowEvent -= value;
			}
		}
		
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnWindowOrderChange {
			add {
				this.OnWindowOrderChange += value;
			}
			remove {
				this.OnWindowOrderChange -= value;
			}
		}

		event Defines.OnWindowUpdate cuiAnchoredWindow.OnUpdateEvent {
			add {
				this.OnUpdateEvent += value;
			}
			remove {
				this.OnUpdateEvent -= value;
			}
		}
		
		event Defines.BasicObjectDelegate cuiAnchoredWindow.OnNameEvent {
			add {
				this.OnNameEvent += value;
			}
			remove {
				this.OnNameEvent -= value;
			}
		}
		
		event Defines.OnWindowFocus cuiAnchoredWindow.onWindowFocus {
			add {
				this.onWindowFocus += value;
			}
			remove {
				this.onWindowFocus -= value;
			}
		}
		
		/// <summary>
		/// Every event forwarder in this class adds to and removes from the control's own event, so
		/// interface and direct subscribers share one invocation list.
		/// </summary>
		event Defines.BasicObjectDelegate cuiAnchoredWindow.OnWindowManagerChange {
			add {
				this.OnWindowManagerChange += value;
			}
			remove {
				this.OnWindowManagerChange -= value;
			}
		}
	}
}
