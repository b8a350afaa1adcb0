/*
 * A two-state toggle button built on cuiButton: activating input over it flips it between
 * Depressed and Normal, and it stays in that state until activated again. The factory methods pick
 * a concrete subclass according to Defines.UseCastleImpl. Mouse and touch handlers route into
 * clicked() or released(). Those methods check ReadOnly and a validation delegate, post an event,
 * play exit and enter sounds around the state change, and fire the click or release delegate. The
 * State setter records the prior state so that isDown can tell where a Hover state came from.
 * ReadOnly, ShowValueLabel and ActivationStyle are written to and read from window data
 * attributes.
 */
using System;
using System.Collections.Generic;
using Castle.Units;
using Castle.Generics;

namespace Castle
{
    /// <summary>
    /// Adds toggle semantics, previous-state tracking and a pluggable transition validator to the
    /// base button.
    /// </summary>
    public class cuiRadioButton : cuiButton
    {
        // the state it was before current one.
        private ButtonState previousState;

		// function called when there is need to validate next state;
		protected Defines.ValidateRadioStateSource validateNextStateSource;

        /// <summary>
        /// Constructors are protected, so instances come from makeRadioButton, which delegates to
        /// the platform subclasses.
        /// </summary>
        protected cuiRadioButton(cuiWindow parent, string name)
            : base(parent, name)
        {
        }

        protected cuiRadioButton(cuiWindow parent, string val, string name)
            : base(parent, val, name)
        {
        }

        protected cuiRadioButton(cuiWindow parent, dtTextInterface text, string name)
            : base(parent, text, name)
        {
        }

        /// <summary>
        /// Returns null when Defines.UseCastleImpl is neither UNITY nor UNITY3D, so callers must
        /// handle a null button.
        /// </summary>
        public static new cuiRadioButton makeRadioButton(cuiWindow parent, string val = "", string name = "")
        {
			cuiRadioButton button = null;

            if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY)
            {
                button = cuiRadioButton_Unity.makeRadioButton_Unity(parent, val, name);
            }
            else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
            {
                button = cuiRadioButton_Unity3D.makeRadioButton_Unity3D(parent, val, name);
            }

            return button;
        }

        /// <summary>
        /// Same platform dispatch as the string overload, but the label comes from a text
        /// interface; it also returns null for other implementations.
        /// </summary>
        public static new cuiRadioButton makeRadioButton(cuiWindow parent, dtTextInterface text, string name = "")
        {
			cuiRadioButton button = null;

            if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY)
            {
                button = cuiRadioButton_Unity.makeRadioButton_Unity(parent, text, name);
            }
            else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
            {
                button = cuiRadioButton_Unity3D.makeRadioButton_Unity3D(parent, text, name);
            }

            return button;
		}
		
		// for some reason, every now and then, when window hides and current status is hover, release/exit hover
		protected override void onWindowShow(cuiWindow sender, bool goShow)
		{
			// Only hiding matters; showing the window leaves the state untouched.
			if (!goShow)
			{
				if (this.State == ButtonState.Hover)
					exitHover();
			}
		}
		
		// call to make button release
		public void release(bool throwEvent = false)
		{
			// With throwEvent the call goes through released(), which checks ReadOnly, requires
			// Depressed, consults the validator and plays sounds; without it the state is set to
			// Normal silently, bypassing ReadOnly and the validator.
			if (this.State != ButtonState.Disabled)
			{
				if (throwEvent)
				{
					this.released();
				}
				else
				{
					this.gotoNormal();
				}
			}

        }

        // call to make button click
        public void click(bool throwEvent = false)
        {
            // Mirrors release(): with throwEvent the full clicked() path runs, otherwise the
            // button jumps straight to Depressed with no event, sound or validation.
            if (this.State != ButtonState.Disabled)
            {
                if (throwEvent)
                {
                    this.clicked();
                }
                else
                {
                    this.gotoDepressed();
                }
            }
        }

		// what to do when clicked
		protected override void clicked()
		{
			// The conditions short-circuit, so the validator is asked only when the button is
			// writable and not already Depressed.
			if ( (!ReadOnly) && 
				 (this.State != ButtonState.Depressed) && 
				 ( ValidateNextStateSource(this, ButtonState.Depressed) ) )
			{
				// The event uses the text value's UID as its source and carries the button's Value
				// as payload.
				cmManager.get().addEvent(
		                cmEvent.makeEvent(this.textValue.getUID(), cmEvent.EventClass.USER_ACTION, cmEvent.EventPriority.VERBOSE,
		                                    cmEvent.EventInstance.INSTANCE, "cuiRadioButton.clicked", this.Value, cmEvent.EventAccess.PUBLIC));
				
				// The exit sound is chosen from the old state and the enter sound from the new
				// one, for example Normal exit followed by Depressed enter.
				this.playSound(this.State, ButtonStateTransition.Exit);
				gotoDepressed();
				this.sendOnClickDelegate();
				this.playSound(this.State, ButtonStateTransition.Enter);
				
				if (WindowManager != null) WindowManager.setWindowFocus(this);
			}
		}
		
		// what to do when released
		protected override void released()
		{
			// Unlike clicked(), this requires the button to be Depressed, so a release on a Normal
			// button does nothing.
			if ( (!ReadOnly) && 
				 (this.State == ButtonState.Depressed) && 
				 ( ValidateNextStateSource(this, ButtonState.Normal) ) )
			{
				this.playSound(this.State, ButtonStateTransition.Exit);
				gotoNormal();
				this.sendOnReleaseDelegate();
				this.playSound(this.State, ButtonStateTransition.Enter);
				
				if (WindowManager != null) WindowManager.setWindowFocus(this);
			}
		}

        protected void gotoDepressed()
        {
			// Goes through the overriding State setter, so previousState is updated.
			this.State = ButtonState.Depressed;
        }

        protected void gotoNormal()
        {
			this.State = ButtonState.Normal;
        }

        protected override void updateGraphicByState()
        {
            // A disabled button leaves whatever background is currently shown.
            if (this.State != ButtonState.Disabled)
            {
                // The old background is hidden before the next one is picked, so at most one state
                // graphic is visible.
                if (currentBackground != null) currentBackground.Show = false;

                cuiGraphicControl nextBackground = null;
                // If the state has no entry in graphics, currentBackground keeps pointing at the
                // control just hidden, and nothing is shown.
                if (graphics.TryGetValue(State, out nextBackground))
                {
                    // An entry that exists but is null falls back to the Normal graphic.
                    if (nextBackground == null)
                        graphics.TryGetValue(ButtonState.Normal, out nextBackground);

                    if (nextBackground != null)
                    {
						// Only anchored windows are made visible; another control type still
						// becomes currentBackground but stays hidden.
						if (nextBackground is cuiAnchoredWindow)
						{
                        	nextBackground.Show = true;
						}
                    }

                    currentBackground = nextBackground;
                }


            }

        }
		
		/// <summary>
		/// Default RELEASE means the button toggles when the detected mouse button is released over
		/// it, not when it is pressed.
		/// </summary>
		private cuiMouseEvent.MouseState activationStyle = cuiMouseEvent.MouseState.RELEASE;
		public cuiMouseEvent.MouseState ActivationStyle
		{
			get { return activationStyle; }
			set { activationStyle = value; }
		}
		
		/// <summary>
		/// Hover handling is empty here, so moving the pointer never changes the toggle state.
		/// </summary>
		protected override void enterHover()
		{
		}

		protected override void exitHover()
		{
		}
		
		private cuiRadioButtonGroupInterface radioButtonGroup = null;
        public cuiRadioButtonGroupInterface RadioButtonGroup
        {
			get { return radioButtonGroup; }
			set { radioButtonGroup = value; }
        }
		
		public override ButtonState State
		{
			get	{	return base.State;	}
			set 
			{
				// previousState changes only on a real transition; assigning the current state
				// again keeps the older value.
				if (this.State != value)
				{
					this.previousState = this.State;
				}
				
				base.State = value; 
			}
		}
		
		public ButtonState PreviousState
		{
			get
			{
				return this.previousState;
			}
		}
		
		/// <summary>
		/// Example: a button that goes from Depressed to Hover has previousState Depressed, so
		/// isDown still returns true.
		/// </summary>
		public bool isDown()
		{
			return ( (this.State == ButtonState.Depressed) || 
					 ( (this.State == ButtonState.Hover) && (this.PreviousState == ButtonState.Depressed) ) );
		}
		
        #region input interception

		/// <summary>
		/// Default validator: it ignores sender and target state and allows any transition while
		/// the button is writable.
		/// </summary>
		private bool autovalidate(cuiRadioButton sender, ButtonState state)
		{
			return (!ReadOnly);
		}

        protected override void receiveMouseInput(cuiMouseEvent mouseEvent)
        {
                if (this.State != ButtonState.Disabled)
                {
                    if (containsScreenPos(mouseEvent.Pos))
                    {

						// Any mouse state other than ActivationStyle over the button is treated as
						// hovering.
						if (mouseEvent.button(DetectMouseButton) == ActivationStyle)
						{
                            if (!mouseEvent.Used)
                            {
                                // In effect any state other than Depressed, Hover included, goes
                                // to clicked(); only Depressed reaches released().
                                if (  ((this.State != ButtonState.Depressed) || (((this.State == ButtonState.Hover) && (this.PreviousState == ButtonState.Normal))))  )
                                {
                                    clicked();
                                }
								else if (  (this.State == ButtonState.Depressed)  || 
											(  (this.State == ButtonState.Hover) && (this.PreviousState == ButtonState.Depressed) )  
									        )
                                {
                                    released();

                                }


                                // The event is consumed even when clicked() or released() refused
                                // the change, so controls underneath do not receive it.
                                mouseEvent.use();
                            }

						}
                        else
                        {
							if (this.State != ButtonState.Hover)
							{
                            	enterHover();
							}
                        }


                    }
					else
					{
						if (this.State == ButtonState.Hover)
						{
							exitHover();
						}
					}

                }
                else
                {
					// A disabled button still swallows presses over it so they do not fall through
					// to other controls.
					if (containsScreenPos(mouseEvent.Pos))
					{
						if (mouseEvent.button(DetectMouseButton) == cuiMouseEvent.MouseState.PRESS)
						{
							if (!mouseEvent.Used)
							{
								mouseEvent.use();
							}
						}
					}

                }
				
			
				// Focus is set only for a left press that is still unused; with the default
				// RELEASE style, a left press over the button is not consumed above, so it reaches
				// this step and focuses the button.
				if ((!mouseEvent.Used) && (containsScreenPos(mouseEvent.Pos)) && (mouseEvent.isButton(MouseButton.Left, cuiMouseEvent.MouseState.PRESS)))
				{
					if (windowManager != null)
					{
						windowManager.setWindowFocus(this);
					}
				}
			
        }

        /// <summary>
        /// Mirrors receiveMouseInput, with touchDown() taking the place of the ActivationStyle
        /// check.
        /// </summary>
        protected override void receiveTouchInput(cuiTouchEvent touchEvent)
        {
                if (this.State != ButtonState.Disabled)
                {
                    if (containsScreenPos(new Vector2i(touchEvent.Pos)))
                    {

						if (touchEvent.touchDown())
						{
                            if (!touchEvent.Used)
                            {
                                if (  (this.State != ButtonState.Depressed) || (((this.State == ButtonState.Hover) && (this.PreviousState == ButtonState.Normal)))  )
                                {
                                    clicked();
                                }
								else if (  (this.State == ButtonState.Depressed)  || 
											(  (this.State == ButtonState.Hover) && (this.PreviousState == ButtonState.Depressed) )  
									        )
                                {
                                    released();

                                }


                                touchEvent.use();
                            }

						}
                        else
                        {
							if (this.State != ButtonState.Hover)
							{
                            	enterHover();
							}
                        }


                    }
					else
					{
						if (this.State == ButtonState.Hover)
						{
							exitHover();
						}
					}

                }
                else
                {
					if (containsScreenPos(new Vector2i(touchEvent.Pos)))
					{
						if (touchEvent.touchDown())
						{
							if (!touchEvent.Used)
							{
								touchEvent.use();
							}
						}
					}

                }
				
			
				// Focus is set only when the touch is still unused and in its START state.
				if ((!touchEvent.Used) && (containsScreenPos(new Vector2i(touchEvent.Pos))) && (touchEvent.State == cuiTouchEvent.TouchState.START))
				{
					if (windowManager != null)
					{
						windowManager.setWindowFocus(this);
					}
				}
			
        }
        #endregion

        #region get/set window attributes

        /// <summary>
        /// Extends the base attributes with three entries, which setWindowDataAttributes reads
        /// back.
        /// </summary>
        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> pairs = base.getWindowDataAttributes();

            pairs.Add(cuiFactory.makeReadOnlyAttr(ReadOnly));
            pairs.Add(cuiFactory.makeShowValueLabelAttr(ShowValueLabel));
            pairs.Add(cuiFactory.makeAttr("ActivationStyle", ActivationStyle.ToString()));

            return pairs;
        }

        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            base.setWindowDataAttributes(attributes);

            cuiAttributePair pair = null;
            // Unknown keys are skipped here; the base call has already handled its own keys.
            for (int i = 0; i < attributes.Count; i++)
            {
                pair = attributes[i];

                switch (pair.Key)
                {
                case "ReadOnly": this.ReadOnly = cuiFactory.parseBool(pair.Value); break;
                case "ShowValueLabel": this.ShowValueLabel = cuiFactory.parseBool(pair.Value); break;
				case "ActivationStyle": 
					try { 
						// ToUpper lets lowercase names such as "release" parse; an unparsable
						// value yields ERROR instead of throwing.
						this.ActivationStyle = (cuiMouseEvent.MouseState)System.Enum.Parse(typeof(cuiMouseEvent.MouseState), pair.Value.ToUpper()); 
						
					} catch (System.Exception) 
					{ 
						this.ActivationStyle = cuiMouseEvent.MouseState.ERROR; 
					} 
					break;
                }
            }
        }
        #endregion
		
		#region public fields
		public Defines.ValidateRadioStateSource ValidateNextStateSource
		{
			// A null delegate falls back to autovalidate, so the getter never returns null, and
			// clicked() and released() can call it directly.
			get { if (validateNextStateSource == null) { return autovalidate; } else {return validateNextStateSource;} }
			set { validateNextStateSource = value; }
		}
		
		private bool readOnly = false;
		/// <summary>
		/// Blocks clicked() and released() directly and through autovalidate, but click() and
		/// release() without throwEvent ignore it.
		/// </summary>
		public bool ReadOnly
		{
			get { return readOnly; }
			set { readOnly = value; }
		}
		
		private bool showValueLabel = false;
		/// <summary>
		/// Only stored and serialized in this class; it is virtual so subclasses can act on it.
		/// </summary>
		public virtual bool ShowValueLabel
		{
			get { return showValueLabel; }
			set { showValueLabel = value; }
		}
		#endregion
    }
}
