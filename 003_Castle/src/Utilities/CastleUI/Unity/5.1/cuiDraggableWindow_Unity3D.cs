/*
 * Adds an orthographic window anchor to a draggable window. The anchor is made in the constructor
 * and torn down after the base teardown. drawThis is empty, so this class adds no drawing of its
 * own. The explicit cuiAnchoredWindow members forward properties and event subscriptions to the
 * inherited members, so code holding only the interface works on the same state and event lists.
 */
using UnityEngine;
using System;
using Castle.Units;
using Castle.Generics;

namespace Castle
{
	public class cuiDraggableWindow_Unity3D : cuiDraggableWindow, cuiAnchoredWindow
	{
		/// <summary>
		/// Exposed through Anchor as the general cuiWindowAnchor type.
		/// </summary>
		protected cuiWindowAnchor_Unity3DOrtho anchor;

		/// <summary>
		/// Runs the base constructor first, so the anchor is built around a window whose base state
		/// is set.
		/// </summary>
		protected cuiDraggableWindow_Unity3D(cuiWindow parent, string name) : base(parent, name)
		{
			anchor = new cuiWindowAnchor_Unity3DOrtho(this);
		}

		/// <summary>
		/// Defaulting the name to an empty string gives an unnamed window.
		/// </summary>
		public static cuiDraggableWindow_Unity3D makeDraggableWindow_Unity3D(cuiWindow parent, string name = "")
		{
			cuiDraggableWindow_Unity3D win = new cuiDraggableWindow_Unity3D(parent, name);
			return win;
		}

		/// <summary>
		/// Left empty on purpose-neutral grounds: this class draws nothing in the draw pass itself.
		/// </summary>
		protected override void drawThis()
		{

		}

		#region cuiAnchoredWindow
		/// <summary>
		/// Returns null when the parent is missing or does not implement cuiAnchoredWindow.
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

		public cuiWindowAnchor Anchor
		{
			get
			{
				return anchor;
			}
		}

		/// <summary>
		/// Gives interface-typed callers the concrete window back.
		/// </summary>
		public cuiWindow getWindow()
		{
			return this;
		}

		/// <summary>
		/// Keep the base teardown ahead of the anchor's when adding cleanup steps.
		/// </summary>
		protected override void destroyThis()
		{
			base.destroyThis();
			anchor.destroyAnchor();
		}

		/// <summary>
		/// Reports the platform-neutral cuiDraggableWindow type.
		/// </summary>
		public override System.Type getUnityType()
		{
			return typeof(cuiDraggableWindow);
		}

		/// <summary>
		/// Forwards to the inherited method.
		/// </summary>
		Vector2i cuiAnchoredWindow.getScreenPos()
		{
			return getScreenPos();
		}

		/// <summary>
		/// The setter replaces the inherited observable object, so listeners held by the old one
		/// are no longer reachable here.
		/// </summary>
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
