/*
 * Adapts a window built around a Unity GameObject to the anchored-window interfaces, so
 * anchor-driven layout can treat it like any other anchored window. Each instance creates its own
 * anchor at construction, exposes it through Anchor, and destroys it in destroyThis once the base
 * teardown has run. Instances come from two static factories: one wraps an existing GameObject,
 * and the other starts with none and records a prefab resource path. The explicit interface
 * members pass property reads, writes and event subscriptions to the class's own members of the
 * same name. Code that holds only the interface therefore sees the same state and events as code
 * that holds the class.
 */
using UnityEngine;
using Castle.Generics;
using Castle.Units;
using System;

namespace Castle {
	public class cuiGameObjectWindow_Unity3D : cuiGameObjectWindow, cuiAnchoredGameObjectWindow
	{
		/// <summary>
		/// Set once in the constructor and not reassigned in this class; Anchor hands it out typed
		/// as the general cuiWindowAnchor.
		/// </summary>
		protected cuiGameObjectWindowAnchor_Unity3DOrtho anchor;
		
		/// <summary>
		/// Protected, so other code gets instances through the static factories or a subclass; the
		/// anchor is built after the base constructor has finished, so it receives a window whose
		/// base state already exists.
		/// </summary>
		protected cuiGameObjectWindow_Unity3D(cuiWindow parent, GameObject gameObject, string name) :
			base(parent, gameObject, name )
		{
			this.anchor = new cuiGameObjectWindowAnchor_Unity3DOrtho(this);
		}
		
		public static cuiGameObjectWindow_Unity3D makeGameObjectWindow_Unity3D(cuiWindow parent, string prefabResource, string name)
		{
			// The window is deliberately created with a null GameObject, and the prefab path is
			// assigned only after construction, so whatever the PrefabPath setter triggers runs on
			// a window whose anchor already exists.
			GameObject obj = null;
			cuiGameObjectWindow_Unity3D newWin = makeGameObjectWindow_Unity3D(parent, obj, name);
			newWin.PrefabPath = prefabResource;
			return newWin;
		}
		
		public static cuiGameObjectWindow_Unity3D makeGameObjectWindow_Unity3D(cuiWindow parent, GameObject gameObject, string name)
		{
			return new cuiGameObjectWindow_Unity3D( parent, gameObject, name );
		}
		
		
		// Fullfill cuiAnchoredWindow
		
		
		public cuiAnchoredWindow Parent { get { return this.parent as cuiAnchoredWindow; } }
		/// <summary>
		/// Parent uses an "as" cast, so it yields null when there is no parent or the parent does
		/// not implement cuiAnchoredWindow.
		/// </summary>
		public cuiWindowAnchor Anchor { get { return this.anchor; } }
		public cuiWindow getWindow() { return this; }

		/// <summary>
		/// Reports the base type cuiGameObjectWindow, not this subclass.
		/// </summary>
		public override System.Type getUnityType() { return typeof(cuiGameObjectWindow); }

		
		protected override void destroyThis ()
		{
			// The base teardown runs first and the anchor is destroyed afterwards, so the anchor
			// still exists while the base class is being destroyed.
			base.destroyThis ();
			this.anchor.destroyAnchor();
		}
		
		/// <summary>
		/// An explicit implementation can only be reached through the interface; inside it,
		/// this.UnityGameObject resolves to the class member, so these bodies forward the call
		/// rather than calling themselves.
		/// </summary>
		GameObject cuiAnchoredGameObjectWindow.UnityGameObject {
			get {
				return this.UnityGameObject;
			}
			set {
				this.UnityGameObject = value;
			}
		}
		
		Defines.AlignmentHorizontal cuiAnchoredGameObjectWindow.AlignHorz {
			get {
				return this.AlignHorz;
			}
			set {
				this.AlignHorz = value;
			}
		}
		
		Defines.AlignmentVertical cuiAnchoredGameObjectWindow.AlignVert {
			get {
				return this.AlignVert;
			}
			set {
				this.AlignVert = value;
			}
		}
		
		bool cuiAnchoredGameObjectWindow.CompressZAxis {
			get {
				return this.CompressZAxis;
			}
			set {
				this.CompressZAxis = value;
			}
		}
		
		bool cuiAnchoredGameObjectWindow.EnablePrefabTransform {
			get {
				return this.EnablePrefabTransform;
			}
			set {
				this.EnablePrefabTransform = value;
			}
		}
		
		/// <summary>
		/// Subscribing through the interface adds the handler to the class's own event, so it fires
		/// exactly as a direct subscription would.
		/// </summary>
		event Defines.GameObjectWindowDelegate cuiAnchoredGameObjectWindow.OnObjectChange {
			add {
				this.OnObjectChange += value;
			}
			remove {
				this.OnObjectChange -= value;
			}
		}
		
		event Defines.AlignmentDelegate cuiAnchoredGameObjectWindow.OnAlignmentChange {
			add {
				this.OnAlignmentChange += value;
			}
			remove {
				this.OnAlignmentChange -= value;
			}
		}
		
		event Defines.BasicWindowDelegate cuiAnchoredGameObjectWindow.OnCompressZChange {
			add {
				this.OnCompressZChange += value;
			}
			remove {
				this.OnCompressZChange -= value;
			}
		}
		
		Vector2i cuiAnchoredWindow.getScreenPos() {
			return this.getScreenPos();
		}
		
		/// <summary>
		/// The setter replaces the observable on the window itself, so any listeners attached to
		/// the old observable are no longer reached through this property.
		/// </summary>
		ObservableEvent<cuiWindow, bool> cuiAnchoredWindow.onWindowShowEvent {
			get {
				return this.onWindowShowEvent;
			}
			set {
				this.onWindowShowEvent = value;
			}
		}
		
		/// <summary>
		/// Name, Show and WindowShow expose only getters through the interface, so code that holds
		/// only the interface can read these values but cannot change them.
		/// </summary>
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
		/// The last forwarded event; any member added to cuiAnchoredWindow needs a matching
		/// forwarder here and in cuiGraphicControl_Unity3D.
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
