/*
 * Adapts two radio-button group windows to the Unity 3D orthographic renderer: a legacy one built
 * with a row and column count, and one built with a uid. Each holds a cuiWindowAnchor_Unity3DOrtho
 * created in its constructor and destroyed in destroyThis after the base cleanup. Every
 * cuiAnchoredWindow member is implemented explicitly by forwarding to the inherited member, so the
 * anchor and the class share the same events and state. The legacy class has a public constructor;
 * the other is built through its static factory.
 */
using System;
using UnityEngine;
using Castle.Generics;
using Castle.Units;

using cuiDefines = Castle.Defines;
using Castle;

namespace Castle
{
	/// <summary>
	/// Unlike the class below it has a public constructor and no factory, and it keeps the
	/// inherited getUnityType.
	/// </summary>
	public class cuiRadioButtonGroupLegacy_Unity3D : cuiRadioButtonGroupLegacy, cuiAnchoredWindow
	{
		protected cuiWindowAnchor_Unity3DOrtho anchor;

		/// <summary>
		/// Rows and columns go to the base unchanged; the anchor is created only after the base
		/// constructor has finished.
		/// </summary>
		public cuiRadioButtonGroupLegacy_Unity3D(cuiWindow parent, int rows, int columns, string name) : base(parent, rows, columns, name)
		{
			anchor = new cuiWindowAnchor_Unity3DOrtho(this);
		}

		protected override void drawThis()
		{
		}

		/// <summary>
		/// Yields null when the parent is null or not an anchored window, so callers must check
		/// before walking up the anchored tree.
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

		public cuiWindow getWindow()
		{
			return this;
		}
		/// <summary>
		/// Base cleanup runs before the anchor is destroyed; the field is not cleared, so Anchor
		/// still returns the destroyed anchor afterwards.
		/// </summary>
		protected override void destroyThis()
		{
			base.destroyThis();

			anchor.destroyAnchor();
		}
		/// <summary>
		/// Forwards to the inherited getScreenPos; an explicit interface member cannot be called by
		/// its simple name, so this is not recursion.
		/// </summary>
		Vector2i cuiAnchoredWindow.getScreenPos()
		{
			return getScreenPos();
		}

		/// <summary>
		/// Setting this replaces the base object itself, not just its subscribers.
		/// </summary>
		ObservableEvent<cuiWindow, bool> cuiAnchoredWindow.onWindowShowEvent
		{
			get
			{
				return base.onWindowShowEvent;
			}
			set
			{
				base.onWindowShowEvent = value;
			}
		}

		string cuiAnchoredWindow.Name
		{
			get
			{
				return base.Name;
			}
		}

		bool cuiAnchoredWindow.Show
		{
			get
			{
				return base.Show;
			}
		}

		bool cuiAnchoredWindow.WindowShow
		{
			get
			{
				return base.WindowShow;
			}
		}

		/// <summary>
		/// Handlers added through the interface go onto the base event's list, so removing them on
		/// either the interface or the class detaches them.
		/// </summary>
		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnParentEvent
		{
			add
			{
				base.OnParentEvent += value;
			}
			remove
			{
				base.OnParentEvent -= value;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnSizeEvent
		{
			add
			{
				base.OnSizeEvent += value;
			}
			remove
			{
				base.OnSizeEvent -= value;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnPosEvent
		{
			add
			{
				base.OnPosEvent += value;
			}
			remove
			{
				base.OnPosEvent -= value;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnScreenPosEvent
		{
			add
			{
				base.OnScreenPosEvent += value;
			}
			remove
			{
				base.OnScreenPosEvent -= value;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnRotEvent
		{
			add
			{
				base.OnRotEvent += value;
			}
			remove
			{
				base.OnRotEvent -= value;
			}
		}

		event cuiDefines.OnWindowShow cuiAnchoredWindow.OnShowEvent
		{
			add
			{
				base.OnShowEvent += value;
			}
			remove
			{
				base.OnShowEvent -= value;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnWindowOrderChange
		{
			add
			{
				base.OnWindowOrderChange += value;
			}
			remove
			{
				base.OnWindowOrderChange -= value;
			}
		}

		event cuiDefines.OnWindowUpdate cuiAnchoredWindow.OnUpdateEvent
		{
			add
			{
				base.OnUpdateEvent += value;
			}
			remove
			{
				base.OnUpdateEvent -= value;
			}
		}

		event cuiDefines.BasicObjectDelegate cuiAnchoredWindow.OnNameEvent
		{
			add
			{
				base.OnNameEvent += value;
			}
			remove
			{
				base.OnNameEvent -= value;
			}
		}

		event cuiDefines.OnWindowFocus cuiAnchoredWindow.onWindowFocus
		{
			add
			{
				base.onWindowFocus += value;
			}
			remove
			{
				base.onWindowFocus -= value;
			}
		}

		event cuiDefines.BasicObjectDelegate cuiAnchoredWindow.OnWindowManagerChange
		{
			add
			{
				base.OnWindowManagerChange += value;
			}
			remove
			{
				base.OnWindowManagerChange -= value;
			}
		}
	}

	public class cuiRadioButtonGroup_Unity3D : cuiRadioButtonGroup, cuiAnchoredWindow
	{
		protected cuiWindowAnchor_Unity3DOrtho anchor;

		/// <summary>
		/// Protected, so makeRadioButtonGroup_Unity3D is the way to create one from outside its
		/// subclasses.
		/// </summary>
		protected cuiRadioButtonGroup_Unity3D(cuiWindow parent, string uid, string name) : base(parent, uid, name)
		{
			anchor = new cuiWindowAnchor_Unity3DOrtho(this);
		}

		/// <summary>
		/// name defaults to the empty string; uid is passed on unchanged.
		/// </summary>
		public static cuiRadioButtonGroup_Unity3D makeRadioButtonGroup_Unity3D(cuiWindow parent, string uid, string name = "")
		{
			cuiRadioButtonGroup_Unity3D rg = null;

			rg = new cuiRadioButtonGroup_Unity3D(parent, uid, name);

			return rg;
		}

		protected override void drawThis()
		{

		}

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
		/// Reports the shared cuiRadioButtonGroup type, not this Unity 3D subclass.
		/// </summary>
		public override Type getUnityType()
		{
			return typeof(cuiRadioButtonGroup);
		}

		/// <summary>
		/// Exposes the orthographic anchor under the general cuiWindowAnchor type.
		/// </summary>
		public cuiWindowAnchor Anchor
		{
			get
			{
				return anchor;
			}
		}

		public cuiWindow getWindow()
		{
			return this;
		}
		/// <summary>
		/// Same order as the legacy class: base cleanup first, then the anchor.
		/// </summary>
		protected override void destroyThis()
		{
			base.destroyThis();

			anchor.destroyAnchor();
		}

		Vector2i cuiAnchoredWindow.getScreenPos()
		{
			return getScreenPos();
		}

		ObservableEvent<cuiWindow, bool> cuiAnchoredWindow.onWindowShowEvent
		{
			get
			{
				return base.onWindowShowEvent;
			}
			set
			{
				base.onWindowShowEvent = value;
			}
		}

		string cuiAnchoredWindow.Name
		{
			get
			{
				return base.Name;
			}
		}

		bool cuiAnchoredWindow.Show
		{
			get
			{
				return base.Show;
			}
		}

		bool cuiAnchoredWindow.WindowShow
		{
			get
			{
				return base.WindowShow;
			}
		}

		/// <summary>
		/// As in the legacy class, each event below forwards add and remove to the base event of
		/// the same name.
		/// </summary>
		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnParentEvent
		{
			add
			{
				base.OnParentEvent += value;
			}
			remove
			{
				base.OnParentEvent -= value;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnSizeEvent
		{
			add
			{
				base.OnSizeEvent += value;
			}
			remove
			{
				base.OnSizeEvent -= value;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnPosEvent
		{
			add
			{
				base.OnPosEvent += value;
			}
			remove
			{
				base.OnPosEvent -= value;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnScreenPosEvent
		{
			add
			{
				base.OnScreenPosEvent += value;
			}
			remove
			{
				base.OnScreenPosEvent -= value;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnRotEvent
		{
			add
			{
				base.OnRotEvent += value;
			}
			remove
			{
				base.OnRotEvent -= value;
			}
		}

		event cuiDefines.OnWindowShow cuiAnchoredWindow.OnShowEvent
		{
			add
			{
				base.OnShowEvent += value;
			}
			remove
			{
				base.OnShowEvent -= value;
			}
		}

		event cuiDefines.BasicWindowDelegate cuiAnchoredWindow.OnWindowOrderChange
		{
			add
			{
				base.OnWindowOrderChange += value;
			}
			remove
			{
				base.OnWindowOrderChange -= value;
			}
		}

		event cuiDefines.OnWindowUpdate cuiAnchoredWindow.OnUpdateEvent
		{
			add
			{
				base.OnUpdateEvent += value;
			}
			remove
			{
				base.OnUpdateEvent -= value;
			}
		}

		event cuiDefines.BasicObjectDelegate cuiAnchoredWindow.OnNameEvent
		{
			add
			{
				base.OnNameEvent += value;
			}
			remove
			{
				base.OnNameEvent -= value;
			}
		}

		event cuiDefines.OnWindowFocus cuiAnchoredWindow.onWindowFocus
		{
			add
			{
				base.onWindowFocus += value;
			}
			remove
			{
				base.onWindowFocus -= value;
			}
		}

		event cuiDefines.BasicObjectDelegate cuiAnchoredWindow.OnWindowManagerChange
		{
			add
			{
				base.OnWindowManagerChange += value;
			}
			remove
			{
				base.OnWindowManagerChange -= value;
			}
		}
	}
}
