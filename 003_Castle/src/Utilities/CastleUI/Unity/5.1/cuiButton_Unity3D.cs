/*
 * A button window that gets an orthographic text-mesh anchor in every constructor and whose own
 * drawThis is empty. Most members are explicit interface implementations. They forward
 * cuiAnchoredTextWindow and cuiAnchoredWindow calls, properties and event subscriptions to the
 * members this class inherits, so code holding only an interface reference reaches the button's
 * state and events. Destruction runs the base teardown first and the anchor's teardown after it.
 */
using UnityEngine;
using Castle.Units;
using Castle.Generics;

namespace Castle
{
	public class cuiButton_Unity3D : cuiButton_Unity, cuiAnchoredTextWindow, cuiAnchoredWindow
	{
		/// <summary>
		/// Created once per instance in the constructor and torn down in destroyThis; the Anchor
		/// property exposes it as the general cuiWindowAnchor type.
		/// </summary>
		protected cuiTextMeshWindowAnchor_Unity3DOrtho anchor;

		/// <summary>
		/// Each constructor passes its arguments to the matching base constructor before building
		/// the anchor, so the anchor is given a window whose base state is already set.
		/// </summary>
		protected cuiButton_Unity3D(cuiWindow parent, string name) : base(parent, name)
		{
			anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
		}

		protected cuiButton_Unity3D(cuiWindow parent, string val, string name) : base(parent, val, name)
		{
			anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
		}

		protected cuiButton_Unity3D(cuiWindow parent, dtTextInterface text, string name) : base(parent, text, name)
		{
			anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
		}

		/// <summary>
		/// Passes an empty string as the name, so this overload yields an unnamed button.
		/// </summary>
		public static cuiButton_Unity3D makeButton_Unity3D(cuiWindow parent)
		{
			return new cuiButton_Unity3D(parent, string.Empty);
		}

		public static cuiButton_Unity3D makeButton_Unity3D(cuiWindow parent, string name)
		{
			return new cuiButton_Unity3D(parent, name);
		}

		public static cuiButton_Unity3D makeButton_Unity3D(cuiWindow parent, string val, string name)
		{
			return new cuiButton_Unity3D(parent, val, name);
		}

		public static cuiButton_Unity3D makeButton_Unity3D(cuiWindow parent, dtTextInterface text, string name)
		{
			return new cuiButton_Unity3D(parent, text, name);
		}

		/// <summary>
		/// Left empty, so this class adds no drawing of its own in the draw pass.
		/// </summary>
		protected override void drawThis()
		{
		}

		/// <summary>
		/// Returns null when the parent does not implement cuiAnchoredWindow, including when there
		/// is no parent.
		/// </summary>
		public cuiAnchoredWindow Parent
		{
			get
			{
				if (parent is cuiAnchoredWindow)
				{
					return (cuiAnchoredWindow)parent;
				}
				return null;
			}
		}

		/// <summary>
		/// Gives interface-typed callers the concrete window object back.
		/// </summary>
		public cuiWindow getWindow()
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

		/// <summary>
		/// The base teardown runs before the anchor is destroyed; keep this order when adding
		/// cleanup.
		/// </summary>
		protected override void destroyThis()
		{
			base.destroyThis();
			anchor.destroyAnchor();
		}

		#region cuiAnchoredTextWindow
		/// <summary>
		/// Explicit implementation, reachable only through a cuiAnchoredTextWindow reference; it
		/// calls the inherited method of the same name.
		/// </summary>
		void cuiAnchoredTextWindow.sendNewRequiredHeight()
		{
			sendNewRequiredHeight();
		}

		bool cuiAnchoredTextWindow.DebugBorder
		{
			get
			{
				return DebugBorder;
			}
		}

		/// <summary>
		/// The setter replaces the inherited observable itself instead of adding a listener, so any
		/// listeners held by the old object are no longer reachable through this property.
		/// </summary>
		ObservableEvent<string> cuiAnchoredTextWindow.onValueChange
		{
			get
			{
				return this.onValueChange;
			}
			set
			{
				onValueChange = value;
			}
		}

		/// <summary>
		/// Adding or removing a handler through the interface changes the inherited event, so both
		/// kinds of reference see the same subscriber list.
		/// </summary>
		event Defines.SetDtTextDelegate cuiAnchoredTextWindow.onSetText
		{
			add
			{
				this.onSetText += value;
			}
			remove
			{
				this.onSetText -= value;
			}
		}

		event Defines.SetDtFontDelegate cuiAnchoredTextWindow.onSetFont
		{
			add
			{
				this.onSetFont += value;
			}
			remove
			{
				this.onSetFont -= value;
			}
		}

		/// <summary>
		/// The remaining members repeat the same pattern for cuiAnchoredWindow, each forwarding
		/// directly to the inherited member of the same name.
		/// </summary>
		Vector2i cuiAnchoredWindow.getScreenPos()
		{
			return getScreenPos();
		}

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
		{
			get
			{
				return Name;
			}
		}

		bool cuiAnchoredWindow.Show
		{
			get
			{
				return Show;
			}
		}

		bool cuiAnchoredWindow.WindowShow
		{
			get
			{
				return WindowShow;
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
