namespace Castle {
	using System;
	using System.Collections.Generic;
	using Castle.Generics;
	using Castle.Units;
	using UnityEngine;

	/// <summary>
	/// This is the base class for controls that display editable text.
	/// To create a control that displays text, create a class that extends cuiTextControl
	/// and implements and overrides any methods that are required for the control to 
	/// initialize them self.
	/// </summary>
	public class cuiTextControlDynamic : cuiTextControl {
		/// <summary>
		/// Keys in this list are never inserted as text, even when the key event has a non-empty
		/// string. The list is static, so changes affect every instance.
		/// </summary>
		public static List<Defines.Keycode> GlobalExcludeKeyInputList = new List<Defines.Keycode>() {
			Defines.Keycode.DELETE,
			Defines.Keycode.BACKSPACE,
			Defines.Keycode.CTRL_RIGHT,
			Defines.Keycode.CTRL_LEFT,
			Defines.Keycode.ALT_RIGHT,
			Defines.Keycode.ALT_LEFT,
			Defines.Keycode.COMMAND_RIGHT,
			Defines.Keycode.COMMAND_LEFT,
			Defines.Keycode.ESC,
			Defines.Keycode.LEFT,
			Defines.Keycode.RIGHT,
			Defines.Keycode.UP,
			Defines.Keycode.DOWN,
			Defines.Keycode.TAB,
			Defines.Keycode.F1,
			Defines.Keycode.F2,
			Defines.Keycode.F3,
			Defines.Keycode.F4,
			Defines.Keycode.F5,
			Defines.Keycode.F6,
			Defines.Keycode.F7,
			Defines.Keycode.F8,
			Defines.Keycode.F9,
			Defines.Keycode.F10,
			Defines.Keycode.F11,
			Defines.Keycode.F12,
			Defines.Keycode.F13,
			Defines.Keycode.F14,
			Defines.Keycode.F15
		};

		/// <summary>
		/// Repeat delays are in the units returned by WindowManager.getElapsedTime(). A single
		/// keyDownTimer is shared by all keys, and each fresh press resets it.
		/// </summary>
		protected float keyDownThreshold = .25f;
		protected float newLineKeyDownThreshold = .1f;
		protected float arrowKeyDownThreshold = .15f;
		protected float keyDownTimer = 0;
		protected int cursorPosition = 0;
		protected cuiTextField.TextFieldMode mode = cuiTextField.TextFieldMode.Normal;
		protected bool multiline = false;
		protected bool readOnly = false;
		public cuiWindow contextWindowParent;
		protected cuiWindow contextWindow;

		private string contextWindowPath = string.Empty;
		private int maxLength = int.MaxValue;
		private bool allowNewLines = true;



		/// <summary>
		/// Initializes a new instance of the <see cref="Castle.cuiTextControlDynamic"/> class.
		/// Should not be called, and instead call one of the derived classes, like
		/// cuiTextField(), or cuiLabel().
		/// </summary>
		protected cuiTextControlDynamic(cuiWindow parent, string name): base(parent, name) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Castle.cuiTextControlDynamic"/> class.
		/// Constructor that accepts a string initializer value. If this constructor is
		/// used, you will have to convert the string to a dtText, or if you already
		/// have one, call the other constructor.
		/// </summary>
		protected cuiTextControlDynamic(cuiWindow parent, string val, string name): base(parent, val, name) {
		}

		
		/// <summary>
		/// Constructor that accepts a dtText initializer value.
		/// </summary>
		protected cuiTextControlDynamic(cuiWindow parent, dtTextInterface text, string name): base(parent, text, name) {
		}

		#region Cursor
		/// <summary>
		/// Gets or sets the cursor position.
		/// </summary>
		/// <value>The cursor position.</value>
		public override int CursorPosition {
			get {
				return cursorPosition;
			}
			set {
				setCursorPosition(value, true);
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="Castle.cuiTextControlDynamic"/> show cursor.
		/// </summary>
		/// <value><c>true</c> if show cursor; otherwise, <c>false</c>.</value>
		public override bool ShowCursor {
			get { return Focused; }
		}

		/// <summary>
		/// Returns whether this control can support pressing return/enter. This should be overridden by all
		/// implementations that do not allow for new line chracters.
		/// This method affects the keyboard behavior of this input field.
		/// </summary>
		public override bool Multiline {
			get { return multiline; }
		}

		public cuiTextField.TextFieldMode Mode {
			get { return mode; }
			set { mode = value; }
		}

		/// <summary>
		/// Do not allow sent update requests if readOnly is true.
		/// </summary>
		public bool ReadOnly {
			get { return readOnly; }
			set { readOnly = value; }
		}

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		public override string Value {
			set {
				// Writes are ignored while ReadOnly, including edits made from key input.
				if (!ReadOnly) {
					base.Value = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		/// <value>The text.</value>
		public override dtTextInterface Text {
			get {
				return base.Text;
			}
			set {
				base.Text = value;
				// dynamic input controls do not support local references since you can't edit text that otherwise might be dereferenced by another instance.
				base.Text.AllowReferences = false;
			}
		}

		/// <summary>
		/// This value is what is actually drawn to the screen.
		/// </summary>
		public override string DrawValue {
			get {
				if (Mode == cuiTextField.TextFieldMode.Password) {
					string val = Value;
					// Each character is masked with one '*', so the drawn length matches
					// Value.Length and cursor positions still line up.
					val = new string('*', val.Length);
					return val;
				}

				return base.DrawValue;
			}
		}

		/// <summary>
		/// Event fires when the text changes.
		/// </summary>
		/// <param name="val">The new value of the text string.</param>
		protected override void valueChangedDelegate(string val) {
			base.valueChangedDelegate(val);
			// Clamps the cursor after external text changes so it never points past the drawn
			// text.
			if (CursorPosition > DrawValue.Length) {
				CursorPosition = DrawValue.Length;
			}
		}

		/// <summary>
		/// Occurs when the cursor position changes. Used to signal updates that additional text
		/// should be displayed.
		/// </summary>
		public override event Defines.BasicWindowDelegate onCursorPositionChange;

		/// <summary>
		/// Occurs when the cursor changes from hidden to be displayed and vice versa.
		/// </summary>
		public override event Defines.OnWindowShow onCursorShowChange;

		public string ContextWindowPath {
			get {
				return contextWindowPath;
			}
			set {
				contextWindowPath = value;
				if (!string.IsNullOrEmpty(contextWindowPath)) {
					// If the window is not found right away, try again on the next frame. It likely
					// means that when you instantiate this control from a xml file, if it contained the windowpath
					// to itself, it won't find itself because the control and window setter isn't done yet on awake.
					SetContextWindowByContextPath();
					// If the window manager is missing, no retry is scheduled, and only the lazy
					// lookup in the ContextWindow getter tries again.
					if (contextWindow == null) {
						if (cuiWindowManager_Unity.get() != null) {
							cuiWindowManager_Unity.get().OnNextFrameUpdate += SetContextWindowByContextPath;
						}
					}
				}
			}
		}

		private void SetContextWindowByContextPath() {
			cuiWindow wp = null;
			// Collect the window from the context window path
			wp = this.getWindowByPath((WindowPath)contextWindowPath, false, true);

			if (wp != null) {
				Debug.Log("<color=yellow>ContextWindowPath is [" + contextWindowPath + "] and it found window: " + wp.Name + "</color>");
				ContextWindow = wp;
				// A window resolved from the path starts hidden.
				ContextWindow.Show = false;
			}
		}

		/// <summary>
		/// Gets or sets the context window. All events will now occur in the context of
		/// the window instance set here.
		/// </summary>
		/// <value>The context window.</value>
		public virtual cuiWindow ContextWindow {
			get {
				// Resolves the path on first access if the window is still unset.
				if (contextWindow == null && !string.IsNullOrEmpty(contextWindowPath)) {
					SetContextWindowByContextPath();
				}
				return contextWindow;
			}
			set {
				contextWindow = value;
				// The value must not be null, because its Parent is read right away.
				contextWindowParent = contextWindow.Parent;
			}
		}
		/// <summary>
		/// This method receives notification that the window has been focused.
		/// </summary>
		protected override void textControlFocusChange(cuiWindow sender, bool focused) {
			base.textControlFocusChange(sender, focused);
			if (this.onCursorShowChange != null) {
				this.onCursorShowChange(this, Focused);
			}
		}

		/// <summary>
		/// Sets the cursor position of this control.
		/// </summary>
		/// <param name="value">The index of the character where the cursor should be positioned at.</param>
		/// <param name="throwEvent">Should this method send a onCursorPositionChange event?</param>
		protected void setCursorPosition(int value, bool throwEvent) {
			if (cursorPosition != value) {
				// The cursor is kept in the range 0 to Value.Length + 1, and is 0 whenever the
				// text is empty. Nothing happens if the position is unchanged, so no event fires
				// for a repeated value.
				if (value < 0 || Value.Length == 0) {
					cursorPosition = 0;
				} else if (value > Value.Length + 1) {
					cursorPosition = Value.Length + 1;
				} else {
					cursorPosition = value;
				}
				if (throwEvent && onCursorPositionChange != null) {
					onCursorPositionChange(this);
				}
			}
		}
		#endregion

		/// <summary>
		/// Gets or sets the maximum input length.
		/// </summary>
		/// <value>The maximum input length.</value>
		public int MaxLength {
			get {
				return this.maxLength;
			}
			set {
				this.maxLength = value;
			}
		}

		/// <summary>
		/// Gets or sets whether new line characters are allowed in this control.
		/// </summary>
		/// <value><c>true</c> if allow new lines; otherwise, <c>false</c>.</value>
		public bool AllowNewLines {
			get {
				return this.allowNewLines;
			}
			set {
				this.allowNewLines = value;
			}
		}

		#region Keyboard
		/// <summary>
		/// Receives the mouse input.
		/// </summary>
		/// <param name="mouseEvent">Mouse event.</param>
		protected override void receiveMouseInput(cuiMouseEvent mouseEvent) {
			base.receiveMouseInput(mouseEvent);
		}

		/// <summary>
		/// Handles the key input.
		/// Edits the text value and moves the cursor while the control is focused.
		/// </summary>
		/// <param name="keyEvent">Key event.</param>
		protected override void receiveKeyInput(cuiKeyEvent keyEvent) {
			// Unfocused controls ignore keys and leave the event unused. Focused controls always
			// consume it at the end.
			if (!Focused) {
				return;
			}

			base.receiveKeyInput(keyEvent);
			string value = Value;
			int pos = CursorPosition;

			if (keyEvent.keyDown(Defines.Keycode.BACKSPACE)) {
				if (!ReadOnly) {
					if (keyEvent.isKey(Defines.Keycode.BACKSPACE, cuiKeyEvent.KeyState.PRESS)) {
						// Key repeat: a fresh press sets the timer to 0, so the edit happens at
						// once. While the key is held, elapsed time builds up and the edit repeats
						// only after the timer passes the threshold and is set back to 0. At 60
						// frames per second with a threshold of .25, that is about every 16th
						// frame. The exact == 0 test below relies on these resets.
						keyDownTimer = 0;
					} else {
						keyDownTimer += WindowManager.getElapsedTime();
						if (keyDownTimer > keyDownThreshold) {
							keyDownTimer = 0;
						}
					}

					if (keyDownTimer == 0) {
						if (pos > 0 && pos < maxLength) {
							if ((value.Length > 0) && ((pos - 1) < value.Length)) {
								value = value.Remove(pos - 1, 1);
								pos--;
							} else if (pos > value.Length) {
								value = value.Remove(value.Length - 1, 1);
								pos--;
							}
						} else {
							// Reached when pos is 0 or at least maxLength. Math.Min keeps the
							// index inside the string: "abc" with pos 5 removes index 2.
							if (value.Length > 0 && ((pos - 1) >= 0)) {
								value = value.Remove(Math.Min(pos, value.Length) - 1, 1);
								pos--;
							}
						}
						keyDownTimer = 0;
					}
				}
			} else if (keyEvent.keyDown(Defines.Keycode.DELETE)) {
				if (!ReadOnly) {
					if (keyEvent.isKey(Defines.Keycode.DELETE, cuiKeyEvent.KeyState.PRESS)) {
						keyDownTimer = 0;
					} else {
						keyDownTimer += WindowManager.getElapsedTime();
						if (keyDownTimer > keyDownThreshold) {
							keyDownTimer = 0;
						}
					}

					if (keyDownTimer == 0) {
						if (pos < value.Length && pos < maxLength) {
							// Delete removes the character after the cursor, so the cursor stays
							// where it is.
							value = value.Remove(pos, 1);
						}
						keyDownTimer = 0;
					}
				}
			} else if (keyEvent.keyDown(Defines.Keycode.LEFT)) {
				// Arrow keys move the cursor even when the control is ReadOnly. Only text edits
				// check ReadOnly.
				if (keyEvent.isKey(Defines.Keycode.LEFT, cuiKeyEvent.KeyState.PRESS)) {
					keyDownTimer = 0;
				} else {
					keyDownTimer += WindowManager.getElapsedTime();
					if (keyDownTimer > arrowKeyDownThreshold) {
						keyDownTimer = 0;
					}
				}

				if (keyDownTimer == 0) {
					if (pos > 0) {
						pos--;
					}
					keyDownTimer = 0;
				}
			} else if (keyEvent.keyDown(Defines.Keycode.RIGHT)) {
				if (keyEvent.isKey(Defines.Keycode.RIGHT, cuiKeyEvent.KeyState.PRESS)) {
					keyDownTimer = 0;
				} else {
					keyDownTimer += WindowManager.getElapsedTime();
					if (keyDownTimer > arrowKeyDownThreshold) {
						keyDownTimer = 0;
					}
				}

				if (keyDownTimer == 0) {
					// The cursor cannot move past the end of the text or past maxLength.
					if (pos < Value.Length && pos < maxLength) {
						pos++;
					}
					keyDownTimer = 0;
				}
			} else if (keyEvent.keyDown(Defines.Keycode.DOWN)) {
			} else if (keyEvent.keyDown(Defines.Keycode.UP)) {
			} else if (keyEvent.keyDown(Defines.Keycode.ENTER)) {
				if (!ReadOnly) {
					// New lines are added only when both Multiline and AllowNewLines are true.
					// They repeat on a shorter threshold of .1.
					if (Multiline && AllowNewLines) {
						if (keyEvent.isKey(Defines.Keycode.ENTER, cuiKeyEvent.KeyState.PRESS)) {
							keyDownTimer = 0;
						} else {
							keyDownTimer += WindowManager.getElapsedTime();
							if (keyDownTimer > newLineKeyDownThreshold) {
								keyDownTimer = 0;
							}
						}

						if (keyDownTimer == 0) { 
							value = value.Insert(pos, '\n'.ToString());
							pos++;
						}
					}
				}
			} else if (keyEvent.ToString() != string.Empty && !keyEvent.anyKeysDown(GlobalExcludeKeyInputList)) {
				if (!ReadOnly) {
					// Input is accepted only while the text is shorter than maxLength.
					if (value.Length < maxLength) {
						bool exclude = false;
						for (int i = 0; i < keyEvent.ToString().Length; i++) {
							// If any character falls outside 32..255, the whole event is dropped
							// rather than inserting part of it.
							int v = Convert.ToChar(keyEvent.ToString()[i]);
							if (v > 255 || v < 32) // due to right arrow issue, keyevent within the cuiinput gets a weird one character dump
								exclude = true;
						}

						if (!exclude) {
							int ind = pos;
							// The cursor may be at Value.Length + 1, so the insert index is
							// clamped. For example, "ab" with pos 3 inserts at 2, and after typing
							// "c" the cursor moves to 3.
							if (ind >= Value.Length) // ensure the insert does not go out of range and crashes.
								ind = Value.Length;

							value = value.Insert(ind, keyEvent.ToString());
							if (Value != value) {
								Value = value;
							}
							pos = ind + keyEvent.ToString().Length;
						}
					}
				}
			}

			// The edited copy is written back once, and the Value setter discards it when
			// ReadOnly.
			if (Value != value) {
				Value = value;
			}
			if (CursorPosition != pos) {
				setCursorPosition(pos, true);
			}

			keyEvent.use();
		}
		#endregion

		private cuiVirtualKeyboard.KeyboardType virtualKeyboardType;
		private bool _virtualKeyboardMultiLine;
		private bool _showInput = true;

		public cuiVirtualKeyboard.KeyboardType VirtualKeyboardType {
			get { return virtualKeyboardType; }
			set { virtualKeyboardType = value; }
		}

		public bool VirtualKeyboardMultiLine {
			get { return _virtualKeyboardMultiLine; }
			set { _virtualKeyboardMultiLine = value; }
		}

		/// <summary>
		/// Do we want this text field to render its content (default is true).
		/// </summary>
		public bool ShowInput {
			get {
				return _showInput;
			}
			set {
				_showInput = value;
			}
		}

		#region Data Import and Export
		/// <summary>
		/// Gets all the window attributes defined on this window,
		/// including relative_control information suchas windowdepth
		/// and windowname.
		/// </summary>
		public override List<cuiAttributePair> getWindowDataAttributes() {
			List<cuiAttributePair> ret = base.getWindowDataAttributes();

			ret.Add(cuiFactory.makeReadOnlyAttr(ReadOnly));
			// Keys written here must match the cases in setWindowDataAttributes so the attributes
			// round-trip.
			ret.Add(cuiFactory.makeAttr("MaxLength", MaxLength));
			ret.Add(cuiFactory.makeAttr("AllowNewLines", AllowNewLines.ToString()));
			ret.Add(cuiFactory.makeAttr("VirtualKeyboardType", VirtualKeyboardType.ToString()));
			ret.Add(cuiFactory.makeAttr("VirtualKeyboardMultiLine", VirtualKeyboardMultiLine));
			ret.Add(cuiFactory.makeAttr("ShowInput", ShowInput));

			// Written as "TextMode". On reading, both "TextMode" and "TextFieldMode" set Mode.
			ret.Add(cuiFactory.makeAttr("TextMode", Mode.ToString()));

			ret.Add(cuiFactory.makeAttr("ContextWindowPath", ContextWindowPath.ToString()));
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
					case "ReadOnly":
						ReadOnly = cuiFactory.parseBool(entry.Value);
						break;
					case "MaxLength":
						MaxLength = cuiFactory.parseInt(entry.Value);
						break;
					case "AllowNewLines":
						// bool.Parse accepts only "true" or "false" (case-insensitive) and throws
						// on anything else, unlike the cuiFactory.parseBool used for the other
						// flags.
						AllowNewLines = bool.Parse(entry.Value);
						break;
					case "VirtualKeyboardType":
						// Enum.Parse throws if the name is not a member of the enum.
						VirtualKeyboardType = (cuiVirtualKeyboard.KeyboardType)Enum.Parse(typeof(cuiVirtualKeyboard.KeyboardType), entry.Value);
						break;
					case "VirtualKeyboardMultiLine":
						VirtualKeyboardMultiLine = cuiFactory.parseBool(entry.Value);
						break;
					case "ShowInput":
						ShowInput = cuiFactory.parseBool(entry.Value);
						break;
					case "TextMode":
						Mode = (cuiTextField.TextFieldMode)Enum.Parse(typeof(cuiTextField.TextFieldMode), entry.Value);
						break;
					case "ContextWindowPath":
						ContextWindowPath = entry.value;
						break;
					case "TextFieldMode":
						Mode = (cuiTextField.TextFieldMode)Enum.Parse(typeof(cuiTextField.TextFieldMode), entry.Value);
						break;
					default:
						break;
				}
			}
		}
		#endregion
	}
}
