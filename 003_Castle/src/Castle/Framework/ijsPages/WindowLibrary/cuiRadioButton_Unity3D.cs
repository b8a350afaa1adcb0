/*
 * Adapts a radio button to the Unity 3D orthographic renderer by pairing it with a
 * cuiTextMeshWindowAnchor_Unity3DOrtho, created after the base constructor in each of the three
 * constructors and destroyed after base cleanup. It implements cuiAnchoredTextWindow so the anchor
 * can reach the text side of the button: the value change, text and font events and the
 * required-height request, all forwarded to inherited members. The cuiAnchoredWindow members
 * likewise forward to the base.
 */
using UnityEngine;
using Castle.Generics;
using Castle.Units;
using Castle.Commons;

using cuiDefines = Castle.Defines;
using Castle;

namespace Castle
{
	public class cuiRadioButton_Unity3D : cuiRadioButton_Unity, cuiAnchoredTextWindow
	{
		/// <summary>
		/// Set by every constructor; destroyThis destroys the anchor but leaves the field pointing
		/// at it.
		/// </summary>
		protected cuiTextMeshWindowAnchor_Unity3DOrtho anchor;

		protected cuiRadioButton_Unity3D(cuiWindow parent, string name) : base(parent, name)
		{
			anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
		}

		protected cuiRadioButton_Unity3D(cuiWindow parent, string val, string name) : base(parent, val, name)
		{
			anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
		}

		protected cuiRadioButton_Unity3D(cuiWindow parent, dtTextInterface text, string name) : base(parent, text, name)
		{
			anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
		}

		/// <summary>
		/// With only a parent this overload is chosen, since the other one requires text; val and
		/// name then default to empty strings.
		/// </summary>
		public static cuiRadioButton_Unity3D makeRadioButton_Unity3D(cuiWindow parent, string val = "", string name = "")
		{
			cuiRadioButton_Unity3D rb = new cuiRadioButton_Unity3D(parent, val, name);
			return rb;
		}

		/// <summary>
		/// Builds the button from a dtTextInterface instead of a plain string value.
		/// </summary>
		public static cuiRadioButton_Unity3D makeRadioButton_Unity3D(cuiWindow parent, dtTextInterface text, string name = "")
		{
			cuiRadioButton_Unity3D rb = new cuiRadioButton_Unity3D(parent, text, name);
			return rb;
		}

		protected override void drawThis()
		{

		}

		/// <summary>
		/// Null when the parent is null or not anchored.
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
		/// Base cleanup runs first, then the text-mesh anchor is destroyed.
		/// </summary>
		protected override void destroyThis()
		{
			base.destroyThis();

			anchor.destroyAnchor();
		}

		/// <summary>
		/// Calls the inherited sendNewRequiredHeight; an explicit member cannot be reached by its
		/// simple name, so this does not recurse.
		/// </summary>
		void cuiAnchoredTextWindow.sendNewRequiredHeight()
		{
			sendNewRequiredHeight();
		}

		/// <summary>
		/// Read-only through the interface.
		/// </summary>
		bool cuiAnchoredTextWindow.DebugBorder
		{
			get
			{
				return DebugBorder;
			}
		}

		/// <summary>
		/// The setter swaps the base object, so listeners on the previous one are no longer reached
		/// through this property.
		/// </summary>
		ObservableEvent<string> cuiAnchoredTextWindow.onValueChange
		{
			get
			{
				return base.onValueChange;
			}
			set
			{
				base.onValueChange = value;
			}
		}

		/// <summary>
		/// Text and font handlers added through the interface go straight onto the base events.
		/// </summary>
		event cuiDefines.SetDtTextDelegate cuiAnchoredTextWindow.onSetText
		{
			add
			{
				base.onSetText += value;
			}
			remove
			{
				base.onSetText -= value;
			}
		}

		event cuiDefines.SetDtFontDelegate cuiAnchoredTextWindow.onSetFont
		{
			add
			{
				base.onSetFont += value;
			}
			remove
			{
				base.onSetFont -= value;
			}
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
		/// Each window event below forwards add and remove to the base event of the same name.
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
