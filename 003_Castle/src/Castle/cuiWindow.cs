using System;
using System.Collections.Generic;
using UnityEngine;

using Castle.Units;
using Castle.Generics;

namespace Castle {
	/// <summary>
	/// The base window of Castle UI: a node of the window tree with a position and size (in pixels,
	/// as fractions of the parent's size, or in screen space), visibility, focus, input, stylers and
	/// serialization to the layout data (cuiWindowDataType).
	/// Relative values are fractions of the parent's Size; a window without parent is relative to the
	/// window manager's screen (viewport ScreenSize).
	/// </summary>
	public class cuiWindow : cuiManagedObject, cuiWindowSerializable, cuiStylerLatchInterface {

		public enum Coordinates { Local, LocalRelative, Screen }

		#region Variables
		protected cuiWindow parent;
		protected bool show = true;
		protected WindowRegion region = new WindowRegion();
		protected BoundingRegioni boundary;
		protected BoundingRegioni parentBoundary;

		private List<cuiWindow> subWindows = new List<cuiWindow>();
		private List<cuiStyler> stylers = new List<cuiStyler>();
		private cuiGraphicControl background;

		// the values last applied (events fire when these change)
		private Vector2i lastSize = new Vector2i(0, 0);
		private Vector2i lastPos = new Vector2i(0, 0);
		private Vector2i lastScreenPos = new Vector2i(0, 0);
		// the source of a Screen coordinate when it was given as a fraction of the screen
		private Vector2f screenRelativePos;
		private Vector2f screenRelativeSize;
		private Vector2i childScreenOffset = new Vector2i(0, 0);
		private float rot = 0f;
		private int windowOrder = -1;
		private bool descendantPriorityOverride = false;
		private bool debugBorder = false;
		private bool constructing = false;
		private cmEvent.EventPriority eventPriority = cmEvent.EventPriority.MID;

		private ObservableEvent<cuiWindow, bool> _onWindowShowEvent = new ObservableEvent<cuiWindow, bool>();
		private ObservableEvent<cuiWindow> _onWindowShowTrue = new ObservableEvent<cuiWindow>();
		#endregion

		#region Constructor
		protected cuiWindow(cuiWindow parent, string name)
			: base(name) {
			if (parent != null) {
				// the subclass is not built yet: attach without running its overrides (pose and window
				// manager follow on the first update or the next change)
				constructing = true;
				parent.addSubWindow(this);
				constructing = false;
			}
		}

		public static cuiWindow makeWindow(cuiWindow parent, string name = "") {
			cuiWindow window = Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D ? cuiWindow_Unity3D.makeWindow_Unity3D(parent, name) : new cuiWindow(parent, name);
			if (parent != null && parent.windowManager != null) {
				window.WindowManager = parent.windowManager;	// built: it joins its parent's manager at once
			}
			return window;
		}
		#endregion

		#region Events
		public event Defines.BasicWindowDelegate OnParentEvent;
		public event Defines.BasicWindowDelegate OnSizeEvent;
		public event Defines.BasicWindowDelegate OnPosEvent;
		public event Defines.BasicWindowDelegate OnScreenPosEvent;
		public event Defines.BasicWindowDelegate OnRotEvent;
		public event Defines.BasicWindowDelegate OnWindowOrderChange;
		public event Defines.BasicWindowDelegate OnWindowUpdateEvent;
		public event Defines.OnWindowShow OnShowEvent;
		public event Defines.OnWindowUpdate OnUpdateEvent;
		public event Defines.OnWindowFocus onWindowFocus;
		public event Defines.KeyEventDelegate OnKeyEvent;
		public event Defines.MouseEventDelegate OnMouseEvent;
		public event Defines.ChildWindowDelegate OnChildEvent;

		/// <summary>
		/// Fires (sender, WindowShow) when the effective visibility of the window changes.
		/// </summary>
		public ObservableEvent<cuiWindow, bool> onWindowShowEvent {
			get { return _onWindowShowEvent; }
			set { _onWindowShowEvent = value; }
		}

		/// <summary>
		/// Fires when the window becomes visible (WindowShow turns true).
		/// </summary>
		public ObservableEvent<cuiWindow> onWindowShowTrue {
			get { return _onWindowShowTrue; }
			set { _onWindowShowTrue = value; }
		}
		#endregion

		#region Window Manager
		public override cuiWindowManager WindowManager {
			get {
				return windowManager;
			}
			set {
				if (windowManager != value && value != null) {
					windowManager = value;
					updateWindowPose(false);
					cuiWindow[] children = subWindows.ToArray();
					for (int i = 0; i < children.Length; i++) {
						children[i].WindowManager = value;
					}
					distribute_OnWindowManagerChange();
					windowManager.notifyWindowOrderChange();
				}
			}
		}

		public static cuiWindow FocusedWindow {
			get {
				cuiWindowManager_Unity mgr = cuiWindowManager_Unity.get();
				return mgr != null ? mgr.FocusedWindow : null;
			}
			set {
				cuiWindowManager_Unity mgr = cuiWindowManager_Unity.get();
				if (mgr != null) {
					mgr.FocusedWindow = value;
				}
			}
		}
		#endregion

		#region Tree
		public cuiWindow Parent {
			get {
				return parent;
			}
			set {
				if (value != parent) {
					if (value != null) {
						value.addSubWindow(this);
					}
					else {
						parent.removeSubWindow(this);
					}
				}
			}
		}

		public List<cuiWindow> SubWindows {
			get { return subWindows; }
		}

		public virtual bool addSubWindow(cuiWindow window) {
			if (window == null || window == this || window.parent == this) {
				return false;
			}
			bool wasShown = window.WindowShow;
			if (window.parent != null) {
				window.parent.removeSubWindow(window);
			}
			subWindows.Add(window);
			window.parent = this;
			if (window.constructing) {
				window.updateWindowPosition();
			}
			else {
				window.onParentChange(wasShown);
			}
			if (OnChildEvent != null) {
				OnChildEvent(this, window);
			}
			if (windowManager != null) {
				windowManager.notifyWindowOrderChange();
			}
			return true;
		}

		public virtual bool removeSubWindow(cuiWindow window) {
			if (window == null || window.parent != this) {
				return false;
			}
			bool wasShown = window.WindowShow;
			subWindows.Remove(window);
			window.parent = null;
			window.onParentChange(wasShown);
			if (windowManager != null) {
				windowManager.notifyWindowOrderChange();
			}
			return true;
		}

		/// <summary>
		/// Adds the window (or moves it if it is already a child) to the given place among the children:
		/// later children are drawn over and get input before earlier ones.
		/// </summary>
		public void insertSubWindowAt(cuiWindow window, int index) {
			if (window == null) {
				return;
			}
			if (window.parent != this) {
				addSubWindow(window);
			}
			if (window.parent == this) {
				subWindows.Remove(window);
				if (index < 0) {
					index = 0;
				}
				if (index > subWindows.Count) {
					index = subWindows.Count;
				}
				subWindows.Insert(index, window);
				if (windowManager != null) {
					windowManager.notifyWindowOrderChange();
				}
			}
		}

		private void onParentChange(bool wasShown) {
			updateWindowPose(true);
			if (parent != null && parent.windowManager != null) {
				WindowManager = parent.windowManager;
			}
			if (OnParentEvent != null) {
				OnParentEvent(this);
			}
			if (WindowShow != wasShown) {
				distribute_onWindowShow(WindowShow);
			}
		}

		public bool isDescendantOf(cuiWindow window) {
			for (cuiWindow w = parent; w != null; w = w.parent) {
				if (w == window) {
					return true;
				}
			}
			return false;
		}

		// a name matches as is, or as "Name.Type" (Type = getUnityType().Name)
		private bool isNamed(string name) {
			if (Name == name) {
				return true;
			}
			int dot = name.LastIndexOf('.');
			return dot > 0 && Name == name.Substring(0, dot) && getUnityType().Name == name.Substring(dot + 1);
		}

		// breadth first through the descendants, nearest first
		private cuiWindow findDescendant(Predicate<cuiWindow> match) {
			Queue<cuiWindow> queue = new Queue<cuiWindow>(subWindows);
			while (queue.Count > 0) {
				cuiWindow w = queue.Dequeue();
				if (match(w)) {
					return w;
				}
				for (int i = 0; i < w.subWindows.Count; i++) {
					queue.Enqueue(w.subWindows[i]);
				}
			}
			return null;
		}

		private void collectDescendants<T>(List<T> list) where T : cuiWindow {
			for (int i = 0; i < subWindows.Count; i++) {
				if (subWindows[i] is T) {
					list.Add((T)subWindows[i]);
				}
				subWindows[i].collectDescendants(list);
			}
		}

		/// <summary>
		/// The nearest descendant with that name ("." is this window).
		/// </summary>
		public cuiWindow getWindowByName(string name) {
			if (name == ".") {
				return this;
			}
			return findDescendant(delegate(cuiWindow w) { return w.isNamed(name); });
		}

		public T getWindowByName<T>(string name) where T : cuiWindow {
			if (name == "." && this is T) {
				return (T)this;
			}
			return findDescendant(delegate(cuiWindow w) { return w is T && w.isNamed(name); }) as T;
		}

		public cuiWindow getSubWindowByName(string name) {
			for (int i = 0; i < subWindows.Count; i++) {
				if (subWindows[i].isNamed(name)) {
					return subWindows[i];
				}
			}
			return null;
		}

		public T getWindowByType<T>() where T : cuiWindow {
			return findDescendant(delegate(cuiWindow w) { return w is T; }) as T;
		}

		public cuiWindow getWindowByType(Type type) {
			return findDescendant(delegate(cuiWindow w) { return type.IsInstanceOfType(w); });
		}

		// this window (cuiRadioButtonGroup.addSubWindow finds an added radio button so) and all its descendants
		public List<T> getAllSubWindowsByType<T>() where T : cuiWindow {
			List<T> list = new List<T>();
			if (this is T) {
				list.Add((T)this);
			}
			collectDescendants(list);
			return list;
		}

		public List<T> getAllSubWindowsByBaseType<T>() where T : cuiWindow {
			return getAllSubWindowsByType<T>();
		}

		/// <summary>
		/// Follows a path of names separated by ':' from this window: ".." is the parent, "." this window,
		/// a name (or "Name.Type") a child. With searchDescendants a name not found among the children is
		/// searched among all the descendants.
		/// </summary>
		public cuiWindow getWindowByPath(WindowPath path, bool searchDescendants, bool warnIfNotFound) {
			string str = path;
			if (string.IsNullOrEmpty(str)) {
				return null;
			}
			cuiWindow current = this;
			string[] names = str.Split(':');
			for (int i = 0; i < names.Length && current != null; i++) {
				if (names[i] == string.Empty || names[i] == ".") {
					continue;
				}
				if (names[i] == "..") {
					current = current.parent;
					continue;
				}
				cuiWindow next = current.getSubWindowByName(names[i]);
				if (next == null && searchDescendants) {
					next = current.getWindowByName(names[i]);
				}
				current = next;
			}
			if (current == null && warnIfNotFound) {
				Debug.LogWarning("cuiWindow.getWindowByPath: no window at [" + str + "] from " + getPathToParent(null));
			}
			return current;
		}

		/// <summary>
		/// The topmost shown window under the screen position, searched from this window down.
		/// </summary>
		public cuiWindow getWindowByFocus(Vector2i pos) {
			if (!show) {
				return null;
			}
			for (int i = subWindows.Count - 1; i >= 0; i--) {
				cuiWindow found = subWindows[i].getWindowByFocus(pos);
				if (found != null) {
					return found;
				}
			}
			return containsScreenPos(pos) ? this : null;
		}

		/// <summary>
		/// The names from below the given ancestor (the root when null) down to this window, separated by ':'.
		/// </summary>
		public string getPathToParent(cuiWindow parent = null) {
			string path = Name;
			for (cuiWindow w = this.parent; w != null && w != parent; w = w.parent) {
				path = w.Name + ":" + path;
			}
			return path;
		}

		/// <summary>
		/// The path from this window to the other one ("..:..:Name:Name"), resolvable with getWindowByPath.
		/// </summary>
		public WindowPath getPathToAnyRelative(cuiWindow other) {
			if (other == null) {
				return null;
			}
			List<cuiWindow> ancestors = new List<cuiWindow>();
			for (cuiWindow w = this; w != null; w = w.parent) {
				ancestors.Add(w);
			}
			List<string> down = new List<string>();
			cuiWindow common = other;
			while (common != null && !ancestors.Contains(common)) {
				down.Insert(0, common.Name);
				common = common.parent;
			}
			int ups = common != null ? ancestors.IndexOf(common) : ancestors.Count;
			List<string> names = new List<string>();
			for (int i = 0; i < ups; i++) {
				names.Add("..");
			}
			names.AddRange(down);
			if (names.Count == 0) {
				names.Add(".");
			}
			return new WindowPath(string.Join(":", names.ToArray()));
		}
		#endregion

		#region Window Order
		public int WindowOrder {
			get { return windowOrder; }
		}

		/// <summary>
		/// Windows that take input before their descendants (a scrolling window sees a drag before its buttons).
		/// </summary>
		public bool DescendantPriorityOverride {
			get { return descendantPriorityOverride; }
			set {
				descendantPriorityOverride = value;
				if (windowManager != null) {
					windowManager.notifyWindowOrderChange();
				}
			}
		}

		/// <summary>
		/// Numbers this window and its descendants in drawing order (parents before children, earlier
		/// children before later ones) starting at depth, and appends them to orderList in input order
		/// reversed (the window manager hands input from the last to the first).
		/// </summary>
		public void calculateWindowOrder(int depth, out int totalDepth, LinkedList<cuiWindow> orderList) {
			if (windowOrder != depth) {
				windowOrder = depth;
				if (OnWindowOrderChange != null) {
					OnWindowOrderChange(this);
				}
			}
			int next = depth + 1;
			if (!descendantPriorityOverride) {
				orderList.AddLast(this);
			}
			for (int i = 0; i < subWindows.Count; i++) {
				subWindows[i].calculateWindowOrder(next, out next, orderList);
			}
			if (descendantPriorityOverride) {
				orderList.AddLast(this);
			}
			totalDepth = next;
		}

		/// <summary>
		/// Appends this window and its descendants in the order of calculateWindowOrder.
		/// </summary>
		public void getWindowOrder(ref LinkedList<cuiWindow> orderList) {
			if (!descendantPriorityOverride) {
				orderList.AddLast(this);
			}
			for (int i = 0; i < subWindows.Count; i++) {
				subWindows[i].getWindowOrder(ref orderList);
			}
			if (descendantPriorityOverride) {
				orderList.AddLast(this);
			}
		}
		#endregion

		#region Geometry
		public virtual Vector2i Size {
			get { return new Vector2i(region.Size); }
			set {
				region.Size = new Vector2i(value);
				region.SizeCoordinates = Coordinates.Local;
				updateWindowPose(false);
			}
		}

		public Vector2i Pos {
			get { return new Vector2i(region.Pos); }
			set {
				region.Pos = new Vector2i(value);
				region.PositionCoordinates = Coordinates.Local;
				updateWindowPose(false);
			}
		}

		public Vector2i ScreenPos {
			get { return new Vector2i(region.ScreenPos); }
			set {
				region.ScreenPos = new Vector2i(value);
				region.PositionCoordinates = Coordinates.Screen;
				screenRelativePos = null;
				updateWindowPose(false);
			}
		}

		public Vector2i getScreenPos() {
			return ScreenPos;
		}

		public Vector2f RelativeSize {
			get { return new Vector2f(region.RelativeSize); }
			set {
				region.RelativeSize = new Vector2f(value);
				region.SizeCoordinates = Coordinates.LocalRelative;
				updateWindowPose(false);
			}
		}

		public Vector2f RelativePos {
			get { return new Vector2f(region.RelativePos); }
			set {
				region.RelativePos = new Vector2f(value);
				region.PositionCoordinates = Coordinates.LocalRelative;
				updateWindowPose(false);
			}
		}

		/// <summary>
		/// Position as fractions of the parent's height on both axes.
		/// </summary>
		public Vector2f RelativePos_Height {
			set {
				Vector2i ps = getParentSize();
				if (ps != null && ps.x != 0) {
					RelativePos = new Vector2f(value.x * ps.y / ps.x, value.y);
				}
				else {
					RelativePos = value;
				}
			}
		}

		/// <summary>
		/// Position as fractions of the parent's width on both axes.
		/// </summary>
		public Vector2f RelativePos_Width {
			set {
				Vector2i ps = getParentSize();
				if (ps != null && ps.y != 0) {
					RelativePos = new Vector2f(value.x, value.y * ps.x / ps.y);
				}
				else {
					RelativePos = value;
				}
			}
		}

		/// <summary>
		/// Size as fractions of the parent's height on both axes.
		/// </summary>
		public Vector2f RelativeSize_Height {
			set {
				Vector2i ps = getParentSize();
				if (ps != null && ps.x != 0) {
					RelativeSize = new Vector2f(value.x * ps.y / ps.x, value.y);
				}
				else {
					RelativeSize = value;
				}
			}
		}

		/// <summary>
		/// Screen position as fractions of the screen size.
		/// </summary>
		public Vector2f ScreenRelativePos {
			get {
				Vector2i screen = getScreenSize();
				return screen != null ? toRelative(region.ScreenPos, screen) : new Vector2f(0f, 0f);
			}
			set {
				screenRelativePos = new Vector2f(value);
				region.PositionCoordinates = Coordinates.Screen;
				updateWindowPose(false);
			}
		}

		/// <summary>
		/// Size as fractions of the screen size.
		/// </summary>
		public Vector2f ScreenRelativeSize {
			get {
				Vector2i screen = getScreenSize();
				return screen != null ? toRelative(region.Size, screen) : new Vector2f(0f, 0f);
			}
			set {
				screenRelativeSize = new Vector2f(value);
				region.SizeCoordinates = Coordinates.Screen;
				updateWindowPose(false);
			}
		}

		/// <summary>
		/// Size as fractions of the screen height on both axes.
		/// </summary>
		public Vector2f ScreenRelativeSize_Height {
			get {
				Vector2i screen = getScreenSize();
				if (screen == null || screen.y == 0) {
					return new Vector2f(0f, 0f);
				}
				return new Vector2f(region.Size.x / (float)screen.y, region.Size.y / (float)screen.y);
			}
			set {
				Vector2i screen = getScreenSize();
				if (screen != null && screen.x != 0) {
					ScreenRelativeSize = new Vector2f(value.x * screen.y / screen.x, value.y);
				}
				else {
					ScreenRelativeSize = value;
				}
			}
		}

		public bool UseRelativePos {
			get { return region.PositionCoordinates == Coordinates.LocalRelative; }
			set { PositionCoordinates = value ? Coordinates.LocalRelative : Coordinates.Local; }
		}

		public bool UseRelativeSize {
			get { return region.SizeCoordinates == Coordinates.LocalRelative; }
		}

		/// <summary>
		/// Which representation of the position is kept when the parent or the screen changes.
		/// </summary>
		public Coordinates PositionCoordinates {
			get { return region.PositionCoordinates; }
			set {
				region.PositionCoordinates = value;
				screenRelativePos = null;
				updateWindowPose(false);
			}
		}

		/// <summary>
		/// Which representation of the size is kept when the parent or the screen changes.
		/// </summary>
		public Coordinates SizeCoordinates {
			get { return region.SizeCoordinates; }
			set {
				region.SizeCoordinates = value;
				screenRelativeSize = null;
				updateWindowPose(false);
			}
		}

		public WindowRegion WindowRegion {
			get { return new WindowRegion(region); }
		}

		public void setWindowRegion(WindowRegion newRegion) {
			region = new WindowRegion(newRegion);
			screenRelativePos = null;
			screenRelativeSize = null;
			updateWindowPose(false);
		}

		public float Rot {
			get { return rot; }
			set {
				if (rot != value) {
					rot = value;
					if (OnRotEvent != null) {
						OnRotEvent(this);
					}
				}
			}
		}

		/// <summary>
		/// Offset added to the screen position of the children (a scrolling window's -ScrollPos).
		/// </summary>
		public Vector2i ChildScreenOffset {
			get { return new Vector2i(childScreenOffset); }
			set {
				childScreenOffset = new Vector2i(value);
				cuiWindow[] children = subWindows.ToArray();
				for (int i = 0; i < children.Length; i++) {
					children[i].updateWindowPosition();
				}
			}
		}

		public void sizeRelativeToParent(float x, float y) {
			RelativeSize = new Vector2f(x, y);
		}

		public virtual bool containsScreenPos(Vector2i pos) {
			return pos != null
				&& pos.x >= region.ScreenPos.x && pos.x < region.ScreenPos.x + region.Size.x
				&& pos.y >= region.ScreenPos.y && pos.y < region.ScreenPos.y + region.Size.y;
		}

		public bool isWindowOverlap(cuiWindow window) {
			return window != null
				&& region.ScreenPos.x < window.region.ScreenPos.x + window.region.Size.x
				&& window.region.ScreenPos.x < region.ScreenPos.x + region.Size.x
				&& region.ScreenPos.y < window.region.ScreenPos.y + window.region.Size.y
				&& window.region.ScreenPos.y < region.ScreenPos.y + region.Size.y;
		}

		public virtual void setConstrainingBoundary(BoundingRegioni _parentBoundary) {
			parentBoundary = _parentBoundary;
			boundary = _parentBoundary;
			for (int i = 0; i < subWindows.Count; i++) {
				subWindows[i].setConstrainingBoundary(boundary);
			}
		}

		public virtual void updateBoundary() {
			setConstrainingBoundary(parentBoundary);
		}

		/// <summary>
		/// Recalculates the size and position from their source representations and fires the events of
		/// what changed; recursive also recalculates every descendant.
		/// </summary>
		public void updateWindowPose(bool recursive) {
			calculateSize();
			updateWindowSize();
			updateWindowPosition();
			if (recursive) {
				cuiWindow[] children = subWindows.ToArray();
				for (int i = 0; i < children.Length; i++) {
					children[i].updateWindowPose(true);
				}
			}
		}

		/// <summary>
		/// Applies region.Size (already calculated from its source) to the window.
		/// </summary>
		protected virtual bool updateWindowSize() {
			if (region.Size == lastSize) {
				return false;
			}
			lastSize = new Vector2i(region.Size);
			if (OnSizeEvent != null) {
				OnSizeEvent(this);
			}
			cuiWindow[] children = subWindows.ToArray();
			for (int i = 0; i < children.Length; i++) {
				children[i].onParentSizeChange(this);
			}
			return true;
		}

		protected virtual void onParentSizeChange(cuiWindow sender) {
			updateWindowPose(false);
		}

		private void calculateSize() {
			Vector2i ps = getParentSize();
			if (region.SizeCoordinates == Coordinates.LocalRelative) {
				if (ps != null) {
					region.Size = toPixels(region.RelativeSize, ps);
				}
				return;
			}
			if (region.SizeCoordinates == Coordinates.Screen && screenRelativeSize != null) {
				Vector2i screen = getScreenSize();
				if (screen != null) {
					region.Size = toPixels(screenRelativeSize, screen);
				}
			}
			if (ps != null) {
				region.RelativeSize = toRelative(region.Size, ps);
			}
		}

		private void updateWindowPosition() {
			Vector2i origin = new Vector2i(0, 0);
			if (parent != null) {
				origin = parent.region.ScreenPos + parent.childScreenOffset;
			}
			Vector2i ps = getParentSize();
			if (region.PositionCoordinates == Coordinates.Screen) {
				if (screenRelativePos != null) {
					Vector2i screen = getScreenSize();
					if (screen != null) {
						region.ScreenPos = toPixels(screenRelativePos, screen);
					}
				}
				region.Pos = region.ScreenPos - origin;
			}
			else {
				if (region.PositionCoordinates == Coordinates.LocalRelative && ps != null) {
					region.Pos = toPixels(region.RelativePos, ps);
				}
				region.ScreenPos = origin + region.Pos;
			}
			if (region.PositionCoordinates != Coordinates.LocalRelative && ps != null) {
				region.RelativePos = toRelative(region.Pos, ps);
			}

			bool posChanged = region.Pos != lastPos;
			bool screenPosChanged = region.ScreenPos != lastScreenPos;
			lastPos = new Vector2i(region.Pos);
			lastScreenPos = new Vector2i(region.ScreenPos);
			if (posChanged && OnPosEvent != null) {
				OnPosEvent(this);
			}
			if (screenPosChanged) {
				if (OnScreenPosEvent != null) {
					OnScreenPosEvent(this);
				}
				cuiWindow[] children = subWindows.ToArray();
				for (int i = 0; i < children.Length; i++) {
					children[i].updateWindowPosition();
				}
			}
		}

		// relative values are fractions of the parent's size; a window without parent is relative to the screen
		private Vector2i getParentSize() {
			if (parent != null) {
				return parent.Size;
			}
			return getScreenSize();
		}

		private Vector2i getScreenSize() {
			if (windowManager != null && windowManager.getViewport() != null) {
				return windowManager.getViewport().ScreenSize;
			}
			return null;
		}

		private static Vector2i toPixels(Vector2f relative, Vector2i size) {
			return new Vector2i((int)Math.Round(relative.x * size.x), (int)Math.Round(relative.y * size.y));
		}

		private static Vector2f toRelative(Vector2i pixels, Vector2i size) {
			return new Vector2f(size.x != 0 ? pixels.x / (float)size.x : 0f, size.y != 0 ? pixels.y / (float)size.y : 0f);
		}
		#endregion

		#region Background
		/// <summary>
		/// A graphic drawn behind the other children (kept as the first child).
		/// </summary>
		public cuiGraphicControl Background {
			get { return background; }
			set {
				if (background != value) {
					if (background != null && background.parent == this) {
						background.destroy();
					}
					background = value;
					if (background != null) {
						insertSubWindowAt(background, 0);
					}
				}
			}
		}

		protected virtual List<cuiWindow> getBackgroundWindows() {
			List<cuiWindow> backgrounds = new List<cuiWindow>();
			if (background != null) {
				backgrounds.Add(background);
			}
			return backgrounds;
		}

		public virtual bool isBackground(cuiWindow window) {
			return getBackgroundWindows().Contains(window);
		}
		#endregion

		#region Visibility and Focus
		public bool Show {
			get { return show; }
			set {
				if (show != value) {
					bool wasShown = WindowShow;
					show = value;
					if (OnShowEvent != null) {
						OnShowEvent(this, show);
					}
					if (WindowShow != wasShown) {
						distribute_onWindowShow(WindowShow);
					}
				}
			}
		}

		/// <summary>
		/// The effective visibility: shown and every ancestor shown.
		/// </summary>
		public bool WindowShow {
			get { return show && (parent == null || parent.WindowShow); }
		}

		private void distribute_onWindowShow(bool windowShow) {
			if (onWindowShowEvent != null) {
				onWindowShowEvent.fire(this, windowShow);
			}
			if (windowShow && onWindowShowTrue != null) {
				onWindowShowTrue.fire(this);
			}
			cuiWindow[] children = subWindows.ToArray();
			for (int i = 0; i < children.Length; i++) {
				if (children[i].show) {
					children[i].distribute_onWindowShow(windowShow);
				}
			}
		}

		public bool Focused {
			get { return windowManager != null && windowManager.FocusedWindow == this; }
		}

		public void distribute_onWindowFocus() {
			if (onWindowFocus != null) {
				onWindowFocus(this, Focused);
			}
		}

		public bool DebugBorder {
			get { return debugBorder; }
			set { debugBorder = value; }
		}

		public cmEvent.EventPriority EventPriority {
			get { return eventPriority; }
		}
		#endregion

		#region Update, Draw, Destroy
		/// <summary>
		/// Called by the window manager each frame, then on every descendant.
		/// </summary>
		public virtual void update() {
			if (parent != null && parent.windowManager != null && windowManager != parent.windowManager) {
				WindowManager = parent.windowManager;
			}
			if (OnUpdateEvent != null) {
				OnUpdateEvent();
			}
			if (OnWindowUpdateEvent != null) {
				OnWindowUpdateEvent(this);
			}
			cuiWindow[] children = subWindows.ToArray();
			for (int i = 0; i < children.Length; i++) {
				if (children[i].parent == this) {
					children[i].update();
				}
			}
		}

		public virtual void draw() {
			if (!show) {
				return;
			}
			drawThis();
			if (debugBorder || Defines.ShowDebugWindowBorders) {
				drawBorder();
			}
			cuiWindow[] children = subWindows.ToArray();
			for (int i = 0; i < children.Length; i++) {
				children[i].draw();
			}
		}

		protected virtual void drawThis() {
		}

		protected virtual void drawBorder() {
			GUI.Box(new Rect(region.ScreenPos.x, region.ScreenPos.y, region.Size.x, region.Size.y), Name);
		}

		/// <summary>
		/// Destroys the descendants, detaches the window from its parent and lets the subclass release its resources.
		/// </summary>
		public void destroy() {
			cuiWindow[] children = subWindows.ToArray();
			for (int i = 0; i < children.Length; i++) {
				children[i].destroy();
			}
			if (Focused) {
				windowManager.FocusedWindow = null;
			}
			if (parent != null) {
				parent.removeSubWindow(this);
			}
			destroyThis();
		}

		protected virtual void destroyThis() {
			cuiStyler[] attached = stylers.ToArray();
			for (int i = 0; i < attached.Length; i++) {
				attached[i].destroy();
			}
		}
		#endregion

		#region Input
		/// <summary>
		/// The window manager hands every window the frame's input, topmost window first; a shown window
		/// passes each event to its receive function (a touch group touch by touch) and to its listeners.
		/// </summary>
		public virtual void handleInput(List<cuiInputEvent> inputEvents) {
			if (!WindowShow) {
				return;
			}
			for (int i = 0; i < inputEvents.Count; i++) {
				cuiInputEvent ev = inputEvents[i];
				if (ev is cuiMouseEvent) {
					receiveMouseInput((cuiMouseEvent)ev);
					if (OnMouseEvent != null) {
						OnMouseEvent((cuiMouseEvent)ev);
					}
				}
				else if (ev is cuiKeyEvent) {
					receiveKeyInput((cuiKeyEvent)ev);
					if (OnKeyEvent != null) {
						OnKeyEvent((cuiKeyEvent)ev);
					}
				}
				else if (ev is cuiTouchGroupEvent) {
					List<cuiTouchEvent> touches = new List<cuiTouchEvent>(((cuiTouchGroupEvent)ev).touches.Values);
					for (int t = 0; t < touches.Count; t++) {
						receiveTouchInput(touches[t]);
					}
				}
				else if (ev is cuiTouchEvent) {
					receiveTouchInput((cuiTouchEvent)ev);
				}
			}
		}

		protected virtual void receiveMouseInput(cuiMouseEvent mouseEvent) {
		}

		protected virtual void receiveKeyInput(cuiKeyEvent keyEvent) {
		}

		protected virtual void receiveTouchInput(cuiTouchEvent touchEvent) {
		}
		#endregion

		#region Serialization
		public virtual cuiWindowDataType getWindowData() {
			return getWindowData(new cuiWindow[0]);
		}

		/// <summary>
		/// The window data with the children except the given ones (and the background windows, which
		/// the attributes hold).
		/// </summary>
		public cuiWindowDataType getWindowData(params cuiWindow[] exclude) {
			cuiWindowDataType wdt = new cuiWindowDataType(null, getUnityType().Name, Name);
			wdt.attributes = getWindowDataAttributes();
			List<cuiWindow> excluded = new List<cuiWindow>(exclude);
			for (int i = 0; i < subWindows.Count; i++) {
				if (!excluded.Contains(subWindows[i]) && !isBackground(subWindows[i])) {
					cuiWindowDataType child = subWindows[i].getWindowData();
					if (child != null) {
						wdt.addChild(child);
					}
				}
			}
			for (int i = 0; i < stylers.Count; i++) {
				if (stylers[i].StylerLatch == this) {
					wdt.stylers.Add(stylers[i].getSerialData());
				}
			}
			return wdt;
		}

		public virtual List<cuiAttributePair> getWindowDataAttributes() {
			List<cuiAttributePair> attributes = new List<cuiAttributePair>();
			if (UseRelativePos) {
				attributes.Add(cuiFactory.makeRelativePosAttr(RelativePos));
			}
			else {
				attributes.Add(cuiFactory.makePosAttr(Pos));
			}
			if (UseRelativeSize) {
				attributes.Add(cuiFactory.makeRelativeSizeAttr(RelativeSize));
			}
			else {
				attributes.Add(cuiFactory.makeSizeAttr(Size));
			}
			if (rot != 0f) {
				attributes.Add(cuiFactory.makeRotationAttr(rot));
			}
			attributes.Add(cuiFactory.makeShowAttr(show));
			if (descendantPriorityOverride) {
				attributes.Add(cuiFactory.makeDescendantPriorityOverrideAttr(descendantPriorityOverride));
			}
			if (background != null) {
				attributes.Add(cuiFactory.makeBackgroundAttr(background));
			}
			return attributes;
		}

		public virtual void setWindowDataAttributes(List<cuiAttributePair> attributes) {
			if (attributes == null) {
				return;
			}
			cuiAttributePair pair = null;
			for (int i = 0; i < attributes.Count; i++) {
				pair = attributes[i];
				switch (pair.Key) {
					case "Pos":
						Pos = cuiFactory.parsePos(pair.Value);
						break;
					case "Size":
						Size = cuiFactory.parseSize(pair.Value);
						break;
					case "RelativePos":
						RelativePos = cuiFactory.parseVector2f(pair.Value);
						break;
					case "RelativeSize":
						RelativeSize = cuiFactory.parseVector2f(pair.Value);
						break;
					case "Rotation":
						Rot = cuiFactory.parseFloat(pair.Value);
						break;
					case "Show":
						Show = cuiFactory.parseBool(pair.Value);
						break;
					case "DescendantPriorityOverride":
						DescendantPriorityOverride = cuiFactory.parseBool(pair.Value);
						break;
					case "Background":
						Background = cuiGraphicControl.makeGraphicControl(this, pair.Value, "Background");
						Background.sizeRelativeToParent(1f, 1f);
						break;
				}
			}
		}

		public void mergeWindowData(cuiWindowDataType wdt) {
			setWindowDataAttributes(wdt.attributes);
			for (int i = 0; i < wdt.children.Count; i++) {
				cuiWindow child = getSubWindowByName(wdt.children[i].Name);
				if (child != null) {
					child.mergeWindowData(wdt.children[i]);
				}
				else {
					cuiFactory.make(wdt.children[i], this);
				}
			}
		}
		#endregion

		#region Stylers
		/// <summary>
		/// Latches the styler on this window (and makes this window its target).
		/// </summary>
		public void addStyler(cuiStyler styler) {
			if (styler != null && !stylers.Contains(styler)) {
				stylers.Add(styler);
				if (styler.Target != this) {
					styler.Target = this;
				}
			}
		}

		public void removeStyler(cuiStyler styler) {
			stylers.Remove(styler);
		}

		public bool hasStyler(cuiStyler styler) {
			return stylers.Contains(styler);
		}

		public cuiStyler getStylerByName(string name) {
			for (int i = 0; i < stylers.Count; i++) {
				if (stylers[i].Name == name) {
					return stylers[i];
				}
			}
			return null;
		}

		public cuiStyler getStylerByType(Type type) {
			for (int i = 0; i < stylers.Count; i++) {
				if (type.IsInstanceOfType(stylers[i])) {
					return stylers[i];
				}
			}
			return null;
		}

		public T getStylerByType<T>() {
			for (int i = 0; i < stylers.Count; i++) {
				if (stylers[i] is T) {
					return (T)(object)stylers[i];
				}
			}
			return default(T);
		}

		public List<T> getStylersByType<T>() {
			List<T> list = new List<T>();
			for (int i = 0; i < stylers.Count; i++) {
				if (stylers[i] is T) {
					list.Add((T)(object)stylers[i]);
				}
			}
			return list;
		}
		#endregion
	}
}
