/*
 * Turns a drag-and-drop ranking of three saline treatments into a stored priority order, a page
 * order and a scored event. Each answer window is snapped into a slot whose name carries its rank
 * as the digit after the first '0'. One press of the confirm button runs three handlers in turn.
 * They fill MyUserPriorities, copy it into shared Osmosis_PrioritizedTreatmentsData, move matching
 * page-order messages in the first block, and send the top-ranked treatment to the rubric. The
 * later two handlers depend on the array the first one fills.
 */
using UnityEngine;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;
using CyleTia.Widgets;
using CyleTia;
using System.Xml.Schema;
using System;

[XmlType ("Osmosis_DiagnosisTreatment2Page")]
public class Osmosis_DiagnosisTreatment2Page : CyleTia.Case.Page {
	/*
	 * Server Paths
	 */

	public WindowPath ConfirmAnswersButton = new WindowPath();
	public WindowPath IsotonicAnswer = new WindowPath();
	public WindowPath HypertonicAnswer = new WindowPath();
	public WindowPath HypotonicAnswer = new WindowPath();

	/// <summary>
	/// RubricID comes from this data. MetricValue is overwritten with the first-ranked treatment on
	/// every confirm.
	/// </summary>
	[Castle.Serialization.Attribute("EditorHelpText", "RubricID to send the highest ranked treatment", null)]  
	public AssessmentData RubricData = new AssessmentData("DiagnosisTreatmentRank.MostEffect");

	public Castle.Generics.ObjectPath PrioritizedTreatmentDataPath = new Castle.Generics.ObjectPath();

	/// <summary>
	/// Index 0 holds the first-ranked treatment. The array is kept across presses, so a slot not
	/// written on a press keeps its earlier value.
	/// </summary>
	string[] MyUserPriorities = new string[3];
	
	/*
	 * Constructors
	 */
	public Osmosis_DiagnosisTreatment2Page() : base("Osmosis_DiagnosisTreatment2Page", "Project/Case_Osmosis/Resources/Layouts//435474dd_Layout.xml", "Project/Case_Osmosis/Resources/Text//435474dd_MainText.xml", "Project/Case_Osmosis/Resources/Text//435474dd_EtcText.xml") {
	}
	
	public Osmosis_DiagnosisTreatment2Page( string name, string defaultLayout, string defaultMainText, string defaultEtcText): base( name, defaultLayout, defaultMainText, defaultEtcText) {
	}
	
	public override void init() {
		base.init ();
	}
	
	override protected void loadUI(){
		base.loadUI();
	}
	
	override protected void doneLoading() {
		base.doneLoading ();
		if (ConfirmAnswersButton.getWindow<cuiButton>() == null) {
			Debug.LogError ("ConfirmAnswersButton is null. Check that its path is correctly assigned in the projectEditor panel.");
		} else {
			// Added in this order because SetTrackOrder and SendTrackOrder read the names
			// StoreUserPriorities writes.
			ConfirmAnswersButton.getWindow<cuiButton>().onReleaseDelegate += StoreUserPriorities;
			ConfirmAnswersButton.getWindow<cuiButton>().onReleaseDelegate += SetTrackOrder;
			ConfirmAnswersButton.getWindow<cuiButton>().onReleaseDelegate += SendTrackOrder;
		}
	}

	private void StoreUserPriorities (cuiButton sender) {
		Debug.Log ("StoreUserPriorities was triggered.");
		if (MyUserPriorities == null) {
			Debug.LogError ("UserPriorities was not instantiated correctly.");
		}
		if (IsotonicAnswer.getWindow<cuiSnappableDraggableWindow>() == null) {
			Debug.LogError ("IsotonicAnswer is null. Make sure the path is set correctly in the ProjectEditor panel.");
		} else {
			string isotonicParent = IsotonicAnswer.getWindow<cuiSnappableDraggableWindow>().SnappedTo.Name;
			// Takes the one character after the first '0' in the slot's name: a slot named
			// "Slot02" gives "2", so index 1. The digit must be 1 to 3 to fall inside the
			// three-item array.
			string trimmedIsotonic = isotonicParent.Substring (isotonicParent.IndexOf ("0") + 1, 1);
			Debug.Log ("IsotonicAnswer priority: " + trimmedIsotonic);
			int index = int.Parse (trimmedIsotonic) - 1;
			Debug.Log ("Converted priority: " + index);
			MyUserPriorities[(index)] = "Isotonic Saline" ;
		}

		if (HypertonicAnswer.getWindow<cuiSnappableDraggableWindow>() == null) {
			Debug.LogError ("HypertonicAnswer is null. Make sure the path is set correctly in the ProjectEditor panel.");
		} else {
			string hypertonicParent = HypertonicAnswer.getWindow<cuiSnappableDraggableWindow>().SnappedTo.Name;
			string trimmedHypertonic = hypertonicParent.Substring (hypertonicParent.IndexOf ("0") + 1, 1);
			Debug.Log ("HypertonicAnswer priority: " + trimmedHypertonic);
			int index = int.Parse (trimmedHypertonic) - 1;
			MyUserPriorities[(index)] = "Hypertonic Saline" ;
		}
		if (HypotonicAnswer.getWindow<cuiSnappableDraggableWindow>() == null) {
			Debug.LogError ("HypotonicAnswer is null. Make sure the path is set correctly in the ProjectEditor panel.");
		} else {
			string hypotonicParent = HypotonicAnswer.getWindow<cuiSnappableDraggableWindow>().SnappedTo.Name;
			string trimmedHypotonic = hypotonicParent.Substring (hypotonicParent.IndexOf ("0") + 1, 1);
			Debug.Log ("HypotonicAnswer priority: " + trimmedHypotonic);
			int index = int.Parse (trimmedHypotonic) - 1;
			MyUserPriorities[(index)] = "Hypotonic Saline" ;
		}

		for (int i = 0; i < MyUserPriorities.Length; i++) 
		{
			Debug.Log("UserPriorities [" + i + "]: " + MyUserPriorities[i] );
			// Copies into the shared data object by position, so its UserPriorities array must
			// hold at least three entries.
			PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().UserPriorities[i] = MyUserPriorities[i];
		}
		Debug.Log ("********Testing data storage.");
		for (int i = 0; i < PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().UserPriorities.Length ; i++) 
		{
			Debug.Log ("Priority #" + i + ": " + PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().UserPriorities[i]);
		}
	}

	private void SetTrackOrder(cuiButton sender)
	{
		int Counter = 0;
		while (Counter < MyUserPriorities.Length)
		{

            // Treatment names must match message names exactly. The message for the first-ranked
            // treatment gets MoveToIndex 1, the second 2 and the third 3.
            PageOrderMessage message = Block[0].Message.Find((x) => { return x.Name == MyUserPriorities[Counter]; }) as PageOrderMessage;
            message.MoveToIndex = 1 + Counter;
            Debug.Log(string.Format("Set message [{0}] to index [{1}]", message.Name, message.MoveToIndex));

			Counter ++;
        }
	}
	
	private void SendTrackOrder (cuiButton sender) {
		// Only the top-ranked treatment is reported, for example "Hypertonic Saline" if that
		// answer sat in the first slot.
		RubricData.MetricValue = MyUserPriorities[0];
		Castle.cmManager.get ().addEvent (RubricData.RubricID, cmEvent.EventClass.ACTION, cmEvent.EventPriority.NORMAL, cmEvent.EventInstance.ANSWER_CHOSEN, string.Empty, RubricData.MetricValue);
	}

	override public void start() {
		base.start();
	}
	
	override public void end() {
		base.end();
	}
	
	override protected void done() {
		base.done();
	}
}
