/*
 * Feeds values from a treatment script inside a loaded brain simulation into HUD sliders and text
 * aliases. After loading, it waits for the first simulation scene, finds the treatment component
 * by its serialized type name, and subscribes to administer and replay events that rerun the
 * treatment. Once started, it refreshes the labels and main sliders on every window-manager
 * update. A one-shot update handler copies the script's starting values into the ghost sliders as
 * soon as the script exists. Every script-dependent step checks for null first, because the script
 * may not be found until the scene loads.
 */
using System;
using Castle;
using Castle.Generics;
using CyleTia;
using CyleTia.Widgets;

[System.Xml.Serialization.XmlType("HUDUpdater_WIDGET")]
public class HUDUpdater_WIDGET : UtilityWidget
{
    /// <summary>
    /// Set to true by the administer handler; hidden in the editor but still a public serialized
    /// field.
    /// </summary>
    [Castle.Serialization.Attribute("EditorHide")]
    public bool HasAdministered;
    /// <summary>
    /// Found in sim_OnLoaded and stays null until the simulation's first scene has loaded and holds
    /// a matching component.
    /// </summary>
    protected TreatmentScript script;

    public ObservableEventPathObject AdministerEvent = new ObservableEventPathObject();
    public ObservableEventPathObject ReplayEvent = new ObservableEventPathObject();

    [System.Xml.Serialization.XmlIgnore]
    public ObservableEvent OnReplayTreatment = new ObservableEvent();

    public WindowPath MatrixNa_Slider = new WindowPath();
    public WindowPath MatrixNa_GhostSlider = new WindowPath();

    public WindowPath MatrixPressure_Slider = new WindowPath();
    public WindowPath MatrixPressure_GhostSlider = new WindowPath();

    public WindowPath BloodNa_Slider = new WindowPath();
    public WindowPath BloodNa_GhostSlider = new WindowPath();

    public WindowPath BloodPressure_Slider = new WindowPath();
    public WindowPath BloodPressure_GhostSlider = new WindowPath();

    public WindowPath NeuronFiringRate_Slider = new WindowPath();
    public WindowPath NeuronFiringRate_GhostSlider = new WindowPath();

    public WindowPath FreeWaterBowtie_Slider = new WindowPath();

    public ObjectPath BrainSimWidget = new ObjectPath();
    /// <summary>
    /// Type name resolved through the serialization type lookup, so it must match a registered type
    /// exactly.
    /// </summary>
    public string TreatmentScriptName = string.Empty;

    public dtTextAlias MatrixNa_Dt = new dtTextAlias();
    public dtTextAlias MatrixPressure_Dt = new dtTextAlias();
    public dtTextAlias BloodNa_Dt = new dtTextAlias();
    public dtTextAlias BloodPressure_Dt = new dtTextAlias();
    public dtTextAlias NeuronFiringRate_Dt = new dtTextAlias();

    public HUDUpdater_WIDGET()
    {
    }

    public override void doneLoading()
    {
        base.doneLoading();

        // An unresolved path is only logged here; loading continues and the next step still reads
        // the widget through this path.
        if (!BrainSimWidget.IsResolved)
        {
            UnityEngine.Debug.LogError(string.Format("HUDUpdater_WIDGET did not resolve BrainSimWidget:{0}.", BrainSimWidget.str));
        }

        if (script == null)
        {
            // Only scene 0 is checked. If it has already loaded, the script is found right away;
            // otherwise the lookup waits for the scene's load event.
            if (BrainSimWidget.get<CyleTia.Widgets.iSimWidget>().Sim.SimScenes[0].IsLoaded)
            {
                sim_OnLoaded();
            }
            else
            {
                BrainSimWidget.get<CyleTia.Widgets.iSimWidget>().Sim.SimScenes[0].OnSimLoaded += sim_OnLoaded;
            }

        }
        // Event paths left empty are skipped, so either event can be omitted from the layout.
        if (AdministerEvent.ObservedEvent != null)
        {
            AdministerEvent.ObservedEvent.onFire += handle_AdministerEvent;
        }
        if (ReplayEvent.ObservedEvent != null)
        {
            ReplayEvent.ObservedEvent.onFire += handle_ReplayEvent;
        }
    }

    void sim_OnLoaded()
    {
        // A missing type is logged and the component lookup below still runs; if nothing is found,
        // script stays null and the null checks in later methods skip the HUD updates.
        Type componentType = Castle.Serialization.SerializationInfo.GetType(TreatmentScriptName);
        if (componentType == null)
        {
            UnityEngine.Debug.LogError(string.Format("HUDUpdater_WIDGET cannot find TreatmentScriptName:{0}. Invalid Type\n Check your spelling.", TreatmentScriptName));
        }

        script = (BrainSimWidget.get<CyleTia.Widgets.iSimWidget>().Sim.SimScenes[0].TopGameObject.GetComponentInChildren(componentType) as TreatmentScript);
        if (script == null)
        {
            UnityEngine.Debug.LogError(string.Format("HUDUpdater_WIDGET cannot find TreatmentScript Component with Type:{0}. \n Check your spelling of type. \n Check the BrainSimWidget.Sim is loaded and has a {0}.", TreatmentScriptName));
        }
        updateLabels();
    }

    void handle_AdministerEvent(ObservableEventBase e)
    {
        // Administering resets the script's values before begin and applyTreatment, so each
        // administer starts from the reset state; replay skips the reset.
        script.resetValues();
        script.begin();
        script.applyTreatment();
        HasAdministered = true;
    }

    void handle_ReplayEvent(ObservableEventBase e)
    {
        script.begin();
        script.applyTreatment();

        // The replay event is raised after the treatment has been applied, so listeners see the
        // updated values.
        if (OnReplayTreatment != null)
        {
            OnReplayTreatment.fire();
        }
    }

    public override void start()
    {
        base.start();

        // Many widget scripts apply state assuming the scene has already loaded.
        // But all the widgets are started before the scene has loaded.
        Unit.TopWindow.WindowManager.OnUpdate -= delay_ApplyState_OnStart;
        // Removing before adding keeps a second start call from registering the handler twice.
        Unit.TopWindow.WindowManager.OnUpdate += delay_ApplyState_OnStart;

        Unit.TopWindow.WindowManager.OnUpdate -= onUpdate;
        Unit.TopWindow.WindowManager.OnUpdate += onUpdate;
    }

    void delay_ApplyState_OnStart()
    {
        // Called on every update until the script exists. It then unsubscribes itself, so the
        // ghost sliders are set exactly once, to the values right after begin().
        if (script != null)
        {
            script.begin();

            MatrixNa_GhostSlider.getWindow<cuiSlider>().SliderValue = this.script.get_matrixNa();
            MatrixPressure_GhostSlider.getWindow<cuiSlider>().SliderValue = script.get_matrixPres();
            BloodNa_GhostSlider.getWindow<cuiSlider>().SliderValue = script.get_bloodNa();
            BloodPressure_GhostSlider.getWindow<cuiSlider>().SliderValue = script.get_bloodPres();
            UnityEngine.Debug.Log(script.get_bloodPres());
            NeuronFiringRate_GhostSlider.getWindow<cuiSlider>().SliderValue = script.get_neuronRate();

            Unit.TopWindow.WindowManager.OnUpdate -= delay_ApplyState_OnStart;
        }
    }

    private int counter = 0;

    /// <summary>
    /// Because counter %= 1 always sets it back to 0, the check always passes and the labels
    /// refresh on every update.
    /// </summary>
    private void onUpdate()
    {
        if (counter == 0)
        {
            updateLabels();
        }
        counter++;
        counter %= 1;
    }

    private void updateLabels()
    {
        if (script != null)
        {
            // The integer cast truncates toward zero, so 140.9 shows as "140".
            MatrixNa_Dt.RawValue = ((int)script.get_matrixNa()).ToString();
            MatrixPressure_Dt.RawValue = ((int)script.get_matrixPres()).ToString();
            BloodNa_Dt.RawValue = ((int)script.get_bloodNa()).ToString();
            BloodPressure_Dt.RawValue = ((int)script.get_bloodPres()).ToString();
            // The custom format keeps one decimal and drops a leading zero: 7.26 shows as "7.3"
            // and 0.5 shows as ".5".
            NeuronFiringRate_Dt.RawValue = script.get_neuronRate().ToString("##.0");

            MatrixNa_Slider.getWindow<cuiSlider>().SliderValue = script.get_matrixNa();
            MatrixPressure_Slider.getWindow<cuiSlider>().SliderValue = script.get_matrixPres();
            BloodNa_Slider.getWindow<cuiSlider>().SliderValue = script.get_bloodNa();
            BloodPressure_Slider.getWindow<cuiSlider>().SliderValue = script.get_bloodPres();
            NeuronFiringRate_Slider.getWindow<cuiSlider>().SliderValue = script.get_neuronRate();
            // The free-water bowtie has a slider but no text alias, and no ghost slider is set for
            // it on start.
            FreeWaterBowtie_Slider.getWindow<cuiSlider>().SliderValue = script.get_netwater();
        }
    }

    public override void end()
    {
        base.end();
        if (script != null)
        {
            // The script is only deactivated if it was found; the update subscription is removed
            // either way.
            script.setInactive();
        }

        Unit.TopWindow.WindowManager.OnUpdate -= onUpdate;
    }
}
