/*
 * Runs one prediction round of an osmosis case: it shows the user's three ranked saline
 * treatments, takes four direction predictions and a written explanation for the current
 * treatment, scores them, and sends the user to a page for that treatment. start() sets up the
 * round. It resolves the shared Osmosis_PrioritizedTreatmentsData record, looks up the widgets,
 * relabels the page according to how many treatments are completed, and hooks the Administer
 * button. Pressing that button runs CheckAnswers, which scores the answers, copies them into the
 * shared record, finalizes the widgets, writes the treatment route into the button and fires one
 * Administer event. UserPriorities and the widget fields stay null until start has run GetCaseData
 * and GetMyWidgets, so CheckAnswers depends on start having finished.
 */
using UnityEngine;
using System.Collections;

using System;
using System.Xml.Serialization;

using Castle;
using Castle.Generics;
using Castle.Serialization;

using CyleTia;
using CyleTia.Case;
using CyleTia.Widgets;

using UI = Castle.UI;
using Win = Castle.UI.Window;
using Networking = Castle.Networking;
using _INPUT = Castle.INPUT;
using _GESTURE = Castle.GESTURE;
using _IS_OF_TYPE = Castle.IS_OF_TYPE;

/// <summary>
/// Public fields without XmlIgnore, such as the two counters below, are part of this page's XML
/// form. The ObservableEvent fields are excluded from it.
/// </summary>
[XmlTypeAttribute("Osmosis_TreatmentPredictionsPage")]
public class Osmosis_TreatmentPredictionsPage : CyleTia.Case.Page
{
	//*** VARIABLES ***//
	[Attribute ("EditorHide")]
	public int TotalPredictionCorrect;
	
	/// <summary>
	/// Grows by 4 on every button press. Together with TotalPredictionCorrect it gives the running
	/// percentage kept in Metric_TotalPrediction.
	/// </summary>
	[Attribute ("EditorHide")]
	public int TotalPredictionAttempted;
	
	/// <summary>
	/// CheckAnswers fires at most one of these three Administer events per press, chosen by the
	/// current treatment name.
	/// </summary>
	[XmlIgnoreAttribute]
	public ObservableEvent<Osmosis_TreatmentPredictionsPage> Administer_Hypertonic = new ObservableEvent<Osmosis_TreatmentPredictionsPage>();
	
	[XmlIgnoreAttribute]
	public ObservableEvent<Osmosis_TreatmentPredictionsPage> Administer_Isotonic = new ObservableEvent<Osmosis_TreatmentPredictionsPage>();
	
	[XmlIgnoreAttribute]
	public ObservableEvent<Osmosis_TreatmentPredictionsPage> Administer_Hypotonic = new ObservableEvent<Osmosis_TreatmentPredictionsPage>();
	
	/// <summary>
	/// start fires one of these three: 1st when no treatment has been tested, 2nd after one, and
	/// 3rd after two.
	/// </summary>
	[XmlIgnoreAttribute]
	public ObservableEvent<Osmosis_TreatmentPredictionsPage> Predict_1stTreatment = new ObservableEvent<Osmosis_TreatmentPredictionsPage>();
	
	[XmlIgnoreAttribute]
	public ObservableEvent<Osmosis_TreatmentPredictionsPage> Predict_2ndTreatment = new ObservableEvent<Osmosis_TreatmentPredictionsPage>();
	
	[XmlIgnoreAttribute]
	public ObservableEvent<Osmosis_TreatmentPredictionsPage> Predict_3rdTreatment = new ObservableEvent<Osmosis_TreatmentPredictionsPage>();
	
	/// <summary>
	/// Resolved in GetCaseData. Every later get&lt;Osmosis_PrioritizedTreatmentsData&gt;() call
	/// reads this one shared record for priorities, completed and tested lists, and stored
	/// predictions.
	/// </summary>
	public ObjectPath PrioritizedTreatmentDataPath = new ObjectPath();
	
	// the rubric ID of this text field
	[Attribute("EditorHelpText", "RubricID for the Explanation WRWidget")]
	public AssessmentData Metric_Explanation = new AssessmentData("Treatment.Prediction.Explain");
	
	//Hypertonic rubrics
	public AssessmentData Metric_Hypertonic_BloodSodium = new AssessmentData("Treatment.Prediction.Hyper.BloodSodium.Answer");
	/// <summary>
	/// These four are filled from the widgets and reported only when the current treatment is
	/// Hypertonic Saline.
	/// </summary>
	public AssessmentData Metric_Hypertonic_MatrixPressure = new AssessmentData("Treatment.Prediction.Hyper.BrainMatrix.Answer");
	public AssessmentData Metric_Hypertonic_NeuronFiringRate = new AssessmentData("Treatment.Prediction.Hyper.NeuronFiring.Answer");
	public AssessmentData Metric_Hypertonic_OutOfVessel = new AssessmentData("Treatment.Prediction.Hyper.WaterFlow.Answer");
	/// <summary>
	/// Holds a whole-number percentage string such as "75%", rebuilt on each press.
	/// </summary>
	public AssessmentData Metric_TotalPrediction = new AssessmentData("Treatment.Prediction.TotalPrediction");

	/// <summary>
	/// Each of these color windows is expected to contain a cuiLabel, which is given the user's
	/// first, second and third priority.
	/// </summary>
	public WindowPath Answer01 = new WindowPath();
	public WindowPath Answer02 = new WindowPath();
	public WindowPath Answer03 = new WindowPath();
		
	/// <summary>
	/// Shown as rounds progress: the first line after one completed treatment, and both after two.
	/// </summary>
	public WindowPath Answer01RedLine = new WindowPath();
	public WindowPath Answer02RedLine = new WindowPath();
	
	/// <summary>
	/// Only one of these three texts is made visible for rounds two and three. In round one the
	/// layout's own visibility applies.
	/// </summary>
	public WindowPath MainQuestionTextBox = new WindowPath();
	public WindowPath SecondPlaythroughText = new WindowPath();
	public WindowPath ThirdPlaythroughText = new WindowPath();

	public WindowPath AdministerTreatmentsButton = new WindowPath();
	
	/// <summary>
	/// These stay null until GetMyWidgets looks them up by name in start.
	/// </summary>
	private CyleTia.Widgets.QuestionAnswerWidget_v2 BloodSodiumWidget = null;
	private CyleTia.Widgets.QuestionAnswerWidget_v2 MatrixPressureWidget = null;
	private CyleTia.Widgets.QuestionAnswerWidget_v2 NeuronFiringRateWidget = null;
	private CyleTia.Widgets.QuestionAnswerWidget_v2 NetFreeH2oWidget = null;
	private CyleTia.Widgets.WrittenResponseWidget_v2 ExplanationWidget = null;

	private CyleTia.Widgets.MultiSubmitableWidget MultiSubmitableWidget = null;

	private Castle.dtTextInterface messageEditor;

	/// <summary>
	/// Treatment names in the user's ranked order. CheckAnswers and updateTotalPredictionData index
	/// this with CompletedTreatmentCount to pick the current treatment, so the count must stay
	/// between 0 and 2 while the page is used.
	/// </summary>
	private string[] UserPriorities;

	private string TopPriority = string.Empty;
	private string SecondPriority = string.Empty;
	private string LastPriority = string.Empty;

	/// <summary>
	/// Holds the last values read by StoreUserPredictions, already converted to answer labels.
	/// </summary>
	private string BloodSodiumAnswer = string.Empty;
	private string MatrixPressureAnswer = string.Empty;
	private string NeuronFiringRateAnswer = string.Empty;
	private string NetFreeH2oAnswer = string.Empty;
	
	/// <summary>
	/// Read from the shared record on each access, so it shows the current length of
	/// CompletedTreatments. This class reads that list but never adds to it.
	/// </summary>
	private int CompletedTreatmentCount{
		get{
			return PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData> ().CompletedTreatments.Count;
		}
	}
	
	//*** CONSTRUCTORS ***//
	public Osmosis_TreatmentPredictionsPage( ) : base("Osmosis_TreatmentPredictionsPage",
	                                                    "Project/Case_Osmosis/Resources/Layouts//a807a343_Layout.xml",
		                                                "Project/Case_Osmosis/Resources/Text//a807a343_MainText.xml",
		                                                "Project/Case_Osmosis/Resources/Text//a807a343_EtcText.xml"
	                                                 )
	{
	}

	/// <summary>
	/// Lets a caller supply its own name and resource paths in place of the fixed defaults above.
	/// </summary>
	public Osmosis_TreatmentPredictionsPage( string name, string defaultLayout, string defaultMainText, string defaultEtcText ) : base(name, defaultLayout, defaultMainText, defaultEtcText)
	{
	}
	
	public override void init()
	{
		base.init();
	}
	
	// Castle Event
	protected override void loadUI()
	{
		base.loadUI();
	}
	
	// Castle Event
	protected override void doneLoading()
	{
		base.doneLoading();		
	}
	
	// Button Delegate
	private void CheckAnswers(Castle.cuiButton sender)
	{
		// Scoring and storing come before the widgets are finalized, and both read the widgets'
		// latest chosen answers.
		Debug.Log("********The user clicked the Administer Treatment button.");
		updateTotalPredictionData ();
		StoreUserPredictions();
		
		// Every widget gets Done fired, and the explanation box is then locked. unlockWidgets
		// reverses the lock on a later visit.
		BloodSodiumWidget.Done.fire(BloodSodiumWidget);
		MatrixPressureWidget.Done.fire(MatrixPressureWidget);
		NeuronFiringRateWidget.Done.fire(NeuronFiringRateWidget);
		NetFreeH2oWidget.Done.fire(NetFreeH2oWidget);
		ExplanationWidget.Done.fire(ExplanationWidget);
		ExplanationWidget.LockAnswer = true;

		string buttonMessage = "case://";
		// The current treatment is the priority at the completed count. For example, with
		// priorities [Isotonic, Hypertonic, Hypotonic] and one completed, it is Hypertonic Saline.
		// The explanation metric then gains a banner with that name and the typed text. It grows
		// across visits and is never cleared here.
		string CurrentTreatment = UserPriorities[CompletedTreatmentCount];
		
		//change the message to the current treatment to change the assessment logging in the appropriate pages
		Metric_Explanation.MetricValue += 
			"\n\n*********************\n" + 
			CurrentTreatment + "\n" +
			"*********************\n" + 
			((cuiTextControl)ExplanationWidget.textArea).Value + " ";

		Debug.Log("CurrentTreatment, before next page call: " + CurrentTreatment);
		// Only the hypertonic branch copies the four widget metrics and calls sendRubrics. The
		// explanation text gathered on earlier visits and the total percentage are therefore
		// reported only on a hypertonic press. A name that matches no branch leaves the message
		// unset and fires no event.
		if (CurrentTreatment.Equals("Hypertonic Saline")) {
			buttonMessage += "151dd278";
			Debug.Log("Button message just before leaving TreatmentPredictions page: " + buttonMessage);
			sender.MessageText.RawValue = buttonMessage;
			Metric_Hypertonic_BloodSodium.MetricValue = BloodSodiumWidget.data.MetricValue;
			Metric_Hypertonic_MatrixPressure.MetricValue = MatrixPressureWidget.data.MetricValue;
			Metric_Hypertonic_NeuronFiringRate.MetricValue = NeuronFiringRateWidget.data.MetricValue;
			Metric_Hypertonic_OutOfVessel.MetricValue = NetFreeH2oWidget.data.MetricValue;
			sendRubrics();
			Administer_Hypertonic.fire(this);
		} else if (CurrentTreatment.Equals("Hypotonic Saline")) {
			buttonMessage += "edb7d3d9";
			Debug.Log("Button message: " + buttonMessage);
			sender.MessageText.RawValue = buttonMessage;
			Administer_Hypotonic.fire(this);
		} else if (CurrentTreatment.Equals("Isotonic Saline")) {
			buttonMessage += "ee36e06e";
			Debug.Log("Button message: " + buttonMessage);
			sender.MessageText.RawValue = buttonMessage;
			Administer_Isotonic.fire(this);
		}
	}													 
	
	/// <summary>
	/// Adds one point for each prediction that matches the key for the current treatment, out of
	/// four.
	/// </summary>
	protected void updateTotalPredictionData()
	{
		if (UserPriorities[CompletedTreatmentCount].Equals("Hypertonic Saline")) {
			TotalPredictionCorrect += (GetBloodSodiumAnswer() == "Increase") ? 1 : 0;
			TotalPredictionCorrect += (GetMatrixPressureAnswer() == "Decrease") ? 1 : 0;
			TotalPredictionCorrect += (GetNeuronFiringRateAnswer() == "Decrease") ? 1 : 0;
			TotalPredictionCorrect += (GetNetFreeH2oAnswer() == "Into Vessel") ? 1 : 0;
		}else if (UserPriorities[CompletedTreatmentCount].Equals("Hypotonic Saline")) {
			TotalPredictionCorrect += (GetBloodSodiumAnswer() == "Decrease") ? 1 : 0;
			TotalPredictionCorrect += (GetMatrixPressureAnswer() == "Increase") ? 1 : 0;
			TotalPredictionCorrect += (GetNeuronFiringRateAnswer() == "Increase") ? 1 : 0;
			TotalPredictionCorrect += (GetNetFreeH2oAnswer() == "Out of Vessel") ? 1 : 0;
		}else if (UserPriorities[CompletedTreatmentCount].Equals("Isotonic Saline")) {
			TotalPredictionCorrect += (GetBloodSodiumAnswer() == "No Change") ? 1 : 0;
			TotalPredictionCorrect += (GetMatrixPressureAnswer() == "No Change") ? 1 : 0;
			TotalPredictionCorrect += (GetNeuronFiringRateAnswer() == "No Change") ? 1 : 0;
			TotalPredictionCorrect += (GetNetFreeH2oAnswer() == "Out of Vessel") ? 1 : 0;
		}
		//each treatment has 4 opportunities to get correct
		TotalPredictionAttempted += 4;

		// The float ratio is scaled and cast to int, which truncates. For example, 3 right on the
		// first press gives 3/4 → "75%". Adding 2 right on the next gives 5/8 = 62.5 → "62%".
		// Attempted is raised before the division, so the divisor is never zero. A treatment name
		// that matches no branch still costs 4 attempts with no points.
		Metric_TotalPrediction.MetricValue = ( (int)( ( (float)TotalPredictionCorrect / (float)TotalPredictionAttempted ) * 100 ) ).ToString () + "%";
		Debug.Log (string.Format ("<color=orange>TotalPredictionCorrect {0} / TotalPredictionAttempted {1} = {2}</color>", TotalPredictionCorrect, TotalPredictionAttempted, Metric_TotalPrediction.MetricValue));
	}

	/// <summary>
	/// Overwrites the four prediction fields of the shared record on every press, so the record
	/// keeps only the latest treatment's predictions.
	/// </summary>
	private void StoreUserPredictions()
	{
		BloodSodiumAnswer = GetBloodSodiumAnswer();
		Debug.Log("BloodSodiumAnswer: " + BloodSodiumAnswer);
		MatrixPressureAnswer = GetMatrixPressureAnswer();
		Debug.Log("MatrixPressureAnswer: " + MatrixPressureAnswer);
		NeuronFiringRateAnswer = GetNeuronFiringRateAnswer();
		Debug.Log("NeuronFiringRateAnswer: " + NeuronFiringRateAnswer);
		NetFreeH2oAnswer = GetNetFreeH2oAnswer();
		Debug.Log("NetFreeH2oAnswer: " + NetFreeH2oAnswer);
		//store the user's predictions for summary
		PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().BloodSodiumPrediction = BloodSodiumAnswer;
		PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().BrainMatrixPressurePrediction = MatrixPressureAnswer;
		PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().NeuronFiringRatePrediction = NeuronFiringRateAnswer;
		PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().NetFreeWaterMovementPrediction = NetFreeH2oAnswer;

		Debug.Log("TreatmentPredictionsDataPath.get<Osmosis_TreatmentPredictionsData> ().BloodSodiumPrediction: " + PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().BloodSodiumPrediction);
		Debug.Log("TreatmentPredictionsDataPath.get<Osmosis_TreatmentPredictionsData> ().BrainMatrixPressurePrediction: " + PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().BrainMatrixPressurePrediction);
		Debug.Log("TreatmentPredictionsDataPath.get<Osmosis_TreatmentPredictionsData> ().NeuronFiringRatePrediction: " + PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().NeuronFiringRatePrediction);
		Debug.Log("TreatmentPredictionsDataPath.get<Osmosis_TreatmentPredictionsData> ().NetFreeWaterMovementPrediction: " + PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().NetFreeWaterMovementPrediction);
	}	
	
	/// <summary>
	/// Logs six assessment events at MEDIUM priority, each pairing a metric's RubricID with its
	/// current MetricValue.
	/// </summary>
	private void sendRubrics()
    {
        cmManager.get().addEvent(Metric_Explanation.RubricID, cmEvent.EventClass.AssessmentData, cmEvent.EventPriority.MEDIUM, cmEvent.EventInstance.Descriptive, string.Empty, Metric_Explanation.MetricValue);
        
        cmManager.get().addEvent(Metric_Hypertonic_BloodSodium.RubricID, cmEvent.EventClass.AssessmentData, cmEvent.EventPriority.MEDIUM, cmEvent.EventInstance.Descriptive, string.Empty, Metric_Hypertonic_BloodSodium.MetricValue);
        cmManager.get().addEvent(Metric_Hypertonic_MatrixPressure.RubricID, cmEvent.EventClass.AssessmentData, cmEvent.EventPriority.MEDIUM, cmEvent.EventInstance.Descriptive, string.Empty, Metric_Hypertonic_MatrixPressure.MetricValue);
        cmManager.get().addEvent(Metric_Hypertonic_NeuronFiringRate.RubricID, cmEvent.EventClass.AssessmentData, cmEvent.EventPriority.MEDIUM, cmEvent.EventInstance.Descriptive, string.Empty, Metric_Hypertonic_NeuronFiringRate.MetricValue);
        cmManager.get().addEvent(Metric_Hypertonic_OutOfVessel.RubricID, cmEvent.EventClass.AssessmentData, cmEvent.EventPriority.MEDIUM, cmEvent.EventInstance.Descriptive, string.Empty, Metric_Hypertonic_OutOfVessel.MetricValue);
        cmManager.get().addEvent(Metric_TotalPrediction.RubricID, cmEvent.EventClass.AssessmentData, cmEvent.EventPriority.MEDIUM, cmEvent.EventInstance.Descriptive, string.Empty, Metric_TotalPrediction.MetricValue);
    }

	/// <summary>
	/// Clears locks, selections, the explanation text and the submit-shown event history, so a new
	/// prediction round starts blank. The explanation's own submit button is kept hidden.
	/// </summary>
	private void unlockWidgets()
	{
		BloodSodiumWidget.LockAnswers = false;
		MatrixPressureWidget.LockAnswers = false;
		NeuronFiringRateWidget.LockAnswers = false;
		NetFreeH2oWidget.LockAnswers = false;
		ExplanationWidget.LockAnswer = false;

		ExplanationWidget.ShowSubmitButton = false;

		BloodSodiumWidget.resetButtons ();
		MatrixPressureWidget.resetButtons ();
		NeuronFiringRateWidget.resetButtons ();
		NetFreeH2oWidget.resetButtons ();
		((cuiTextControlDynamic)ExplanationWidget.textArea).Value = string.Empty;
		MultiSubmitableWidget.ShowSubmitEvent.resetFiredEvents ();
	}

	private void GetCaseData()
	{
		//load paths from GUI Inspector
		PrioritizedTreatmentDataPath.resolve(ObjectPathResolverDel);
		// If the path does not resolve, this only logs. UserPriorities and the three priority
		// strings then stay unset.
		if (PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData> () == null) {
			Debug.LogError ("There was a problem loading the user's prioritized treatments from the case's PrioritizedTreatmentData. Make sure the data path was set correctly in the Project Editor panel.");
		} else {
			Debug.Log ("*******Getting Case Data.");
			//get the user's top priority
			UserPriorities = PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData> ().UserPriorities;
			// Assumes UserPriorities has at least three entries.
			TopPriority = PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData> ().UserPriorities [0];
			SecondPriority = PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData> ().UserPriorities [1];
			LastPriority = PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData> ().UserPriorities [2];

			// TestedTreatments is only logged here. Its count is what start uses to choose which
			// Predict event to fire.
			ArrayList testedTreatmentList = PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData> ().TestedTreatments;
			Debug.Log ("TestedTreatments.Count: " + testedTreatmentList.Count);
			if (testedTreatmentList.Count > 0) {
				for (int count = 0; count < testedTreatmentList.Count; count++) {
					Debug.Log ("TestedTreatments[" + count + "]: " + testedTreatmentList [count]);
				}
			} else {
				Debug.Log ("This is the first time through, no treatments have been tested yet.");
			}
		}
	}

	private void GetMyWidgets()
	{
		// Each name must match a widget in the layout. The as casts give null when the widget is
		// missing or of another type.
		BloodSodiumWidget = getWidgetByName("BloodSodiumQuestionAnswerWidget_v2") as CyleTia.Widgets.QuestionAnswerWidget_v2;
		MatrixPressureWidget = getWidgetByName("MatrixPressureQuestionAnswerWidget_v2") as CyleTia.Widgets.QuestionAnswerWidget_v2;
		NeuronFiringRateWidget = getWidgetByName("NeuronFiringRateQuestionAnswerWidget_v2") as CyleTia.Widgets.QuestionAnswerWidget_v2;
		NetFreeH2oWidget = getWidgetByName("NetFreeH2oQuestionAnswerWidget_v2") as CyleTia.Widgets.QuestionAnswerWidget_v2;
		ExplanationWidget = getWidgetByName("WrittenResponseWidget_v2") as CyleTia.Widgets.WrittenResponseWidget_v2;
		MultiSubmitableWidget = getWidgetByName("MultiSubmitableWidget") as CyleTia.Widgets.MultiSubmitableWidget;
	}

	private void CheckConfig()
	{
		// These checks only log errors. start continues after them whatever the result.
		if (Answer01.getWindow<cuiColorWindow> () == null) 
			Debug.LogError ("Answer01 is null. Check that its path has been set correctly in the ProjectEditor panel and make sure its type is cuiColorWindow.");
		if (Answer02.getWindow<cuiColorWindow> () == null) 
			Debug.LogError ("Answer02 is null. Check that its path has been set correctly in the ProjectEditor panel and make sure its type is cuiColorWindow.");
		if (Answer03.getWindow<cuiColorWindow> () == null) 
			Debug.LogError ("Answer03 is null. Check that its path has been set correctly in the ProjectEditor panel and make sure its type is cuiColorWindow.");
		if (Answer01RedLine.getWindow<cuiColorWindow> () == null) 
			Debug.LogError ("Answer01RedLine is null. Check that its path has been set correctly in the ProjectEditor panel and make sure its type is cuiColorWindow.");
		if (Answer02RedLine.getWindow<cuiColorWindow> () == null) 
			Debug.LogError ("Answer02RedLine is null. Check that its path has been set correctly in the ProjectEditor panel and make sure its type is cuiColorWindow.");
		if (MainQuestionTextBox.getWindow<cuiLabel> () == null) 
			Debug.LogError ("MainQuestionTextBox is null. Check that its path has been set correctly in the ProjectEditor panel and make sure its type is cuiLabel.");
		if (SecondPlaythroughText.getWindow<cuiLabel> () == null) 
			Debug.LogError ("SecondPlaythroughText is null. Check that its path has been set correctly in the ProjectEditor panel and make sure its type is cuiLabel.");
		if (ThirdPlaythroughText.getWindow<cuiLabel>() == null)
			Debug.LogError ("ThirdPlaythroughText is null. Check that its path has been set correctly in the ProjectEditor panel and make sure its type is cuiLabel.");
		if (AdministerTreatmentsButton.getWindow<cuiButton> () == null) 
			Debug.LogError ("The Administer Treatment button was null. Make sure its path is set correctly in the ProjectEditor panel.");
	}	
	
	/// <summary>
	/// Labels the three answer boxes, then fills text variables and toggles overlays by completed
	/// count. At 0 it sets userChoice. At 1 it sets TopPriority and SecondPriority, shows the first
	/// red line and swaps the main question for the second-round text. At 2 it shows both red lines
	/// and the third-round text and sets LastPriority.
	/// </summary>
	private void ShowUserPrioritizedTreatments()
	{
		((cuiTextControl)Answer01.getWindow<cuiColorWindow> ().getWindowByType<cuiLabel> ()).Text.RawValue = TopPriority;
		((cuiTextControl)Answer02.getWindow<cuiColorWindow> ().getWindowByType<cuiLabel> ()).Text.RawValue = PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData> ().UserPriorities[1];
		((cuiTextControl)Answer03.getWindow<cuiColorWindow> ().getWindowByType<cuiLabel> ()).Text.RawValue = PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData> ().UserPriorities[2];
		
		if (CompletedTreatmentCount == 0) {
			Debug.Log ("Editing the text in the body for $userChoice.");
			messageEditor = Castle.dtManager.getDTManager ().getText ("userChoice", true);
			messageEditor.RawValue = TopPriority;
		} else if (CompletedTreatmentCount == 1) {
			Debug.Log ("Editing the text in the body for $TopPriority and $SecondPriority.");
			messageEditor = Castle.dtManager.getDTManager ().getText ("TopPriority", true);
			messageEditor.RawValue = TopPriority;
			messageEditor = Castle.dtManager.getDTManager ().getText ("SecondPriority", true);
			messageEditor.RawValue = SecondPriority;
			Answer01RedLine.getWindow<cuiColorWindow> ().Show = true;
			MainQuestionTextBox.getWindow<cuiLabel> ().Show = false;
			SecondPlaythroughText.getWindow<cuiLabel> ().Show = true;
		} else if (CompletedTreatmentCount == 2) {
			Debug.Log ("Editing the text in the body for $LastPriority.");
			Answer01RedLine.getWindow<cuiColorWindow> ().Show = true;
			Answer02RedLine.getWindow<cuiColorWindow> ().Show = true;
			MainQuestionTextBox.getWindow<cuiLabel> ().Show = false;
			SecondPlaythroughText.getWindow<cuiLabel> ().Show = false;
			messageEditor = Castle.dtManager.getDTManager ().getText ("LastPriority", true);
			messageEditor.RawValue = LastPriority;
			ThirdPlaythroughText.getWindow<cuiLabel> ().Show = true;
		} else if (CompletedTreatmentCount != 0) {
			Debug.LogError ("We have an unexpected playCount value: " + CompletedTreatmentCount);
		}	
	}
	
	/// <summary>
	/// Reads the last entry of the widget's chosenAnswers and maps the option index "0", "1" or "2"
	/// to Decrease, No Change or Increase. Any other value is returned unchanged. The list needs at
	/// least one entry.
	/// </summary>
	private string GetBloodSodiumAnswer()
	{
		string myAnswer = string.Empty;
		if (BloodSodiumWidget.data == null)
			Debug.LogError ("BloodSodiumWidget.data is null.");
		myAnswer = (string)BloodSodiumWidget.data.chosenAnswers [BloodSodiumWidget.data.chosenAnswers.Count - 1];
		if (myAnswer.Equals ("0")) {
				myAnswer = "Decrease";
		}else if (myAnswer.Equals ("1")) {
			myAnswer = "No Change";
		}else if (myAnswer.Equals ("2")) {
			myAnswer = "Increase";
		}
		return myAnswer;
	}
	
	private string GetMatrixPressureAnswer()
	{
		string myAnswer = string.Empty;
		if (MatrixPressureWidget.data == null)
			Debug.LogError ("MatrixPressureWidget.data is null.");
		myAnswer = (string)MatrixPressureWidget.data.chosenAnswers [MatrixPressureWidget.data.chosenAnswers.Count - 1];
		if (myAnswer.Equals ("0")) {
			myAnswer = "Decrease";
		}else if (myAnswer.Equals ("1")) {
			myAnswer = "No Change";
		}else if (myAnswer.Equals ("2")) {
			myAnswer = "Increase";
		}
		return myAnswer;
	}
	
	private string GetNeuronFiringRateAnswer()
	{
		string myAnswer = string.Empty;
		if (NeuronFiringRateWidget.data == null)
			Debug.LogError ("NeuronFiringRateWidget.data is null.");
		myAnswer = (string)NeuronFiringRateWidget.data.chosenAnswers [NeuronFiringRateWidget.data.chosenAnswers.Count - 1];
		if (myAnswer.Equals ("0")) {
			myAnswer = "Decrease";
		}else if (myAnswer.Equals ("1")) {
			myAnswer = "No Change";
		}else if (myAnswer.Equals ("2")) {
			myAnswer = "Increase";
		}
		return myAnswer;
	}
	
	/// <summary>
	/// Same lookup as the three above, but the water-movement options map to Into Vessel, In
	/// Equilibrium and Out of Vessel.
	/// </summary>
	private string GetNetFreeH2oAnswer()
	{
		string myAnswer = string.Empty;
		if (NetFreeH2oWidget.data == null)
			Debug.LogError ("NetFreeH2oWidget.data is null.");
		myAnswer = (string)NetFreeH2oWidget.data.chosenAnswers [NetFreeH2oWidget.data.chosenAnswers.Count - 1];
		if (myAnswer.Equals ("0")) {
			myAnswer = "Into Vessel";
		}else if (myAnswer.Equals ("1")) {
			myAnswer = "In Equilibrium";
		}else if (myAnswer.Equals ("2")) {
			myAnswer = "Out of Vessel";
		}
		return myAnswer;
	}
		
	//***FUNCTIONS***//
	public override void start()
	{
		// Order matters here. GetCaseData must fill the priority strings before
		// ShowUserPrioritizedTreatments uses them, and GetMyWidgets must run before unlockWidgets
		// can touch the widgets.
		base.start();
		Debug.Log("********TreatmentPredictions start event fired. Playcount: " + CompletedTreatmentCount);

		CheckConfig ();
		GetCaseData ();
		GetMyWidgets ();
		
		//Show the user's choice of treatment on this page.
		ShowUserPrioritizedTreatments ();

		//set the button delegate
		AdministerTreatmentsButton.getWindow<cuiButton>().OnReleaseDelegate -= this.CheckAnswers;
		// Removing the handler before adding it keeps a repeated start from attaching CheckAnswers
		// twice.
		AdministerTreatmentsButton.getWindow<cuiButton>().OnReleaseDelegate += this.CheckAnswers;
		
		Osmosis_PrioritizedTreatmentsData PrioritizedTreatmentData = PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData> ();

		Debug.Log (string.Format ("data.CompletedTreatments.Count {0} > 0 && data.TestedTreatments.Count {1} >0", PrioritizedTreatmentData.CompletedTreatments.Count, PrioritizedTreatmentData.TestedTreatments.Count)) ;

		// The widgets are reset only when the last completed treatment equals the last tested one
		// and is not Hypertonic Saline. For example, completed [Isotonic] and tested [Isotonic]
		// resets them. After Hypertonic Saline, the previous answers stay in the widgets.
		if (PrioritizedTreatmentData.CompletedTreatments.Count > 0 && PrioritizedTreatmentData.TestedTreatments.Count > 0) {
			string lastCompleted = PrioritizedTreatmentData.CompletedTreatments [PrioritizedTreatmentData.CompletedTreatments.Count - 1].ToString ();
			string lastTested = PrioritizedTreatmentData.TestedTreatments [PrioritizedTreatmentData.TestedTreatments.Count - 1].ToString ();

			Debug.Log (string.Format ("lastCompleted {0} !=  lastTested {1} ", lastCompleted, lastTested));
			
			if (lastCompleted == lastTested && lastCompleted != "Hypertonic Saline") {
				unlockWidgets ();
			} else if(lastCompleted != "Hypertonic Saline") {
				Debug.Log( string.Format("Not Unlocking Predictions because lastCompleted is Hypertonic Saline " ));
			}
		
			// The 2nd and 3rd events need at least one completed treatment. The 1st event below
			// depends only on TestedTreatments being empty.
			if (PrioritizedTreatmentData.TestedTreatments.Count == 1) {
				Predict_2ndTreatment.fire(this);
			}
			if (PrioritizedTreatmentData.TestedTreatments.Count == 2) {
				Predict_3rdTreatment.fire(this);
			}
		}
		if (PrioritizedTreatmentData.TestedTreatments.Count == 0) {
			Predict_1stTreatment.fire(this);
		}

		//Until all three treatments are completed, keep the review overview blocks locked
		if (PrioritizedTreatmentData.CompletedTreatments.Count != 3) {
			// Both post-treatment blocks are set to blocked until exactly three treatments are
			// completed. A block that cannot be found is skipped. This page never unblocks them.
			BlockCondition block = getBlock("BlockCondition_Lock.PostTreatment_I");
			if (block != null) {
				block.isBlocked = true;
			}
			block = getBlock("BlockCondition_Lock.PostTreatment_II");
			if (block != null) {
				block.isBlocked = true;
			}
		}
	}
	
	public override void end()
	{
		base.end();
	}

	protected override void done()
	{
		base.done();
	}
}
