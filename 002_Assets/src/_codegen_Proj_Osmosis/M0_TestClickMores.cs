/*
 * On its first start this page fetches the ClickMoreWidget through ClickMoreWidget_Path, adds a
 * new event path entry to that widget's first stage, and writes both the widget and that stage to
 * XML files. The files go in a DebugGameSaves folder one level above Application.dataPath. Every
 * other lifecycle override only calls the base Page.
 */
using System.Xml.Serialization;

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
	[XmlType("M0_TestClickMores")]
public class M0_TestClickMores : Page
{
	public ObjectPath ClickMoreWidget_Path = new ObjectPath();
	private ClickMoreWidget clickMore;
	public M0_TestClickMores() : 
			base("M0_TestClickMores", 
			     "Project/Guide_Osmosis/Resources/Layouts//b1d14b44_Layout.xml", 
			     "Project/Guide_Osmosis/Resources/Text//b1d14b44_MainText.xml", 
			     "Project/Guide_Osmosis/Resources/Text//b1d14b44_EtcText.xml")
	{
	}
	
	public M0_TestClickMores(string name, 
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
	}
	public override void start()
	{
		base.start();
		// The null check means the change and the file writes happen only once per page instance.
		// Later calls to start find clickMore already set and skip this block.
		if (clickMore == null)
		{
			clickMore = ClickMoreWidget_Path.get<ClickMoreWidget>();
			// Stages[0] needs the widget to have at least one stage.
			ClickMoreStage stage = clickMore.Stages[0];
			stage.ShowButtonEventPaths.Add(new ObservableEventPathObject("some stupid path"));
			// "../" puts the output folder next to the data folder, not inside it.
			cauSerializer.serializeToFile<ClickMoreWidget>(clickMore, UnityPaths.Join(Application.dataPath, "../DebugGameSaves/ClickMore.xml"), null, true, true);
			cauSerializer.serializeToFile<ClickMoreStage>(stage, UnityPaths.Join(Application.dataPath, "../DebugGameSaves/ClickMoreStage.xml"), null, true, true);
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
