/*
 * A label window that hands its size, point-to-character lookup and teardown to a
 * cuiTextMeshWindowAnchor_Unity3DOrtho it creates for itself in every constructor. The
 * constructors are protected, so code outside the class hierarchy builds labels through the static
 * makeLabel_Unity3D overloads. The two interface regions forward each explicit member to the
 * inherited window member of the same name. Code that holds the label only as
 * cuiAnchoredTextWindow or cuiAnchoredWindow therefore reads and subscribes to the label's own
 * state and events.
 */
namespace Castle{
	using Castle.Generics;
	using Castle.Interface;
	using Castle.Units;

	public class cuiLabel_Unity3D : cuiLabel_Unity, cuiAnchoredTextWindow{
		/// <summary>
		/// Set in each constructor with this label as its owner. Sizing, string hit-testing and
		/// destroyThis all call through it.
		/// </summary>
		protected cuiTextMeshWindowAnchor_Unity3DOrtho anchor;
		
		protected cuiLabel_Unity3D(cuiWindow parent, string name):base(parent, name){
			anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
		}
		
		protected cuiLabel_Unity3D(cuiWindow parent, string val, string name):base(parent, val, name){
			anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
		}
		
		protected cuiLabel_Unity3D(cuiWindow parent, dtTextInterface text, string name):base(parent, text, name){
			anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
		}
		
		public static cuiLabel_Unity3D makeLabel_Unity3D(cuiWindow parent){
			// Passing only string.Empty picks the (parent, name) constructor, so the label gets an
			// empty name and the base default value.
			cuiLabel_Unity3D newLabel = new cuiLabel_Unity3D(parent,string.Empty);
			return newLabel;
		}
		
		public static cuiLabel_Unity3D makeLabel_Unity3D(cuiWindow parent, string name){
			
			cuiLabel_Unity3D newLabel = new cuiLabel_Unity3D(parent,name);
			return newLabel;
		}
		
		public static cuiLabel_Unity3D makeLabel_Unity3D(cuiWindow parent, string val, string name){
			cuiLabel_Unity3D newLabel = new cuiLabel_Unity3D(parent,val, name);
			return newLabel;
		}
		
		public static cuiLabel_Unity3D makeLabel_Unity3D(cuiWindow parent,dtTextInterface text, string name){
			cuiLabel_Unity3D newLabel = new cuiLabel_Unity3D(parent, text, name);
			return newLabel;
		}
		
		/// <summary>
		/// The empty override stops the base label's drawThis logic from running for this type.
		/// </summary>
		protected override void drawThis(){
		}
		
		protected override void drawBorder(){
			base.drawBorder();
		}
		
		/// <summary>
		/// Both required-size overrides return the anchor's figures, so layout that queries this
		/// label gets the anchor's measurements instead of the base label's.
		/// </summary>
		public override int getRequiredHeight(){
			return anchor.getRequiredHeight();
		}
		
		public override int getRequiredWidth(){
			return anchor.getRequiredWidth();
		}
		
		/// <summary>
		/// Returns the parent only when it is itself a cuiAnchoredWindow. Any other parent gives
		/// null, so callers must check the result before use.
		/// </summary>
		public cuiAnchoredWindow Parent{
			get{
				if(parent is cuiAnchoredWindow){
					return  (cuiAnchoredWindow)parent;
				}
				return null;
			}
		}
		
		public cuiWindowAnchor Anchor{
			get{
				return anchor;
			}
		}
		
		/// <summary>
		/// Returns the label itself, so code holding only an interface can reach the concrete
		/// window.
		/// </summary>
		public cuiWindow getWindow(){
			return this;
		}
		
		/// <summary>
		/// Maps a point to a character index through the anchor instead of the base label's text
		/// layout.
		/// </summary>
		protected override int returnStringIndex(Vector2i pt){
			return anchor.returnStringIndex(pt);
		}
		
		/// <summary>
		/// The base window is torn down first, then the anchor.
		/// </summary>
		protected override void destroyThis(){
			base.destroyThis();
			anchor.destroyAnchor();
		}
		
		void cuiAnchoredTextWindow.sendNewRequiredHeight(){
			sendNewRequiredHeight();
		}
		
		#region cuiAnchoredTextWindow implementation
		bool cuiAnchoredTextWindow.DebugBorder {
			get {
				return DebugBorder;
			}
		}

		/// <summary>
		/// The setter replaces the label's whole observable object. The label then holds the new
		/// object, not the one it had before.
		/// </summary>
		ObservableEvent<string> cuiAnchoredTextWindow.onValueChange {
			get {
				return onValueChange;
			}
			set {
				onValueChange = value;
			}
		}

		/// <summary>
		/// Adding or removing through the interface changes the label's own event, the same as
		/// subscribing on the label directly.
		/// </summary>
		event Defines.SetDtTextDelegate cuiAnchoredTextWindow.onSetText {
			add {
				onSetText += value;
			}
			remove {
				onSetText -= value;
			}
		}

		event Defines.SetDtFontDelegate cuiAnchoredTextWindow.onSetFont {
			add {
				onSetFont += value;
			}
			remove {
				onSetFont -= value;
			}
		}
		#endregion
		
		#region cuiAnchoredWindow implementation
		Vector2i cuiAnchoredWindow.getScreenPos ()
		{
			return getScreenPos();
		}
		
		/// <summary>
		/// As with onValueChange, assigning here swaps the label's observable object itself.
		/// </summary>
		ObservableEvent<cuiWindow, bool> cuiAnchoredWindow.onWindowShowEvent {
			get {
				return onWindowShowEvent;
			}
			set {
				onWindowShowEvent = value;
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

		/// <summary>
		/// Show, update and focus subscriptions use their own delegate types, unlike the
		/// BasicWindowDelegate events above.
		/// </summary>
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

		/// <summary>
		/// The last forwarder: handlers reach the label's OnWindowManagerChange event unchanged.
		/// </summary>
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
