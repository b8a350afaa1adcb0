/*
 * Case data shared by the osmosis pages. The treatment pages append treatment names to
 * TestedTreatments. The post-treatment page reads the last entries of TestedTreatments and
 * CompletedTreatments and compares the stored predictions to each treatment's correct answers.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections;

using Castle.Generics;
using Castle.Graph;
using Castle.Serialization;

using CyleTia;

[System.Xml.Serialization.XmlTypeAttribute("Osmosis_PrioritizedTreatmentsData")]
public class Osmosis_PrioritizedTreatmentsData : global::CyleTia.ModuleData
{
    
    /// <summary>
    /// Three priority slots, each starting empty.
    /// </summary>
    public string[] UserPriorities = new string[] { string.Empty, string.Empty, string.Empty, };

    [global::Castle.Serialization.Attribute("EditorHelpText", "List Modified by TreatmentPage. Used by Osmosis_PostTreatment2_Page")]
    public System.Collections.ArrayList TestedTreatments = new System.Collections.ArrayList();
    [global::Castle.Serialization.Attribute("EditorHelpText", "List Modified by Osmosis_PostTreatment2_Page. Used by Osmosis_TreatmentPredictionsPage")]
    public System.Collections.ArrayList CompletedTreatments = new System.Collections.ArrayList();

    /// <summary>
    /// Passed as strings to DoCheck, which needs an exact match with the treatment's answer.
    /// </summary>
    public string BloodSodiumPrediction = string.Empty;

    public string BrainMatrixPressurePrediction = string.Empty;

    public string NeuronFiringRatePrediction = string.Empty;

    public string NetFreeWaterMovementPrediction = string.Empty;
    
    public Osmosis_PrioritizedTreatmentsData() : 
            base("Osmosis_PrioritizedTreatmentsData")
    {
    }
    
    
}
