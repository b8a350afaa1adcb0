/*
 * Hypotonic saline counterpart of the hypertonic treatment page. loadUI adds "Hypotonic Saline" to
 * the shared TestedTreatments list once, and start picks between the ghost-and-clock popups and
 * the administer button from the list's size. The post-treatment page later reads that list to
 * decide which treatment's results to show. The other lifecycle overrides only call the base.
 */
using UnityEngine;
using System.Xml.Serialization;

using Castle.Generics;
using Castle.Graph;
using Castle.Serialization;

using CyleTia;

[System.Xml.Serialization.XmlTypeAttribute("Osmosis_TreatmentHypotonicPage")]
public class Osmosis_TreatmentHypotonicPage : global::CyleTia.Case.Page
{
    
    /// <summary>
    /// Shared prioritized-treatment data. loadUI resolves it and start reads it afterwards.
    /// </summary>
    public global::Castle.Generics.ObjectPath PrioritizedTreatmentDataPath = new global::Castle.Generics.ObjectPath();
    
    /// <summary>
    /// Exactly one of these two events fires on each start.
    /// </summary>
    public global::Castle.Generics.ObservableEvent ShowGhostAndClockPopUp = new global::Castle.Generics.ObservableEvent();
    public global::Castle.Generics.ObservableEvent ShowAdministerButton = new global::Castle.Generics.ObservableEvent();

    public global::Castle.dtTextAlias Hypo_NaMatrixConcentrationValue = new global::Castle.dtTextAlias("Hypo_NaMatrixConcentrationValue");
    
    public global::Castle.dtTextAlias Hypo_NaBloodConcentrationValue = new global::Castle.dtTextAlias("Hypo_NaBloodConcentrationValue");
    
    public global::Castle.dtTextAlias Hypo_MatrixPressureValue = new global::Castle.dtTextAlias("Hypo_MatrixPressureValue");
    
    public global::Castle.dtTextAlias Hypo_BloodPressureValue = new global::Castle.dtTextAlias("Hypo_BloodPressureValue");
    
    public global::Castle.dtTextAlias Hypo_NeuronFireRateValue = new global::Castle.dtTextAlias("Hypo_NeuronFireRateValue");
    
    public Osmosis_TreatmentHypotonicPage() : 
            base("Osmosis_TreatmentHypotonicPage", "Project/Case_Osmosis/Resources/Layouts//edb7d3d9_Layout.xml", "Project/Case_Osmosis/Resources/Text//edb7d3d9_MainText.xml", "Project/Case_Osmosis/Resources/Text//edb7d3d9_EtcText.xml")
    {
    }
    
    public Osmosis_TreatmentHypotonicPage(string name, string defaultLayout, string defaultMainText, string defaultEtcText) : 
            base(name, defaultLayout, defaultMainText, defaultEtcText)
    {
    }
    
    public override void init()
    {
        base.init();
    }
    
    protected override void loadUI()
    {
        base.loadUI();

        Debug.Log("******** TreatmentHypotonic page LoadUI called.");

        // Must resolve before the list is touched. On failure, loadUI logs and returns without
        // adding the name.
        PrioritizedTreatmentDataPath.resolve(new ObjectPathResolverDel(ObjectPathResolverDel));

        if (PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>() == null)
        {
            Debug.LogError("There was a problem loading the user's prioritized treatments from the case's PrioritizedTreatmentData. Make sure the data path was set correctly in the Project Editor panel.");
            return;
        }
        else
        {

            Debug.Log("********Storing Treatment Hypotonic");
            Debug.Log("TestedTreatments.Count before adding Hypotonic Saline: " + PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().TestedTreatments.Count);
            // Added only if absent. A second visit leaves the list's length and order unchanged,
            // so Hypotonic Saline stays wherever it was first placed.
            if (!PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().TestedTreatments.Contains("Hypotonic Saline"))
            {
                PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().TestedTreatments.Add("Hypotonic Saline");
            }
            Debug.Log("TestedTreatments.Count after adding Hypotonic Saline: " + PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().TestedTreatments.Count);

            Debug.Log("Testing data storage.");
            // Writes the whole list to the log, one line per entry.
            for (int i = 0; i < PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().TestedTreatments.Count; i++)
            {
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
        // A count of one means no other treatment was tried before this one, for example a list
        // holding only Hypotonic Saline, so the first-visit popups are shown. Otherwise only the
        // administer button event fires.
        if (PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().TestedTreatments.Count == 1)
        {
            Debug.Log("%%%%%%%%%%%%%%%%%%%%%Hypotonic: showing ghost and clock popups.");
            ShowGhostAndClockPopUp.fire();
        }
        else
        {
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
