/*
 * Keeps a page text element showing how many answers in a drag-and-drop widget are correct. Once
 * the page finishes loading, it looks up the text by its ID and subscribes to the widget's submit
 * event. Each submit then writes the controller's current correct count into that text, so the
 * text only changes after a submit.
 */
using UnityEngine;
using Castle;
using Castle.Units;
using Castle.Generics;
using static Castle.Defines;
using Castle.Cml;
using Castle.Serialization;
using Castle.ErrorSystem;
using CyleTia;
using CyleTia.Case;

[System.Xml.Serialization.XmlType("EventSeqCounterPAGE")]
public class EventSeqCounterPAGE : CyleTia.Case.Page
{
    private dtTextInterface _text;

    public ObjectPath DnDWidget_v2 = new ObjectPath();

    public string ERROR_COUNT_DTTextID = "LabData_EventSeq_ErrorCount";

    public EventSeqCounterPAGE() : base("Osmosis_LabData_EventSeqPAGE", "Project/Case_Osmosis/Resources/Layouts//fd9a9bd1_Layout.xml", "Project/Case_Osmosis/Resources/Text//fd9a9bd1_MainText.xml", "Project/Case_Osmosis/Resources/Text//fd9a9bd1_EtcText.xml")
    { }

    public EventSeqCounterPAGE(string name, string defaultLayout, string defaultMainText, string defaultEtcText) : base(name, defaultLayout, defaultMainText, defaultEtcText)
    { }

    protected override void doneLoading()
    {
        // The text is fetched here rather than in a constructor so the text manager and widget
        // path are ready first; updateErrorCount depends on _text being set before any submit
        // fires.
        _text = dtManager.getDTManager().getText(ERROR_COUNT_DTTextID, true);
        DnDWidget_v2.get<DragNDropWidget_v2>().OnSubmit += updateErrorCount;
    }

    private void updateErrorCount(DragNDropWidget_v2 sender)
    {
        Debug.LogError("updateErrorCount(): " + DnDWidget_v2.get<DragNDropWidget_v2>().Controller.countCorrect());
        // The count is written as a plain integer string, for example 3 correct gives "3".
        _text.RawValue = DnDWidget_v2.get<DragNDropWidget_v2>().Controller.countCorrect().ToString();
    }
}
