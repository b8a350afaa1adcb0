namespace Castle {
	using System;
	using System.Collections.Generic;
	using Castle.Generics;
	using Castle.Units;
	using UnityEngine;

	/// <summary>
	/// This is the base class for controls that display text.
	/// To create a control that displays text, create a class that extends cuiTextControl
	/// and implements and overrides any methods that are required for the control to 
	/// initialize them self.
	/// </summary>
	public class cuiTextControl : cuiWindow {
		/// <summary>
		/// Text that will be displayed.
		/// </summary>
		protected dtTextInterface textValue;

		/// <summary>
		/// Maintains the control's default behavior of extending its hit zone to the text buffer,
		/// extending its window to the text's required width, or not extending the window at all.
		/// </summary>
		private Defines.WindowDimension extendWindowToFitText = Defines.WindowDimension.NONE;

		protected bool valueChanged = true;
		public event Defines.BasicWindowDelegate onRequiredHeightUpdate;
		public event Defines.SetDtTextDelegate onSetText;
		public event Defines.SetDtFontDelegate onSetFont;

		private ObservableEvent<string> _onValueChange = new ObservableEvent<string>();
		public ObservableEvent<string> onValueChange {
			get { return _onValueChange; }
			set { _onValueChange = value; }
		}

		protected dtFontInterface font = caMaterialPool.defaultFont();


		private cuiButton.ButtonState State;
		private int detectMouseButton = 0;
		

		/// <summary>
		/// Initializes a new instance of the <see cref="Castle.cuiTextControl"/> class.
		/// Should not be used directly, and instead call one of the derived classes, like
		/// cuiTextField(), or cuiLabel().
		/// </summary>
		protected cuiTextControl(cuiWindow parent, string name): base(parent, name) {
			Text = dtText.makeText(null, string.Empty, string.Empty);
			onWindowFocus += this.textControlFocusChange;
			onWindowShowEvent += this.textControlShowChange;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Castle.cuiTextControl"/> class.
		/// Constructor that accepts a string initializer value. If this constructor is
		/// used, you will have to convert the string to a dtText, or if you already
		/// have one, call the other constructor.
		/// </summary>
		protected cuiTextControl(cuiWindow parent, string val, string name): base(parent, name) {
			Text = dtText.makeText(null, string.Empty, string.Empty);
			Text.RawValue = val;
			onWindowFocus += this.textControlFocusChange;
			onWindowShowEvent += this.textControlShowChange;
		}

		
		/// <summary>
		/// Constructor that accepts a dtText initializer value.
		/// </summary>
		protected cuiTextControl(cuiWindow parent, dtTextInterface text, string name): base(parent, name) {
			Text = text;

			if (Text == null) {
				Text = dtText.makeText(null, string.Empty, string.Empty);
			}

			onWindowFocus += this.textControlFocusChange;
			onWindowShowEvent += this.textControlShowChange;
		}

		#region Get Required Dims

		/// <summary>
		/// Gets the required height of this control.
		/// Derived classes will need to override this method!
		/// </summary>
		public virtual int getRequiredHeight() {
			if (getRenderStyle() == null) {
				Debug.Log(this.ToString() + " cuiTextControl.getRequiredHeight() style==null");
			}
			return (int)getRenderStyle().CalcHeight(new GUIContent(Value), Size.x);
		}

		/// <summary>
		/// Gets the required width of this control.
		/// Derived classes will need to override this method!
		/// </summary>
		public virtual int getRequiredWidth() {
			if (getRenderStyle() == null) {
				Debug.Log(this.ToString() + " cuiTextControl.getRequiredWidth() style==null");
			}

			float min, max;
			getRenderStyle().CalcMinMaxWidth(new GUIContent(Value), out min, out max);
			return (int)min;
		}

		/// <summary>
		/// Get or set if the control should extend its coordinates to its window.
		/// </summary>
		public Defines.WindowDimension ExtendWindowToFitText {
			get { return extendWindowToFitText; }
			set { extendWindowToFitText = value; updateWindowPose(true); }
		}

		/// <summary>
		/// Updates the window size.
		/// </summary>
		protected override bool updateWindowSize() {
			if (WindowManager != null) {
				Coordinates temp = SizeCoordinates;
				this.region.calculateSizeFromWindow(this, SizeCoordinates);

				// the control should extend its coordinates to its window.
				if (ExtendWindowToFitText == Defines.WindowDimension.NONE) {
					// get the required height
					float height = this.getRequiredHeight();

					if (Font != null && height < Font.UnityStyle.lineHeight) {
						height = Font.UnityStyle.lineHeight;
					}

					// adjust the height so that it is the required height, round to whole pixel
					region.Size = new Vector2i(region.Size.x, (int)Mathf.Round(height));
					this.region.calculateSizeFromWindow(this, Coordinates.Local);
				} else if (ExtendWindowToFitText == Defines.WindowDimension.WIDTH) {
					// get the required width
					int width = this.getRequiredWidth();

					// set a minimum width of 10 pixels to the text's width
					if (width < 10)
						width = 10;

					// adjust the width
					region.Size = new Vector2i(width, region.Size.y);
					this.region.calculateSizeFromWindow(this, Coordinates.Local);
				}

				region.SizeCoordinates = temp;
			}
			return base.updateWindowSize();
		}

		public virtual bool Multiline {
			get {
				return true;
			}
		}

		public void sendNewRequiredHeight() {
			updateWindowPose(true);
			if (this.onRequiredHeightUpdate != null) {
				this.onRequiredHeightUpdate(this);
			}
		}
		#endregion

		#region Text Value

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		public virtual string Value {
			get {
				if (textValue != null)
					return textValue.Value;
				return string.Empty;
			}
			set {
				// updated the window if the text changed
				if (textValue.Value != value) {
					valueChanged = true;
					textValue.RawValue = value;
					this.textEditEvent();
				}
			}
		}

		/// <summary>
		/// This value is what is actually drawn to the screen.
		/// </summary>
		public virtual string DrawValue {
			get {
				return Text.DomValue;
			}
		}

		/// <summary>
		/// Returns the text value stripped of any formatting.
		/// </summary>
		public virtual string CleanValue {
			get {
				return Value;
			}
		}

		/// <summary>
		/// Gets or sets the text value.
		/// </summary>
		/// <value>The text value.</value>
		public virtual dtTextInterface Text {
			get { return textValue; }
			set {
				// clear the pending value change state
				if (textValue != null) {
					textValue.OnValueChange -= valueChangedDelegate;
				}
				this.sendEvent();
				textValue = value;
				updateWindowPose(true);

				if (onSetText != null) {
					onSetText(textValue);
				}

				if (textValue != null) {
					textValue.OnValueChange += valueChangedDelegate;
				}

			}
		}

		/// <summary>
		/// Event fires when the text changes.
		/// </summary>
		/// <param name="val">The new value of the text string.</param>
		protected virtual void valueChangedDelegate(string val) {
			updateWindowPose(true);
			if (onValueChange != null) {
				onValueChange.fire(val);
			}
		}

		/// <summary>
		/// Sets the Text.
		/// </summary>
		/// <param name="text">Text.</param>
		public void setText(dtTextInterface text) {
			Text = text;
		}
		#endregion

		#region Font

		/// <summary>
		/// Gets or sets the font.
		/// </summary>
		/// <value>The font.</value>
		public virtual dtFontInterface Font {
			get {
				return font;
			}
			set {
				font = value;
				if (onSetFont != null) {
					onSetFont.Invoke(font);
				}
			}
		}

		/// <summary>
		/// Gets the style and font that is responsible for rendering this text.
		/// </summary>
		/// <returns>The render style.</returns>
		protected virtual GUIStyle getRenderStyle() {
			if (Font != null)
				return Font.UnityStyle;
			return GUIStyle.none;
		}
		#endregion

		#region EditText
		private ObservableEvent<cuiTextControl, string> _onTextEditDelegate = new ObservableEvent<cuiTextControl, string>();

		/// <summary>
		/// Occurs when the text has changed.
		/// </summary>
		public ObservableEvent<cuiTextControl, string> onTextEditDelegate {
			get { return _onTextEditDelegate; }
			set { _onTextEditDelegate = value; }
		}

		protected void textEditEvent() {
			string val = Value;
			if (onTextEditDelegate != null) {
				onTextEditDelegate.fire(this, val);
			}
		}

		protected virtual void textControlFocusChange(cuiWindow sender, bool focused) {
			if (!focused) {
				sendEvent();
			}
			return;
		}

		protected void textControlShowChange(cuiWindow sender, bool show) {
			sendEvent();
			return;
		}

		/// <summary>
		/// Clears the flag that marks the text value as changed.
		/// </summary>
		protected void sendEvent() {
			if (this.valueChanged && Text != null) {
				this.valueChanged = false;
			}
		}
		#endregion

		#region Cursor
		public virtual int CursorPosition {
			get {
				return 0;
			}
			set {
			}
		}

		public virtual Vector2i CursorScreenPosition {
			get {
				return new Vector2i(0, 0);
			}
		}

		/// <summary>
		/// Implements and returns whether the cursor can be displayed for this control.
		/// This will be control specific, as a button will not have a cursor.
		/// </summary>
		public virtual bool ShowCursor {
			get {
				return false;
			}
		}

		/// <summary>
		/// Occurs when the cursor position changes. Used to signal updates that additional text
		/// should be displayed.
		/// </summary>
		public virtual event Defines.BasicWindowDelegate onCursorPositionChange;

		/// <summary>
		/// Occurs when the cursor changes from hidden to be displayed and vice versa.
		/// </summary>
		public virtual event Defines.OnWindowShow onCursorShowChange;

		#endregion

		#region Mouse and Keyboard
		/// <summary>
		/// Occurs when the control is clicked and released on an anchor point.
		/// </summary>
		public ObservableEvent<cuiTextControl, int, string> onAnchorPick {
			get { return _onAnchorPick; }
			set { _onAnchorPick = value; }
		}
		/// <summary>
		/// Occurs when text is picked with a mouse click. The int indicates the index
		/// of the character in the Value text.
		/// </summary>
		public event Defines.TextPickDelegate onTextPick;

		/// <summary>
		/// Occurs when an anchor is picked with the mouse on any cuiTextControl.
		/// </summary>
		public static event Defines.TextPickDelegate onAllAnchorPick;

		private ObservableEvent<cuiTextControl, int, string> _onAnchorPick = new ObservableEvent<cuiTextControl, int, string>();

		private int DetectMouseButton {
			get { return detectMouseButton; }
			set { detectMouseButton = value; }
		}

		/// <summary>
		/// Receives the mouse input.
		/// Used to detect presses and releases on anchors in the text and emit the pick events.
		/// </summary>
		/// <param name="mouseEvent">Mouse event.</param>
		protected override void receiveMouseInput(cuiMouseEvent mouseEvent) {
			if (State != cuiButton.ButtonState.Disabled) {
				if (containsScreenPos(mouseEvent.Pos)) {
					// if mouse button is depressed on an anchor of this window area,
					// maintain Depressed state while mouse button depress falls on the control.
					if (State != cuiButton.ButtonState.Depressed) {
						if (mouseEvent.button(DetectMouseButton) == cuiMouseEvent.MouseState.PRESS) {
							if (!mouseEvent.Used) {
								clicked(mouseEvent);
							}
						}
					}
				}

				if (State == cuiButton.ButtonState.Depressed) {
					// if the mouse is down and the state is already depressed, wait for a mouse-up state.
					if (mouseEvent.button(DetectMouseButton) == cuiMouseEvent.MouseState.RELEASE
						|| mouseEvent.button(DetectMouseButton) == cuiMouseEvent.MouseState.IDLE) {
						// if the mouse release falls on the control, handle the release
						if (containsScreenPos(mouseEvent.Pos)) {
							released(mouseEvent.Pos);
						} else {
							// if the mouse release does not fall on the control, change state to normal
							// and do nothing
							exit();
						}
					}
				}
			} else {
				if (containsScreenPos(mouseEvent.Pos)) {
					if (mouseEvent.button(DetectMouseButton) == cuiMouseEvent.MouseState.PRESS) {
						if (!mouseEvent.Used) {
							mouseEvent.use();
						}
					}
				}
			}

			base.receiveMouseInput(mouseEvent);
		}

		/// <summary>
		/// Run when this control is clicked.
		/// </summary>
		private void clicked(cuiMouseEvent mousePos) {
			if (this.doesHitAnchor(mousePos.Pos, out clickedAnchor)) {
				State = cuiButton.ButtonState.Depressed;
				mousePos.use();
			}
		}

		/// <summary>
		/// Run when this control is released.
		/// </summary>
		private void released(Vector2i mousePos) {
			// convert the mousePos to an index of the string
			int index = returnStringIndex(mousePos);

			if (index != -1) {
				string anchorRelease;
				if (this.doesHitAnchor(index, out anchorRelease)) {
					if (clickedAnchor == anchorRelease) {
						if (onAnchorPick != null) {
							onAnchorPick.fire(this, index, anchorRelease);
						}

						if (onAllAnchorPick != null) {
							onAllAnchorPick(this, index, anchorRelease);
						}
					}
				}

				try {
					if (Value[index] != ' ') {
						if (onTextPick != null) {
							onTextPick(this, index, Value[index].ToString());
						}
					}
				} catch {}

				if (windowManager != null) {
					windowManager.setWindowFocus(this);
				}
			}

			State = cuiButton.ButtonState.Normal;
		}

		/// <summary>
		/// Run when the user clicks on the control, but drags away, or does
		/// something else to indicate that they did not want to select the
		/// anchor link.
		/// </summary>
		private void exit() {
			State = cuiButton.ButtonState.Normal;
			clickedAnchor = string.Empty;
		}

		private bool doesHitAnchor(Vector2i mousePos, out string anchor) {
			anchor = string.Empty;
			int index = returnStringIndex(mousePos);
			if (index != -1) {
				return this.doesHitAnchor(index, out anchor);
			}
			return false;
		}

		private string clickedAnchor = string.Empty;

		private bool doesHitAnchor(int index, out string anchor) {
			anchor = string.Empty;
			if (Text != null && Text.Dom != null) {
				TextDOM.TextNode n = Text.Dom.getNodeAtIndex(index);
				if (n != null) {
					anchor = n.anchor;
				}
			}
			return anchor != string.Empty;
		}

		/// <summary>
		/// Takes a screen position and returns the index in the text string that it falls on.
		/// </summary>
		/// <param name="screenPt">The input position as a screen position.</param>
		/// <returns>The string index. If this function returns -1, then no hit occurred.</returns>
		protected virtual int returnStringIndex(Vector2i screenPt) {
			return 0;
		}

		#endregion

		#region Data Import and Export
		/// <summary>
		/// Gets all the window attributes defined on this window,
		/// including relative_control information suchas windowdepth
		/// and windowname.
		/// </summary>
		public override List<cuiAttributePair> getWindowDataAttributes() {
			List<cuiAttributePair> ret = base.getWindowDataAttributes();

			if (textValue != null) {
				if (textValue.isLocal()) {
					// If the value is local then we should use the raw value
					ret.Add(cuiFactory.makeTextAttr(textValue.RawValue));
				} else {
					ret.Add(cuiFactory.makeDTTextAttr(textValue));
				}
			}

			if (Font != null) {
				ret.Add(cuiFactory.makeFontAttr(Font));
			}

			ret.Add(cuiFactory.makeAttr("ExtendWindowToFitText", ExtendWindowToFitText.ToString()));
			return ret;
		}

		/// <summary>
		/// Sets all the window attributes defined on this window from data structure attributes.
		/// </summary>
		public override void setWindowDataAttributes(List<cuiAttributePair> attributes) {
			base.setWindowDataAttributes(attributes);

			cuiAttributePair entry = null;
			for (int i = 0; i < attributes.Count; i++) {
				entry = attributes[i];
				switch (entry.Key) {
					case "Text":
						this.Value = entry.Value;
						break;
					case "Font":
						if (cuiFactory.parseFont(entry.Value) != null) {
							Font = cuiFactory.parseFont(entry.Value);
						}
						break;
					case "dtText":
						if (entry.Value != string.Empty) {
							dtTextInterface t = dtManager.getDTManager().getText(entry.Value, false);
							if (t == null) {
								t = dtText.makeText(dtManager.getDTManager(), entry.Value, string.Empty);
							}
							this.setText(t);
						}
						break;
					case "ExtendWindowToFitText":
						this.ExtendWindowToFitText = (Defines.WindowDimension)Enum.Parse(typeof(Defines.WindowDimension), entry.Value);
						break;
				}
			}			
		}
		#endregion
	}
}
