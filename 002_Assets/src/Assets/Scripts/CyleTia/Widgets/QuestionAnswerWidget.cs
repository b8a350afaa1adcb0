/*
 * Models a multiple-choice question widget that builds its own layout from a stylesheet and, once
 * started, wires up the live radio buttons. Generate and CleanGenerate build a window tree of one
 * question block, a radio button group and one answer row per entry of data.answerMetricValues,
 * each row with a correct or incorrect explanation, and hand back the window data plus its text
 * items. start() rebuilds the controller, hooks groups or tables to HandleonButtonEvent, resolves
 * each answer's button from a "path#index" string, restores chosen answers and hooks the submit
 * button. The LockAnswers and ShowExplanations setters store their value and apply it only after
 * start. Layout, text source and window access are passed through to a private LayoutModelBase.
 */
namespace CyleTia
{
    using UnityEngine;
    using System.Collections;
    using Castle;
    using Castle.Generics;
    using Castle.Layouts;
    using Castle.Units;
    using LitJson;
    using Castle.EventSystem;
    using System.Collections.Generic;
    using System;
    using System.Xml.Serialization;
    using Castle.Serialization;
    using System.ComponentModel;
    using System.Linq;

	[XmlType("CyleTia.QuestionAnswerWidget")]
	public class QuestionAnswerWidget : Widget, GeneratedLayout, WidgetWithViews, Castle.Layouts.LayoutModel
    {
		// variables
		public QuestionAnswerData data = new QuestionAnswerData();
		public bool mutuallyExclusiveAnswers = false;
		[System.Xml.Serialization.XmlType("CyleTia.QuestionAnswerWidget.Mode")]
		public enum Mode { RetryUntilCorrect, SingleAttempt, MultipleAttempts = RetryUntilCorrect };
		public Mode mode = Mode.RetryUntilCorrect;

		/// <summary>
		/// Protected so only this class raises it; start passes it by ref into each new
		/// QuestionAnswerController.
		/// </summary>
		protected event QuestionAnswerWidgetQuestionEvent OnAnswered;
		public event QuestionAnswerWidgetQuestionEvent OnAnswerCheck;
		[XmlIgnore]
		public Castle.Generics.ObservableEvent<Widget> Retry_IncorrectAttempt = new Castle.Generics.ObservableEvent<Widget>();
		/// <summary>
		/// answer is an answer index and selected holds one down/up flag per entry of buttons, in
		/// answer order.
		/// </summary>
		public delegate void QuestionAnswerWidgetQuestionEvent(QuestionAnswerWidget sender, int answer, List<bool> selected);
		public delegate void QuestionAnswerWidgetEvent(QuestionAnswerWidget sender);

		public event QuestionAnswerWidgetEvent OnSubmit;

		/// <summary>
		/// Read by Generate_AnswerRows, which looks up the QuestionBlock, AnswerBlock,
		/// CorrectExplanation and IncorrectExplanation window data types in it by name.
		/// </summary>
		public string StyleSheet = "BookEditor/Resources/Layouts/Widgets/MultipleChoice/ListStyle_Blue.xml";
		[XmlIgnore]
		public List<cuiRadioButton> buttons = new List<cuiRadioButton>();

        [System.Xml.Serialization.XmlType("CyleTia.QuestionAnswerWidget.Style")]
        public enum Style { AnswerRows, AnswerColumns };
		public Style style = Style.AnswerRows;
		/// <summary>
		/// Copied onto every radio button group; for tables it is converted by enum name, so each
		/// name used here must also exist in cuiRadioButtonTable.SelectionOptions or Enum.Parse
		/// throws.
		/// </summary>
		public cuiRadioButtonGroup.SelectionOptions SelectionOption = cuiRadioButtonGroup.SelectionOptions.MutuallyExclusive;
		/// <summary>
		/// Same "path#index" format as the answer entries; see start.
		/// </summary>
		public string submitButtonPath = string.Empty;

		private QuestionAnswerController controller;
		private bool showSubmitButton = false;
		private cuiButton submitButton = null;
		private bool lockAnswers = false;
		private bool showExplanations = false;

		[XmlIgnore]
		public cuiWindow TopWindow { get { return layout.TopWindow; } }
		
		[XmlIgnore]
		public bool IsLoaded { get { return layout.IsLoaded; } }
		
		[Castle.Serialization.Attribute("EditorHide", "", null)]
		public string LayoutPath { get { return layout.LayoutPath; } set { layout.LayoutPath = value; } } 
		
		[Castle.Serialization.Attribute("EditorHide", "", null)]
		public string MainTextPath { get { return layout.MainTextPath; } set { layout.MainTextPath = value; } } 
		
		[Castle.Serialization.Attribute("EditorHide", "", null)]
		public string EtcTextPath { get { return layout.EtcTextPath; } set { layout.EtcTextPath = value; } } 
		
		[XmlIgnore]
		public dtSourceManager MainTextManager { get {return layout.MainTextManager; } }
		
		[XmlIgnore]
		public dtSourceManager EtcTextManager { get { return layout.EtcTextManager; } }
		
		//---------------

		// implement LayoutModel and related interfaces from LayoutModelBase
		private LayoutModelBase layout = new LayoutModelBase();

		public override void Dispose() {
			layout.Dispose() ;
		}

		public virtual void loadTextSource() {
			layout.loadTextSource();
		}

		public virtual void unloadTextSource() { 
			layout.unloadTextSource();
		}

		public void destroyTopWindow() { 
			layout.destroyTopWindow(); 
		}

		/// <summary>
		/// Calls the same single-window destroy, since this model has only one top window.
		/// </summary>
		public void destroyTopWindows() { 
			layout.destroyTopWindow(); 
		}

		[XmlIgnore]
		public IList<cuiWindow> TopWindows { 
			get { 
				return new List<cuiWindow> { TopWindow }; 
			} 
		}

		[XmlIgnore]
		public IList<LayoutModel> Views { get { var result = new List<LayoutModel>() { this }; return result; } }

		//--------------

		private string defaultLayout = "BookEditor/Resources/Layouts/Widgets/LayoutWidget/LayoutWidget.xml";
		
		private string defaultMainText = "$Project_DefaultPageMainText";
		
		private string defaultEtcText = "$Project_DefaultPageEtcText";		
		
		[XmlIgnore]
		public string DefaultLayout { get { return defaultLayout; } set { defaultLayout = value; } }
		
		[XmlIgnore]
		public string DefaultMainText { get { return defaultMainText; } set { defaultMainText = value; } }
		
		[XmlIgnore]
		public string DefaultEtcText { get { return defaultEtcText; } set { defaultEtcText = value; } }
	

		/// <summary>
		/// Must run after the layout has produced TopWindow, because every lookup below searches
		/// its sub-windows.
		/// </summary>
		public override void start() 
		{
			base.start();
	
		    // Disposing the old controller first keeps a repeated start from leaving two
		    // controllers attached to OnAnswered.
		    if (controller != null) { controller.Dispose(); controller = null; }
		    controller = new QuestionAnswerController(this, ref OnAnswered);
	
			// find radio buttons
			var radioButtonGroups = this.TopWindow.getAllSubWindowsByType<cuiRadioButtonGroup>();
			// Radio button groups take priority; tables are searched only when no group exists.
			if (radioButtonGroups.Count > 0)
			{
				for (int j=0; j<radioButtonGroups.Count; j++)
				{
					var g = radioButtonGroups[j];
					g.findRadioButtonWindows();
					// Removing before adding keeps exactly one subscription when start runs more
					// than once.
					g.onButtonEvent -= new SenderDelegateResultResult<cuiRadioButtonGroupInterface, cuiRadioButton, int>(HandleonButtonEvent);
					g.onButtonEvent += new SenderDelegateResultResult<cuiRadioButtonGroupInterface, cuiRadioButton, int>(HandleonButtonEvent);
	
					g.SelectionOption = SelectionOption;
				}
			}
			else
			{
				var tables = this.TopWindow.getAllSubWindowsByType<cuiRadioButtonTable>();
				foreach (var t in tables)
				{
					t.onButtonEvent -= new SenderDelegateResultResult<cuiRadioButtonGroupInterface, cuiRadioButton, int>(HandleonButtonEvent);
					t.onButtonEvent += new SenderDelegateResultResult<cuiRadioButtonGroupInterface, cuiRadioButton, int>(HandleonButtonEvent);
				
					// Maps the group enum to the table enum by name, e.g. MutuallyExclusive
					// becomes the table value of the same name.
					t.SelectionOption = (cuiRadioButtonTable.SelectionOptions) System.Enum.Parse(typeof(cuiRadioButtonTable.SelectionOptions), SelectionOption.ToString());
				}
			}
			
			
	
			// Find Buttons
			var windows = this.TopWindow.getAllSubWindowsByBaseType<cuiButton>();
			var foundButtons = new List<cuiButton>();
			buttons.Clear();
			// Each entry is "path#index": '/' in the path becomes ':' to match getPathToParent,
			// and the index picks among buttons at that path. For example, "Q/Answers#2" selects
			// the third button under "Q:Answers". A missing index, an index beyond the matches or
			// a non-radio button throws.
			for (int j=0; j<data.answerMetricValues.Count; j++)
			{
				var splitPath = data.answerMetricValues[j].Split('#');
				foundButtons = windows.FindAll((cuiButton button) 
				                               => button.getPathToParent(this.TopWindow) == splitPath[0].Replace('/',':') );
				var subWindow = (cuiRadioButton) foundButtons[Convert.ToInt32(splitPath[1]) ];
				buttons.Add(subWindow);
				
				// chosenAnswers stores answer indices as strings, so answer 3 is restored only if
				// it holds "3".
				if (subWindow != null && data.chosenAnswers.Contains(j.ToString()))
				{
					subWindow.click(false);
					if (subWindow.RadioButtonGroup != null) 
					{
						// Also sets the group's selection so the group agrees with the clicked
						// button.
						subWindow.RadioButtonGroup.CurrentSelection = subWindow;
					}
				}
			}
			
			var splitPath2 = submitButtonPath.Split('#');
			foundButtons = windows.FindAll((cuiButton button) => button.getPathToParent(this.TopWindow) == splitPath2[0].Replace('/',':') );
			if (foundButtons.Count > 0)
			{
				// The Count check guards only against no match; the index after '#' must still be
				// within the matches.
				submitButton = foundButtons[Convert.ToInt32(splitPath2[1]) ];
				
				submitButton.onReleaseDelegate -= new SenderDelegate<cuiButton>(HandleonReleaseDelegate);
				submitButton.onReleaseDelegate += new SenderDelegate<cuiButton>(HandleonReleaseDelegate);
				// Applies the value ShowSubmitButton may have stored before the button existed.
				submitButton.Show = ShowSubmitButton;
			}
			
			// Reapplies lock and explanation values that setters may have stored before start.
			apply_LockAnswers();
			apply_ShowExplanations();
		}

		public void HandleonReleaseDelegate (cuiButton sender)
		{
			if (OnSubmit != null) OnSubmit(this);
		}

        /// <summary>
        /// Builds the selection snapshot from buttons, not from the sender, so it covers every
        /// answer across all groups. OnAnswered gets the button's position in buttons (-1 if
        /// absent), while OnAnswerCheck gets the group's own buttonNum; with buttons in a single
        /// group in answer order, both are equal.
        /// </summary>
        void HandleonButtonEvent(cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum)
        {
			var selected = new List<bool>();
			for (int j=0; j<buttons.Count; j++)
			{
				selected.Add(buttons[j].isDown());
			}

			if (OnAnswered != null) OnAnswered(this, buttons.IndexOf(button), selected);
			if (OnAnswerCheck != null) OnAnswerCheck(this, buttonNum, selected);
		}

		
		
		//--------------

		public bool CleanGenerate(out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
		{
			// Only AnswerRows is generated; for AnswerColumns it returns false with wdt null and
			// both lists empty, the same as Generate.
			mainText = new List<dtTextInterface>();
			etcText = new List<dtTextInterface>();
			wdt = null;

			if (style == Style.AnswerRows)
				return Generate_AnswerRows(out wdt, out mainText, out etcText);

			return false;
		}


		public bool Generate(out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
		{
			mainText = new List<dtTextInterface>();
			etcText = new List<dtTextInterface>();
			wdt = null;
			if (style == Style.AnswerRows)
				return Generate_AnswerRows(out wdt, out mainText, out etcText);

			return false;
		}

		/// <summary>
		/// Always returns true. Every text item it creates goes to etcText, so mainText comes back
		/// empty.
		/// </summary>
		public bool Generate_AnswerRows(out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
		{
			mainText = new List<dtTextInterface>();
			etcText = new List<dtTextInterface>();
			
			var cuiReader = new cuiLayoutReader_XML();
			cuiReader.loadFromPath(StyleSheet, null);
			
			// find windowDataTypes
			cuiWindowDataType QuestionWindowDataType = null;
			cuiWindowDataType AnswerWindowDataType = null;
			cuiWindowDataType IncorrectExplanationDataType = null;
			cuiWindowDataType CorrectExplanationDataType = null;
			cuiWindowDataType QuestionBlockDataType = null;
			// A name missing from the stylesheet leaves its data type null; QuestionWindowDataType
			// stays null because only QuestionBlockDataType is assigned.
			foreach (var wdtItr in cuiReader.getWindowsDataType())
			{ 
				if (wdtItr.Name == "AnswerBlock")		AnswerWindowDataType = wdtItr;
				if (wdtItr.Name == "IncorrectExplanation")	IncorrectExplanationDataType = wdtItr;
				if (wdtItr.Name == "CorrectExplanation")		CorrectExplanationDataType = wdtItr;
				if (wdtItr.Name == "QuestionBlock")		QuestionBlockDataType = wdtItr;
			}
			
			
	
			// full window
			var FullWindow = cuiWindow.makeWindow(null, "Multichoice.TopWindow");
			FullWindow.RelativeSize = new Vector2f(1f,1f);
	
			// questions 
			float rowWidth = 1f;
			// Builds a single question; with rowWidth 1 it fills the full window at position 0.
			for (int j = 0; j < 1 ; j++)
			{
				//  question group
				var qestionWindow = cuiFactory.make(QuestionBlockDataType, FullWindow);
				qestionWindow.Name = "Question" + j.ToString() ;
				qestionWindow.RelativePos = new Vector2f( qestionWindow.RelativePos.x, j*rowWidth);
				qestionWindow.RelativeSize = new Vector2f( qestionWindow.RelativeSize.x, rowWidth);
	
				// find the question text label
				var questionText = qestionWindow.getWindowByName<cuiLabel>("line1.cuiLabel");
				// Text ids derive from questionRubricID, so answer ids and the group name share
				// that rubric context.
				questionText.Text = dtText.makeText(data.questionRubricID +".QuestionText", "Question Text Here");
				etcText.Add(questionText.Text);
	
				// insert the button group
				var buttonGroup = cuiRadioButtonGroup.makeRadioButtonGroup(qestionWindow, data.questionRubricID, data.questionRubricID);
				// Places the group directly under the question label and gives it the remaining
				// height, e.g. a label at y 0 with height 0.2 leaves the group at y 0.2 with
				// height 0.8.
				buttonGroup.RelativePos = new Vector2f(0 , questionText.RelativeSize.y);
				buttonGroup.RelativeSize = new Vector2f(1 , 1-(questionText.RelativePos.y+questionText.RelativeSize.y));
				buttonGroup.SelectionOption = SelectionOption;
	
				//answers
				for (int i = 0 ; i < data.answerMetricValues.Count; i++)
				{
					var answerValue = data.answerMetricValues[i];
					var answerWindow = cuiFactory.make(AnswerWindowDataType, buttonGroup);
					answerWindow.Name = answerValue;
					var button = answerWindow.getWindowByName<cuiRadioButton>("Answer");
					// The answer value is stored as the button's message text and also used as the
					// row window's name.
					button.MessageText.RawValue = answerValue;

					var text = button.getWindowByName<cuiLabel>("Toggle.cuiLabel");
					text.Text = dtText.makeText(answerWindow.Name + ".AnswerText", answerValue + " text here");
					etcText.Add(text.Text);
	
					// correctAnswers holds answer indices as strings; any index not listed gets
					// the incorrect explanation.
					if (data.correctAnswers.Contains(i.ToString()))
					{
						var explanation = cuiFactory.make(CorrectExplanationDataType, button);
						explanation.Name = "Explanation";
						var explText = explanation.getWindowByType<cuiLabel>();
						explText.Text = dtText.makeText(answerWindow.Name + ".CorrectExplanation", answerValue + " correct explanation");
						etcText.Add(explText.Text);
					}
					else
					{
						var explanation = cuiFactory.make(IncorrectExplanationDataType, button);
						explanation.Name = "Explanation";
						var explText = explanation.getWindowByType<cuiLabel>();
						explText.Text = dtText.makeText(answerWindow.Name + ".IncorrectExplanation", answerValue + " incorrect explanation");
						etcText.Add(explText.Text);
					}
	
					// Answers split the group's height evenly: with 4 answers each row is 0.25
					// tall at y 0, 0.25, 0.5 and 0.75. With no answers the loop makes no rows.
					answerWindow.RelativeSize = new Vector2f(answerWindow.RelativeSize.x , 1f/data.answerMetricValues.Count);
					answerWindow.RelativePos = new Vector2f(0 , i* (1f/data.answerMetricValues.Count ) );
				}
			}
	
			wdt = FullWindow.getWindowData();
	
			return true;
		}

		
		[Castle.Serialization.Attribute("EditorHide", "", null)]
		public bool ShowSubmitButton
		{
			get { 	return showSubmitButton; }
			set 
			{
				showSubmitButton = value; 

				// submitButton stays null until start finds it, so the value is stored and applied
				// there.
				if (submitButton != null) submitButton.Show = value;
			}		
		}
		
		[Castle.Serialization.Attribute("EditorHide", "", null)]
		public bool LockAnswers
		{
			get { return lockAnswers; }
			set 
			{ 
				lockAnswers = value; 

				apply_LockAnswers();
			}		
		}
		

		/// <summary>
		/// Sets ReadOnly on every group and table and re-hooks their button events. Does nothing
		/// before start, where start calls it again.
		/// </summary>
		private void apply_LockAnswers ()
		{
			if (!IsStarted) return;

			var radioButtonGroups = new List<cuiRadioButtonGroupInterface>();
			radioButtonGroups.AddRange(this.TopWindow.getAllSubWindowsByType<cuiRadioButtonGroup>().Cast<cuiRadioButtonGroupInterface>());
			radioButtonGroups.AddRange(this.TopWindow.getAllSubWindowsByType<cuiRadioButtonTable>().Cast<cuiRadioButtonGroupInterface>());

			if (radioButtonGroups.Count > 0)
			{
				foreach (var g in radioButtonGroups)
				{
					// Groups rescan their buttons first so newly made buttons are included.
					if (g is cuiRadioButtonGroup) ((cuiRadioButtonGroup)g).findRadioButtonWindows();

					g.ReadOnly = LockAnswers;
					g.onButtonEvent -= new SenderDelegateResultResult<cuiRadioButtonGroupInterface, cuiRadioButton, int>(HandleonButtonEvent);
					g.onButtonEvent += new SenderDelegateResultResult<cuiRadioButtonGroupInterface, cuiRadioButton, int>(HandleonButtonEvent);
				}
			}
			
			var tables =  this.TopWindow.getAllSubWindowsByType<cuiRadioButtonTable>();
			foreach (var t in tables)
			{
				t.ReadOnly = LockAnswers;
			}
		}

		[Castle.Serialization.Attribute("EditorHide", "", null)]
		public bool ShowExplanations
		{
			get { return showExplanations; }
			set 
			{ 
				showExplanations = value; 
				
				apply_ShowExplanations();
			}		
		}
		/// <summary>
		/// An explanation shows only when explanations are on and its button is down, so with
		/// ShowExplanations true an unselected answer's explanation stays hidden. Only child
		/// windows named "Explanation", as Generate_AnswerRows creates, are affected.
		/// </summary>
		public void apply_ShowExplanations()
		{
			if (!IsStarted) return;
			
			var allButtons = TopWindow.getAllSubWindowsByType<cuiRadioButton>();
			foreach (var button in allButtons)
			{
				var explanation = button.getWindowByName("Explanation");
				
				if (explanation != null)
					explanation.Show = (showExplanations && (button.State == cuiButton.ButtonState.Down) );
			}
		}


        #region LayoutContainer

        private iLayoutContainer layoutContainer = null;

        [XmlIgnore]
        public iLayoutContainer LayoutContainer { get { return layoutContainer; } set { layoutContainer = value; } }

        [XmlIgnore]
        public int LayoutContainerXMLParent { get { return (int)LayoutContainerParentEnum.GameModel; } }

        [XmlIgnore]
        public Type LayoutContainerType { get { return typeof(ContainerModel); } }
        #endregion LayoutContainer
    }
}
