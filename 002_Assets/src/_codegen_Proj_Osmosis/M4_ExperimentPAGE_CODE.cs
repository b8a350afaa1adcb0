/*
 * Runs an assessment page with two question-answer widgets, a submit button and a reset button,
 * and grades the pair of answers. doneLoading wires the widget and button handlers. Every handler
 * changes the PrivateData flags first and then calls applyPrivateData, which pushes those flags
 * onto button visibility and widget answer locks. Submit starts the grade coroutine, which counts
 * the attempt, fires one of four outcome events and, only when both answers are right, fires
 * OnSolved_Correct and logs the attempt count. After a wrong submission the reset button appears
 * after a delay, and pressing it clears the answers for another attempt.
 */
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;
using Castle;
using Castle.cui;
using static Castle.Defines;
using Castle.Generics;
using Castle.Internet;
using Castle.Serialization;
using Castle.Utilities;
using CyleTia;
using CyleTia.Activities;
using CyleTia.Activities.SerialData;
using CyleTia.Guide;
using CyleTia.Sim;
using CyleTia.ProjectEditor;
using CyleTia.Widgets;
using CyleTia.Widgets.SerialData;
using CyleTia.WindowMessaging;
using UnityEngine;

using Castle.ProjectCreator;

	[XmlType("M4_ExperimentPAGE")]
public class M4_ExperimentPAGE : CyleTia.Guide.Page
{
	/// <summary>
	/// Fired with this page once, at the end of a submission in which both sides match their
	/// correct answers.
	/// </summary>
	[XmlIgnore]
	public ObservableEvent<M4_ExperimentPAGE> OnSolved_Correct = new ObservableEvent<M4_ExperimentPAGE>();
	
	public ObjectPath LeftSide_QAv2 = new ObjectPath();
	public ObjectPath RightSide_QAv2 = new ObjectPath();
	/// <summary>
	/// Four popup paths, one for each left/right outcome; the code shown only stores them, and the
	/// outcomes are signalled through the four events declared below.
	/// </summary>
	public ObjectPath Submitted0_0_PopupV2 = new ObjectPath();
	public ObjectPath Submitted30_0_PopupV2 = new ObjectPath();
	public ObjectPath Submitted0_30_PopupV2 = new ObjectPath();
	public ObjectPath Submitted30_30_PopupV2 = new ObjectPath();
	
	public WindowPath SubmitButton = new WindowPath();
	public WindowPath ResetButton = new WindowPath();
	/// <summary>
	/// Assessment record whose MetricValue is overwritten with the attempt count on every
	/// submission; its RubricID tags the event logged on a correct submission.
	/// </summary>
	public AssessmentData Data = new AssessmentData();
	/// <summary>
	/// Seconds between a wrong submission and the reset button appearing.
	/// </summary>
	public float DelayResetButton_Sec = 2;
	/// <summary>
	/// Serializable page state; applyPrivateData is what makes these flags visible, so changing one
	/// without calling it leaves the UI out of date.
	/// </summary>
	public M4_ExperimentPAGE_SerialData PrivateData = new M4_ExperimentPAGE_SerialData();
	
	[XmlIgnore]
	public ObservableEvent On30_0 = new ObservableEvent();
	[XmlIgnore]
	public ObservableEvent On0_0 = new ObservableEvent();
	[XmlIgnore]
	public ObservableEvent On0_30 = new ObservableEvent();
	[XmlIgnore]
	public ObservableEvent On30_30 = new ObservableEvent();
	
	public M4_ExperimentPAGE() : 
			base("M4_ExperimentPAGE", 
			     "Project/Guide_Osmosis/Resources/Layouts//0cf6e0d7_Layout.xml", 
			     "Project/Guide_Osmosis/Resources/Text//0cf6e0d7_MainText.xml", 
			     "Project/Guide_Osmosis/Resources/Text//0cf6e0d7_EtcText.xml")
	{
	}
	
	public M4_ExperimentPAGE(string name, 
			string defaultLayout, 
			string defaultMainText, 
			string defaultEtcText) : 
			base(name,
			     defaultLayout,
			     defaultMainText, 
			     defaultEtcText)
	{
	}
	
	public override void init()
	{
		base.init();
	}
	
	protected override void loadUI()
	{
		base.loadUI();
	}
	
	protected override void doneLoading()
	{
		base.doneLoading();
		// The same handler serves both widgets, so answering either side re-checks both.
		LeftSide_QAv2.get<QuestionAnswerWidget_v2>().OnAnswered += handle_OnAnswered;
		RightSide_QAv2.get<QuestionAnswerWidget_v2>().OnAnswered += handle_OnAnswered;
		
		SubmitButton.getWindow<cuiButton>().onReleaseDelegate += handle_Submit;
		ResetButton.getWindow<cuiButton>().onReleaseDelegate += handle_Reset;
	
		// Makes the UI match the stored flags straight away, because no handler has fired yet.
		applyPrivateData();
	}
	
	void handle_OnAnswered(CyleTia.Widgets.QuestionAnswerWidget_v2 w, int buttonNumber, List<bool> buttonStates)
	{
			// Submit becomes visible only when both sides are answered, and is hidden again as
			// soon as either side is not.
			PrivateData.ShowSubmitButton =
				LeftSide_QAv2.get<QuestionAnswerWidget_v2>().data.Answered()
				&&
				RightSide_QAv2.get<QuestionAnswerWidget_v2>().data.Answered();
				
			applyPrivateData();
	}
	
	void handle_Reset(cuiButton sender)
	{
		// Answers are unlocked and the reset button hidden before every non-null button on both
		// widgets is released, leaving both sides unanswered for the next try.
		PrivateData.LockAnswers = false;
		PrivateData.ShowResetButton = false;
		applyPrivateData();
		for(int i = 0; i < LeftSide_QAv2.get<QuestionAnswerWidget_v2>().buttons.Count; i++)
		{
			if (LeftSide_QAv2.get<QuestionAnswerWidget_v2>().buttons[i] != null)
				LeftSide_QAv2.get<QuestionAnswerWidget_v2>().buttons[i].release(false);
		}
		
		for(int i = 0; i < RightSide_QAv2.get<QuestionAnswerWidget_v2>().buttons.Count; i++)
		{
			if (RightSide_QAv2.get<QuestionAnswerWidget_v2>().buttons[i] != null)
				RightSide_QAv2.get<QuestionAnswerWidget_v2>().buttons[i].release(false);
		}
	}
	
	void handle_Submit(cuiButton sender)
	{
	
		// Grading runs as a coroutine so that a wrong answer can wait out DelayResetButton_Sec
		// without blocking.
		CoroutineManager.get().startCoroutine(grade, null);
	}
	
	IEnumerator grade(CoroutineAgentInterface sender, object param = null)
	{
		//hide the submit button
		PrivateData.ShowSubmitButton = false;
		//lock the answers
		PrivateData.LockAnswers = true;
		
		//Update the number of attempts
		PrivateData.NumberOfAttempts++;
		
		// Add to the Assessment 
		Data.MetricValue = PrivateData.NumberOfAttempts.ToString();
		
		//check the results
		bool left_correct = LeftSide_QAv2.get<QuestionAnswerWidget_v2>().data.correctAnswer == 
							LeftSide_QAv2.get<QuestionAnswerWidget_v2>().data.chosenAnswer;
		bool right_correct = RightSide_QAv2.get<QuestionAnswerWidget_v2>().data.correctAnswer == 
							RightSide_QAv2.get<QuestionAnswerWidget_v2>().data.chosenAnswer;
			
		// Maps the outcome to one event: left right only gives On30_30, right right only gives
		// On0_0, both wrong gives On0_30, and both right gives On30_0.
		if(left_correct && !right_correct)
			On30_30.fire();
		else if(!left_correct && right_correct)
			On0_0.fire();
		else if(!left_correct && !right_correct)
			On0_30.fire();
		else
			On30_0.fire();
			
		//if correct, display the explanation (popup).
		if(left_correct && right_correct)
		{
			applyPrivateData();
		
			OnSolved_Correct.fire(this);
			// Only a fully correct submission is logged, carrying the attempt count, so a
			// first-try success logs "1".
			Castle.cmManager.get().addEvent(Data.RubricID, 
				cmEvent.EventClass.Knowledge_X10_Data, cmEvent.EventPriority.Normal,
				cmEvent.EventInstance.NumberOfAttempts_Custom6, 
				string.Empty, 
				Data.MetricValue);
		}
		else
		{
			//show the reset button
			applyPrivateData();
			// Answers stay locked and both buttons stay hidden for this delay; only then can the
			// learner reset.
			yield return new WaitForSeconds(DelayResetButton_Sec);
			PrivateData.ShowResetButton = true;
			applyPrivateData();
		}
	}
	
	void applyPrivateData()
	{
		ResetButton.Window.Show = PrivateData.ShowResetButton;
		SubmitButton.Window.Show = PrivateData.ShowSubmitButton;
		LeftSide_QAv2.get<QuestionAnswerWidget_v2>().LockAnswers = PrivateData.LockAnswers;
		RightSide_QAv2.get<QuestionAnswerWidget_v2>().LockAnswers = PrivateData.LockAnswers;
		
	}
	
	public override void start()
	{
		base.start();
	}
	
	public override void end()
	{
		base.end();
	}
	
	protected override void done()
	{
		base.done();
	}	
	/// <summary>
	/// Plain flag holder; all four values start false or zero, so on first load both buttons are
	/// hidden and answers are unlocked.
	/// </summary>
	public  class M4_ExperimentPAGE_SerialData
	{
		public bool ShowSubmitButton;
		public bool ShowResetButton;
		public bool LockAnswers;
		public int NumberOfAttempts;
	}
		
}
