/*
 * Reports the result of the saline treatment the user tested most recently. On start it reads the
 * prioritized-treatment data and fires one of three answer events, which show or hide the After
 * button. It then records the treatment as completed, fills the correct-answer label and passes
 * the user's flow prediction to Osmosis_PostTreatment_Page.DoCheck. Before, During and After share
 * one click handler that shows one popup, chosen by the button and the treatment name. A coroutine
 * begun at the end of start clicks those buttons in turn every five seconds until end clears the
 * shared flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using Castle;
using CyleTia;
using CyleTia.Widgets;

[XmlType("Osmosis_PostTreatment2_Page")]
public class Osmosis_PostTreatment2_Page : CyleTia.Case.Page
{
	/// <summary>
	/// Shared by startAnim_changeNeuronRate, stopAnim_changeNeuronRate and the coroutine. It is
	/// both the guard against starting a second loop and that loop's running condition.
	/// </summary>
	private bool	anim_changeNeuronRate = false;

	public Castle.Generics.ObjectPath		PrioritizedTreatmentDataPath = new Castle.Generics.ObjectPath();

	/// <summary>
	/// getCurrentData searches these entries by treatment name and falls back to the first, so the
	/// list needs at least one entry.
	/// </summary>
	public List <Castle.Generics.ObjectPath> 	PostData = new List <Castle.Generics.ObjectPath> ();

	/// <summary>
	/// Not serialized; start attaches ShowAfter or HideAfter to these three events each time the
	/// page starts.
	/// </summary>
	[XmlIgnore]
	public Castle.Generics.ObservableEvent OnHypertonicAnswer  = new Castle.Generics.ObservableEvent();

	[XmlIgnore]
	public Castle.Generics.ObservableEvent OnHypotonicAnswer  = new Castle.Generics.ObservableEvent();

	[XmlIgnore]
	public Castle.Generics.ObservableEvent OnIsotonicAnswer  = new Castle.Generics.ObservableEvent();

	/// <summary>
	/// CorrectAnswerLabel shows the expected answer, while FlowLabel and its Check and X windows
	/// are handed to DoCheck together.
	/// </summary>
	public Castle.Generics.WindowPath	CorrectAnswerLabel = new Castle.Generics.WindowPath ();
	public Castle.Generics.WindowPath 	FlowLabel = new Castle.Generics.WindowPath ();
	public Castle.Generics.WindowPath 	FlowLabel_X = new Castle.Generics.WindowPath ();
	public Castle.Generics.WindowPath 	FlowLabel_Check = new Castle.Generics.WindowPath ();
	
	public Castle.Generics.WindowPath	BeforeButton	= new Castle.Generics.WindowPath();
	public Castle.Generics.WindowPath	DuringButton	= new Castle.Generics.WindowPath();
	public Castle.Generics.WindowPath	AfterButton		= new Castle.Generics.WindowPath();
	public Castle.Generics.ObjectPath		popUp_Before	= new Castle.Generics.ObjectPath();	
	public Castle.Generics.ObjectPath		popUp_During	= new Castle.Generics.ObjectPath();	
	public Castle.Generics.ObjectPath		popUp_After		= new Castle.Generics.ObjectPath();	
	public Castle.Generics.ObjectPath		popUp_HypoDuring= new Castle.Generics.ObjectPath();	
	
	/// <summary>
	/// Set in start to the name of the last tested treatment.
	/// </summary>
	public Castle.dtTextAlias			Results2CorrectAnswer	= new Castle.dtTextAlias("Results2CorrectAnswer");

	public Osmosis_PostTreatment2_Page() : base ("Osmosis_PostTreatment2_Page", @"Project/Case_Osmosis/Resources/Layouts//b6887059_Layout.xml", @"Project/Case_Osmosis/Resources/Text//b6887059_MainText.xml", @"Project/Case_Osmosis/Resources/Text//b6887059_EtcText.xml")
	{
	}

	public Osmosis_PostTreatment2_Page(string name, string defaultLayout, string defaultMainText, string defaultEtcText) : base (name, defaultLayout, defaultMainText, defaultEtcText)
	{
	}

	public override void init()
	{
		base.init ();
	}

	protected override void loadUI()
	{
		base.loadUI ();
	}

	protected override void doneLoading ()
	{
		base.doneLoading ();

		// All three buttons share onButtonClick, which tells them apart by comparing the sender
		// with each path's window.
		BeforeButton.getWindow<Castle.cuiButton>().onClickDelegate += onButtonClick;
		DuringButton.getWindow<Castle.cuiButton>().onClickDelegate += onButtonClick;
		AfterButton.getWindow<Castle.cuiButton>().onClickDelegate += onButtonClick;
	}

	public override void start()
	{
		base.start ();

		// Each handler is removed before it is added, so a page started more than once keeps a
		// single subscription, provided the event's -= removes a matching handler.
		OnHypertonicAnswer -= ShowAfter;
		OnHypertonicAnswer += ShowAfter;

		OnHypotonicAnswer -= HideAfter;
		OnHypotonicAnswer += HideAfter;

		OnIsotonicAnswer -= HideAfter;
		OnIsotonicAnswer += HideAfter;

		Osmosis_TreatmentData TreatmentData = getCurrentData();

		Results2CorrectAnswer.RawValue =  getCurrentTreatmentName();
		
		// When the data path resolves to nothing, the page logs an error, still starts the
		// animation and skips the answer and label steps.
		if (PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>() == null) 
		{
			Debug.LogError ("There was a problem loading the user's prioritized treatments from the case's PrioritizedTreatmentData. Make sure the data path was set correctly in the Project Editor panel.");
			startAnim_changeNeuronRate();
			return;
		}



		Osmosis_PrioritizedTreatmentsData PrioritizedTreatments = PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>();
		
		// The last entry of TestedTreatments is the treatment being reported. For example,
		// "Hypertonic Saline" fires ShowAfter, while hypotonic or isotonic fires HideAfter. Any
		// other name fires nothing, so the After button keeps its current visibility.
		if(PrioritizedTreatments.TestedTreatments[PrioritizedTreatments.TestedTreatments.Count-1].ToString() == "Hypertonic Saline")
		{
			Debug.Log ("Hypertonic");
			OnHypertonicAnswer.fire();
		}
		else if(PrioritizedTreatments.TestedTreatments[PrioritizedTreatments.TestedTreatments.Count-1].ToString() == "Hypotonic Saline")
		{
			Debug.Log ("Hypotonic");
			OnHypotonicAnswer.fire();
		}
		else if(PrioritizedTreatments.TestedTreatments[PrioritizedTreatments.TestedTreatments.Count-1].ToString() == "Isotonic Saline")
		{
			Debug.Log ("Isotonic");
			OnIsotonicAnswer.fire();
		}

		// The Contains check keeps CompletedTreatments free of duplicates when the same treatment
		// is reported again.
		if(!PrioritizedTreatments.CompletedTreatments.Contains(PrioritizedTreatments.TestedTreatments[PrioritizedTreatments.TestedTreatments.Count-1]))
		{
			PrioritizedTreatments.CompletedTreatments.Add(PrioritizedTreatments.TestedTreatments[PrioritizedTreatments.TestedTreatments.Count-1]);
		}

		if (CorrectAnswerLabel.getWindow<cuiLabel>() == null) 
		{
			Debug.LogError ("CorrectAnswerLabel is null. Check the path in the ProjectEditor panel.");
		} 
		else 
		{
			Debug.Log ("FlowPrediction: " + PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().NetFreeWaterMovementPrediction);
			// The label shows the expected net free-water movement from the treatment entry
			// matched by getCurrentData.
			CorrectAnswerLabel.getWindow<cuiLabel>().Text.RawValue = TreatmentData.CorrectNetFreeWaterMovementAnswer;
		}

		if (FlowLabel.getWindow<cuiLabel> () == null) 
		{
			Debug.LogError ("FlowLabel is null. Check the path in the ProjectEditor panel.");
		} 
		else 
		{
			Debug.Log ("FlowPrediction: " + PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().NetFreeWaterMovementPrediction);
			// Receives the user's prediction, the correct answer, the label and the check and X
			// windows.
			Osmosis_PostTreatment_Page.DoCheck(PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().NetFreeWaterMovementPrediction,
			                                  TreatmentData.CorrectNetFreeWaterMovementAnswer,
			                                   FlowLabel.getWindow<cuiLabel>(),
			                                   FlowLabel_Check.Window,
			                                   FlowLabel_X.Window);
		}

		startAnim_changeNeuronRate();
	}

	public override void end()
	{
		base.end ();
		
		// This only clears the flag. A coroutine paused in a five-second wait exits when it
		// resumes and checks the flag.
		stopAnim_changeNeuronRate ();
	}

	protected override void done()
	{
		base.done ();
	}

	/// <summary>
	/// Linear search by Treatment. With entries for hypertonic and isotonic and a current name of
	/// "Isotonic Saline", the second entry is returned. An empty name or any unmatched name returns
	/// PostData[0].
	/// </summary>
	protected Osmosis_TreatmentData getCurrentData()
	{
		string currentTreatment = getCurrentTreatmentName ();

		for (int i = 0; i < PostData.Count; i++) 
		{
			Osmosis_TreatmentData postData = PostData [i].get<Osmosis_TreatmentData> ();
			if(postData.Treatment == currentTreatment){return postData;}
		}
		return PostData [0].get<Osmosis_TreatmentData>();
	}

	/// <summary>
	/// The name is the ToString of the last tested treatment, or an empty string when nothing has
	/// been tested yet.
	/// </summary>
	protected string getCurrentTreatmentName()
	{
		Osmosis_PrioritizedTreatmentsData PrioritizedTreatments = PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>();
		if(PrioritizedTreatments.TestedTreatments.Count>0)
		return PrioritizedTreatments.TestedTreatments[PrioritizedTreatments.TestedTreatments.Count-1].ToString();
		return string.Empty;
	}

	private void startAnim_changeNeuronRate()
	{
		// Skips starting when the flag is already set, so a repeated start call does not add a
		// loop.
		if(!anim_changeNeuronRate)	
		{
			anim_changeNeuronRate = true;

			Castle.Utilities.CoroutineManager.get().startCoroutine (coroutineAnim_changeNeuronRate, null);
		}

	}
	
	private void stopAnim_changeNeuronRate()
	{
		anim_changeNeuronRate = false;
	}
	
	/// <summary>
	/// One cycle clicks Before, waits 5 s, clicks During, waits 5 s, clicks After only for
	/// hypertonic saline, then waits 5 s, for 15 s in all. The flag is checked after each step so
	/// the loop stops within one step of being cleared.
	/// </summary>
	private IEnumerator coroutineAnim_changeNeuronRate(Castle.Utilities.CoroutineAgentInterface sender, object param = null)
	{
		while(anim_changeNeuronRate)
		{

			if(!anim_changeNeuronRate)	break;	

			BeforeButton.getWindow<cuiRadioButton>().click(true);

			yield return new WaitForSeconds(5.0f);		if(!anim_changeNeuronRate)	break;

			DuringButton.getWindow<cuiRadioButton>().click(true); if(!anim_changeNeuronRate)	break;
		
			yield return new WaitForSeconds(5.0f);		if(!anim_changeNeuronRate)	break;

			// The trailing flag check is a separate statement and runs whatever the treatment
			// name.
			if(getCurrentTreatmentName() == "Hypertonic Saline") AfterButton.getWindow<cuiRadioButton>().click(true); if(!anim_changeNeuronRate)	break;

			yield return new WaitForSeconds(5.0f);		if(!anim_changeNeuronRate)	break;
		
		}
	}


	
	/// <summary>
	/// Exactly one popup is shown per recognised case. For During, hypertonic and isotonic both use
	/// popUp_During and hypotonic uses popUp_HypoDuring. Any other name changes nothing.
	/// </summary>
	void onButtonClick(Castle.cuiButton sender)
	{
		if(sender == BeforeButton.Window)
		{
			popUp_Before.get<CyleTia.Widgets.iPopupWidget>().Show();
			popUp_During.get<CyleTia.Widgets.iPopupWidget>().Hide();
			popUp_HypoDuring.get<CyleTia.Widgets.iPopupWidget>().Hide();
			popUp_After.get<CyleTia.Widgets.iPopupWidget>().Hide();
		}
		else if(sender == DuringButton.Window)
		{
			if(getCurrentTreatmentName() == "Hypertonic Saline")
			{
				popUp_Before.get<CyleTia.Widgets.iPopupWidget>().Hide();
				popUp_During.get<CyleTia.Widgets.iPopupWidget>().Show();
				popUp_HypoDuring.get<CyleTia.Widgets.iPopupWidget>().Hide();
				popUp_After.get<CyleTia.Widgets.iPopupWidget>().Hide();
			}
			else if(getCurrentTreatmentName() == "Hypotonic Saline")
			{
				popUp_Before.get<CyleTia.Widgets.iPopupWidget>().Hide();
				popUp_During.get<CyleTia.Widgets.iPopupWidget>().Hide();
				popUp_HypoDuring.get<CyleTia.Widgets.iPopupWidget>().Show();
				popUp_After.get<CyleTia.Widgets.iPopupWidget>().Hide();
			}
			else if(getCurrentTreatmentName() == "Isotonic Saline")
			{
				popUp_Before.get<CyleTia.Widgets.iPopupWidget>().Hide();
				popUp_During.get<CyleTia.Widgets.iPopupWidget>().Show();
				popUp_HypoDuring.get<CyleTia.Widgets.iPopupWidget>().Hide();
				popUp_After.get<CyleTia.Widgets.iPopupWidget>().Hide();
			}
		}
		else if(sender == AfterButton.Window)
		{
			popUp_Before.get<CyleTia.Widgets.iPopupWidget>().Hide();
			popUp_During.get<CyleTia.Widgets.iPopupWidget>().Hide();
			popUp_HypoDuring.get<CyleTia.Widgets.iPopupWidget>().Hide();
			popUp_After.get<CyleTia.Widgets.iPopupWidget>().Show();
		}
	}
	/// <summary>
	/// Hides the After button, which the hypotonic and isotonic answers use. If the path resolves
	/// to no window, it only logs.
	/// </summary>
	private void HideAfter()
	{
		if(AfterButton.Window != null)
			AfterButton.Window.Show = false;
		else
		{
			Debug.Log("AfterButton path not set up correctly.");
		}
	}
	/// <summary>
	/// Shows the After button for the hypertonic answer, or logs when the path resolves to no
	/// window.
	/// </summary>
	private void ShowAfter()
	{
		if(AfterButton.Window != null)
			AfterButton.Window.Show = true;
		else
		{
			Debug.Log("AfterButton path not set up correctly.");
		}
	}
}
