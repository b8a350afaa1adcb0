/*
 * Window type whose constructor creates a cuiWindowAnchor_Unity3DOrtho with itself as target, so
 * the anchor listens to this window's events and mirrors it in the Unity scene. The
 * cuiAnchoredWindow members are explicit implementations that forward to the base cuiWindow
 * members. Destroying the window also destroys its anchor.
 */
using UnityEngine;

using cCore		= Castle.Core;
using cUtil		= Castle.Utility;
using cUnits	= Castle.Units;
using cExt		= Castle.Extentions;
using cBase		= Castle;
using cGen		= Castle.Generics;
using cAuto		= Castle.AutoGen;

namespace Castle {
	public class cuiWindow_Unity3D : cuiWindow, cuiAnchoredWindow {

		protected cuiWindowAnchor_Unity3DOrtho anchor;

		protected cuiWindow_Unity3D(cuiWindow parent, string name)
		: base(parent, name) {
			// Runs after the base constructor, because the anchor's constructor reads this
			// window's name, show state and parent and subscribes to its events.
			anchor = new cuiWindowAnchor_Unity3DOrtho(this);
		}

		/// <summary>
		/// Plain factory; the name defaults to empty.
		/// </summary>
		public static cuiWindow_Unity3D makeWindow_Unity3D(cuiWindow parent, string name = ""){
			cuiWindow_Unity3D window = new cuiWindow_Unity3D (parent, name);
			return window;
		}

		/// <summary>
		/// Draws nothing itself.
		/// </summary>
		protected override void drawThis() {
		}

		/// <summary>
		/// A parent that is not a cuiAnchoredWindow reads as null, so the anchor treats this window
		/// as having no parent and hides and detaches it.
		/// </summary>
		cuiAnchoredWindow cuiAnchoredWindow.Parent {
			get {
				if (this.parent is cuiAnchoredWindow) {
					return this.parent as cuiAnchoredWindow;
				}
				return null;
			}
		}

		public cuiWindowAnchor Anchor { get { return anchor; } }

		public cuiWindow getWindow() {
			return this;
		}

		/// <summary>
		/// Reports the base cuiWindow type rather than cuiWindow_Unity3D.
		/// </summary>
		public override System.Type getUnityType() {
			return typeof(cuiWindow);
		}

		/// <summary>
		/// Base teardown runs first. destroyAnchor then detaches the anchor and may defer the pool
		/// deposit to the manager's next update.
		/// </summary>
		protected override void destroyThis() {
			base.destroyThis();

			anchor.destroyAnchor();
		}
	
		#region cuiAnchoredWindow implementation
		/// <summary>
		/// Each member below forwards straight to the matching base member or event.
		/// </summary>
		Castle.Units.Vector2i cuiAnchoredWindow.getScreenPos() {
			return base.getScreenPos();
		}
		Castle.Generics.ObservableEvent<cuiWindow,bool> cuiAnchoredWindow.onWindowShowEvent {
			get {
				return base.onWindowShowEvent;
			}
			set {
				base.onWindowShowEvent = value;
			}
		}
		
		string cuiAnchoredWindow.Name { get { return base.Name; } }
		bool cuiAnchoredWindow.Show { get { return base.Show; } }
		bool cuiAnchoredWindow.WindowShow { get { return base.WindowShow; } }
		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnParentEvent {
			add {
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
		#endregion
	}
}
