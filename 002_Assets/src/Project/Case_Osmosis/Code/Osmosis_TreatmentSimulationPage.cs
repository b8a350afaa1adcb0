/*
 * Declares a case page that loads its own fixed layout and text resources and adds no behavior:
 * each lifecycle override forwards to the base Page, and doneLoading also writes a debug line.
 */
using UnityEngine;

using System.Xml.Serialization;

using Castle;
using Castle.Layout;
using Castle.Generics;
using Castle.Serialization;

using CyleTia;
using CyleTia.Case;
using CyleTia.UtilityTypes;

using UI = Castle.UI;
using Win = Castle.UI.Window;
using Networking = Castle.Networking;

using _INPUT = Castle.INPUT;
using _GESTURE = Castle.GESTURE;
using _IS_OF_TYPE = Castle.IS_OF_TYPE;

[XmlTypeAttribute("Osmosis_TreatmentSimulationPage")]
public class Osmosis_TreatmentSimulationPage : CyleTia.Case.Page
{
	//*** CONSTRUCTORS ***//
	public Osmosis_TreatmentSimulationPage( ) : base("Osmosis_TreatmentSimulationPage",
	                                                 "Project/Case_Osmosis/Resources/Layouts//151dd278_Layout.xml",
	                                                 "Project/Case_Osmosis/Resources/Text//151dd278_MainText.xml",
	                                                 "Project/Case_Osmosis/Resources/Text//151dd278_EtcText.xml"
	                                                 )
	{
	}

	/// <summary>
	/// Lets a caller supply its own page name and resources in place of the fixed paths used by the
	/// parameterless constructor.
	/// </summary>
	public Osmosis_TreatmentSimulationPage( string name, string defaultLayout, string defaultMainText, string defaultEtcText ) : base(name, defaultLayout, defaultMainText, defaultEtcText)
	{
	}

	//*** FUNCTIONS ***//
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
		// Debug output only; no other work follows loading.
		Debug.Log("********Hello world.");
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
