/*
 * Holds a multiple-choice quiz's data and turns it into an interactive widget. MultipleChoiceData
 * stores the question rubric IDs, one answer list shared by every question, each question's
 * correct answer index, and each chosen answer index, where -1 means unanswered.
 * Generate_AnswerRows builds the window tree from style-sheet templates. It names each radio group
 * after its rubric ID and stores each answer's metric value in its button. start relies on those
 * two names to wire button events back into the data. The LockAnswers, ShowExplanations and
 * ShowSubmitButton setters apply at once when the window exists, and start applies them again
 * after loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Castle;
using Castle.Generics;
using Castle.Serialization;
using Castle.Layouts;
using Castle.Units;

/// <summary>
/// Every question uses the same answer list, so correctAnswers[i] and chosen answers are indices
/// into answerMetricValues.
/// </summary>
public class MultipleChoiceData : iSerializable
{
	public const string XMLNODE_QUESTIONRUBRICIDS = "questionRubricIDs";
	public const string XMLNODE_ANSWERMETRICVALUES = "answerMetricValues";
	public const string XMLNODE_CORRECTANSWERS = "correctAnswers";
	public const string XMLNODE_CHOSENANSWERS = "chosenAnswers";

	[XmlArray(XMLNODE_QUESTIONRUBRICIDS)]
	[XmlArrayItem("question")]
	public List<string> questionRubricIDs = new List<string>();

	[XmlArray(XMLNODE_ANSWERMETRICVALUES)]
	[XmlArrayItem("answer")]
	public List<string> answerMetricValues = new List<string>();

	[XmlArray(XMLNODE_CORRECTANSWERS)]
	[XmlArrayItem("correctAnswer")]
	public List<int> correctAnswers = new List<int>();
	
	/// <summary>
	/// The backing field is what gets serialized, because the chosenAnswers property is XmlIgnore;
	/// a value of -1 marks a question as unanswered.
	/// </summary>
	[XmlArray(XMLNODE_CHOSENANSWERS)]
	public List<int> _chosenAnswers = new List<int>();
	
	public MultipleChoiceData(){}
	
	/// <summary>
	/// Init _chosen answers is empty
	/// </summary>
	private void init()
	{
		// Pads with -1 until there is one entry per question, so question indexing works after
		// loading shorter data; for example 3 questions and a stored [2] become [2,-1,-1]. Extra
		// entries are never removed.
		while(_chosenAnswers.Count < questionRubricIDs.Count)
			_chosenAnswers.Add(-1);
	}
	
	/// <summary>
	/// Returns the user chosen answers, initializes it correctly if it does not exist
	/// </summary>
	/// <value>
	/// The chosen answers.
	/// </value>
	[XmlIgnore]
	public List<int> chosenAnswers
	{ 
		get{
			init();
			return _chosenAnswers;
		} 
		set{
			_chosenAnswers = value;
		}
	}
	
	/// <summary>
	/// Sets the chosen answer for the given question number question
	/// </summary>
	/// <param name='questionIndex'>
	/// Question.
	/// </param>
	/// <param name='answer'>
	/// Answer.
	/// </param>
	public void setChosenAnswer(int questionIndex, int answer){
		init();
		// The index must lie in 0..questionRubricIDs.Count-1, because init only pads up to that
		// count; the List indexer throws for anything else, including -1.
		_chosenAnswers[questionIndex] = answer;
	}
	
	/// <summary>
	/// Removes the chosen answer for the given question number question
	/// </summary>
	/// <param name='questionIndex'>
	/// Question.
	/// </param>
	public void removeChosenAnswer(int questionIndex){
		init();
		_chosenAnswers[questionIndex] = -1;
	}
	
	public string getCorrectAnswerForQuestion(int index)
	{
		// Needs a correctAnswers entry for the question that is also a valid index into
		// answerMetricValues.
		return answerMetricValues[correctAnswers[index]];
	}
	
	public string getChosenAnswerForQuestion(int index)
	{
		// An unanswered question holds -1, which makes the answerMetricValues indexer throw; check
		// allAnswered or the chosen value first.
		return answerMetricValues[chosenAnswers[index]];
	}
	
	public bool allAnswered()
	{
		// With no questions the loop does not run and the result is true.
		foreach(int anInt in chosenAnswers)
			if(anInt == -1)
				return false;
		return true;
	}
}
namespace CyleTia{
	[XmlType("CyleTia.MultipleChoiceWidget")]
	public class MultipleChoiceWidget : Widget, Castle.iNamed, Castle.iGloballyUniqueID, IDisposable, iAdditiveLayout, iContainedObject, iLayoutContainedObject, iNamedObject, Castle.Layouts.LayoutModelReadonly, GeneratedLayout, IWidget, WidgetWithViews, Castle.Layouts.LayoutModel
	{
		#region Nested Types

		#region Nested type: Mode Enum
		[System.Xml.Serialization.XmlType("CyleTia.MultipleChoiceWidget.Mode")]
		public enum Mode
		{
			/// <summary>
			/// A multiple choice widget that can only be attempted once
			/// </summary>
			SingleAttempt,
			/// <summary>
			/// Test is an alias with the same underlying value as SingleAttempt.
			/// </summary>
			Test = SingleAttempt
		}
		#endregion

		#region Nested type: Style Enum
		[System.Xml.Serialization.XmlType("CyleTia.MultipleChoiceWidget.Style")]
		public enum Style
		{
			AnswerRows,
			AnswerColumns
		}
		#endregion

		public delegate void MultipleChoiceWidgetEvent(MultipleChoiceWidget sender);
		public delegate void MultipleChoiceWidgetQuestionEvent(MultipleChoiceWidget sender, int question,int answer);
		#endregion

		#region Constructors
		public MultipleChoiceWidget()
		{
		}
		#endregion

		#region Public Properties
		public MultipleChoiceData data = new MultipleChoiceData();

		public bool mutuallyExclusiveAnswers;
		public Mode mode;
		public Style style;

		/// <summary>
		/// Copied into every radio group that Generate_AnswerRows builds.
		/// </summary>
		public cuiRadioButtonGroup.SelectionOptions SelectionOption;
		
		private MultipleChoiceController controller;

		#region Section: Submit Button
		/// <summary>
		/// Sends the submit.
		/// </summary>
		public event MultipleChoiceWidgetEvent OnSubmit;
		private bool showSubmitButton;
		private cuiButton submitButton;
		#endregion

		private bool lockAnswers;

		private bool showExplanations;
		
		public event MultipleChoiceWidgetQuestionEvent OnAnswered;
		#endregion

		#region Private/Protected Section
		/// <summary>
		/// Read by Generate_AnswerRows, which looks in it for templates named AnswerBlock,
		/// QuestionBlock, CorrectExplanation and IncorrectExplanation.
		/// </summary>
		public string StyleSheet = "BookEditor/Resources/Layouts/Widgets/MultipleChoice/ListStyle_Blue.xml";
		
		/// <summary>
		/// Owns the top window, the text paths and the text managers; the properties below only
		/// forward to it.
		/// </summary>
		LayoutModelBase layout = new LayoutModelBase();
		#endregion

		#region Public Properties
		[XmlIgnore]
		public cuiWindow TopWindow
		{
			get
			{
				return layout.TopWindow;
			}
		}

		[XmlIgnore]
		public bool IsLoaded
		{
			get
			{
				return layout.IsLoaded;
			
			}
		}
		
		[Castle.Serialization.Attribute("EditorHide","")]
		public string LayoutPath
		{
			get { return layout.LayoutPath; }
			set { layout.LayoutPath = value; }
		}

		[Castle.Serialization.Attribute("EditorHide","")]
		public string MainTextPath
		{
			get { return layout.MainTextPath; }
			set { layout.MainTextPath = value; }
		}
		
		[Castle.Serialization.Attribute("EditorHide","")]
		public string EtcTextPath
		{
			get { return layout.EtcTextPath; }
			set { layout.EtcTextPath = value; }
		}

		/// <summary>
		/// Gets the text manager.
		/// </summary>
		/// <value>
		/// The text manger that allows us to load THE MAIN TEXT used by this widget
		/// </value>
		[XmlIgnore]
		public dtSourceManager MainTextManager {
			get {
				return layout.MainTextManager;
			}
		}
		
		[XmlIgnore]
		public dtSourceManager EtcTextManager {
			get {
				return layout.EtcTextManager;
			}
		}
		
		/// <summary>
		/// Releases the controller first, then the layout, then the base widget.
		/// </summary>
		public override void Dispose()
		{
			if(controller != null)
			{
				controller.Dispose();
				controller = null;
			}
			layout.Dispose();
			base.Dispose();
		}

		#endregion Public Properties

		#region Public Methods


		public virtual void loadTextSource()
		{
			layout.loadTextSource();
		}
		
		public virtual void unloadTextSource()
		{
			layout.unloadTextSource();
		}

		
		
		
		public void destroyTopWindow()
		{
			layout.destroyTopWindow();
		}
		
		public void destroyTopWindows()
		{
			layout.destroyTopWindow();
		}
		
		[XmlIgnore]
		public IList<cuiWindow> TopWindows{
			get{
				// Builds a new one-element list on each call.
				return new List<cuiWindow>(){TopWindow};
			}
		}
		
		[XmlIgnore]
		public IList<LayoutModel> Views
		{
			get
			{
				List<LayoutModel> modelList = new List<LayoutModel>();
				modelList.Add(this);
				return modelList;
			}
		}

		/// <summary>
		/// The layout must already be loaded, because the code below reads TopWindow right away.
		/// </summary>
		public override void start ()
		{
			base.start ();
			
			// Disposes any controller left from an earlier start, so only one exists at a time.
			if(controller != null)
			{
				controller.Dispose();
				controller = null;
			}
			controller = new MultipleChoiceController(this);
			
			var buttons = TopWindow.getAllSubWindowsByType<cuiRadioButtonGroup>();
			foreach(cuiRadioButtonGroup m in buttons)
			{
				Debug.Log("subscribe to : " + m.Name);
				m.findRadioButtonWindows ();
				m.release ();
				// Removing the handler before adding it keeps a repeated start from subscribing
				// twice.
				m.onButtonEvent -= HandleonButtonEvent;
				m.onButtonEvent += HandleonButtonEvent;
			}
			
			//Initialize the submit button
			submitButton = TopWindow.getWindowByName("SubmitButton") as cuiButton;
			submitButton.Show = false;
			submitButton.onReleaseDelegate -= HandleonReleaseDelegate;
			submitButton.onReleaseDelegate += HandleonReleaseDelegate;
			
			// Restores saved selections before locking the groups. It also runs before
			// apply_ShowExplanations, which only looks at buttons that are already activated.
			apply_ButtonStates();
			apply_LockAnswers();
			apply_ShowExplanations();
			apply_ShowSubmitButton();

		}

		void HandleonReleaseDelegate (cuiButton sender)
		{
			if(OnSubmit != null)
			{
				OnSubmit(this);
			}
		}

		/// <summary>
		/// Finds the question by matching the group's name to a rubric ID, and the answer by
		/// matching the button's message text to a metric value. For example, with IDs [q1,q2] and
		/// answers [A,B,C], activating C in group q2 sets chosenAnswers[1] to 2. Deactivating it
		/// stores -1.
		/// </summary>
		void HandleonButtonEvent (cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum)
		{
			int question = data.questionRubricIDs.IndexOf(sender.Name);
			if(button.State == cuiButton.ButtonState.Activated)
			{
				// A message text that is not among the metric values gives IndexOf -1, so the
				// question is stored as unanswered.
				data.setChosenAnswer(question,data.answerMetricValues.IndexOf(button.MessageText.Value));
			}
			else
			{
				data.removeChosenAnswer(question);
			}
			// Listeners receive the question index and the stored answer, which is -1 after a
			// deselection.
			if(OnAnswered != null)
				OnAnswered(this,data.questionRubricIDs.IndexOf(sender.Name),data.chosenAnswers[question]);
		}
		
		/// <summary>
		/// Only the AnswerRows style produces output; any other style returns false with a null wdt
		/// and empty text lists.
		/// </summary>
		public bool CleanGenerate(out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
		{
			mainText = new List<dtTextInterface>();
			etcText = new List<dtTextInterface>();
			
			wdt = null;
			
			
			if(style == Style.AnswerRows)
			{
				return Generate_AnswerRows(out wdt, out mainText, out etcText);
			}
			return false;
		}
		
		/// <summary>
		/// Behaves the same as CleanGenerate.
		/// </summary>
		public bool Generate(out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
		{
			mainText = new List<dtTextInterface>();
			etcText = new List<dtTextInterface>();
			
			wdt = null;
			
			if(style == Style.AnswerRows)
				return Generate_AnswerRows(out wdt, out mainText, out etcText);
			return false;
		}
		
		public bool Generate_AnswerRows(out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
		{
			mainText = new List<dtTextInterface>();
			etcText = new List<dtTextInterface>();
			
			//get basic layout
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			reader.loadFromPath(this.StyleSheet);
			cuiWindowDataType answerRowDT = null;
			cuiWindowDataType incorrectExplanationDT = null;
			cuiWindowDataType correctExplanationDT = null;
			cuiWindowDataType questionRowDT = null;
			// If a template name appears more than once, the last match wins; a missing template
			// leaves its variable null.
			foreach(cuiWindowDataType dt in reader.getWindowsDataType())
			{
				if(dt.Name == "AnswerBlock")
					answerRowDT = dt;
				if(dt.Name == "IncorrectExplanation")
					incorrectExplanationDT = dt;
				if(dt.Name == "CorrectExplanation")
					correctExplanationDT = dt;
				if(dt.Name == "QuestionBlock")
					questionRowDT = dt;
			}
			
			
			cuiWindow topW = cuiWindow.makeWindow(null, "Multichoice.TopWindow");
			topW.RelativeSize = new Castle.Units.Vector2f(1.0f, 1.0f);
			// Each question gets an equal vertical share. With 4 questions the height is 0.25 and
			// question 2 starts at y=0.5. With zero questions the loop never uses this value.
			float questionHeight = (1.0f/data.questionRubricIDs.Count);
			for(int i = 0; i < data.questionRubricIDs.Count; i++)
			{
				cuiWindow questionWindow = cuiFactory.make(questionRowDT, topW);
				questionWindow.Name = "Question"+i;
				questionWindow.RelativePos = new Castle.Units.Vector2f(questionWindow.RelativePos.x, i*questionHeight);
				questionWindow.RelativeSize = new Castle.Units.Vector2f(questionWindow.RelativeSize.x,questionHeight);
				
				cuiLabel questionText = questionWindow.getWindowByName<cuiLabel>("line1.cuiLabel");
				// Text IDs are keyed by rubric ID and all go into etcText; mainText stays empty.
				questionText.Text = dtText.makeText(data.questionRubricIDs[i] +".QuestionText", "Question Text Here");
				etcText.Add(questionText.Text);
				
				// Naming the group after the rubric ID is what lets HandleonButtonEvent and
				// apply_ButtonStates find its question.
				cuiRadioButtonGroup questionButtonGroup = cuiRadioButtonGroup.makeRadioButtonGroup(questionWindow, data.questionRubricIDs[i], data.questionRubricIDs[i]);
				questionButtonGroup.RelativePos = new Castle.Units.Vector2f(0f,questionText.RelativeSize.y);
				// Places the group directly under the question label and lets it fill the rest of
				// the row.
				questionButtonGroup.RelativeSize = new Castle.Units.Vector2f(1f,1.0f-(questionText.RelativePos.y+questionText.RelativeSize.y));

				questionButtonGroup.SelectionOption = SelectionOption;
				for(int j = 0; j < data.answerMetricValues.Count; j++)
				{
					string answerMetric = data.answerMetricValues[j];
					cuiWindow answerBlock = cuiFactory.make(answerRowDT, questionButtonGroup);
					// Names come only from the metric value, so a given answer produces the same
					// text IDs in every question.
					answerBlock.Name = answerMetric;
					cuiRadioButton answerButton = answerBlock.getWindowByName<cuiRadioButton>("Answer");
					// Stores the metric value that HandleonButtonEvent and apply_ButtonStates map
					// back to an answer index.
					answerButton.MessageText.RawValue = answerMetric;
					
					cuiLabel answerText = answerButton.getWindowByName<cuiLabel>("Toggle.cuiLabel");
					answerText.Text = dtText.makeText(answerBlock.Name + ".AnswerText", answerMetric + " text here");
					etcText.Add(answerText.Text);
					
					// Needs a correctAnswers entry for every question; the correct answer gets the
					// correct-explanation template and all others get the incorrect one.
					if(j == data.correctAnswers[i])
					{
						cuiWindow explanationW = cuiFactory.make(correctExplanationDT, answerButton);
						// apply_ShowExplanations looks up this window by the name Explanation.
						explanationW.Name = "Explanation";
						cuiLabel explanationText = explanationW.getWindowByType<cuiLabel>();
						explanationText.Text = dtText.makeText(answerBlock.Name + ".CorrectExplanation", answerMetric + " correct explanation");
						etcText.Add(explanationText.Text);
					}
					else
					{
						cuiWindow explanationW = cuiFactory.make(incorrectExplanationDT, answerButton);
						explanationW.Name = "Explanation";
						cuiLabel explanationText = explanationW.getWindowByType<cuiLabel>();
						explanationText.Text = dtText.makeText(answerBlock.Name + ".IncorrectExplanation", answerMetric + " incorrect explanation");
						etcText.Add(explanationText.Text);
					}
					//make the answer block take the appropriate amount of space
					answerBlock.RelativeSize = new Vector2f(answerBlock.RelativeSize.x,1.0f/data.answerMetricValues.Count);
					answerBlock.RelativePos = new Vector2f(0, j*(1.0f/data.answerMetricValues.Count));
				}
			}
			
			// Captures the finished window tree as data that the caller can save or rebuild.
			wdt = topW.getWindowData();
			return true;
		}
		
		#endregion Public Methods

		#region Public Methods

		/// <summary>
		/// Before start, submitButton is null, so the setter only stores the flag and start applies
		/// it later.
		/// </summary>
		public bool ShowSubmitButton
		{
			get { return showSubmitButton; }
			set
			{
				showSubmitButton = value;
				apply_ShowSubmitButton();
			}
		}

		private void apply_ShowSubmitButton()
		{
			if(submitButton != null)
			{
				submitButton.Show = showSubmitButton;
			}
		}


		public bool LockAnswers
		{
			get { return lockAnswers; }
			set
			{
				lockAnswers = value;
				apply_LockAnswers();
			}
		}


		private void apply_LockAnswers()
		{
			// Does nothing before loading; start calls this again once the window exists.
			if(!IsLoaded)
				return;
			
			var buttons = TopWindow.getAllSubWindowsByType<cuiRadioButtonGroup>();

			foreach(cuiRadioButtonGroup group in buttons)
			{
				group.ReadOnly= LockAnswers;
			}
		}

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
		/// Only the explanations of activated buttons are shown or hidden; the others keep their
		/// current visibility.
		/// </summary>
		private void apply_ShowExplanations()
		{
			
			if(!IsLoaded)
				return;
			var buttons = TopWindow.getAllSubWindowsByType<cuiRadioButton>();

			foreach (cuiRadioButton button in buttons)
			{
				if(button.State == cuiButton.ButtonState.Activated)
				{
					//if it is checked
					cuiWindow explanationWindow = button.getWindowByName("Explanation");
					if(explanationWindow != null)
						explanationWindow.Show = showExplanations;
				}
			}
		}
		/// <summary>
		/// For each question, finds its group by rubric ID and clicks the button whose metric index
		/// equals the saved choice.
		/// </summary>
		private void apply_ButtonStates()
		{
			for(int i = 0; i < data.questionRubricIDs.Count; i++)
			{
				cuiRadioButtonGroup group = TopWindow.getWindowByName(data.questionRubricIDs[i]) as cuiRadioButtonGroup;
				List<cuiRadioButton> buttons = group.RadioButtonWindows;
				foreach(cuiRadioButton button in buttons)
				{
					if(data.answerMetricValues.IndexOf(button.MessageText.Value) == data.chosenAnswers[i])
					{
						//activate this button
						button.click(false);
					}
				}
			}
		}

		private iLayoutContainer layoutContainer=null;
		[XmlIgnore]
		public iLayoutContainer LayoutContainer {
			get {
				return layoutContainer;
			}
			set {
				layoutContainer = value;
			}
		}
		
		[XmlIgnore]
		public int LayoutContainerXMLParent {
			get {
				return 4;
			}
		}
		[XmlIgnore]
		public System.Type LayoutContainerType
		{
			get
			{
				// Reports ContainerModel as the container type for this layout.
				return typeof(ContainerModel);
			}
		}
		#endregion Public Methods
	}
}
