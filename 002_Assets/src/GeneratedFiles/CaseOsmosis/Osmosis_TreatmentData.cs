/*
 * Holds one treatment's results. Treatment is the name getCurrentData searches for, the three
 * floats are shown as text by the post-treatment page, and the Correct strings are what DoCheck
 * compares the user's predictions against.
 */
using UnityEngine;
using System.Xml.Serialization;

using Castle.Generics;
using Castle.Graph;
using Castle.Serialization;

using CyleTia;

[System.Xml.Serialization.XmlTypeAttribute("Osmosis_TreatmentData")]
public class Osmosis_TreatmentData : global::CyleTia.ModuleData
{
    
    /// <summary>
    /// Must equal the name a treatment page adds to TestedTreatments; otherwise getCurrentData
    /// falls back to the first PostData entry.
    /// </summary>
    public string Treatment = "Hypertonic Saline";
    
    public float BloodSodiumConcentration = 139f;
    
    public float MatrixPressureConcentration = 11.1f;
    
    public float NeuronFiringRateConcentration = 2.9f;
    
    public string CorrectBloodSodiumConcentrationAnswer = string.Empty;
    
    public string CorrectBrainMatrixPressureAnswer = string.Empty;
    
    public string CorrectNeuronFiringRateAnswer = string.Empty;
    
    public string CorrectNetFreeWaterMovementAnswer = string.Empty;
    
    public Osmosis_TreatmentData() : 
            base("Osmosis_TreatmentData")
    {
    }
    
    
}
