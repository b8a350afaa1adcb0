using System;
using UnityEngine;
using System.Collections.Generic;
using Castle.Generics;
using Castle.Units;
using Castle.Utilities;
using Xml=System.Xml;

namespace Castle
{
	/// <summary>
	/// cuiRadioButtonGroup places it's subwindows into a radio button group.  Only one radio button
	/// in the group will have the selected state at any one time.  Use this controller to track
	/// button clicks for more information.  Also use this controller to control how the 
	/// transition between buttons occur.
	/// </summary>
	public class cuiRadioButtonGroup
		: cuiWindow, cuiRadioButtonGroupInterface
	{
		#region Constructor and Factory
		protected cuiRadioButtonGroup(cuiWindow parent, string uid, string name)
			: base(parent, name)
		{
			if(uid == string.Empty)
				this.CurrentSelectionMessage = dtText.makeText(null, string.Empty, string.Empty);
			else
				this.CurrentSelectionMessage = dtText.makeText(dtManager.getDTManager(), uid, string.Empty);
			
			onWindowShowEvent += this.onThisWindowShow;
		}
		
		public static cuiRadioButtonGroup makeRadioButtonGroup(cuiWindow parent, string uid="", string name="")
		{
			cuiRadioButtonGroup window = null;
			if(Defines.UseCastleImpl == Defines.CastleImplementation.CASTLE)
				window = new cuiRadioButtonGroup(parent, uid, name);
			else
				window = cuiRadioButtonGroup_Unity3D.makeRadioButtonGroup_Unity3D(parent, uid, name);
			return window;
		}
		#endregion //Constructor and Factory
		
		#region service list functions
		private bool readOnly = false;
		private SelectionOptions selectionOption = SelectionOptions.MutuallyExclusive;
		public enum SelectionOptions
		{
			/// <summary>
			/// Selecting another button in the radio group will cause the current selection to be released.
			/// </summary>
			MutuallyExclusive,
			/// <summary>
			/// Selecting another button in the radio group will prevent the current selection from being release.
			/// </summary>
			MutuallyExclusive_PreventRelease,
			/// <summary>
			/// This is the same as MutuallyExclusive, except allows for all buttons to be left released.
			/// </summary>
			Checkbox,
			/// <summary>
			/// No buttons in the group will do anything no matter how many times they are clicked.
			/// </summary>
			Locked,
			// the names other versions of the code use
			ONE = MutuallyExclusive, Single = MutuallyExclusive, BUTTON_PRESSED = MutuallyExclusive,
			ALWAYS_FORCE = MutuallyExclusive_PreventRelease, TOGGLE_ONE = Checkbox,
		};

		/// <summary>
		/// Finds the group's radio buttons whenever this window is shown.
		/// </summary>
		protected void onThisWindowShow(cuiWindow win, bool show)
		{
			if(show)
				this.findRadioButtonWindows();
		}

		/// <summary>
		/// This function will find all windows in the list of sub windows that are cuiRadioButtons 
		/// but don't have a reference to this widget.  It is called automatically when this
		/// window is shown.
		/// </summary>
		public void findRadioButtonWindows()
		{
			List<cuiRadioButton> newGroup = this.getAllSubWindowsByType<cuiRadioButton>();
			
			foreach(cuiRadioButton button in newGroup)
			{
				if(!radioButtonWindows.Contains(button) && button.RadioButtonGroup == null)
				{
					button.RadioButtonGroup = this;
					radioButtonWindows.Add(button);
					button.onClickDelegate += this.handleButtonClick;
					button.onReleaseDelegate += this.handleButtonClick;
					button.ValidateNextStateSource = this.validateClick;
					button.ReadOnly = this.ReadOnly;
				}
			}
		}
		#endregion //service list functions
		
		#region Handle Events
		
		public ObservableEvent<cuiRadioButtonGroupInterface, cuiRadioButton, int> onButtonEvent
		{
			get{return this._onButtonEvent;}
			set{this._onButtonEvent = value;}
		}
		private ObservableEvent<cuiRadioButtonGroupInterface, cuiRadioButton, int> _onButtonEvent 
			= new ObservableEvent<cuiRadioButtonGroupInterface, cuiRadioButton, int>();
		#endregion //Handle Events
		
		/// <summary>
		/// This function releases all cuiRadioButtons in the group.
		/// </summary>
		public void release()
		{
			for(int loop=0; loop<this.radioButtonWindows.Count; ++loop)
				this.radioButtonWindows[loop].release(false);
		}
		/// <summary>
		/// Get the radio button for the given index
		/// </summary>
		/// <returns>The radio button</returns>
		/// <param name="button">Button.</param>
		public cuiRadioButton getButton(int button)
		{
			if(button < this.radioButtonWindows.Count && button >= 0)
				return this.radioButtonWindows[button];
			else
				return null;
		}
		
		/// <summary>
		/// Returns the button number for the sender if it is a member of the group.
		/// otherwise it returns -1
		/// </summary>
		/// <returns>The button number.</returns>
		/// <param name="sender">Sender.</param>
		public int getButtonNumber(cuiRadioButton sender)
		{
			return this.radioButtonWindows.IndexOf(sender);
		}
		
		public bool ReadOnly
		{
			get{return this.readOnly;}
			set
			{
				this.readOnly = value;
				for(int loop=0; loop<this.radioButtonWindows.Count; ++loop)
				{
					this.radioButtonWindows[loop].ReadOnly = this.readOnly;
				}
			}
		}
		
		public SelectionOptions SelectionOption
		{
			get{return this.selectionOption;}
			set
			{
				if(this.selectionOption != value)
				{
					this.selectionOption = value;
					
					//Release any pressed button if necessary
					if(this.selectionOption == SelectionOptions.MutuallyExclusive)
					{
						foreach(cuiRadioButton button in radioButtonWindows)
							if(this.CurrentSelection != button)
								button.release(true);
					}
					//Place all buttons into the disabled state.
					else if(this.selectionOption == SelectionOptions.Locked)
					{
						for(int loop=0; loop<this.radioButtonWindows.Count; ++loop)
						{
							this.radioButtonWindows[loop].State = cuiButton.ButtonState.Disabled;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// If a dtText value is defined for the currentClassSelection, this 
		/// value will contain the text.  Otherwise it will be an empty string.
		/// </summary>
		/// <value>The current message.</value>
		public string CurrentMessage
		{
			get
			{
				if(this.CurrentSelectionMessage != null)
					return this.CurrentSelectionMessage.Value;
				else
					return string.Empty;
			}
		}

		/// <summary>
		/// The cuiRadioButton that currently has a depressed state.  If the
		/// currentClassSelection has a dtTextInterface value (CurrentSelectionMessage),
		/// changing this value will also change the value of that variable to 
		/// match the text of the selected cuiRadioButton.
		/// 
		/// Possible Values:
		/// 	-A cuiRadioButton in the RadioButtonWindows list.  This will make the
		/// 	 given cuiRadioButton to be the current selection.
		/// 	-null.  This will cause no cuiRadioButtons in the group to be depressed.
		/// </summary>
		/// <value>>The current selection.</value>
		public cuiRadioButton CurrentSelection
		{
			get{return this.currentSelection;}
			set
			{
				if(this.radioButtonWindows.Contains(value))
				{
					if(value.State != cuiButton.ButtonState.Depressed)
						value.click(false);
					this.currentSelection = value;
					
					if(this.CurrentSelectionMessage != null && this.currentSelection != null)
					{
						if(this.currentSelection.MessageText.isLocal())
							this.CurrentSelectionMessage.RawValue = this.currentSelection.MessageText.Value;
						else
							this.CurrentSelectionMessage.RawValue = dtTextAlias.makeAlias(this.currentSelection.MessageText);
					}
				}
				else if(value == null)
				{
					if(this.currentSelection != null)
						this.currentSelection.release(false);
					this.currentSelection = null;
					if(this.CurrentSelectionMessage != null)
						this.CurrentSelectionMessage.RawValue = string.Empty;
				}
			}
		}
		/// <summary>
		/// If this value is set too dtTextInterface value, this controller will
		/// update the value automatically.  If the value is null, then the controller
		/// will not update the value of the dtTextInterface and will use the CurrentMessage
		/// property to contain the text.
		/// </summary>
		/// <value>The current message.</value>
		public dtTextInterface CurrentSelectionMessage
		{
			get{return this.currentSelectionMessage;}
			set
			{
				this.currentSelectionMessage = value;
				if(this.currentSelectionMessage != null && this.currentSelection != null)
				{
					if(this.currentSelection.Text.isLocal())
						this.currentSelectionMessage.RawValue = this.currentSelection.MessageText.Value;
					else
						this.currentSelectionMessage.RawValue = dtTextAlias.makeAlias(this.currentSelection.MessageText);
				}
			}
		}
		
		protected cuiRadioButton currentSelection = null;
		protected dtTextInterface currentSelectionMessage = null;
		
		/// <summary>
		/// This is a list of all cuiRadioButton windows.
		/// </summary>
		/// <value>The radio button windows.</value>
		public List<cuiRadioButton> RadioButtonWindows
		{
			get
			{
				this.findRadioButtonWindows();
				return this.radioButtonWindows;
			}
		}
		private List<cuiRadioButton> radioButtonWindows = new List<cuiRadioButton>();
		
		private cuiRadioButton ignoreButton = null;
		
		//Provides a single change to set the depressed states when the selection option 
		//is MutuallyExclusive_PreventRelease.
		private bool allowRelease_handleButtonClick = false;
		
		#region Observer Pattern
		private void handleButtonClick(cuiButton buttonSender)
		{
			if(buttonSender == this.ignoreButton)return;
			
			var buttonWindow = (cuiRadioButton)buttonSender;
			var list = this.radioButtonWindows;
			int button = list.IndexOf(buttonWindow);
			
			//Release any other button if we're using MutuallyExclusive or MutuallyExclusive_PreventRelease
			if(this.SelectionOption == SelectionOptions.MutuallyExclusive
				|| this.SelectionOption == SelectionOptions.MutuallyExclusive_PreventRelease)
			{
				if(buttonWindow.State == cuiButton.ButtonState.Depressed)
				{
					cuiRadioButton element;
					this.allowRelease_handleButtonClick = true;
					for(int loop=0; loop<list.Count; ++loop)
					{
						element = list[loop];
						if(buttonWindow != element)
						{
							this.ignoreButton = element;
							try
							{
								if(element.State == cuiButton.ButtonState.Depressed)
									element.release(true);
								else
									element.release(false);
							}
							catch(System.Exception e)
							{
								Debug.LogException(e);
							}
							this.ignoreButton = null;
						}
					}
					this.allowRelease_handleButtonClick = false;
				}
			}
			
			if(this.SelectionOption != SelectionOptions.Locked)
			{
				//Update the current selection string and string
				if(buttonWindow.State == cuiButton.ButtonState.Depressed)
					this.CurrentSelection = buttonWindow;
				else if(this.CurrentSelection == buttonWindow)
					this.CurrentSelection = null;

				//Notify any watching observers.
				if(this.onButtonEvent != null)
					this.onButtonEvent.fire(this, buttonWindow, button);
			}
		}
		#endregion //Observer Pattern
		
		#region Validation
		/// <summary>
		/// This function will validate the new state of a radio button when a state change is requested.
		/// </summary>
		/// <returns><c>true</c>, if click was validated, <c>false</c> otherwise.</returns>
		/// <param name="sender">Sender.</param>
		/// <param name="state">State.</param>
		private bool validateClick(cuiRadioButton sender, cuiButton.ButtonState state)
		{
			//Do Not allow releases if selection option is mutually exclusive with prevent releases
			if(this.allowRelease_handleButtonClick)
				return true;
			return !((state == cuiButton.ButtonState.Released && this.SelectionOption == SelectionOptions.MutuallyExclusive_PreventRelease) 
				|| this.SelectionOption == SelectionOptions.Locked);
		}
		#endregion //Validation
		
		#region cuiWindow Overrides
		public override bool addSubWindow(cuiWindow window)
		{
			if(base.addSubWindow(window))
			{
				List<cuiRadioButton> list = window.getAllSubWindowsByType<cuiRadioButton>();
				foreach(cuiRadioButton button in list)
				{
					if(button.RadioButtonGroup == null)
					{
						button.RadioButtonGroup = this;
						this.radioButtonWindows.Add(button);
						button.onClickDelegate += this.handleButtonClick;
						button.onReleaseDelegate += this.handleButtonClick;
						button.ValidateNextStateSource = this.validateClick;
						button.ReadOnly = this.ReadOnly;
					}
				}
				return true;
			}
			return false;
		}
		
		public override bool removeSubWindow(cuiWindow window)
		{
			if(base.removeSubWindow(window))
			{
				List<cuiRadioButton> list = window.getAllSubWindowsByType<cuiRadioButton>();
				foreach(cuiRadioButton button in list)
				{
					//Only remove it if the radio button group pointer is this object.
					if(button.RadioButtonGroup == this)
					{
						button.RadioButtonGroup = null;
						this.radioButtonWindows.Remove(button);
						button.onClickDelegate -= this.handleButtonClick;
						button.onReleaseDelegate -= this.handleButtonClick;
						button.ValidateNextStateSource -= this.validateClick;
					}
				}
				return true;
			}
			return false;
		}
		
		#region Serialization
		public override System.Type getUnityType()
		{
			return this.GetType();
		}

		public override List<cuiAttributePair> getWindowDataAttributes()
		{
			var list = base.getWindowDataAttributes();
			if(this.CurrentSelectionMessage != null)
			{
				if(this.CurrentSelectionMessage.isLocal())
					list.Add(cuiFactory.makeTextAttr(this.CurrentSelectionMessage.Value));
				else
					list.Add(cuiFactory.makeDTTextAttr(this.CurrentSelectionMessage));
			}
			list.Add(new cuiAttributePair("SelectionOptions", this.SelectionOption.ToString()));
			list.Add(cuiFactory.makeAttr("ReadOnly", this.ReadOnly));
			return list;
		}

		public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
		{
			base.setWindowDataAttributes(attributes);
			
			cuiAttributePair attribute = null;
			for(int count=0; count<attributes.Count; ++count)
			{
				attribute = attributes[count];
				if(attribute.Key == "SelectionOptions")
					this.SelectionOption = (SelectionOptions)Enum.Parse(typeof(SelectionOptions), attribute.Value);
				else if(attribute.Key == "ReadOnly")
					this.ReadOnly = cuiFactory.parseBool(attribute.Value);
				else if(attribute.Key == "dtText" && attribute.Value != string.Empty)
				{
					dtTextInterface cm = dtManager.getDTManager().getText(attribute.Value, true);
					if(cm == null)
						cm = dtText.makeText(dtManager.getDTManager(), attribute.Value, string.Empty);
					this.CurrentSelectionMessage = cm;
				}
			}
		}
		#endregion //Serialization
		#endregion //cuiWindow Overrides

		//This is here so that the bridge can return the name
		string Castle.cuiRadioButtonGroupInterface.Name
		{
			get
			{
				return this.Name;
			}
		}
	}
	
	public class cuiRadioButtonGroupLegacy
		: cuiWindow, cuiRadioButtonGroupInterface
	{
		#region Constructor and Factory
		protected cuiRadioButtonGroupLegacy(cuiWindow parent, int rows, int columns, string name)
			: base(parent, name)
		{
			this.array = new cuiRadioButton[rows][];
			this.answerList = new dtTextInterface[rows];
			//Loop through each row and initialize
			for(int count=0; count<rows; ++count)
				this.array[count] = new cuiRadioButton[columns];
		}
		
		public static cuiRadioButtonGroupLegacy makeRow(cuiWindow parent, int columns, 
			List<dtTextInterface> columnValues = null, dtTextInterface answerStorage = null, string name="")
		{
			
			cuiRadioButtonGroupLegacy window = null;
			if(Defines.UseCastleImpl == Defines.CastleImplementation.CASTLE)
				window = new cuiRadioButtonGroupLegacy(parent, 1, columns, name);
			else if(Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
				window = new cuiRadioButtonGroupLegacy_Unity3D(parent, 1, columns, name);
			window.gridType = GridType.Row;
			window.answerList[0] = answerStorage;
			Defines.ValidateRadioStateSource validateSource = window.validateSingleRow;
			
			//Loop through each column in the row and initialize.
			Vector2i size = new Vector2i(25, 25);
			Vector2i pos = new Vector2i(0, 0);
			for(int column=0; column<window.array[0].Length; ++column)
			{
				if(columnValues != null)
				{
					window.array[0][column] = cuiRadioButton.makeRadioButton(window, 
						columnValues[column], string.Empty);
				}
				else
				{
					window.array[0][column] = cuiRadioButton.makeRadioButton(window, 
						string.Empty, string.Empty);
				}
				
				//Tag and track the current button
				window.array[0][column].ValidateNextStateSource = validateSource;
				window.array[0][column].onClickDelegate += window.buttonPressed;
				window.array[0][column].onReleaseDelegate += window.buttonPressed;
				
				//Provide the widget with position of this radio button.
				window.array[0][column].Pos = pos;
				window.array[0][column].Size = size;
				pos.x += (int)(size.x * 1.1f);
			}
			
			window.setByAnswer();
			return window;
		}
		
		
		public static cuiRadioButtonGroupLegacy makeColumn(cuiWindow parent, int rows, 
			List<dtTextInterface> rowValues = null, dtTextInterface answerStorage = null, string name="")
		{
			cuiRadioButtonGroupLegacy window = null;
			if(Defines.UseCastleImpl == Defines.CastleImplementation.CASTLE)
				window = new cuiRadioButtonGroupLegacy(parent, 1, rows, name);
			else if(Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
				window = new cuiRadioButtonGroupLegacy_Unity3D(parent, 1, rows, name);
			
			//This is needed so that we can control box ordering with properties.
			window.isColumn = true;
			window.gridType = GridType.Column;
			window.answerList[0] = answerStorage;
			Defines.ValidateRadioStateSource validateSource = window.validateSingleRow;
			
			//Loop through each column in the row and initialize.
			Vector2i size = new Vector2i(25, 25);
			Vector2i pos = new Vector2i(0, 0);
			for(int row=0; row<window.array[0].Length; ++row)
			{
				if(rowValues != null)
				{
					window.array[0][row] = cuiRadioButton.makeRadioButton(window, 
						rowValues[row], string.Empty);
				}
				else
				{
					window.array[0][row] = cuiRadioButton.makeRadioButton(window, 
						string.Empty, string.Empty);
				}
				
				//Tag and track the current button
				window.array[0][row].ValidateNextStateSource = validateSource;
				window.array[0][row].onClickDelegate += window.buttonPressed;
				window.array[0][row].onReleaseDelegate += window.buttonPressed;
				
				//Provide the widget with position of this radio button.
				window.array[0][row].Pos = pos;
				window.array[0][row].Size = size;
				pos.y += (int)(size.y * 1.1f);
			}
			
			window.setByAnswer();
			return window;
		}
		
		public static cuiRadioButtonGroupLegacy makeGrid(cuiWindow parent, int columns, int rows, 
			List<dtTextInterface> columnValues = null, List<dtTextInterface> answerStorage = null, string name="")
		{	
			cuiRadioButtonGroupLegacy window = null;
			if(Defines.UseCastleImpl == Defines.CastleImplementation.CASTLE)
				window = new cuiRadioButtonGroupLegacy(parent, rows, columns, name);
			else if(Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
				window = new cuiRadioButtonGroupLegacy_Unity3D(parent, rows, columns, name);
			window.gridType = GridType.Grid;
			Defines.ValidateRadioStateSource validateSource = window.validateGrid;
			
			//Loop through each column in the row and initialize.
			Vector2i size = new Vector2i(25, 25);
			Vector2i pos = new Vector2i(0, 0);
			//Loop through all the rows
			for(int row=0; row<window.array.Length; ++row)
			{
				if(answerStorage != null)
					window.answerList[row] = answerStorage[row];
				//Loop through each column
				for(int column=0; column<window.array[row].Length; ++column)
				{
					if(columnValues != null)
					{
						window.array[row][column] = cuiRadioButton.makeRadioButton(window, 
							columnValues[column], string.Empty);
					}
					else
					{
						window.array[row][column] = cuiRadioButton.makeRadioButton(window, 
							string.Empty, string.Empty);
					}
					
					//Tag and track the current button
					window.array[row][column].ValidateNextStateSource = validateSource;
					window.array[row][column].onClickDelegate += window.buttonPressed;
					window.array[row][column].onReleaseDelegate += window.buttonPressed;
					
					//Provide the widget with position of this radio button.
					window.array[row][column].Pos = pos;
					window.array[row][column].Size = size;
					pos.x += (int)(size.x * 1.1f);
				}
				//Go to the next line so set the row position to zero.
				pos.y += (int)(size.y * 1.1f);
				pos.x = 0;
			}
			
			window.setByAnswer();
			return window;
		}
		
		public static cuiRadioButtonGroupLegacy makeMutuallyExclusive(cuiWindow parent, int dimension, 
			List<dtTextInterface> columnValues = null, List<dtTextInterface> answerStorage = null, string name="")
		{	
			cuiRadioButtonGroupLegacy window = null;
			if(Defines.UseCastleImpl == Defines.CastleImplementation.CASTLE)
				window = new cuiRadioButtonGroupLegacy(parent, dimension, dimension, name);
			else if(Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
				window = new cuiRadioButtonGroupLegacy_Unity3D(parent, dimension, dimension, name);
			window.gridType = GridType.MutexGrid;
			Defines.ValidateRadioStateSource validateSource = window.validateExclussively;
			
			//Loop through each column in the row and initialize.
			Vector2i size = new Vector2i(25, 25);
			Vector2i pos = new Vector2i(0, 0);
			//Loop through all the rows
			for(int row=0; row<window.array.Length; ++row)
			{
				if(answerStorage != null)
					window.answerList[row] = answerStorage[row];
				//Loop through each column
				for(int column=0; column<window.array[row].Length; ++column)
				{
					if(columnValues != null)
					{
						window.array[row][column] = cuiRadioButton.makeRadioButton(window, 
							columnValues[column], string.Empty);
					}
					else
					{
						window.array[row][column] = cuiRadioButton.makeRadioButton(window, 
							string.Empty, string.Empty);
					}
					
					//Tag and track the current button
					window.array[row][column].ValidateNextStateSource = validateSource;
					window.array[row][column].onClickDelegate += window.buttonPressed;
					window.array[row][column].onReleaseDelegate += window.buttonPressed;
					
					//Provide the widget with position of this radio button.
					window.array[row][column].Pos = pos;
					window.array[row][column].Size = size;
					pos.x += (int)(size.x * 1.1f);
				}
				//Go to the next line so set the row position to zero.
				pos.y += (int)(size.y * 1.1f);
				pos.x = 0;
			}
			
			window.setByAnswer();
			return window;
		}

		#endregion //Constructor and Factory
		
		#region Observer code
		public ObservableEvent<cuiRadioButtonGroupInterface, cuiRadioButton, int> onButtonEvent
		{
			get{return this._onButtonEvent;}
			set{this._onButtonEvent = value;}
		}
		private ObservableEvent<cuiRadioButtonGroupInterface, cuiRadioButton, int> _onButtonEvent 
			= new ObservableEvent<cuiRadioButtonGroupInterface, cuiRadioButton, int>();
		#endregion //Observer code
	
		/// <summary>
		/// This function releases all cuiRadioButtons in the group.
		/// </summary>
		public void releaseAll()
		{
			for(int row=0; row<this.array.Length; ++row)
				for(int col=0; col<this.array[row].Length; ++col)
					this.array[row][col].release(false);
		}
		
		protected enum GridType
		{
			Row,
			Column,
			Grid,
			MutexGrid,
		}
		
		private GridType gridType;
		
		protected cuiRadioButton currentSelection = null;
		
		public cuiRadioButton CurrentSelection
		{
			get{return this.currentSelection;}
			set
			{
				if(value.State != cuiButton.ButtonState.Depressed)
					value.click(false);
				this.currentSelection = value;
			}
		}
		
		protected void buttonPressed(cuiButton sender)
		{
			int row = 0, col = 0;
		
			//Get the coords from the button we are interested in.
			if(this.findButton((cuiRadioButton)sender, out row, out col))
			{
				try
				{
					if(sender.State == cuiButton.ButtonState.Depressed)
					{
						this.currentSelection = sender as cuiRadioButton;
						this.answerList[row].RawValue = sender.Value;
					}
					else
						this.answerList[row].RawValue = string.Empty;
				}
				catch(Exception)
				{
				}
				
				//Notify any event listeners.
				if(this.onButtonEvent != null)
				{
					int button = row * this.array[row].Length + col;
					this.onButtonEvent.fire(this, (cuiRadioButton)sender, button);
				}
			}
		}

		private void setByAnswer()
		{
			//Loop through all the rows that have an answer 
			for(int row=0; row<this.answerList.Length; ++row)
			{
				dtTextInterface answer = this.answerList[row];
				if(answer != null)
				{
					//Run through all buttons that could have the answer based only on the group types that
					//don't have contraints.
					foreach(cuiRadioButton button in this.array[row])
					{
						if(button.Value == answer.Value)
						{
							button.click(false);
						}
					}
				}
			}
		}
		
		protected bool validateSingleRow(cuiRadioButton button, cuiButton.ButtonState state)
		{
			if(state == cuiButton.ButtonState.Depressed)
			{
				return this.validateByRow(0, button);
			}
			
			return false;
		}
		
		protected bool validateGrid(cuiRadioButton button, cuiButton.ButtonState state)
		{
			if(state == cuiButton.ButtonState.Depressed)
			{
				int row = 0, col = 0;
				if(this.findButton(button, out row, out col))
				{
					//Iterate through all buttons in the row.
					this.validateByRow(row, button);
					return true;
				}
			}
			
			return false;
		}
		
		//Releases any button that is at the same column of the sender, except for the row where the
		//sender is at.
		protected bool validateExclussively(cuiRadioButton button, cuiButton.ButtonState state)
		{
			if(state == cuiButton.ButtonState.Depressed)
			{
				int row = 0, col = 0;
				if(this.findButton(button, out row, out col))
				{
					//Cycle through each row
					for(int loop=0; loop<this.array.Length; ++loop)
					{
						//columns
						if(row != loop)
							if(this.array[loop][col].State == cuiButton.ButtonState.Depressed)
								this.array[loop][col].release(false);
					}
					
					//Iterate through all buttons in the row.
					this.validateByRow(row, button);
					return true;
				}
			}
			
			return false;
		}
		
		private bool validateByRow(int row, cuiButton button)
		{
			//Iterate through all buttons in the row.
			foreach(cuiRadioButton subButton in this.array[row])
			{
				if(subButton != button && subButton.State == cuiButton.ButtonState.Depressed)
				{
					subButton.release(false);
				}
			}
			return true;
		}
		
		private bool findButton(cuiRadioButton button, out int row, out int col)
		{
			row = 0;
			col = 0;

			for(row=0; row<this.array.Length; ++row)
			{
				for(col=0; col<this.array[row].Length; ++col)
				{
					if(this.array[row][col] == button)
						return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// This function releases all cuiRadioButtons in the group.
		/// </summary>
		public void release()
		{
			foreach(var row in this.array)
				foreach(var button in row)
					button.release(false);
		}
		
		/// <summary>
		/// This will return the cuiRadioButton with the given button number.
		/// </summary>
		/// <returns>The button.</returns>
		/// <param name="button">Button.</param>
		public cuiRadioButton getButton(int button)
		{
			if(this.array.Length == 0)
				return null;
			int row = 0, col = 0;
			this.getButtonCoord(button, out row, out col);
			return this.getButton(row, col);
		}
		
		/// <summary>
		/// This will return the radio button at the given column and row.  No
		/// checking is done to verify the that the row and column is valid.
		/// </summary>
		/// <returns>The button.</returns>
		/// <param name="row">Row.</param>
		/// <param name="col">Col.</param>
		public cuiRadioButton getButton(int row, int col)
		{
			try
			{
				return this.array[row][col];
			}catch(Exception)
			{
				return null;
			}
		}
		
		/// <summary>
		/// Since cuiRadioButtons are organized linearly by the order they were added into this class using addSubWindow,
		/// we can use this information to convert the row,col location into a button index.  This returns the button index
		/// given the row,col coordinates.
		/// Returns true if the coords are valid, false otherwise
		/// </summary>
		/// <param name="buttonNum">Button number.</param>
		/// <param name="row">Row.</param>
		/// <param name="col">Col.</param>
		public bool getButtonCoord(int buttonNum, out int row, out int col)
		{
			col = 0;
			row = 0;
			if(this.array.Length == 0)
				return false;

			row = buttonNum / this.array[0].Length;
			col = buttonNum % this.array[0].Length;
			return true;
		}
		
		#region Seting radio button Sounds
		/// <summary>
		/// This will set the state transition, sound so that the buttons in this group will sound the same
		/// when a transition of the given kind occurs.
		/// </summary>
		/// <param name="state">State.</param>
		/// <param name="transition">Transition.</param>
		/// <param name="sound">Sound.</param>
		public void setSound(cuiButton.ButtonState state, cuiButton.ButtonStateTransition transition, casSound sound)
		{
			for(int count=0; count<this.array.Length; ++count)
				for(int count2=0; count2<this.array[count].Length; ++count2)
					this.array[count][count2].setSound(state, transition, sound);
		}	
		#endregion //Seting radio button Sounds
		
		
		//Custom Layout Code
		protected cuiRadioButton[][] array = null;
		private dtTextInterface[] answerList = null;
		protected Vector2i groupWindowSize  = new Vector2i();
		private bool isColumn = false;
		public override Vector2i Size
		{
			get
			{
				return base.Size;
			}
			set
			{
				if(this.groupWindowSize.x != value.x || this.groupWindowSize.y != value.y)
				{
					//Make it look like the size has changed so that the radio buttons know to update themselves.
					base.Size = new Vector2i(0,0);
					
					this.groupWindowSize = value;
					//Figure out the row size
					int rowHeight = value.y/this.array.Length;
					
					//Loop through all the radio buttons.
					for(int row=0; row<this.array.Length; ++row)
					{
						//Figure out the column size
						int colWidth = value.x/this.array[row].Length;
						for(int col=0; col<this.array[row].Length; ++col)
						{
							//Organize them into a grid that takes up the space of the whole widget.
							if(this.array[row][col].Parent == this)
							{
								if(this.isColumn)
									this.array[row][col].Pos = new Vector2i(row * rowHeight, col * colWidth);
								else
									this.array[row][col].Pos = new Vector2i(col * colWidth, row * rowHeight);
							}
						}
					}
					base.Size = value;
				}
			}
		}
		
		public Vector2i GroupWindowSize
		{
			get
			{
				return this.groupWindowSize;
			}
			set
			{
				this.Size = value;
				this.groupWindowSize = value;
			}
		}
		
		private bool readOnly = false;
		public bool ReadOnly
		{
			get{return this.readOnly;}
			set
			{
				for(int row=0; row<this.array.Length; ++row)
					for(int col=0; col<this.array[row].Length; ++col)
						this.array[row][col].ReadOnly = value;
				this.readOnly = value;
			}
		}
		
		#region Serialization
		public override System.Type getUnityType()
		{
			return this.GetType();
		}
		
		public override cuiWindowDataType getWindowData()
		{
			//We need to make sure we don't save off the member windows.
			string castle = "Castle.";//Used to shorten the Unity Type
			cuiWindowDataType window = new cuiWindowDataType(this.getUnityType().ToString().TrimStart(castle.ToCharArray()), 
				this.Name);
			window.attributes = this.getWindowDataAttributes();
			
			List<cuiWindow> tmp = new List<cuiWindow>();//A list of all member radio buttons
			//Populate the list of sub windows
			foreach(var row in this.array)
				foreach(cuiWindow child in row)
					tmp.Add(child);
			foreach(cuiWindow child in this.SubWindows)
			{
				//Only add this window as a child if it is not a member radio button.
				if(!tmp.Contains(child))
					window.children.Add(child.getWindowData());
			}
			return window;
		}
		
		public override List<cuiAttributePair> getWindowDataAttributes()
		{
			var list = base.getWindowDataAttributes();
			list.Add(cuiFactory.makeGroupTypeAttr(this.gridType.ToString()));
			list.Add(cuiFactory.makeGroupSizeAttr(this.GroupWindowSize));
			switch(this.gridType)
			{
			case GridType.Row:
				list.Add(cuiFactory.makeRowAttr(this.array.Length));
				break;
			case GridType.Column:
				list.Add(cuiFactory.makeColumnsAttr(this.array.Length));
				break;
			case GridType.Grid:
				list.Add(cuiFactory.makeRowAttr(this.array.Length));
				list.Add(cuiFactory.makeColumnsAttr(this.array[0].Length));
				break;
			case GridType.MutexGrid:
				list.Add(cuiFactory.makeRowAttr(this.array.Length));
				list.Add(cuiFactory.makeColumnsAttr(this.array[0].Length));
				break;
			}
			
			return list;
		}
		#endregion //Serialization

		//This is here so that the bridge can return the name
		string Castle.cuiRadioButtonGroupInterface.Name
		{
			get
			{
				return this.Name;
			}
		}
	}
}
