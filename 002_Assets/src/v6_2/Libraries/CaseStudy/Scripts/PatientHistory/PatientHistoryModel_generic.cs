/*
 * Wires the two buttons of a click-through patient-history page. The birth stage's button hides
 * the "BlueBaby" image and the sick stage's button shows it. start() locates both stages by their
 * top window's name and must run before either click.
 */
using UnityEngine;
using System.Xml.Serialization; //for XmlIgnores
using Castle;
using Cog = Castle;
using CyleTia;
using CyleTia.Case;

[XmlType("PatientHistoryModel_generic")]
public class PatientHistoryModel_generic : CyleTia.Case.Page
{
    /// <summary>
    /// Set in start() from the SickStage window, then read and toggled by both click handlers.
    /// </summary>
    cuiTexturedWindow sickBaby;

	public PatientHistoryModel_generic() : base()
    {

    }

    public override void start()
    {
        ClickMoreWidget m = this.getWidgetByName<ClickMoreWidget>("ClickMoreWidget");
        foreach(ClickMoreStage s in m.Stages)
        {
            if(s.TopWindow.Name == "BirthStage")
            {
                cuiButton buttonBirth = s.TopWindow.getWindowByType<cuiButton>();
                buttonBirth.OnClickDelegate += OnBirth;
            }
            if (s.TopWindow.Name == "SickStage")
            {
                // A failed cast or missing name leaves this null.
                sickBaby = s.TopWindow.getWindowByName("BlueBaby") as cuiTexturedWindow;
                cuiButton buttonBirth = s.TopWindow.getWindowByType<cuiButton>();
                buttonBirth.OnClickDelegate += OnSick;
            }
        }
    }

    /// <summary>
    /// Hides the sick-baby image, returning the page to the birth state.
    /// </summary>
    void OnBirth(cuiButton sender)
    {
        if (sickBaby.Show)
        {
            sickBaby.Show = false;
        }
    }

    /// <summary>
    /// Reveals the sick-baby image; clicks while it is already shown change nothing.
    /// </summary>
    void OnSick(cuiButton sender)
    {
        if(!sickBaby.Show)
        {
            sickBaby.Show = true;
        }
    }
}
