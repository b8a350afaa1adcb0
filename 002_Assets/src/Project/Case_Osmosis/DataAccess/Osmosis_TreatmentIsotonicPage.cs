/*
 * Isotonic saline treatment page of the osmosis case. When its UI loads, it resolves a path to the
 * case's prioritized treatments data and adds "Isotonic Saline" to the tested treatments list
 * once, logging the list. On start, it fires one of two events: a ghost-and-clock pop-up when only
 * one treatment has been tested, otherwise the administer button. start reads the list through the
 * path that loadUI resolves.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using Castle;
using Castle.Generics;
using CyleTia.Case;

[XmlType("Osmosis_TreatmentIsotonicPage")]
public class Osmosis_TreatmentIsotonicPage : Page
{
    /// <summary>
    /// Serialized path to the Osmosis_PrioritizedTreatmentsData object, which holds the
    /// TestedTreatments list this page reads and writes.
    /// </summary>
    public ObjectPath PrioritizedTreatmentDataPath = new ObjectPath();
    public WindowPath AdministerTreatmentButton = new WindowPath();

    /// <summary>
    /// XmlIgnore keeps both events out of the serialized page data; only start fires them.
    /// </summary>
    [XmlIgnore]
    public ObservableEvent ShowGhostAndClockPopUp = new ObservableEvent();
    [XmlIgnore]
    public ObservableEvent ShowAdministerButton = new ObservableEvent();

    public dtTextAlias Iso_NaMatrixConcentrationValue = new dtTextAlias ("Iso_NaMatrixConcentrationValue");
    public dtTextAlias Iso_NaBloodConcentrationValue = new dtTextAlias ("Iso_NaBloodConcentrationValue");
    public dtTextAlias Iso_MatrixPressureValue = new dtTextAlias ("Iso_MatrixPressureValue");
    public dtTextAlias Iso_BloodPressureValue = new dtTextAlias ("Iso_BloodPressureValue");
    public dtTextAlias Iso_NeuronFireRateValue = new dtTextAlias ("Iso_NeuronFireRateValue");

    public Osmosis_TreatmentIsotonicPage() : base("Osmosis_TreatmentIsotonicPage", "Project/Case_Osmosis/Resources/Layouts//ee36e06e_Layout.xml", "Project/Case_Osmosis/Resources/Text//ee36e06e_MainText.xml", "Project/Case_Osmosis/Resources/Text//ee36e06e_EtcText.xml") { }

    public Osmosis_TreatmentIsotonicPage(String name, String defaultLayout, String defaultMainText, String defaultEtcText) : base(name, defaultLayout, defaultMainText, defaultEtcText) { }



    public override void init() 
	{
        base.init();
	}

    protected override void loadUI() {
        base.loadUI();

        Debug.Log("******** TreatmentIsotonic page LoadUI called.");

        // Resolving has to come before any get call; if the target cannot be found, get returns
        // null and only the error is logged.
        PrioritizedTreatmentDataPath.resolve(ObjectPathResolverDel);
        if (PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>() == null) {
            Debug.LogError("There was a problem loading the user's prioritized treatments from the case's PrioritizedTreatmentData. Make sure the data path was set correctly in the Project Editor panel.");
        } 
        else {
			Debug.Log("********Storing Treatment Isotonic");            
			Debug.Log("TestedTreatments.Count before adding Isotonic Saline: " + PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().TestedTreatments.Count);
			// The Contains check keeps the entry unique across reloads. For example,
			// ["Hypertonic"] becomes ["Hypertonic", "Isotonic Saline"], and loading again leaves
			// the count at 2.
			if (!PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().TestedTreatments.Contains("Isotonic Saline")) {
				PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().TestedTreatments.Add("Isotonic Saline");
			}
			Debug.Log("TestedTreatments.Count after adding Isotonic Saline: " + PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().TestedTreatments.Count);
			Debug.Log("Testing data storage.");

			for(int i = 0; i < PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().TestedTreatments.Count; i++) {
				Debug.Log("Treatment[" + i + "]: " + PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().TestedTreatments[i]);
			}
		}
    }

    protected override void doneLoading()
    {
        base.doneLoading();
    }

    public override void start() 
	{
        base.start();

        // Because loadUI has already added this treatment, a count of 1 means Isotonic Saline is
        // the first and only one tested. A count of 2 or more shows the administer button instead.
        if (PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().TestedTreatments.Count == 1) {
			ShowGhostAndClockPopUp.fire();
		}
		else {
			ShowAdministerButton.fire();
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
