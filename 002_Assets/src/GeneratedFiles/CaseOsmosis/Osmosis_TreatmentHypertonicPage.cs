/*
 * Treatment page for hypertonic saline. When its UI loads, it resolves the shared
 * Osmosis_PrioritizedTreatmentsData and records "Hypertonic Saline" in TestedTreatments; the
 * post-treatment page takes its current treatment from that list. On start it fires one of two
 * observable events, depending on whether this is the only treatment tested so far. The other
 * overrides just call the base page.
 */
using UnityEngine;
using System.Xml.Serialization;

using Castle.Generics;
using Castle.Graph;
using Castle.Serialization;

using CyleTia;

[System.Xml.Serialization.XmlTypeAttribute("Osmosis_TreatmentHypertonicPage")]
public class Osmosis_TreatmentHypertonicPage : global::CyleTia.Case.Page
{
    
    /// <summary>
    /// Resolved in loadUI. start reads it too, so it relies on loadUI having run first.
    /// </summary>
    public global::Castle.Generics.ObjectPath PrioritizedTreatmentDataPath = new global::Castle.Generics.ObjectPath();
    
    /// <summary>
    /// Fired in start when this is the first tested treatment. ShowAdministerButton is fired in
    /// every other case.
    /// </summary>
    public global::Castle.Generics.ObservableEvent ShowGhostAndClockPopUp = new global::Castle.Generics.ObservableEvent();
    public global::Castle.Generics.ObservableEvent ShowAdministerButton = new global::Castle.Generics.ObservableEvent();

    public global::Castle.Generics.WindowPath AdministerTreatmentButton = new global::Castle.Generics.WindowPath();
    
    public global::Castle.dtTextAlias Hypertonic_MatrixNa = new global::Castle.dtTextAlias("Hypertonic_MatrixNa");
    
    public global::Castle.dtTextAlias Hypertonic_BloodNa = new global::Castle.dtTextAlias("Hypertonic_BloodNa");
    
    public global::Castle.dtTextAlias Hypertonic_MatrixPressure = new global::Castle.dtTextAlias("Hypertonic_MatrixPressure");
    
    public global::Castle.dtTextAlias Hypertonic_BloodPressure = new global::Castle.dtTextAlias("Hypertonic_BloodPressure");
    
    public global::Castle.dtTextAlias Hypertonic_NeuronRate = new global::Castle.dtTextAlias("Hypertonic_NeuronRate");
    
    public Osmosis_TreatmentHypertonicPage() : 
            base("Osmosis_TreatmentHypertonicPage", "Project/Case_Osmosis/Resources/Layouts//151dd278_Layout.xml", "Project/Case_Osmosis/Resources/Text//151dd278_MainText.xml", "Project/Case_Osmosis/Resources/Text//151dd278_EtcText.xml")
    {
    }
    
    public Osmosis_TreatmentHypertonicPage(string name, string defaultLayout, string defaultMainText, string defaultEtcText) : 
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

        Debug.Log("******** TreatmentIsotonic page LoadUI called.");

        // Resolved here because the list must hold this treatment before start counts it.
        PrioritizedTreatmentDataPath.resolve(new ObjectPathResolverDel(ObjectPathResolverDel));

        // If the data cannot be found, loadUI logs an error and returns without recording the
        // treatment.
        if (PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>() == null)
        {
            Debug.LogError("There was a problem loading the user's prioritized treatments from the case's PrioritizedTreatmentData. Make sure the data path was set correctly in the Project Editor panel.");
            return;
        }
        else
        {

            Debug.Log("********Storing Treatment Hypertonic");
            Debug.Log("TestedTreatments.Count before adding Isotonic Saline: " + PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().TestedTreatments.Count);
            // The Contains check keeps one entry per treatment. Revisiting the page neither
            // duplicates the name nor moves it to the end of the list, and the post-treatment page
            // treats only the last entry as current.
            if (!PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().TestedTreatments.Contains("Hypertonic Saline"))
            {
                PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().TestedTreatments.Add("Hypertonic Saline");
            }
            Debug.Log("TestedTreatments.Count after adding Hypertonic Saline: " + PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().TestedTreatments.Count);

            Debug.Log("Testing data storage.");
            // Logs each stored treatment with its index.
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

        // A count of 1 after loadUI's add means this treatment is the first one tested; for
        // example, an empty list becomes [Hypertonic Saline]. Any other count, including a revisit
        // after other treatments, fires ShowAdministerButton instead.
        if (PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().TestedTreatments.Count == 1)
        {
            Debug.Log("%%%%%%%%%%%%%%%%%%%%%Hypertonic: showing ghost and clock popups.");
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
