/*
 * Routes the case after a diagnosis question. When the configured submit event fires, the answer
 * selected in the radio group decides which of two unlock events this page fires. doneLoading
 * makes the subscription, and trigger_Unblock reads the group's current message at the moment of
 * firing.
 */
using UnityEngine;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;
using CyleTia.Widgets;
using CyleTia;
using System.Xml.Schema;

[XmlType ("Osmosis_Diagnosis_EvaluationPAGE")]
public class Osmosis_Diagnosis_EvaluationPAGE : CyleTia.Case.Page {
	/*
	 * Server Paths
	 */
	
	public WindowPath RadioButtonGroupPath = new WindowPath();
	public ObservableEventPathObject Trigger_OnSubmit = new ObservableEventPathObject();
	
	/// <summary>
	/// Fired from code only. XmlIgnore keeps these events out of the serialized page data, unlike
	/// the paths above.
	/// </summary>
	[XmlIgnore]
	public ObservableEvent<Osmosis_Diagnosis_EvaluationPAGE> Unlock_Anticonvulsant = new ObservableEvent<Osmosis_Diagnosis_EvaluationPAGE>();
	
	[XmlIgnore]
	public ObservableEvent<Osmosis_Diagnosis_EvaluationPAGE> Unlock_Treatment_I = new ObservableEvent<Osmosis_Diagnosis_EvaluationPAGE>();
	
	/*
	 * Constructors
	 */
	public Osmosis_Diagnosis_EvaluationPAGE() : base("Osmosis_Diagnosis_EvaluationPAGE", "Project/Case_Osmosis/Resources/Layouts//8e0ae52d_Layout.xml", "Project/Case_Osmosis/Resources/Text//8e0ae52d_MainText.xml", "Project/Case_Osmosis/Resources/Text//8e0ae52d_EtcText.xml") {
	}
	
	public Osmosis_Diagnosis_EvaluationPAGE( string name, string defaultLayout, string defaultMainText, string defaultEtcText): base( name, defaultLayout, defaultMainText, defaultEtcText) {
	}
	
	public override void init() {
		base.init ();
	}
	
	override protected void loadUI(){
		base.loadUI();
	}
	
	override protected void doneLoading() {
		base.doneLoading ();
		//Add events
		Trigger_OnSubmit.ObservedEvent.onFire += trigger_Unblock;

	}
	
	private void trigger_Unblock( ObservableEventBase e )
	{
		var chosenAnswer = RadioButtonGroupPath.getWindow<cuiRadioButtonGroup>().CurrentMessage;
		// Exact string match: only "Epilepsy" unlocks the anticonvulsant branch, and any other
		// value unlocks treatment I.
		if( chosenAnswer == "Epilepsy" ){
			Unlock_Anticonvulsant.fire( this );
		}else{
			Unlock_Treatment_I.fire( this );
		}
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
