/*
 * Links each question-answer widget to a text entry by position in two parallel lists. After each
 * submit, that widget's count of correct answers is written into its paired text. Both lists come
 * from serialized page data. doneLoading fetches the texts and subscribes to every widget's
 * OnSubmit, and handle_Submit finds the sender's index to pick its text.
 */
using UnityEngine;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;
using CyleTia.Widgets;
using System.Collections.Generic;
using CyleTia;
using System.Xml.Schema;
using System;
using System.Linq;

[XmlType ("Osmosis_DiagnosisTreatment1_PAGE")]
public class Osmosis_DiagnosisTreatment1_PAGE : CyleTia.Case.Page {
	/*
	 * Server Paths
	 */
	public List<Castle.Generics.ObjectPath> QAv2_List = new List<Castle.Generics.ObjectPath>();

	[XmlArrayItem("string", Type=typeof(string))]
	public List<string> DtTextID_List = new List<string>();

	private  List<dtTextInterface> DtText_List = new List<dtTextInterface> ();

	/*
	 * Constructors
	 */
	public Osmosis_DiagnosisTreatment1_PAGE() : base("Osmosis_DiagnosisTreatment_I_PAGE", "Project/Case_Osmosis/Resources/Layouts//d1518c92_Layout.xml", "Project/Case_Osmosis/Resources/Text//d1518c92_MainText.xml", "Project/Case_Osmosis/Resources/Text//d1518c92_EtcText.xml") {
	}
	
	public Osmosis_DiagnosisTreatment1_PAGE( string name, string defaultLayout, string defaultMainText, string defaultEtcText): base( name, defaultLayout, defaultMainText, defaultEtcText) {
	}
	
	public override void init() {
		base.init ();
		// A count mismatch is only logged; loading goes on with the lists as they are.
		if (DtTextID_List.Count != QAv2_List.Count) {
			Debug.LogError ("Error! Expected that DtTextID_List.Count == QAv2_List.Count. Each index must be related to  the other.");
		}
	}
	
	override protected void loadUI(){
		base.loadUI();
	}
	
	override protected void doneLoading() {
		base.doneLoading ();
		//try getting dtInterfaces
		for (int i = 0; i < DtTextID_List.Count; i++) {
			// Texts are added in the same order as their IDs, keeping index i tied to
			// QAv2_List[i].
			DtText_List.Add( dtManager.getDTManager().getText( DtTextID_List[i], true ) );
		}
		//Add events
		for( int index=0; index < QAv2_List.Count; index++ ) {
			QAv2_List[ index ].get<QuestionAnswerWidget_v2>().OnSubmit += handle_Submit;
		}
	}
	
	private void handle_Submit( CyleTia.Widgets.QuestionAnswerWidget_v2 sender ) {
		// Matches by object reference, so the sender must be the same widget a path points to. A
		// sender not in the list gives -1 and nothing is written. Example: the widget at index 2
		// submitting with 3 correct sets DtText_List[2] to "3".
		int match = QAv2_List.FindIndex (qa => {
			return qa.Object == sender;
		});
		if(match != -1){
			Debug.Log(DtText_List[match].RawValue);
			DtText_List[match].RawValue = sender.Controller.countCorrect().ToString();
			Debug.Log(DtText_List[match].getUID() + " handle_Submit: " + sender.Controller.countCorrect().ToString() + " " + DtText_List[match].RawValue );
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
