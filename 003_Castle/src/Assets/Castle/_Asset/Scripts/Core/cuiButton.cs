using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Castle.Units;
using Castle.IO;
using Castle.Generics;

namespace Castle
{
	/// <summary>
	/// Base button.  Stores graphics, fonts and sounds for each button state and reacts to mouse and touch input.
	/// </summary>
	public class cuiButton : cuiTextControl, cuiGraphicControlInterface
	{
		public delegate void StateChangeDel(cuiButton sender, ButtonState state);

		/// <summary>
		/// Several names share one value (Up, Down and SELECTED map to Normal or Depressed), so
		/// iterating values yields repeats. Normal..DetectionMask run 0 to 5.
		/// </summary>
		public enum ButtonState
		{
			Normal = 0,
			Hover,
			Depressed,
			Disabled,
			Focused,
			DetectionMask,
			// names other versions of the code use
			NORMAL = Normal,
			Up = Normal,
			Released = Normal,
			RELEASED = Normal,
			ON_NEUTRAL = Normal,
			Active = Normal,
			Ready = Normal,
			OnHover = Hover,
			DEPRESSED = Depressed,
			Down = Depressed,
			DOWN = Depressed,
			SELECTED = Depressed,
			Activated = Depressed,
			ON_RELEASE = Depressed,
			Highlighted = Depressed,
			DISABLED = Disabled,
			Blocked = Disabled,
		}
		public enum ButtonStateTransition
		{
			//do not change this order as it will break the saved data.
			Enter = 1,
			Exit = 2,
		}

		public event StateChangeDel OnStateChange;

		private static List<ButtonState>	_stateEnumList = null;
		/// <summary>
		/// Gets the state enum list.
		/// </summary>
		/// <value>The state enum list.</value>
		public static List<ButtonState> StateEnumList {
			get {
				if (_stateEnumList == null) {
					_stateEnumList = new List<ButtonState> ();
					// GetValues returns one entry per name, aliases included; the Contains check
					// keeps one entry per distinct value, so the list holds six states.
					foreach (ButtonState bs in System.Enum.GetValues(typeof(ButtonState))) {
						if (!_stateEnumList.Contains(bs)) _stateEnumList.Add(bs);
					}
				}
				return _stateEnumList;
			}
		}

		private static List<string> _stateEnumStr = null;
		protected static List<string> stateEnumStr {
			get {
				if (_stateEnumStr == null) {
					// Holds every name including aliases, so a saved graphic key such as "Down" is
					// recognised and Enum.Parse maps it to Depressed.
					_stateEnumStr = new List<string> (System.Enum.GetNames (typeof(ButtonState)));
				}
				return _stateEnumStr;
			}
		}

		private int detectMouseButton = 0;

		public bool textureAlphaIsClickable = true;
		public bool clickSendsOnButtonAction = false;
		/// <summary>
		/// With these defaults a full press and release sends onButtonAction once, on release.
		/// </summary>
		public bool releaseSendsOnButtonAction = true;

		/// <summary>
		/// Gets or sets the on click delegate.
		/// </summary>
		/// <value>The on click delegate.</value>
		public ObservableEvent<cuiButton>	onClickDelegate = new ObservableEvent<cuiButton>();
		/// <summary>
		/// Gets or sets the on click delegate.
		/// </summary>
		/// <value>The on click delegate.</value>
		public ObservableEvent<cuiButton>   OnClickDelegate {
			get { return onClickDelegate; }
			set { onClickDelegate = value; }
		}
		
		/// <summary>
		/// The per-button event always fires; the global onButtonAction only fires when
		/// clickSendsOnButtonAction is set.
		/// </summary>
		protected void sendOnClickDelegate() {
			// notifies 1 to 1 caller
			onClickDelegate.fire(this);
			// notifies all listenerss
			if (clickSendsOnButtonAction && onButtonAction != null) {
				onButtonAction(this, this.MessageText.Value);
			}
		}

		private ObservableEvent<cuiButton>	_onReleaseDelegate = new ObservableEvent<cuiButton>();
		/// <summary>
		/// Gets or sets the on release delegate.
		/// </summary>
		/// <value>The on release delegate.</value>
		public ObservableEvent<cuiButton>  onReleaseDelegate {
			get { return _onReleaseDelegate; }
			set { _onReleaseDelegate = value; }
		}

		private ObservableEvent<cuiButton>	_onExitDelegate = new ObservableEvent<cuiButton>();
		/// <summary>
		/// Gets or sets the on exit delegate.
		/// </summary>
		/// <value>The on exit delegate.</value>
		public ObservableEvent<cuiButton>    onExitDelegate {
			get { return _onExitDelegate; }
			set { _onExitDelegate = value; }
		}

		private ObservableEvent<cuiWindow> _onButtonReleaseEvent = new ObservableEvent<cuiWindow>();
		/// <summary>
		/// Gets or sets the on button release event.
		/// </summary>
		/// <value>The on button release event.</value>
		public ObservableEvent<cuiWindow>  onButtonReleaseEvent {
			get { return _onButtonReleaseEvent; }
			set { _onButtonReleaseEvent = value; }
		}

		/// <summary>
		/// Gets or sets the on release delegate.
		/// </summary>
		/// <value>The on release delegate.</value>
		public ObservableEvent<cuiButton>   OnReleaseDelegate {
			get { return onReleaseDelegate; }
			set { onReleaseDelegate = value; }
		}
		
		/// <summary>
		/// Order: per-button release, then the window-typed release event, then the global action
		/// when releaseSendsOnButtonAction is set.
		/// </summary>
		protected void sendOnReleaseDelegate() {
			// notifies 1 to 1 caller
			onReleaseDelegate.fire(this);
			// notifies a listener on button release events
			if (onButtonReleaseEvent != null) {
				onButtonReleaseEvent.fire(this);
			}
			// notifies all listenerss
			if (releaseSendsOnButtonAction && onButtonAction != null) {
				onButtonAction(this, this.MessageText.Value);
			}
		}

		protected void sendOnExitDelegate() {
			// notifies 1 to 1 caller
			onExitDelegate.fire (this);
		}

		/// <summary>
		/// Assigning adds another handler with +=; it never replaces earlier ones and there is no
		/// getter.
		/// </summary>
		public Defines.OnButtonEvent OnHoverDelegate {
			set {
				onHoverDelegate += value;
			}
		}

		protected void sendOnHoverDelegate() {
			// notifies 1 to 1 caller
			if (onHoverDelegate != null) {
				onHoverDelegate (this);
			}
		}

		public Defines.OnButtonEvent OnFocusDelegate {
			set {
				onFocusDelegate += value;
			}
		}

		public Defines.OnButtonEvent OnExitHoverDelegate {
			set {
				onExitHoverDelegate += value;
			}
		}

		protected void sendOnExitHoverDelegate() {
			// notifies 1 to 1 caller
			if (onExitHoverDelegate != null) {
				onExitHoverDelegate (this);
			}
		}

		public event Defines.OnButtonEvent 		onHoverDelegate = null;
		public event Defines.OnButtonEvent 		onFocusDelegate = null;
		public event Defines.OnButtonEvent 		onExitHoverDelegate = null;

		/// <summary>
		/// The graphics.  Contains graphics for each state of the button.  Fallback is normal.
		/// </summary>
		protected Dictionary<ButtonState, cuiGraphicControl> graphics = new Dictionary<ButtonState, cuiGraphicControl>();
		protected Dictionary<ButtonState, dtFontInterface> fonts = new Dictionary<ButtonState, dtFontInterface>();
		protected Dictionary<ButtonState, Dictionary<ButtonStateTransition, Castle.Utilities.casSound> > sounds = new Dictionary<ButtonState, Dictionary<ButtonStateTransition, Castle.Utilities.casSound> >();

		/// <summary>
		/// Whether each graphic is loaded from XML or not
		/// </summary>
		private Dictionary<ButtonState, string> isXml = new Dictionary<ButtonState, string>();

		protected cuiButton (cuiWindow parent, string name)
			: base(parent, name)
		{
			init();
		}

		protected cuiButton (cuiWindow parent, string val, string name)
			: base(parent, val, name)
		{
			init();
		}

		protected cuiButton (cuiWindow parent, dtTextInterface text, string name)
			: base(parent, text, name)
		{
			init();
		}

		/// <summary>
		/// Create a new plain button window
		/// </summary>
		/// <param name="parent">the parent.</param>
		/// <returns>a new cuiButton</returns>
		public static cuiButton makeButton (cuiWindow parent)
		{
			cuiButton button = null;
			if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY) {
				button = cuiButton_Unity.makeButton_Unity (parent, string.Empty);
			} else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D) {
				button = cuiButton_Unity3D.makeButton_Unity3D (parent, string.Empty);
			}

			return button;
		}

		/// <summary>
		/// Create a new named button window
		/// </summary>
		/// <param name="parent">the parent.</param>
		/// <param name="name">the name of the window</param>
		/// <returns>a new named cuiButton</returns>
		public static cuiButton makeButton (cuiWindow parent, string val, string name = "")
		{
			cuiButton button = null;
			if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY) {
				button = cuiButton_Unity.makeButton_Unity (parent, val, name);
			} else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D) {
				button = cuiButton_Unity3D.makeButton_Unity3D (parent, val, name);
			}
			
			return button;
		}

		/// <summary>
		/// Create a new named button window
		/// </summary>
		/// <param name="parent">the parent.</param>
		/// <param name="text">the text to display on the button</param>
		/// <param name="name">the name of the window</param>
		/// <returns>a new named cuiButton</returns>
		public static cuiButton makeButton (cuiWindow parent, dtTextInterface text, string name = "")
		{
			cuiButton button = null;
			if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY) {
				button = cuiButton_Unity.makeButton_Unity (parent, text, name);
			} else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D) {
				button = cuiButton_Unity3D.makeButton_Unity3D (parent, text, name);
			}
			
			return button;
		}

		private void init ()
		{
			// Every distinct state gets a null graphic entry so setGraphic can read
			// graphics[state] without a missing-key exception.
			state = ButtonState.Normal;
			foreach (ButtonState bs in StateEnumList) {
				graphics.Add(bs, null);
			}
			onWindowShowEvent += onWindowShow;
			// An empty text keeps MessageText non-null, so saving can call isLocal on it.
			MessageText = dtText.makeText(null, string.Empty, string.Empty);
		}
		
		protected override void drawThis ()
		{
			drawTexture ();
			drawValue ();
		}
		
		protected virtual void drawTexture ()
		{
		}

		protected virtual void drawValue ()
		{
		}

		public int DetectMouseButton {
			get { return detectMouseButton; }
			set {
				detectMouseButton = value;
			}
		}
		public bool ObstructInputEvents
		{
			get { return true; }
			set {}
		}


		protected virtual void clicked() {
			
			// A press while already Depressed is ignored, so the event, click delegate and sounds
			// fire once per press.
			if (state != ButtonState.Depressed) {
				cmEvent e = cmEvent.makeEvent (this.textValue.getUID (),
				                               cmEvent.EventClass.USER_ACTION, 
				                               EventPriority, 
				                               cmEvent.EventInstance.INSTANCE, 
				                               "cuiButton.clicked", 
				                               Value,
				                               cmEvent.EventAccess.PUBLIC
				);
				cmManager.get().addEvent (e);
				// The exit sound uses the old state. The state is set before the click delegate so
				// handlers see Depressed, then the Depressed enter sound plays.
				this.playSound(this.State, ButtonStateTransition.Exit);
				this.State = ButtonState.Depressed;
				sendOnClickDelegate();
				this.playSound(this.State, ButtonStateTransition.Enter);
				if (this.WindowManager != null) {
					// set button focus
					this.WindowManager.setWindowFocus(this);
				}
			}
			return;
		}

		protected virtual void enterHover() {
			return;
		}

		protected virtual void enterFocused() {
			// Focus is only entered from Normal; a hovered, pressed or disabled button keeps its
			// state.
			if (State == ButtonState.Normal) {
				this.playSound(this.state, ButtonStateTransition.Exit);
				this.State = ButtonState.Focused;
				if (onFocusDelegate != null) {
					onFocusDelegate(this);				 
				}
				this.playSound(this.State, ButtonStateTransition.Enter);
			}
			return;
		}
		
		protected virtual void exitHover() {
			return;
		}
		
		protected virtual void released() {
			// Only a Depressed button releases; handlers run after the state is back to Normal.
			if (State == ButtonState.Depressed) {
				this.playSound(this.State, ButtonStateTransition.Exit);
				this.State = ButtonState.Normal;
				sendOnReleaseDelegate();
				this.playSound(this.State, ButtonStateTransition.Enter);
			}
			return;
		}

		protected virtual void exit() {
			// Returns to Normal with no sounds and no release delegates; used when the pointer
			// lets go outside the button.
			if (State == ButtonState.Depressed) {
				this.State = ButtonState.Normal;
				sendOnExitDelegate();
			}
			return;
		}

		protected void playSound(ButtonState state, ButtonStateTransition transition) {
			Castle.Utilities.casSound sound = getSound(state,transition);
			if (sound != null) {
				sound.play();
			}
		}

		ButtonState state = ButtonState.Normal;
		public virtual ButtonState State {
			get {
				return state;
			}
			set {
				// Setting the same value still refreshes the graphic but does not raise
				// OnStateChange.
				if (state != value) {
					state = value;
					updateGraphicByState();
					if (OnStateChange != null) {
						OnStateChange(this, state);
					}
				} else {
					updateGraphicByState();
				}
			}
		}

		protected virtual void onWindowShow(cuiWindow sender, bool goShow) {
			// Hiding a button calls released(), which only acts from Depressed, so a hidden
			// pressed button completes its release with delegates and sounds.
			if (!goShow && (State == ButtonState.Depressed || State == ButtonState.Hover)) {
				released ();
			} else {
				updateGraphicByState();
			}
		}

		public cuiGraphicControl getTexture(ButtonState state) {
			return getGraphic(state);
		}
		
		public cuiGraphicControl getGraphic(ButtonState state) {
			cuiGraphicControl g = null;
			if (graphics.TryGetValue(state, out g)) {
				return g;
			}
			Debug.Log("no state : " + state.ToString() + " found");
			return g;
		}

		public void setTexture(ButtonState state, cuiGraphicControl graphic) {
			setGraphic (state, graphic);
		}

		public void setGraphic(ButtonState state, cuiGraphicControl graphic) {
			// The old graphic is detached from this button before it is replaced.
			if (this.graphics[state] != null) {
				this.graphics[state].Parent = null;
			}
			this.graphics[state] = graphic;
			if (graphic != null) {
				this.graphics[state].Parent = this;
				// Named from the button and state, e.g. a button "ok" gives "okDepressed". It
				// stays hidden until updateGraphicByState shows it for the current state.
				this.graphics[state].Name = this.Name + state.ToString();
				// hide the zone until used
				this.graphics[state].Show = false;
			}
			updateGraphicByState();
		}

		protected cuiGraphicControl currentBackground;
		/// <summary>
		/// Hides the previous background, then shows the current state's graphic, falling back to
		/// Normal's. Example: Hover with no hover graphic shows the Normal graphic. If both are
		/// null nothing is shown and currentBackground becomes null.
		/// </summary>
		protected virtual void updateGraphicByState() {
			if (currentBackground != null) {
				currentBackground.Show = false;
			}
			cuiGraphicControl current = null;
			if (graphics.TryGetValue(State, out current)) {
				if (current == null) {
					graphics.TryGetValue(ButtonState.Normal, out current);
				}
				if (current != null) {
					current.Show = true;
				}
				currentBackground = current;
			}
		}
		/// <summary>
		/// Determines whether the specified window is a background.  reimpl #2
		/// </summary>
		/// <param name="window">the window</param>
		/// <returns><c>true</c> if the specified window is background; otherwise, <c>false</c>.</returns>
		public override bool isBackground (cuiWindow window) {
			bool retval = false;
			if (window is cuiGraphicControl) {
				// Any state graphic counts as background, shown or hidden.
				retval = graphics.ContainsValue (window as cuiGraphicControl);
			}
			retval |= base.isBackground (window);
			return retval;
		}

		protected override List<cuiWindow> getBackgroundWindows () {
			List<cuiWindow> retval = new List<cuiWindow> ();
			retval.AddRange (base.getBackgroundWindows());
			foreach (cuiGraphicControl ctrl in graphics.Values) {
				if (ctrl != null) {
					retval.Add (ctrl);
				}
			}
			return retval;
		}

		public dtFontInterface getFont(ButtonState state) {
			// The indexer throws when no font was set for that state; fontForState falls back to
			// Font instead.
			return fonts[state];
		}

		public void setFont(ButtonState state, dtFontInterface font) {
			fonts[state] = font;
		}

		protected dtFontInterface fontForState() {
			dtFontInterface retval = null;
			if (fonts.TryGetValue (state, out retval)) {
				return retval;
			}
			return this.Font;
		}

		public void sizeAllTexturesRelativeToButton(float percentX = 1.0f, float percentY = 1.0f) {
			foreach (cuiGraphicControl graph in graphics.Values) {
				if (graph != null) graph.sizeRelativeToParent(percentX, percentY);
			}
		}

		/// <summary>
		/// Returns null when no sound is set for the state or transition; playSound then plays
		/// nothing.
		/// </summary>
		public Castle.Utilities.casSound getSound(ButtonState state, ButtonStateTransition transition) {
			Castle.Utilities.casSound retval = null;
			Dictionary<ButtonStateTransition, Castle.Utilities.casSound> lookup;
			if (this.sounds.TryGetValue(state, out lookup)) {
				lookup.TryGetValue(transition, out retval);
			}
			return retval;
		}

		public void setSound(ButtonState state, ButtonStateTransition transition, Castle.Utilities.casSound sound) {
			Dictionary<ButtonStateTransition, Castle.Utilities.casSound> lookup;
			if (!this.sounds.TryGetValue(state, out lookup)) {
				lookup = new Dictionary<ButtonStateTransition, Castle.Utilities.casSound>();
				this.sounds[state] = lookup;
			}
			lookup[transition] = sound;
		}

		private dtTextInterface messageText = null;
		/// <summary>
		/// Gets or sets the text of the message.
		/// </summary>
		public virtual dtTextInterface MessageText {
			get {
				return messageText;
			}
			set {
				messageText = value;
				if (this.onSetMessageText != null) {
					onSetMessageText(messageText);
				}
			}
		}
		public event Defines.SetDtTextDelegate onSetMessageText = null;

		/// <summary>
		/// A static/global callback for button events.  Sends the message to the delegates instead of the widgets.
		/// </summary>
		public static event Defines.OnButtonActionEvent onButtonAction = null;

		/// <summary>
		/// Gets the size of the native.
		/// </summary>
		/// <returns>The native size.</returns>
		public virtual Vector2i getNativeSize() {
			// Uses only the current state's own graphic, with no Normal fallback; otherwise the
			// window size.
			if (this.graphics.ContainsKey (this.State) && this.graphics [this.state] != null) {
				return this.graphics [this.State].getNativeSize ();
			}
			return this.Size;
		}

		protected override void receiveMouseInput (cuiMouseEvent mouseEvent)
		{
			bool isDisabled = this.State == ButtonState.Disabled;
			if (!isDisabled) {
				if (containsScreenPos (mouseEvent.Pos)) {
					// A press inside is consumed and clicks only if no earlier window used the
					// event.
					if (this.State != ButtonState.Depressed && mouseEvent.button (this.DetectMouseButton) == cuiMouseEvent.MouseState.PRESS) {
						if (!mouseEvent.Used) {
							mouseEvent.use ();
							clicked();
						}
					} else if (this.State != ButtonState.Hover && !mouseEvent.Used) {
						mouseEvent.use ();
						enterHover();
					}
				} else { // mouse not in button region
					if (this.State == ButtonState.Hover) {
						exitHover();
					}
				}
				// Runs after the press check on the same event; a PRESS never releases at once.
				// NONE also ends the press, so a missed release event is completed by the next
				// event.
				if (this.State == ButtonState.Depressed) {
					if (mouseEvent.button (this.DetectMouseButton) == cuiMouseEvent.MouseState.RELEASE || 
					    mouseEvent.button (this.DetectMouseButton) == cuiMouseEvent.MouseState.NONE) {
						// Letting go inside fires release delegates; outside it only exits, so
						// dragging off cancels the click.
						if (containsScreenPos (mouseEvent.Pos)) {
							released ();
						} else {
							exit ();
						}
					}
				}
			} else { // disabled
				// A disabled button still consumes presses inside so they do not reach windows
				// beneath.
				if (this.containsScreenPos (mouseEvent.Pos) && mouseEvent.button (this.DetectMouseButton) == cuiMouseEvent.MouseState.PRESS) {
					if (mouseEvent.Used == false) {
						mouseEvent.use (); // eat this event since we are disabled but on top
					}
				}
			}
			// Always called, even after consuming, so children such as disabled icons still get
			// the event.
			base.receiveMouseInput (mouseEvent); // pass it on to children for disabled icons
		}

		protected override void receiveTouchInput (cuiTouchEvent touchEvent) {
			bool isDisabled = this.State == ButtonState.Disabled;
			if (!isDisabled) {
				if (containsScreenPos (new Vector2i (touchEvent.Pos))) { // uses the mousey version
					if (this.State != ButtonState.Depressed && 
						 touchEvent.touchDown())
					{
						if (!touchEvent.Used) {
							touchEvent.use ();
							clicked();
						}
					} else if (this.State != ButtonState.Hover && !touchEvent.Used) {
						touchEvent.use ();
						enterHover();
					}
				} else { // touch not in button region
					if (this.State == ButtonState.Hover) {
						exitHover();
					}
				}
				// For touch, only ENDED ends a press; unlike the mouse path, there is no NONE
				// state here.
				if (this.State == ButtonState.Depressed && 
				    touchEvent.State == cuiTouchEvent.TouchState.ENDED)
				{
					if (containsScreenPos (new Vector2i (touchEvent.Pos))) {
						released ();
					} else {
						exit ();
					}
				}
			} else { // disabled
				if (this.containsScreenPos (new Vector2i (touchEvent.Pos)) && 
				    touchEvent.touchDown()) 
				{
					if (touchEvent.Used == false) {
						touchEvent.use (); // eat this event since we are disabled but on top, passing on to children for disabled controls
					}
				}
			}
			base.receiveTouchInput (touchEvent);
		}

		/// <summary>
		/// Writes one attribute per distinct state that has a graphic. XML-loaded graphics store
		/// the original attribute value rather than ResourcePath, so reload goes through the same
		/// text lookup.
		/// </summary>
		private List<cuiAttributePair> makePathList() {
			List<cuiAttributePair> reteval = new List<cuiAttributePair> ();
			for (int i = 0; i < StateEnumList.Count; i++) {
				ButtonState bs = StateEnumList[i];
				if (this.getTexture(bs) != null) {
					if (isXml.ContainsKey(bs)) {
						// use the stored DTText key to that xml filename so that the button can be serialized
						// with the dtText untiched
						reteval.Add(new cuiAttributePair(bs.ToString(), 
							isXml[bs]));
					} else {
						reteval.Add (new cuiAttributePair (bs.ToString (), this.getTexture(bs).ResourcePath));
					}
				}
			}
			return reteval;
		}

		public override List<cuiAttributePair> getWindowDataAttributes ()
		{
			List<cuiAttributePair> retval = base.getWindowDataAttributes ();
			retval.AddRange(makePathList());
			retval.Add (cuiFactory.makeButtonStateAttr (State));

			// use DrawText if text is local, add an attributePair
			if (MessageText.isLocal()) {
				retval.Add (cuiFactory.makeAttr ("MessageText", MessageText.Value));
			} else {
				// there is a constuct dtText used as MessageText so we must attempt to
				// look up the DtText so that it is reloadable.
				retval.Add (cuiFactory.makeAttr ("MessageDtText", MessageText.RawValue));
			}
			// Booleans are lowercased to match the "true" comparison on load.
			retval.Add (cuiFactory.makeAttr ("TextureAlphaIsClickable", this.textureAlphaIsClickable.ToString().ToLower()));
			retval.Add (cuiFactory.makeAttr ("DetectMouseButton", this.DetectMouseButton.ToString()));
			retval.Add (cuiFactory.makeAttr ("clickSendsOnButtonAction", this.clickSendsOnButtonAction.ToString().ToLower()));
			retval.Add (cuiFactory.makeAttr ("releaseSendsOnButtonAction", this.releaseSendsOnButtonAction.ToString().ToLower()));
			return retval;
		}

		public override void setWindowDataAttributes (List<cuiAttributePair> attributes)
		{
			base.setWindowDataAttributes (attributes);
			cuiAttributePair tAttr = null;
			for (int i = 0; i < attributes.Count; i++) {
				tAttr = attributes[i];
				// Any state name, aliases included, sets a graphic. A graphic is only built when
				// the state has none; otherwise just its resource path is updated with the raw
				// value.
				if (stateEnumStr.Contains(tAttr.Key)) {
					ButtonState state = (ButtonState)System.Enum.Parse(typeof (ButtonState), tAttr.Key);
					if (getGraphic(state) == null) {
						// The value is first tried as a text key; an empty result means it is used
						// directly as a file name.
						string val = dtManager.getDTManager().getTextValue(tAttr.value);
						if (val == string.Empty) { // if DtText has no val, just use the file name
							val = tAttr.value;
						}
						// A case-sensitive ".xml" suffix loads a layout and uses its top window as
						// the graphic.
						if (val.EndsWith(".xml")) {
							// the graphic needs to be loaded from xml
							cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
							reader.loadFromPath (val, null);
							this.setGraphic(state, reader.getTopWindow() as cuiGraphicControl);
							// size it zero relative to parent so that it does not mess up the prefered size
							this.getGraphic(state).sizeRelativeToParent(1.0f, 1.0f);
							// Keeps the unresolved attribute value so makePathList saves it
							// unchanged.
							this.isXml.Add(state, tAttr.value);
						} else {
							this.setGraphic(state, cuiGraphicControl.makeGraphicControl(null, val, Name + "_" + state.ToString()));
							// size it zero relative to parent so that it does not mess up the prefered size
							this.getGraphic(state).sizeRelativeToParent(1.0f, 1.0f);
						}
					} else {
						this.getGraphic(state).setResourcePath(tAttr.Value);
					}
				} else if (tAttr.Key == "State") {
					// Enum.Parse throws on a name that is not a ButtonState.
					this.State = (ButtonState)System.Enum.Parse (typeof (ButtonState), tAttr.Value);
				} else if (tAttr.Key == "MessageDtText") {
					// An empty value leaves the current text; an unknown key creates a text bound
					// to the manager with that key.
					if (tAttr.Value != string.Empty) {
						dtTextInterface txt = dtManager.getDTManager().getText(tAttr.Value, true);
						if (txt == null) {
							txt = dtText.makeText(dtManager.getDTManager(), tAttr.Value, string.Empty);
						}
						this.MessageText = txt;
					}
				} else if (tAttr.Key == "MessageText") {
					this.MessageText = dtText.makeText(null, string.Empty, tAttr.Value);
				} else if (tAttr.Key == "DetectMouseButton") {
					// int.Parse throws on a non-numeric value.
					this.DetectMouseButton = int.Parse(tAttr.Value);
				} else if (tAttr.Key == "TextureAlphaIsClickable") {
					// The comparison ignores case; any value other than "true" gives false.
					this.textureAlphaIsClickable = tAttr.Value.ToLower() == "true";
				} else if (tAttr.Key == "clickSendsOnButtonAction") {
					this.clickSendsOnButtonAction = tAttr.Value.ToLower() == "true";
				} else if (tAttr.Key == "releaseSendsOnButtonAction") {
					this.releaseSendsOnButtonAction = tAttr.Value.ToLower() == "true";
				}
			}
			// Refreshes once after all attributes, since graphics and State may arrive in any
			// order.
			updateGraphicByState();
		}
	}
}
