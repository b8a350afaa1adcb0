/*
 * Runs a five-question check page. After loading, each answer widget is looked up by name, and one
 * button press grades them all at once. A widget counts as right when its chosen answers contain
 * its correct answer. Right widgets are locked, fire their Done event and log an ANSWER_CHOSEN
 * event carrying the attempt count. When every found widget is right, the button hides and the
 * correct-answer window shows. Otherwise the incorrect-answer window shows, along with the number
 * answered correctly. doneLoading must run before any press, since it wires the handler and fills
 * the widget list.
 */
using Castle;
using Castle.Generics;
using CyleTia;
using CyleTia.Widgets;
using UnityEngine;
using System.Collections.Generic;

public class Osmosis_Analyze_Page : CyleTia.Case.Page {
	
	public QuestionAnswerWidget_v2 MatrixSodiumWidget;
	public QuestionAnswerWidget_v2 MatrixPressureWidget;
	public QuestionAnswerWidget_v2 BloodSodiumWidget;
	public QuestionAnswerWidget_v2 BloodPressureWidget;
	public QuestionAnswerWidget_v2 NeuronFiringRateWidget;
	
	/// <summary>
	/// Number of widgets judged wrong on the latest press. It is reset to zero at the start of each
	/// CheckAnswers run.
	/// </summary>
	private int ErrorCount;
	
	/// <summary>
	/// Holds the page-level attempt counter and the rubric ID used for every answer event
	/// CheckAnswers logs.
	/// </summary>
	public QuestionAnswerData_v2 data = new QuestionAnswerData_v2();
	
	public WindowPath CheckAnswersButton = new WindowPath();
	public WindowPath CorrectAnswerExplanation = new WindowPath();
	public WindowPath IncorrectAnswerExplanation = new WindowPath();
	
	/// <summary>
	/// Text entry fetched by the errorCount ID. CheckAnswers writes the count of correct widgets
	/// into it, not the count of errors.
	/// </summary>
	private dtTextInterface messageEditor;
	
	/// <summary>
	/// Cleared only when a press finds no wrong widget. It decides whether CheckAnswers hides the
	/// button at the end.
	/// </summary>
	private bool EditingAnswers = true;
	
	/// <summary>
	/// Holds only the widgets GetWidgets found, in the order MatrixSodium, MatrixPressure,
	/// BloodSodium, BloodPressure, NeuronFiringRate. A name that isn't found is left out, so the
	/// list may hold fewer than five.
	/// </summary>
	private List<QuestionAnswerWidget_v2> Widgets = new List<QuestionAnswerWidget_v2>();
	
	/*
	 * Constructors
	 */
	public Osmosis_Analyze_Page():base("Osmosis_Analyze",
		"Project/Case_Osmosis/Resources/Layouts//5264b5aa-2451-4537-b802-726e73910ab9_Layout.xml",
		"Project/Case_Osmosis/Resources/Text//5264b5aa-2451-4537-b802-726e73910ab9_MainText.xml",
		"Project/Case_Osmosis/Resources/Text//5264b5aa-2451-4537-b802-726e73910ab9_EtcText.xml"){
	}
	
	public Osmosis_Analyze_Page(string name, string defaultLayout, string defaultMainText, string defaultEtcText) :base(name, defaultLayout, defaultMainText, defaultEtcText){
	}

	
	/// <summary>
	/// Order matters: paths are resolved before RegisterEvents reads the button through one, and
	/// the widget list is filled before any press can grade it.
	/// </summary>
	override protected void doneLoading(){
		Debug.Log ("********Done Loading event fired.");
		ResolveWindowPaths();
		RegisterEvents();
		GetWidgets();
		messageEditor = Castle.dtManager.getDTManager ().getText ("errorCount", true);
	}

	override public void start(){
		base.start();
		// A page already completed keeps its check button hidden, so answers can't be graded
		// again.
		if (isCompleted) {
			CheckAnswersButton.Window.Show = false;
		}
	}
	
	private void ResolveWindowPaths (){
		CheckAnswersButton.resolve (WindowPathResolverDel);
		CorrectAnswerExplanation.resolve (WindowPathResolverDel);
		IncorrectAnswerExplanation.resolve (WindowPathResolverDel);
	}
	
	private void RegisterEvents (){
		// Without a button window the handler is never attached, and the page can't be graded.
		if (CheckAnswersButton.getWindow<cuiButton>() == null) {
            Debug.LogError("The CheckAnswersButton is null, Check to see that its window path has been assigned in the ProjectEditor.");
            return;
        } else {
            CheckAnswersButton.getWindow<cuiButton>().onReleaseDelegate += CheckAnswers;
        }
	}
	
	private void CheckAnswers( cuiButton sender){
		// Counts presses, not widgets: one press adds one whatever the widget count, and that
		// total goes into every event logged on this press.
		data.numberOfAttempts++;
		ErrorCount = 0;
		for (int i = 0; i < Widgets.Count; i++) {
			Debug.Log ("Widgets[" + i + "]: " + Widgets[i].Name );
			Debug.Log ("Correct answer: " + Widgets[i].data.correctAnswer );
			Debug.Log ("Chosen answers: " + Widgets[i].data.chosenAnswer );
			// Every widget is graded on every press, including ones locked earlier. A widget that
			// was right last time is counted right again, fires Done again and logs another event.
			if ( !Widgets[i].data.chosenAnswers.Contains(Widgets[i].data.correctAnswer ) ) {
				Debug.Log ("Incorrect answer chosen.");
				ErrorCount ++;
				Debug.Log ("ErrorCount: " + ErrorCount);
				CheckAnswersButton.Window.Show = true;
				EditingAnswers = true;
			} else {
				Debug.Log ("Correct answer chosen.");
				Widgets[i].LockAnswers = true;
				Widgets[i].Done.fire(Widgets[i]);
				Debug.Log ("ErrorCount: " + ErrorCount);
				Castle.cmManager.get ().addEvent (data.questionRubricID, Castle.cmEvent.EventClass.ACTION, Castle.cmEvent.EventPriority.NORMAL, Castle.cmEvent.EventInstance.ANSWER_CHOSEN, string.Empty, data.numberOfAttempts.ToString());
			}
		}
		// Example: five widgets with two wrong gives ErrorCount 2, so the text shows "3" and the
		// incorrect window opens. With no errors, the correct window shows and the incorrect one
		// is hidden.
		if (ErrorCount <= 0) {
			EditingAnswers = false;
			CorrectAnswerExplanation.Window.Show = true;
			IncorrectAnswerExplanation.Window.Show = false;
		} else {
			messageEditor.RawValue = (Widgets.Count - ErrorCount).ToString();
			IncorrectAnswerExplanation.Window.Show = true;
		}
		
		if (!EditingAnswers) {
			CheckAnswersButton.Window.Show = false;
			Debug.Log ("Completed the questions, show the correct answer window and complete the page.");
		} else {
			Debug.Log ("Incorrect answers remain. Show the Incorrect answer window and give it the ErrorCount: " + ErrorCount);
		}
	}
	
	/// <summary>
	/// Each widget is looked up by its layout name and cast. A missing name or a widget of another
	/// type yields null, which logs an error and is skipped.
	/// </summary>
	private void GetWidgets() {
		MatrixSodiumWidget = getWidgetByName ("MatrixSodiumQuestionAnswerWidget_v2") as QuestionAnswerWidget_v2;
		MatrixPressureWidget = getWidgetByName ("MatrixPressureQuestionAnswerWidget_v2") as QuestionAnswerWidget_v2;
		BloodSodiumWidget = getWidgetByName ("BloodSodiumQuestionAnswerWidget_v2") as QuestionAnswerWidget_v2;
		BloodPressureWidget = getWidgetByName ("BloodPressureQuestionAnswerWidget_v2") as QuestionAnswerWidget_v2;
		NeuronFiringRateWidget = getWidgetByName ("NeuronFiringRateQuestionAnswerWidget_v2") as QuestionAnswerWidget_v2;
		if (MatrixSodiumWidget == null) {
			Debug.LogError ("MatrixSodiumWidget is null. Check the custom page.");
		} else {
			Widgets.Add (MatrixSodiumWidget);
		}
		if (MatrixPressureWidget == null) {
			Debug.LogError ("MatrixPressureWidget is null. Check the custom page.");
		} else {
			Widgets.Add (MatrixPressureWidget);
		}
		if (BloodSodiumWidget == null) {
			Debug.LogError ("BloodSodiumWidget is null. Check the custom page.");
		} else {
			Widgets.Add (BloodSodiumWidget);
		}
		if (BloodPressureWidget == null) {
			Debug.LogError ("BloodPressureWidget is null. Check the custom page.");
		} else {
			Widgets.Add (BloodPressureWidget);
		}
		if (NeuronFiringRateWidget == null) {
			Debug.LogError ("NeuronFiringRateWidget is null. Check the custom page.");
		} else {
			Widgets.Add (NeuronFiringRateWidget);
		}
	}
}
