/*
 * Runs a timed saline-treatment simulation that moves blood, matrix, water and neuron values from
 * fixed starting levels to fixed target levels, and drives fog, camera background and particle
 * effects alongside. begin resets everything and puts the shared treatmentShared controller into
 * INIT. play on that controller then moves it through SALINE_VIDEO to UPDATE_VALUES, and Update
 * watches that shared state to switch this component from BEGIN to UPDATE. While in UPDATE,
 * FixedUpdate advances the simulated clock and the values in a chain, where each stage starts only
 * once the previous one crosses a threshold. gotoEnd snaps every value to its target and stops the
 * shared controller.
 */
using System;
using UnityEngine;

[Serializable]
public class IsotonicTreatment : MonoBehaviour, TreatmentScript
{
    /// <summary>
    /// Own phase of this component: NULL when inactive, BEGIN after begin, UPDATE while values
    /// change, END after gotoEnd.
    /// </summary>
    public ISOTONIC_STATE state;

    public GameObject waterSmoke;

    public GameObject neuronSignals;

    public GameObject BloodNaEmitter;

    public NeuronAllHilight neuronAllHilight;

    public treatmentShared treatshared;

    public SeizureController seizure;

    public soundManager BrainSoundManager;

    public Camera mainCamera;

    public Color myCamerabg;

    /// <summary>
    /// Length of the simulated treatment in hours; 6 hours gives a goal of 21600 simulated seconds
    /// in getElapsedTimeGoal.
    /// </summary>
    public float treatTime;

    public float numFixedUpdatesPerSecond;

    /// <summary>
    /// Real seconds of fixed steps over which the whole simulated treatment is played; Start sets
    /// 15.
    /// </summary>
    public float fixedTreatmentTimeInSeconds;

    public float treatmentTimeDistance;

    public float treatmentTimeDelta;

    /// <summary>
    /// Fixed steps in that window; at a 0.02 s fixed step this is 15 × 50 = 750.
    /// </summary>
    public float totalNumFixedSteps;

    public float treatmentStartTime;

    /// <summary>
    /// Simulated seconds elapsed, mirrored into treatshared.treatElapsed.
    /// </summary>
    public float treatElapsed;

    public float totalTreatTimeInSeconds;

    /// <summary>
    /// Real seconds accumulated by fixed steps since resetValues; used both for the simulated clock
    /// and for the time left when later deltas are computed.
    /// </summary>
    public float timeElapsed;

    /// <summary>
    /// Starting (Sick) levels; resetValues fills these and copies them into the live values.
    /// </summary>
    private float b_naSick;

    private float b_presSick;

    private float n_fRateSick;

    private float m_naSick;

    private float m_presSick;

    private float netwaterSick;

    private float waterSmokeEmissionsSick;

    /// <summary>
    /// Target (After) levels that the live values approach and that gotoEnd assigns outright.
    /// </summary>
    private float b_naAfter;

    private float b_presAfter;

    private float n_fRateAfter;

    private float m_naAfter;

    private float m_presAfter;

    private float netwaterAfter;

    private float waterSmokeEmissionsAfter;

    /// <summary>
    /// The Once flags record that a turn-on or turn-off request was already handled, so each
    /// request acts a single time.
    /// </summary>
    private bool turnSignalsOnOnce;

    private bool turnSignalsOn;

    private bool turnSignalsOffOnce;

    private bool turnSignalsOff;

    /// <summary>
    /// Each of these three flags makes one delta computation happen once per run; resetValues
    /// clears them.
    /// </summary>
    private bool calculateMatrixNaAndPressureDeltasOnce;

    private bool calculateNetWaterDeltaOnce;

    private bool calculateNeuronRateDeltaOnce;

    public Color myfogColor;

    /// <summary>
    /// Target minus start for each value; negative where the value falls.
    /// </summary>
    private float b_naDistance;

    private int waterSmokeMaxEmissions;

    private float b_presDistance;

    private float n_fRateDistance;

    private float m_naDistance;

    private float m_presDistance;

    private float netwaterDistance;

    private float waterSmokeEmissionsDistance;

    public float b_naDeltaHigh;

    public float b_naDeltaHomeo;

    public float netwaterDeltaIn;

    public float netwaterDeltaHomeo;

    /// <summary>
    /// Per-fixed-step increments that FixedUpdate adds to the live values.
    /// </summary>
    private float b_naDelta;

    private float b_presDelta;

    private float n_fRateDelta;

    private float m_naDelta;

    private float m_presDelta;

    private float netwaterDelta;

    private float waterSmokeEmissionsDelta;

    /// <summary>
    /// Live values, advanced by FixedUpdate and returned by the get_ methods.
    /// </summary>
    public float matrixNa;

    public float matrixPres;

    public float bloodNa;

    public float bloodPres;

    public float neuronRate;

    public float netwater;

    private bool displayErrorDialogBox;

    public IsotonicTreatment()
	{
		this.state = ISOTONIC_STATE.NULL;
	}

	public virtual void Start()
	{
		// These constants must be set before resetValues runs, because it divides by
		// totalNumFixedSteps.
		this.treatTime = 6f;
		this.totalTreatTimeInSeconds = this.treatTime * 60f * 60f;
		// With Unity's default fixedDeltaTime of 0.02 this is 50.
		this.numFixedUpdatesPerSecond = 1f / Time.fixedDeltaTime;
		this.fixedTreatmentTimeInSeconds = 15f;
		this.totalNumFixedSteps = this.fixedTreatmentTimeInSeconds * this.numFixedUpdatesPerSecond;
		this.resetValues();
	}

	public virtual void OnEnable()
	{
		// Registers this component as the shared controller's current treatment.
		this.treatshared.treatmentController = this;
	}

	public virtual void begin()
	{
		this.seizure.StartSeizure();
		// Signals stay hidden until a turn-on request is handled in UPDATE.
		this.neuronSignals.SetActiveRecursively(false);
		this.state = ISOTONIC_STATE.BEGIN;
		this.resetValues();
		// reset leaves the shared controller in END_STATE with play stopped, so gotoInit must come
		// after it; otherwise Update would see END_STATE while state is BEGIN and jump straight to
		// UPDATE.
		this.treatshared.reset();
		this.treatshared.enableReplay(false);
		this.treatshared.shrinkVideoEnable(true);
		this.treatshared.gotoInit();
		// Switching the alert off and then on makes showButtonAlert restart its timer at zero, so
		// the alert animation begins from its first frame.
		this.treatshared.showButtonAlert(false);
		this.treatshared.showButtonAlert(true);
		this.treatshared.setAdminButton("AdminIso");
		this.treatTime = 6f;
		// Base for the 45× clock used while the shared state is SALINE_VIDEO.
		this.treatmentStartTime = Time.time;
	}

	public virtual void OnDisable()
	{
		this.treatshared.reset();
	}

	public virtual void OnGUI()
	{
	}

	public virtual void drawButtons()
	{
		// Same effect as applyTreatment, except that begin runs even when state is already BEGIN.
		if (GUI.Button(new Rect(0f, 300f, 100f, 50f), "Isotonic"))
		{
			this.begin();
			this.treatshared.play();
		}
	}

	public virtual void Update()
	{
		int i = 0;
		Component[] array;
		// Handles a turn-on request once: shows the signals and gives each particle emitter a 50%
		// chance to emit, pre-simulating one second on those that do so they already hold
		// particles.
		if (this.state == ISOTONIC_STATE.UPDATE && !this.turnSignalsOnOnce && this.turnSignalsOn)
		{
			this.neuronSignals.SetActiveRecursively(true);
			this.turnSignalsOnOnce = true;
			// Clearing the off flags lets a later turn-off request take effect again.
			this.turnSignalsOff = false;
			this.turnSignalsOffOnce = false;
			array = this.neuronSignals.GetComponentsInChildren(typeof(ParticleEmitter));
			while (i < array.Length)
			{
				if (UnityEngine.Random.value > 0.5f)
				{
					((ParticleEmitter)array[i]).emit = true;
					((ParticleEmitter)array[i]).Simulate(1f);
				}
				else
				{
					((ParticleEmitter)array[i]).emit = false;
				}
				i++;
			}
		}
		// Mirror of the block above for a turn-off request.
		if (this.state == ISOTONIC_STATE.UPDATE && !this.turnSignalsOffOnce && this.turnSignalsOff)
		{
			this.neuronSignals.SetActiveRecursively(false);
			this.turnSignalsOffOnce = true;
			this.turnSignalsOn = false;
			this.turnSignalsOnOnce = false;
		}
		if (this.treatshared.getTreatmentState() == TREATMENT_STATE.SALINE_VIDEO)
		{
			// Each real second counts as 45 simulated seconds during the video phase.
			this.treatElapsed = (Time.time - this.treatmentStartTime) * 45f;
			this.treatshared.treatElapsed = this.treatElapsed;
		}
		// BEGIN advances only once the shared controller has left INIT and SALINE_VIDEO.
		if (this.state == ISOTONIC_STATE.BEGIN && (this.treatshared.getTreatmentState() == TREATMENT_STATE.UPDATE_VALUES || this.treatshared.getTreatmentState() == TREATMENT_STATE.END_STATE))
		{
			this.gotoUpdate();
		}
		else if (this.state == ISOTONIC_STATE.UPDATE && !(this.treatElapsed < this.getElapsedTimeGoal()))
		{
			// Whichever of Update and FixedUpdate first sees the goal calls gotoEnd; the END state
			// then keeps the other from calling it again.
			this.gotoEnd();
		}
	}

	public virtual void updateTime()
	{
		// The clock moves only while the shared controller is playing, so pause freezes it.
		if (this.treatshared.getPlayState() == PLAY_STATE.PLAY)
		{
			if (this.treatshared.getTreatmentState() == TREATMENT_STATE.SALINE_VIDEO)
			{
				this.treatElapsed = (Time.time - this.treatmentStartTime) * 45f;
			}
			else if (this.treatshared.getTreatmentState() == TREATMENT_STATE.UPDATE_VALUES || this.treatshared.getTreatmentState() == TREATMENT_STATE.END_STATE)
			{
				// Adds 15 / 750 = 0.02 s per step, one fixed step's worth.
				this.timeElapsed += this.fixedTreatmentTimeInSeconds / this.totalNumFixedSteps;
				// Maps the 15-second window onto the full treatment: at 50 steps per second each
				// step adds 0.02 / 15 × 21600 = 28.8 simulated seconds. The value is rebuilt from
				// timeElapsed, so time counted by the 45× video clock is replaced here.
				this.treatElapsed = this.timeElapsed / this.fixedTreatmentTimeInSeconds * this.totalTreatTimeInSeconds;
				// Clamp to the goal so the reported time never exceeds treatTime hours.
				if (this.treatElapsed > 3600f * this.treatTime)
				{
					this.treatElapsed = 3600f * this.treatTime;
				}
			}
			this.treatshared.treatElapsed = this.treatElapsed;
		}
	}

	public virtual void FixedUpdate()
	{
		// Nothing moves outside UPDATE.
		if (this.state == ISOTONIC_STATE.UPDATE)
		{
			this.updateTime();
			if (this.treatElapsed >= this.getElapsedTimeGoal())
			{
				this.gotoEnd();
			}
			else
			{
				// Fades the fog from the 120/255 grey set by resetValues toward 90/255. The lerp
				// fraction is half the step time, so the fade slows as it nears the target.
				this.myfogColor = Color.Lerp(this.myfogColor, new Color(90f / 255f, 90f / 255f, 90f / 255f), Time.deltaTime / 2f);
				RenderSettings.fogColor = this.myfogColor;
				this.myCamerabg = this.myfogColor;
				this.mainCamera.backgroundColor = this.myCamerabg;
				this.waterSmokeMaxEmissions = (int)this.waterSmoke.GetComponent<ParticleEmitter>().maxEmission;
				// While above 100, emission falls by waterSmokeEmissionsDelta (-3 with the
				// defaults) per step: from 400 it reaches exactly 100 after 100 steps, 2 seconds
				// at 50 Hz, and then stays there.
				if (this.waterSmokeMaxEmissions > 100)
				{
					this.waterSmokeMaxEmissions = (int)((float)this.waterSmokeMaxEmissions + this.waterSmokeEmissionsDelta);
				}
				// Min and max are kept equal so the emitter emits a fixed amount.
				this.waterSmoke.GetComponent<ParticleEmitter>().maxEmission = (float)this.waterSmokeMaxEmissions;
				this.waterSmoke.GetComponent<ParticleEmitter>().minEmission = (float)this.waterSmokeMaxEmissions;
				// Blood Na climbs by 5.5 / 750 per step, reaching 119 at about the end of the
				// 15-second window.
				if (!(this.bloodNa >= this.b_naAfter))
				{
					this.bloodNa += this.b_naDelta;
				}
				if (!(this.bloodPres >= this.m_presAfter))
				{
					this.bloodPres += this.b_presDelta;
				}
				// Second stage: once blood Na passes 117 (about 477 steps in), the water delta is
				// computed once from the time left, so water reaches its target near the end of
				// the window.
				if (this.bloodNa > 117f && !this.calculateNetWaterDeltaOnce)
				{
					this.calculateNetWaterDelta();
					this.calculateNetWaterDeltaOnce = true;
				}
				if (this.bloodNa > 117f && !(this.netwater <= this.netwaterAfter))
				{
					this.netwater += this.netwaterDelta;
				}
				// Third stage: when water drops below 2.4, the matrix deltas are computed once
				// over the remaining time; matrix Na has zero distance, so only pressure changes,
				// from 27 toward 24.
				if (!(this.netwater >= 2.4f) && !this.calculateMatrixNaAndPressureDeltasOnce)
				{
					this.calculateMatrixNaAndPressureDeltas();
					this.calculateMatrixNaAndPressureDeltasOnce = true;
				}
				// There is no check against the target here; the delta is sized to arrive as the
				// window closes, and gotoEnd assigns the exact target.
				if (!(this.netwater >= 2.4f))
				{
					this.matrixNa += this.m_naDelta;
					this.matrixPres += this.m_presDelta;
				}
				// Fourth stage: once matrix pressure falls below 25, the neuron rate delta (4.5
				// toward 4.1) is computed once over the remaining time.
				if (!(this.matrixPres >= 25f) && !this.calculateNeuronRateDeltaOnce)
				{
					this.calculateNeuronRateDelta();
					this.calculateNeuronRateDeltaOnce = true;
				}
				if (!(this.matrixPres >= 25f))
				{
					this.neuronRate += this.n_fRateDelta;
				}
			}
		}
	}

	public virtual float getElapsedTimeGoal()
	{
		return 3600f * this.treatTime;
	}

	public virtual void gotoUpdate()
	{
		Debug.Log("gotoUpdate");
		this.state = ISOTONIC_STATE.UPDATE;
	}

	public virtual void gotoEnd()
	{
		this.state = ISOTONIC_STATE.END;
		this.neuronAllHilight.resetNeuronColors();
		this.displayErrorDialogBox = true;
		this.waterSmoke.GetComponent<ParticleEmitter>().emit = true;
		this.turnSignalsOn = false;
		// Snapping every value to its target removes any shortfall left by the per-step approach.
		this.bloodNa = this.b_naAfter;
		this.bloodPres = this.b_presAfter;
		this.matrixNa = this.m_naAfter;
		this.matrixPres = this.m_presAfter;
		this.netwater = this.netwaterAfter;
		this.neuronRate = this.n_fRateAfter;
		Screen.lockCursor = false;
		Cursor.visible = true;
		// stop moves the shared controller to STOP and END_STATE; with replay enabled, its control
		// button then reads treatButton_replay.
		this.treatshared.stop();
		this.treatshared.enableReplay(true);
	}

	public virtual void switchToolEvent(int tool)
	{
	}

	/// <summary>
	/// Each of these calculators divides a distance by the number of fixed steps in timeToGetThere
	/// seconds. This one also overwrites b_presDelta, which FixedUpdate uses for blood pressure.
	/// </summary>
	public virtual void calculateBloodNaAndPressureDeltaHigh(float timeToGetThere)
	{
		this.b_naDeltaHigh = this.b_naDistance / (timeToGetThere * this.numFixedUpdatesPerSecond);
		this.b_presDelta = this.b_presDistance / (timeToGetThere * this.numFixedUpdatesPerSecond);
	}

	public virtual void calculateBloodNaAndPressureDeltaHomeo(float timeToGetThere)
	{
		this.b_naDeltaHomeo = this.b_naDistance / (timeToGetThere * this.numFixedUpdatesPerSecond);
	}

	public virtual void calculateNetWaterDeltaIn(float timeToGetThere)
	{
		this.netwaterDeltaIn = this.netwaterDistance / (timeToGetThere * this.numFixedUpdatesPerSecond);
	}

	public virtual void calculateNetWaterDeltaHomeo(float timeToGetThere)
	{
		this.netwaterDeltaHomeo = this.netwaterDistance / (timeToGetThere * this.numFixedUpdatesPerSecond);
	}

	public virtual void calculateMatrixNaDelta(float timeToGetThere)
	{
		this.m_naDelta = this.m_naDistance / (timeToGetThere * this.numFixedUpdatesPerSecond);
	}

	public virtual void calculateMatrixPressureDelta(float timeToGetThere)
	{
		this.m_presDelta = this.m_presDistance / (timeToGetThere * this.numFixedUpdatesPerSecond);
	}

	/// <summary>
	/// Example: a neuron rate distance of -0.4 over 5 s at 50 steps per second gives -0.0016 per
	/// step. The overload without a parameter uses the time left in the window instead.
	/// </summary>
	public virtual void calculateNeuronRateDelta(float timeToGetThere)
	{
		this.n_fRateDelta = this.n_fRateDistance / (timeToGetThere * this.numFixedUpdatesPerSecond);
	}

	public virtual void calculateNetWaterDelta()
	{
		// Time left in the 15-second window; the whole distance is spread across the remaining
		// steps.
		float num = this.fixedTreatmentTimeInSeconds - this.timeElapsed;
		this.netwaterDelta = this.netwaterDistance / (num * this.numFixedUpdatesPerSecond);
	}

	public virtual void calculateMatrixNaAndPressureDeltas()
	{
		// Same remaining-time spread as calculateNetWaterDelta, applied to matrix Na and pressure.
		float num = this.fixedTreatmentTimeInSeconds - this.timeElapsed;
		this.m_naDelta = this.m_naDistance / (num * this.numFixedUpdatesPerSecond);
		this.m_presDelta = this.m_presDistance / (num * this.numFixedUpdatesPerSecond);
	}

	public virtual void calculateNeuronRateDelta()
	{
		// Same remaining-time spread, applied to the neuron rate.
		float num = this.fixedTreatmentTimeInSeconds - this.timeElapsed;
		this.n_fRateDelta = this.n_fRateDistance / (num * this.numFixedUpdatesPerSecond);
	}

	public virtual void applyTreatment()
	{
		// Starts a new run only when not already waiting in BEGIN, so a repeated call just resumes
		// play.
		if (this.state != ISOTONIC_STATE.BEGIN)
		{
			this.begin();
		}
		this.treatshared.play();
	}

	public virtual void resetValues()
	{
		this.timeElapsed = 0f;
		// Undoes any time scale of 0 left by treatshared.pause.
		Time.timeScale = 1f;
		this.treatElapsed = 0f;
		this.treatshared.treatElapsed = 0f;
		this.turnSignalsOnOnce = false;
		this.turnSignalsOn = false;
		this.turnSignalsOffOnce = false;
		this.turnSignalsOff = false;
		this.calculateNeuronRateDeltaOnce = false;
		this.calculateMatrixNaAndPressureDeltasOnce = false;
		this.calculateNetWaterDeltaOnce = false;
		this.myfogColor = new Color(120f / 255f, 120f / 255f, 120f / 255f);
		RenderSettings.fogColor = this.myfogColor;
		this.myCamerabg = this.myfogColor;
		this.mainCamera.backgroundColor = this.myCamerabg;
		this.displayErrorDialogBox = false;
		// Starting and target levels are rebuilt on every reset, so each run starts from the same
		// state.
		this.b_naSick = 113.5f;
		this.b_presSick = 22f;
		this.n_fRateSick = 4.5f;
		this.m_naSick = 137f;
		this.m_presSick = 27f;
		this.netwaterSick = 2.61f;
		this.waterSmokeEmissionsSick = 400f;
		this.bloodNa = this.b_naSick;
		this.bloodPres = this.b_presSick;
		this.neuronRate = this.n_fRateSick;
		this.matrixNa = this.m_naSick;
		this.matrixPres = this.m_presSick;
		this.netwater = this.netwaterSick;
		this.b_naAfter = 119f;
		this.b_presAfter = 23.5f;
		this.n_fRateAfter = 4.1f;
		this.m_naAfter = 137f;
		this.m_presAfter = 24f;
		this.netwaterAfter = 1f;
		this.waterSmokeEmissionsAfter = 100f;
		this.b_naDistance = this.b_naAfter - this.b_naSick;
		this.b_presDistance = this.b_presAfter - this.b_presSick;
		this.n_fRateDistance = this.n_fRateAfter - this.n_fRateSick;
		this.m_naDistance = this.m_naAfter - this.m_naSick;
		this.m_presDistance = this.m_presAfter - this.m_presSick;
		this.netwaterDistance = this.netwaterAfter - this.netwaterSick;
		this.waterSmokeEmissionsDistance = this.waterSmokeEmissionsAfter - this.waterSmokeEmissionsSick;
		this.treatmentTimeDistance = this.fixedTreatmentTimeInSeconds;
		// 0.02 s per step with the defaults.
		this.treatmentTimeDelta = this.treatmentTimeDistance / this.totalNumFixedSteps;
		// The blood deltas are fixed up front over all 750 steps; the other deltas start at zero
		// and are computed by the stage checks in FixedUpdate.
		this.b_naDelta = this.b_naDistance / this.totalNumFixedSteps;
		this.b_presDelta = this.b_presDistance / this.totalNumFixedSteps;
		this.n_fRateDelta = 0f;
		this.m_naDelta = 0f;
		this.m_presDelta = 0f;
		this.netwaterDelta = 0f;
		// (100 - 400) / 750 × 7.5 = -3 per step, so smoke emission reaches 100 after 100 of the
		// 750 steps.
		this.waterSmokeEmissionsDelta = this.waterSmokeEmissionsDistance / this.totalNumFixedSteps * (this.fixedTreatmentTimeInSeconds / 2f);
		((ParticleEmitter)this.BloodNaEmitter.GetComponent(typeof(ParticleEmitter))).minEmission = 150f;
		((ParticleEmitter)this.BloodNaEmitter.GetComponent(typeof(ParticleEmitter))).maxEmission = 150f;
		this.waterSmoke.GetComponent<ParticleEmitter>().emit = true;
		this.waterSmoke.GetComponent<ParticleEmitter>().maxEmission = this.waterSmokeEmissionsSick;
		this.waterSmoke.GetComponent<ParticleEmitter>().minEmission = this.waterSmokeEmissionsSick;
	}

	public virtual void setInactive()
	{
		// Returning to NULL stops Update and FixedUpdate from advancing this treatment.
		this.state = ISOTONIC_STATE.NULL;
	}

	public virtual float get_matrixNa()
	{
		return this.matrixNa;
	}

	public virtual float get_matrixPres()
	{
		return this.matrixPres;
	}

	public virtual float get_bloodNa()
	{
		return this.bloodNa;
	}

	public virtual float get_bloodPres()
	{
		return this.bloodPres;
	}

	public virtual float get_neuronRate()
	{
		return this.neuronRate;
	}

	public virtual float get_netwater()
	{
		return this.netwater;
	}
}
