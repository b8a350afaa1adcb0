/*
 * When a listed question-answer widget reports a correct answer, this page hides that widget's
 * explanations. A main-thread timer shows them again after DelayExplanationTimer_Sec seconds.
 * doneLoading attaches hideExplanation to every widget in QAWidgetv2. hideExplanation and
 * showExplanation share the temp and timer fields.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

using DG.Tweening;
using Castle;
using static Castle.Defines;
using Castle.Generics;
using Castle.Internet;
using Castle.Serialization;
using Castle.Utilities;
using CyleTia;
using CyleTia.Sim;
using CyleTia.ProjectEditor;
using CyleTia.Widgets;
using CyleTia.Widgets.SerialData;
using CyleTia.WindowMessaging;
using UnityEngine;

using Castle.ProjectCreator;
using WIDGET_QASSIGMENTS = CyleTia.Widgets.QuestionAnswerWidget_v2;

	[XmlType("M12_RedBloodCellsPAGE")]
public class M12_RedBloodCellsPAGE : CyleTia.Guide.Page
{
	public List<ObjectPath> QAWidgetv2 = new List<ObjectPath>();
	/// <summary>
	/// This is the delay in seconds that is passed to each timer. The default is 3.
	/// </summary>
	public float DelayExplanationTimer_Sec = 3;

	SimpleMainThreadTimer timer;
	/// <summary>
	/// This holds the widget that answered most recently. showExplanation reads it when its timer
	/// ends, so a timer acts on whichever widget was answered last.
	/// </summary>
	WIDGET_QASSIGMENTS temp;
	public M12_RedBloodCellsPAGE() : 
			base("M12_RedBloodCellsPAGE", 
			     "Project/Guide_Osmosis/Resources/Layouts//66dd0e76_Layout.xml", 
			     "Project/Guide_Osmosis/Resources/Text//66dd0e76_MainText.xml", 
			     "Project/Guide_Osmosis/Resources/Text//66dd0e76_EtcText.xml")
	{
	}
	
	public M12_RedBloodCellsPAGE(string name, 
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
		// Every path must resolve to a WIDGET_QASSIGMENTS, because hideExplanation casts its
		// sender to that type.
		for(int i = 0; i < QAWidgetv2.Count; i++)
		{
			QAWidgetv2[i].get<WIDGET_QASSIGMENTS>().OnCorrect += hideExplanation;
		}
	}
	
	void hideExplanation(CyleTia.Widget w)
	{
		temp = (WIDGET_QASSIGMENTS)w;
		temp.ShowExplanations = false;
		
		// Each correct answer creates a new timer and replaces the field's reference.
		timer = new SimpleMainThreadTimer(DelayExplanationTimer_Sec, showExplanation);
		timer.start();
	}
	
	void showExplanation()
	{
		temp.ShowExplanations = true;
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
}
