/*
 * Shows the outcome of the most recently tested osmosis treatment. It finds that treatment's
 * Osmosis_TreatmentData, writes its values into text aliases, and marks each of the user's stored
 * predictions right or wrong against the correct answers. doneLoading has to run before start: it
 * resolves the shared Osmosis_PrioritizedTreatmentsData path that getCurrentTreatmentName and
 * getCurrentData read, and it collects the ClickMoreWidgets that postStart later closes. The
 * neuron firing rate is shown by setting the FPS of a slider-controlled animation, either from the
 * Before/During/After radio buttons or from a repeating coroutine that Trigger_StartNeuronAnim
 * starts and end stops. In done, the current treatment's slot in answerComplete is set.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

using Castle;
using Castle.Generics;
using Castle.Graph;
using Castle.Serialization;
using Castle.Utilities;

using CyleTia;

[System.Xml.Serialization.XmlTypeAttribute("Osmosis_PostTreatment_Page")]
public class Osmosis_PostTreatment_Page : global::CyleTia.Case.Page
{
    /// <summary>
    /// Points at the Osmosis_PrioritizedTreatmentsData shared with the treatment pages. It is
    /// resolved in doneLoading and then read through get each time it is needed, so the page sees
    /// entries those pages have added since.
    /// </summary>
    public global::Castle.Generics.ObjectPath PrioritizedTreatmentDataPath = new global::Castle.Generics.ObjectPath();
    
    /// <summary>
    /// Label paths that start fills with the user's predictions. The Hypo and Iso variants of the
    /// brain matrix and neuron labels get the same prediction as their main label and drive the
    /// same check and X marks.
    /// </summary>
    public global::Castle.Generics.WindowPath BloodSodiumLabel = new global::Castle.Generics.WindowPath();
    
    public global::Castle.Generics.WindowPath BrainMatrixLabel = new global::Castle.Generics.WindowPath();
    public global::Castle.Generics.WindowPath HypoBrainMatrixLabel = new global::Castle.Generics.WindowPath();
    public global::Castle.Generics.WindowPath IsoBrainMatrixLabel = new global::Castle.Generics.WindowPath();
    
    public global::Castle.Generics.WindowPath NeuronFiringRateLabel = new global::Castle.Generics.WindowPath();
    public global::Castle.Generics.WindowPath HypoNeuronFiringRateLabel = new global::Castle.Generics.WindowPath();
    public global::Castle.Generics.WindowPath IsoNeuronFiringRateLabel = new global::Castle.Generics.WindowPath();
    
    /// <summary>
    /// Marks for a wrong prediction, paired with the _Check marks below. When both marks of a pair
    /// exist, DoCheck shows one of them and hides the other.
    /// </summary>
    public global::Castle.Generics.WindowPath BloodSodiumLabel_X = new global::Castle.Generics.WindowPath();
    public global::Castle.Generics.WindowPath BrainMatrixLabel_X = new global::Castle.Generics.WindowPath();
    public global::Castle.Generics.WindowPath NeuronFiringRateLabel_X = new global::Castle.Generics.WindowPath();
    
    public global::Castle.Generics.WindowPath BloodSodiumLabel_Check = new global::Castle.Generics.WindowPath();
    public global::Castle.Generics.WindowPath BrainMatrixLabel_Check = new global::Castle.Generics.WindowPath();
    public global::Castle.Generics.WindowPath NeuronFiringRateLabel_Check = new global::Castle.Generics.WindowPath();
    
    /// <summary>
    /// Radio buttons for the three animation phases. start hooks each one to
    /// onButtonClick_changeNeuronRate, and the coroutine clicks them as it moves through the
    /// phases.
    /// </summary>
    public global::Castle.Generics.WindowPath Neuron_BeforeButton = new global::Castle.Generics.WindowPath();
    public global::Castle.Generics.WindowPath Neuron_DuringButton = new global::Castle.Generics.WindowPath();
    public global::Castle.Generics.WindowPath Neuron_AfterButton = new global::Castle.Generics.WindowPath();
    
    /// <summary>
    /// Resolves to the SliderControlUnityAnim_FPS_WIDGET whose FPS changeNeuronRate sets.
    /// </summary>
    public global::Castle.Generics.ObjectPath SliderController = new global::Castle.Generics.ObjectPath();
    
    /// <summary>
    /// When its observed event fires, Trigger_StartNeuronAnim_ObservedEvent_onFire starts the
    /// neuron-rate animation loop.
    /// </summary>
    public global::Castle.Generics.ObservableEventPathObject Trigger_StartNeuronAnim = new global::Castle.Generics.ObservableEventPathObject();
    
    /// <summary>
    /// Fired from start, with this page as argument, when the current treatment differs from the
    /// name stored in PostTreatment_CurrentTreatment.
    /// </summary>
    public global::Castle.Generics.ObservableEvent<Osmosis_PostTreatment_Page> NewPostTreatment = new Castle.Generics.ObservableEvent<Osmosis_PostTreatment_Page>();
    
    /// <summary>
    /// Name of the last entry in CompletedTreatments, set in start.
    /// </summary>
    private string lastCompleted;
    
    /// <summary>
    /// Animation frame rates per phase. Before is used for every treatment and During depends on
    /// the treatment. The coroutine only reaches After for hypertonic saline, but the After button
    /// sets it for any treatment.
    /// </summary>
    public float BeforeNeuronRate = 2f;
    public float DuringNeuronRate_Iso = 2f;
    public float DuringNeuronRate_Hypo = 3f;
    public float DuringNeuronRate_Hyper = 1f;
    public float AfterNeuronRate = 0.5f;
    
    /// <summary>
    /// Paths to one Osmosis_TreatmentData per treatment. getCurrentData searches them by Treatment
    /// name and falls back to the first entry, so the list must not be empty.
    /// </summary>
    public System.Collections.Generic.List<global::Castle.Generics.ObjectPath> PostData = new System.Collections.Generic.List<global::Castle.Generics.ObjectPath>();
    
    /// <summary>
    /// Filled in doneLoading. postStart matches each widget's position in this list against the
    /// treatment index.
    /// </summary>
    private System.Collections.Generic.List<CyleTia.ClickMoreWidget> clickMores = new System.Collections.Generic.List<CyleTia.ClickMoreWidget>();
    
    /// <summary>
    /// Filled in start with the current treatment's name. The value is also kept until the next
    /// start, so a change of treatment can be detected.
    /// </summary>
    public global::Castle.dtTextAlias PostTreatment_CurrentTreatment = new global::Castle.dtTextAlias("PostTreatment_CurrentTreatment");
    
    public global::Castle.dtTextAlias PostTreatment_SodiumConcentration = new global::Castle.dtTextAlias("PostTreatment_BloodSodiumConcentration");
    
    public global::Castle.dtTextAlias PostTreatment_MatrixPressure = new global::Castle.dtTextAlias("PostTreatment_MatrixPressure");
    
    public global::Castle.dtTextAlias PostTreatment_NeuronRate = new global::Castle.dtTextAlias("PostTreatment_NeuronRate");
    
    /// <summary>
    /// One flag per treatment, in the order Hypertonic, Hypotonic, Isotonic, set in done.
    /// </summary>
    [global::Castle.Serialization.Attribute("EditorHide", "", null)]
    public bool[] answerComplete = new bool[3];
    /// <summary>
    /// True while the animation coroutine should keep looping. It also stops
    /// startAnim_changeNeuronRate from launching a second loop while this one is meant to be
    /// running.
    /// </summary>
    private bool anim_changeNeuronRate = false;
    
    public Osmosis_PostTreatment_Page() : 
            base("Osmosis_PostTreatment_Page", "Project/Case_Osmosis/Resources/Layouts//fae3e207_Layout.xml", "Project/Case_Osmosis/Resources/Text//fae3e207_MainText.xml", "Project/Case_Osmosis/Resources/Text//fae3e207_EtcText.xml")
    {
    }
    
    public Osmosis_PostTreatment_Page(string name, string defaultLayout, string defaultMainText, string defaultEtcText) : 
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
    }
    
    protected override void doneLoading()
    {
        base.doneLoading();
        UnityEngine.Debug.Log("doneLoading has fired.");
        // Resolved here, before start, because start and both lookup helpers read this path.
        PrioritizedTreatmentDataPath.resolve(new ObjectPathResolverDel(ObjectPathResolverDel));
        
        
        // Collected after the base has finished loading, so postStart has widgets to close.
        clickMores = GetAllWidgetsOfType<ClickMoreWidget>();
    }
    
    public override void start()
    {
        base.start ();
        // Chosen by the last TestedTreatments entry, falling back to the first PostData entry.
        Osmosis_TreatmentData data = this.getCurrentData();


        // This comparison has to come before PostTreatment_CurrentTreatment is overwritten just
        // below, or a change of treatment would never be seen. Example: the stored value is
        // Hypertonic Saline and the current one is Hypotonic Saline, so NewPostTreatment fires
        // once.
        if (PostTreatment_CurrentTreatment.RawValue != this.getCurrentTreatmentName())
        {
            this.NewPostTreatment.fire(this);

        }        
        
        PostTreatment_CurrentTreatment.RawValue = this.getCurrentTreatmentName();
        // The floats are written with default ToString formatting, so 139f becomes "139" and 11.1f
        // becomes "11.1" under a culture that uses a dot as decimal separator.
        PostTreatment_SodiumConcentration.RawValue = data.BloodSodiumConcentration.ToString();
        PostTreatment_MatrixPressure.RawValue = data.MatrixPressureConcentration.ToString();
        PostTreatment_NeuronRate.RawValue = data.NeuronFiringRateConcentration.ToString();
        // Removing before adding keeps one subscription per button however often start runs. A
        // plain += would call the handler once more for each visit.
        Neuron_BeforeButton.getWindow<cuiRadioButton>().OnClickDelegate -= onButtonClick_changeNeuronRate;
        Neuron_BeforeButton.getWindow<cuiRadioButton>().OnClickDelegate += onButtonClick_changeNeuronRate;

        Neuron_DuringButton.getWindow<cuiRadioButton>().OnClickDelegate -= onButtonClick_changeNeuronRate;
        Neuron_DuringButton.getWindow<cuiRadioButton>().OnClickDelegate += onButtonClick_changeNeuronRate;

        Neuron_AfterButton.getWindow<cuiRadioButton>().OnClickDelegate -= onButtonClick_changeNeuronRate;
        Neuron_AfterButton.getWindow<cuiRadioButton>().OnClickDelegate += onButtonClick_changeNeuronRate;

        // Without the prioritized data, no label or mark is touched and no postStart hook is
        // added.
        if (PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>() == null)
        {
            UnityEngine.Debug.LogError("There was a problem loading the user's prioritized treatments from the case's PrioritizedTreatmentData. Make sure the data path was set correctly in the Project Editor panel.");
        }
        else
        {
            // Only the main labels and their marks are resolved here. Each DoCheck call below
            // reads them through getWindow or Window.
            BloodSodiumLabel.resolve(new WindowPathResolverDel(WindowPathResolverDel));
            BrainMatrixLabel.resolve(new WindowPathResolverDel(WindowPathResolverDel));
            NeuronFiringRateLabel.resolve(new WindowPathResolverDel(WindowPathResolverDel));

            BloodSodiumLabel_X.resolve(new WindowPathResolverDel(WindowPathResolverDel));
            BrainMatrixLabel_X.resolve(new WindowPathResolverDel(WindowPathResolverDel));
            NeuronFiringRateLabel_X.resolve(new WindowPathResolverDel(WindowPathResolverDel));

            BloodSodiumLabel_Check.resolve(new WindowPathResolverDel(WindowPathResolverDel));
            BrainMatrixLabel_Check.resolve(new WindowPathResolverDel(WindowPathResolverDel));
            NeuronFiringRateLabel_Check.resolve(new WindowPathResolverDel(WindowPathResolverDel));

            // Each firing goes through startAnim_changeNeuronRate, which starts the loop only when
            // its flag is not already set.
            Trigger_StartNeuronAnim.ObservedEvent.onFire += Trigger_StartNeuronAnim_ObservedEvent_onFire;

            // Each label is null-checked on its own, so a missing label skips only its own DoCheck
            // and logs an error.
            if (BloodSodiumLabel.getWindow<cuiLabel>() == null)
            {
                Debug.LogError("BloodSodiumLabel is null. Check the path in the ProjectEditor panel.");
            }
            else
            {
                DoCheck(PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().BloodSodiumPrediction, data.CorrectBloodSodiumConcentrationAnswer, BloodSodiumLabel.getWindow<cuiLabel>(), BloodSodiumLabel_Check.Window, BloodSodiumLabel_X.Window);
            }

            if (BrainMatrixLabel.getWindow<cuiLabel>() == null)
            {
                Debug.LogError("BrainMatrixLabel is null. Check the path in the ProjectEditor panel.");
            }
            else
            {
                DoCheck(PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().BrainMatrixPressurePrediction, data.CorrectBrainMatrixPressureAnswer, BrainMatrixLabel.getWindow<cuiLabel>(), BrainMatrixLabel_Check.Window, BrainMatrixLabel_X.Window);
            }

            // The Hypo and Iso labels reuse the brain matrix check and X marks. Every call here
            // passes the same prediction and answer, so each one leaves those marks in the same
            // state.
            if(HypoBrainMatrixLabel.getWindow<cuiLabel>() == null)
            {
                Debug.LogError("HypoBrainMatrixLabel is null. Check the path in the ProjectEditor panel.");
            }
            else
            {
                DoCheck(PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().BrainMatrixPressurePrediction, data.CorrectBrainMatrixPressureAnswer, HypoBrainMatrixLabel.getWindow<cuiLabel>(), BrainMatrixLabel_Check.Window, BrainMatrixLabel_X.Window);
            }

            if (IsoBrainMatrixLabel.getWindow<cuiLabel>() == null)
            {
                Debug.LogError("IsoBrainMatrixLabel is null. Check the path in the ProjectEditor panel.");
            }
            else
            {
                DoCheck(PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().BrainMatrixPressurePrediction, data.CorrectBrainMatrixPressureAnswer, IsoBrainMatrixLabel.getWindow<cuiLabel>(), BrainMatrixLabel_Check.Window, BrainMatrixLabel_X.Window);
            }

            if (NeuronFiringRateLabel.getWindow<cuiLabel>() == null)
            {
                Debug.LogError("NeuronFiringRateLabel is null. Check the path in the ProjectEditor panel.");
            }
            else
            {
                DoCheck(PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().NeuronFiringRatePrediction, data.CorrectNeuronFiringRateAnswer, NeuronFiringRateLabel.getWindow<cuiLabel>(), NeuronFiringRateLabel_Check.Window, NeuronFiringRateLabel_X.Window);
            }

            if(HypoNeuronFiringRateLabel.getWindow<cuiLabel>() == null)
            {
                Debug.LogError("HypoNeuronFiringRateLabel is null. Check the path in the ProjectEditor panel.");
            }
            else
            {
                DoCheck(PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().NeuronFiringRatePrediction, data.CorrectNeuronFiringRateAnswer, HypoNeuronFiringRateLabel.getWindow<cuiLabel>(), NeuronFiringRateLabel_Check.Window, NeuronFiringRateLabel_X.Window);
            }

            if (IsoNeuronFiringRateLabel.getWindow<cuiLabel>() == null)
            {
                Debug.LogError("IsoNeuronFiringRateLabel is null. Check the path in the ProjectEditor panel.");
            }
            else
            {
                DoCheck(PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().NeuronFiringRatePrediction, data.CorrectNeuronFiringRateAnswer, IsoNeuronFiringRateLabel.getWindow<cuiLabel>(), NeuronFiringRateLabel_Check.Window, NeuronFiringRateLabel_X.Window);
            }

            // Only the last completed treatment matters. If it is anything but Hypertonic Saline,
            // every Block entry is blocked, the page is marked not completed and postStart is
            // hooked. If it is Hypertonic Saline, none of this happens in this call.
            if (PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().CompletedTreatments.Count > 0)
            {
                lastCompleted = PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().CompletedTreatments[PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().CompletedTreatments.Count-1].ToString();

                if (lastCompleted != "Hypertonic Saline")
                {
                    for (int i = 0; i < Block.Count; i++)
                    {
                        Block[i].isBlocked = true;
                    }
                    isCompleted = false;
                    onPostStart -= postStart;
                    onPostStart += postStart;
                }
            }
            else if (PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>().CompletedTreatments.Count == 0)
            {
                onPostStart -= postStart;
                onPostStart += postStart;
            }
        }
    }

    /// <summary>
    /// Writes the prediction into the label, then compares the label's text to the correct answer
    /// as an exact, case-sensitive string match. On a match the check mark is shown and the X
    /// hidden; otherwise it is the reverse. A null mark is skipped with a logged error and the
    /// other mark is still set. Example: prediction "B" against answer "B" shows the check, and "b"
    /// against "B" shows the X.
    /// </summary>
    public static void DoCheck(string rawLabel, string correctAnswer, cuiLabel label, cuiWindow checkMark, cuiWindow xMark)
    {
        label.Text.RawValue = rawLabel;
        if (label.Text.RawValue == correctAnswer)
        {
            if (xMark != null)
                xMark.Show = false;
            else
                Debug.LogError("BloodSodiumLabel_X is null. Check the path in the ProjectEditor panel.");

            if (checkMark != null)
                checkMark.Show = true;
            else
                Debug.LogError("BloodSodiumLabel_Check is null. Check the path in the ProjectEditor panel.");
        }
        else
        {
            if (checkMark != null)
                checkMark.Show = false;
            else
                Debug.LogError("BloodSodiumLabel_Check is null. Check the path in the ProjectEditor panel.");

            if (xMark != null)
                xMark.Show = true;
            else
                Debug.LogError("BloodSodiumLabel_X is null. Check the path in the ProjectEditor panel.");
        }
    }

    /// <summary>
    /// Hooked to onPostStart by start. It maps the current treatment to an index (Hypertonic 0,
    /// Hypotonic 1, Isotonic 2) and closes every stage of each ClickMoreWidget whose position in
    /// clickMores differs, leaving the matching widget as it is. Example: Hypotonic Saline gives 1,
    /// so widgets 0 and 2 are closed. An unrecognised name leaves the index at -1, which closes
    /// every widget.
    /// </summary>
    void postStart(CyleTia.Page sender)
    {

        UnityEngine.Debug.LogWarning("Page postStart() " + this.getCurrentTreatmentName());

        int current_index = -1;
        if (this.getCurrentTreatmentName() == "Hypertonic Saline")
        {
            Debug.Log("Hyper");
            current_index = 0;
        }
        else if (this.getCurrentTreatmentName() == "Hypotonic Saline")
        {
            Debug.Log("Hypo");
            current_index = 1;
        }
        else if (this.getCurrentTreatmentName() == "Isotonic Saline")
        {
            Debug.Log("Iso");
            current_index = 2;
        }

        for (int i = 0; i < clickMores.Count; i++)
        {
            if (current_index != i)
            {
                // Stages from index 1 upward are closed before stage 0.
                for (int j = 1; j < clickMores[i].Stages.Count; j++)
                {
                    Debug.Log(clickMores[i].Name + ".[0] closeStages");
                    clickMores[i].Stages[j].close();
                }
            }

            if (i != current_index)
            {
                clickMores[i].Stages[0].close();
            }
        }        
    }
    
    /// <summary>
    /// Shows the After button only for Hypertonic Saline and hides it for the other two; an
    /// unrecognised name leaves its visibility unchanged. This matches the coroutine, which only
    /// reaches the After phase for hypertonic saline. The loop is started afterwards.
    /// </summary>
    private void Trigger_StartNeuronAnim_ObservedEvent_onFire(ObservableEventBase sender)
    {
        Debug.Log("Trigger_StartNeuronAnim_ObservedEvent_onFire " + this.getCurrentTreatmentName());


        if (this.getCurrentTreatmentName() == "Hypertonic Saline")
        {
            Neuron_AfterButton.Window.Show = true;
        }
        else if (this.getCurrentTreatmentName() == "Hypotonic Saline")
        {
            Neuron_AfterButton.Window.Show = false;
        }
        else if (this.getCurrentTreatmentName() == "Isotonic Saline")
        {
            Neuron_AfterButton.Window.Show = false;
        }

        startAnim_changeNeuronRate();
    }
    
    private void startAnim_changeNeuronRate()
    {
        // The flag is set before the coroutine starts, so a second trigger while the loop runs
        // does nothing.
        if (!anim_changeNeuronRate)
        {
            anim_changeNeuronRate = true;
            CoroutineManager.get().startCoroutine(new CoroutineYieldingProcess(coroutineAnim_changeNeuronRate), null);
        }
    }
    
    /// <summary>
    /// Only clears the flag. The coroutine checks it at the top of each pass, so the pass in
    /// progress still runs its remaining steps and waits before the loop ends.
    /// </summary>
    private void stopAnim_changeNeuronRate()
    {
        anim_changeNeuronRate = false;
    }
    
    /// <summary>
    /// Repeats a fifteen-second cycle while the flag is set: five seconds at BeforeNeuronRate, five
    /// at the treatment's During rate, then five more. Only for Hypertonic Saline does the last
    /// part switch to AfterNeuronRate and click the After button; for the other treatments the
    /// During rate carries on. Each phase clicks its radio button. With the defaults, hypotonic
    /// runs at 2, 3, 3 FPS across the cycle.
    /// </summary>
    private System.Collections.IEnumerator coroutineAnim_changeNeuronRate(CoroutineAgentInterface sender, object param = null)
    {
        while (anim_changeNeuronRate)
        {
            changeNeuronRate(BeforeNeuronRate);
            Neuron_BeforeButton.getWindow<cuiRadioButton>().click(true);
            yield return new WaitForSeconds(5f);

            // These ifs are independent, so an unrecognised name keeps the Before rate through
            // this phase.
            if (this.getCurrentTreatmentName() == "Isotonic Saline")
            {
                changeNeuronRate(DuringNeuronRate_Iso);
            }
            if (this.getCurrentTreatmentName() == "Hypertonic Saline")
            {
                changeNeuronRate(DuringNeuronRate_Hyper);
            }
            if (this.getCurrentTreatmentName() == "Hypotonic Saline")
            {
                changeNeuronRate(DuringNeuronRate_Hypo);
            }
            Neuron_DuringButton.getWindow<cuiRadioButton>().click(true);
            yield return new WaitForSeconds(5f);

            if (this.getCurrentTreatmentName() == "Hypertonic Saline")
            {
                changeNeuronRate(AfterNeuronRate);
                Neuron_AfterButton.getWindow<cuiRadioButton>().click(true);

            }
            yield return new WaitForSeconds(5f);
        }
    }

    /// <summary>
    /// Sets the rate for whichever phase button was clicked, found by comparing the sender to each
    /// resolved window. The During button picks its rate by treatment and does nothing for an
    /// unrecognised name. The After button uses AfterNeuronRate whatever the treatment.
    /// </summary>
    private void onButtonClick_changeNeuronRate(cuiButton sender)
    {
        if (sender == Neuron_BeforeButton.Window)
        {
            changeNeuronRate(BeforeNeuronRate);
        }
        if (sender == Neuron_DuringButton.Window)
        {
            if (this.getCurrentTreatmentName() == "Isotonic Saline")
            {
                changeNeuronRate(DuringNeuronRate_Iso);
            }
            if (this.getCurrentTreatmentName() == "Hypertonic Saline")
            {
                changeNeuronRate(DuringNeuronRate_Hyper);
            }
            if (this.getCurrentTreatmentName() == "Hypotonic Saline")
            {
                changeNeuronRate(DuringNeuronRate_Hypo);
            }
        }
        if (sender == Neuron_AfterButton.Window)
        {
            changeNeuronRate(AfterNeuronRate);
        }
    }
    
    private void changeNeuronRate(float newRate)
    {
        // The widget is looked up through SliderController on every call.
        SliderControlUnityAnim_FPS_WIDGET FPS = SliderController.get<SliderControlUnityAnim_FPS_WIDGET>();
        FPS.FPS = newRate;
    }
    
    protected string getCurrentTreatmentName()
    {
        // Returns the last entry of TestedTreatments as a string, or an empty string when the list
        // is empty. The treatment pages add a name only if it is absent, so revisiting an earlier
        // treatment does not move it to the end.
        Osmosis_PrioritizedTreatmentsData prioritizedTreatments = PrioritizedTreatmentDataPath.get<Osmosis_PrioritizedTreatmentsData>();

        // We will always base the data page on the currently selected prioritized treatment (most recent addition to the list)
        if (prioritizedTreatments.TestedTreatments.Count > 0)
        {
            return prioritizedTreatments.TestedTreatments[prioritizedTreatments.TestedTreatments.Count - 1].ToString();
        }
        else
        {
            return string.Empty;
        }
    }
    
    // Extract the data for the currently selected treatment
    protected Osmosis_TreatmentData getCurrentData()
    {
        // Linear search of PostData for the first entry whose Treatment equals the current name
        // exactly. With no match, the first entry is returned, so PostData needs at least one
        // path.
        string currentTreatmentName = this.getCurrentTreatmentName();

        for (int i = 0; i < PostData.Count; i++)
        {
            Osmosis_TreatmentData potential = PostData[i].get<Osmosis_TreatmentData>();
            
            if (potential.Treatment == currentTreatmentName)
            {
                return potential;
            }
        }
        return PostData[0].get<Osmosis_TreatmentData>();
    }

    public override void end()
    {
        base.end();
        // Runs after the base end. Clearing the flag lets the coroutine finish its current pass
        // and stop.
        stopAnim_changeNeuronRate();
    }
    protected override void done()
    {

        // Same index mapping as postStart. An unrecognised treatment sets no flag, and the flag is
        // set before base.done runs.
        if (this.getCurrentTreatmentName() == "Hypertonic Saline")
        {
            answerComplete[0] = true;
        }
        if (this.getCurrentTreatmentName() == "Hypotonic Saline")
        {
            answerComplete[1] = true;
        }
        if (this.getCurrentTreatmentName() == "Isotonic Saline")
        {
            answerComplete[2] = true;
        }

        base.done();
    }
}
