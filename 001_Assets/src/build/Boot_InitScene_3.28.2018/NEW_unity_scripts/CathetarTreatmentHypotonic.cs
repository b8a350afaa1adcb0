/*
 * Drives a timed hypotonic treatment animation. 15 seconds of fixed-step time stand for a randomly
 * chosen treatment length of about three hours, and each quantity starts moving only after the one
 * before it crosses a threshold. The lifecycle matches the hypertonic script: begin or
 * applyTreatment resets and enters BEGIN, and Update moves to UPDATE when treatmentShared reports
 * UPDATE_VALUES or END_STATE. FixedUpdate then advances clock and values, and gotoEnd snaps
 * everything to its target. The chain is blood sodium below 112, then net water above 2.75, then
 * matrix pressure above 28, and each threshold computes its per-step delta once from the time left
 * in the run.
 */
using UnityEngine;


[System.Serializable]
public class HypotonicTreatment : MonoBehaviour, TreatmentScript {
	
	public HYPOTONIC_STATE state = HYPOTONIC_STATE.NULL;
	
	public GameObject waterSmoke;
	public GameObject neuronSignals;
	public GameObject BloodNaEmitter;
	public NeuronAllHilight neuronAllHilight;
	public treatmentShared treatshared;
	public SeizureController seizure;
	public soundManager BrainSoundManager;
	public object tutorial;

	/// <summary>
	/// Drawn in resetValues between 2.916 and 3.18 hours, so the goal 3600 * treatTime falls
	/// between about 10498 and 11448 simulated seconds.
	/// </summary>
	public float treatTime;
	public float numFixedUpdatesPerSecond;
	public float fixedTreatmentTimeInSeconds;
	public float treatmentTimeDistance;
	public float treatmentTimeDelta;
	public float totalNumFixedSteps;
	public float treatmentStartTime;
	public float treatElapsed;
	/// <summary>
	/// Copy of the goal, refreshed on each getElapsedTimeGoal call.
	/// </summary>
	public float elapsedTimeGoal;
	public float totalTreatTimeInSeconds;
	public float timeElapsed;
	private float b_naSick;
	private float b_presSick;
	private float n_fRateSick;
	private float m_naSick;
	private float m_presSick;
	private float netwaterSick;
	private float waterSmokeEmissionsSick;
	private float b_naAfter; 
	private float b_presAfter;
	private float n_fRateAfter;
	private float m_naAfter;
	private float m_presAfter;
	private float netwaterAfter;
	private float waterSmokeEmissionsAfter;
	private bool turnSignalsOnOnce;
	private bool turnSignalsOn;
	private bool turnSignalsOffOnce;
	private bool turnSignalsOff;
	private bool calculateMatrixNaAndPressureDeltasOnce;
	private bool calculateNetWaterDeltaOnce;
	private bool calculateNeuronRateDeltaOnce;

	public Camera mainCamera;
	public Color myfogColor;
	public Color myCamerabg;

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
	private float b_naDelta;
	private float b_presDelta;
	private float n_fRateDelta;
	private float m_naDelta;
	private float m_presDelta;
	private float netwaterDelta;
	private float waterSmokeEmissionsDelta;
	public float matrixNa, matrixPres, bloodNa, bloodPres, neuronRate, netwater;
	/// <summary>
	/// Set by gotoEnd and cleared by switchToolEvent and resetValues.
	/// </summary>
	private bool displayErrorDialogBox;

	// Use this for initialization
	public virtual void Start ()
	{
		numFixedUpdatesPerSecond = 1 / Time.fixedDeltaTime;
		fixedTreatmentTimeInSeconds = 15f;
		totalNumFixedSteps = fixedTreatmentTimeInSeconds * numFixedUpdatesPerSecond;

		// Comes after the step counts because resetValues divides by totalNumFixedSteps; treatTime
		// is set there, not in Start.
		resetValues();
	}
	
	public virtual void OnEnable()
	{
		// Whichever treatment script was enabled last is the one registered with treatshared.
		treatshared.treatmentController = this;
	}

	public virtual void begin ()
	{
		seizure.StartSeizure();
		// Signals are hidden here because this class's resetValues does not touch them.
		neuronSignals.SetActiveRecursively(false);

		state = HYPOTONIC_STATE.BEGIN;
		
		resetValues();
		
		treatshared.reset();
		treatshared.enableReplay(false);
		treatshared.shrinkVideoEnable(true);
		treatshared.gotoInit();
		treatshared.showButtonAlert (false);
		treatshared.showButtonAlert (true);
		treatshared.setAdminButton("AdminHypo");

		// Clock origin for the saline-phase count in Update and updateTime.
		treatmentStartTime = Time.time;
	}

	//called when class becomes disabled...
	//would normally called when transitioning states
	public virtual void OnDisable()
	{
		treatshared.reset();
	}
	
	public virtual void OnGUI()
	{
	}
	
	public virtual void drawButtons()
	{
		// Sits 50 pixels below the hypertonic button; a click restarts the treatment and starts
		// playback.
		if (GUI.Button (new Rect(0, 250, 100, 50), "Hypotonic")) {
			begin ();
			treatshared.play();
		}

	}
	
	// Update is called once per frame
	public virtual void Update ()
	{

		// One-shot toggle: the Once flags block repeats until the opposite request clears them,
		// and each emitter starts with a 50% chance.
		if(state == HYPOTONIC_STATE.UPDATE && turnSignalsOnOnce == false && turnSignalsOn == true)
		{
			neuronSignals.SetActiveRecursively(true);
			turnSignalsOnOnce = true;
			turnSignalsOff = false;
			turnSignalsOffOnce = false;
			Component[] childParticleEmitters = neuronSignals.GetComponentsInChildren(typeof(ParticleEmitter));	
			for (int i = 0; i < childParticleEmitters.Length; i++) {
				if(Random.value > 0.5f)
				{
					((ParticleEmitter)childParticleEmitters[i]).emit = true;
					((ParticleEmitter)childParticleEmitters[i]).Simulate(1f);
				}
				else
				{
					((ParticleEmitter)childParticleEmitters[i]).emit = false;
				}
			}
		}
		if(state == HYPOTONIC_STATE.UPDATE && turnSignalsOffOnce == false && turnSignalsOff == true)
		{
			neuronSignals.SetActiveRecursively(false);
			turnSignalsOffOnce = true;
			turnSignalsOn = false;
			turnSignalsOnOnce = false;
		}
		
		
		// Counts 1h to the clock during saline
		if (treatshared.getTreatmentState() == TREATMENT_STATE.SALINE_VIDEO)
		{
			// Integer 2700/60 is 45, so 80 real seconds give 3600 simulated seconds.
			treatElapsed = (Time.time - treatmentStartTime) * (2700/60);
			treatshared.treatElapsed = treatElapsed;
		}

		if (state == HYPOTONIC_STATE.BEGIN)
		{
			// Returning defers the end check to the next frame.
			if(treatshared.getTreatmentState() == TREATMENT_STATE.UPDATE_VALUES || treatshared.getTreatmentState() == TREATMENT_STATE.END_STATE)		{
				gotoUpdate();
				return;
			} 
		}
		if (state == HYPOTONIC_STATE.UPDATE && treatElapsed >= getElapsedTimeGoal()) {
			gotoEnd();
		}
	}
	
	/// <summary>
	/// Each value-phase call adds one fixed step and maps timeElapsed / 15 onto the random total.
	/// So the goal is reached after 15 s of fixed time whatever treatTime was drawn, and the clamp
	/// keeps treatElapsed from passing it.
	/// </summary>
	public virtual void updateTime()
	{
		if(treatshared.getPlayState() == PLAY_STATE.PLAY)
		{

			// Counts 1h to the clock during saline
			if (treatshared.getTreatmentState() == TREATMENT_STATE.SALINE_VIDEO)
			{
				treatElapsed = (Time.time - treatmentStartTime) * (2700/60);
			} 
			else if(treatshared.getTreatmentState() == TREATMENT_STATE.UPDATE_VALUES || treatshared.getTreatmentState() == TREATMENT_STATE.END_STATE)		{
				timeElapsed += fixedTreatmentTimeInSeconds/totalNumFixedSteps;
				treatElapsed = (timeElapsed / fixedTreatmentTimeInSeconds) * totalTreatTimeInSeconds;
				if (treatElapsed > 3600 * treatTime)
				{
					treatElapsed = 3600 * treatTime;
				}
			} 
			treatshared.treatElapsed = treatElapsed;
		}
	}

	public virtual void FixedUpdate ()
	{
		if(state == HYPOTONIC_STATE.UPDATE)
		{
			updateTime();
			if(treatElapsed < getElapsedTimeGoal())
			{
				// Fog lightens toward grey 200 at half the fixed step's fraction per step.
				myfogColor = Color.Lerp(myfogColor, new Color(200f/255,200f/255,200f/255), Time.deltaTime/2);
				RenderSettings.fogColor = myfogColor;
				myCamerabg = myfogColor;
				mainCamera.backgroundColor = myCamerabg;
				
				// Smoke grows by waterSmokeEmissionsDelta: (800 - 400) / 750 * 7.5 = +4 per step
				// at 50 steps per second. It hits 800 after 100 steps, and the guard stops further
				// growth.
				waterSmokeMaxEmissions = (int)waterSmoke.GetComponent<ParticleEmitter>().maxEmission;
				if(waterSmokeMaxEmissions < 800)
					waterSmokeMaxEmissions = (int)(waterSmokeMaxEmissions + waterSmokeEmissionsDelta);
				waterSmoke.GetComponent<ParticleEmitter>().maxEmission = waterSmokeMaxEmissions;
				waterSmoke.GetComponent<ParticleEmitter>().minEmission = waterSmokeMaxEmissions;
				//bloodNa and bloodPress
				if (bloodNa > b_naAfter) {
					bloodNa += b_naDelta;
				}
				if (bloodPres > b_presAfter) {
					bloodPres += b_presDelta;
				}
	
				// Blood sodium drops below 112 after about 250 steps (5 s). The net-water delta is
				// then computed once from the time left: 0.26 / (10 * 50) = 0.00052 per step, and
				// net water rises until it reaches 2.87.
				if(bloodNa < 112 && calculateNetWaterDeltaOnce == false)
				{
					calculateNetWaterDelta();
					calculateNetWaterDeltaOnce = true;
				}
				if(bloodNa < 112 && netwater < netwaterAfter)
				{
					netwater += netwaterDelta;
				}
				
				// Net water passes 2.75 about 270 steps later, near 10.4 s. The matrix deltas are
				// then fixed once: -22 and +5.5 spread over the roughly 4.6 s left.
				if(netwater > 2.75f && calculateMatrixNaAndPressureDeltasOnce == false)
				{
					calculateMatrixNaAndPressureDeltas();
					calculateMatrixNaAndPressureDeltasOnce = true;
				}
				if(netwater > 2.75f) // main matrix tx after brain related to treatment
				{
					// Matrix sodium falls while above 115, and matrix pressure rises while below
					// 32.5.
					if(matrixNa > m_naAfter)
					{
						matrixNa += m_naDelta;
					}
					if(matrixPres < m_presAfter)
					{
						matrixPres += m_presDelta;
					}	
				}
				// Matrix pressure passes 28 about 42 steps later. Neuron rate then climbs 1 over
				// the time left, with no upper check in this block; gotoEnd sets it to 5.5.
				if(matrixPres > 28 && calculateNeuronRateDeltaOnce == false)
				{
					calculateNeuronRateDelta();
					calculateNeuronRateDeltaOnce = true;
				}
				if(matrixPres > 28)
				{
					neuronRate += n_fRateDelta;
				}
			}
			else
			{
				// Reached when the clamp in updateTime makes treatElapsed equal the goal.
				gotoEnd();
			}
		}
	}
	
	/// <summary>
	/// Recomputed on every call, so a new treatTime from resetValues takes effect immediately.
	/// </summary>
	public virtual float getElapsedTimeGoal()
	{
		elapsedTimeGoal = 3600 * treatTime;
		return elapsedTimeGoal;
	}
	
	public virtual void gotoUpdate()
	{
		Debug.Log("gotoUpdate");
		state = HYPOTONIC_STATE.UPDATE;
	}

	/// <summary>
	/// Unlike the hypertonic ending, smoke keeps emitting and neither the cursor nor the sound
	/// manager is touched. All values snap to their targets before playback stops and replay is
	/// enabled.
	/// </summary>
	public virtual void gotoEnd()
	{
		state = HYPOTONIC_STATE.END;

		neuronAllHilight.resetNeuronColors();
		displayErrorDialogBox = true;
		waterSmoke.GetComponent<ParticleEmitter>().emit = true;
		turnSignalsOn = false;
		
		bloodNa = b_naAfter;
		bloodPres = b_presAfter;
		matrixNa = m_naAfter;
		matrixPres = m_presAfter;
		netwater = netwaterAfter;
		neuronRate = n_fRateAfter;
		treatshared.stop();
		treatshared.enableReplay(true);
	}

	public virtual void switchToolEvent(int tool) {
		// Switching tools clears the flag set by gotoEnd.
		displayErrorDialogBox = false;
	}

	public virtual void calculateBloodNaAndPressureDeltaHigh(float timeToGetThere)
	{
		// Per-step increment = distance / (seconds * steps per second).
		b_naDeltaHigh = b_naDistance / (timeToGetThere * numFixedUpdatesPerSecond);
		b_presDelta = b_presDistance / (timeToGetThere * numFixedUpdatesPerSecond);
	}

	public virtual void calculateBloodNaAndPressureDeltaHomeo(float timeToGetThere)
	{
		b_naDeltaHomeo = b_naDistance / (timeToGetThere * numFixedUpdatesPerSecond);
	}

	public virtual void calculateNetWaterDeltaIn(float timeToGetThere)
	{
		netwaterDeltaIn = netwaterDistance / (timeToGetThere * numFixedUpdatesPerSecond);
	}

	public virtual void calculateNetWaterDeltaHomeo(float timeToGetThere)
	{
		netwaterDeltaHomeo = netwaterDistance / (timeToGetThere * numFixedUpdatesPerSecond);
	}

	public virtual void calculateMatrixNaDelta(float timeToGetThere)
	{
		m_naDelta = m_naDistance / (timeToGetThere * numFixedUpdatesPerSecond);
	}

	public virtual void calculateMatrixPressureDelta(float timeToGetThere)
	{
		m_presDelta = m_presDistance / (timeToGetThere * numFixedUpdatesPerSecond);
	}

	public virtual void calculateNeuronRateDelta(float timeToGetThere)
	{
		n_fRateDelta = n_fRateDistance / (timeToGetThere * numFixedUpdatesPerSecond);
	}

	public virtual void calculateNetWaterDelta()
	{
		// timeLeft is the fixed time remaining in the 15-second run when a threshold fires, so the
		// value lands at its target near the run's end; a timeLeft of zero gives an infinite
		// delta.
		float timeLeft = fixedTreatmentTimeInSeconds - timeElapsed;
		netwaterDelta = (netwaterDistance) / (timeLeft * numFixedUpdatesPerSecond);
	}

	public virtual void calculateMatrixNaAndPressureDeltas()
	{
		float timeLeft = fixedTreatmentTimeInSeconds - timeElapsed;

		Debug.Log(timeLeft);
		m_naDelta = m_naDistance / (timeLeft * numFixedUpdatesPerSecond);
		m_presDelta = m_presDistance / (timeLeft * numFixedUpdatesPerSecond);
	}

	public virtual void calculateNeuronRateDelta()
	{
		float timeLeft = fixedTreatmentTimeInSeconds - timeElapsed;
		n_fRateDelta = n_fRateDistance / (timeLeft * numFixedUpdatesPerSecond);
	}

	//if the treatment is not in the "begin" state,
	//then it does "begin" state... most likely done in case the user clicks on it first...
	public virtual void applyTreatment()
	{
		if (state != HYPOTONIC_STATE.BEGIN)
			begin ();

        treatshared.play();
    }

	//reset all values like b_na, pressure, etc
	public virtual void resetValues()
	{
		timeElapsed = 0;
		Time.timeScale = 1f;
		treatElapsed = 0;
		treatshared.treatElapsed = 0;
		
		//treatment time...
		treatTime = Random.Range(2.916f, 3.18f);
		totalTreatTimeInSeconds = treatTime * 60 * 60;
		
		turnSignalsOnOnce = false;
		turnSignalsOn = false;
		turnSignalsOffOnce = false;
		turnSignalsOff = false;
		calculateNeuronRateDeltaOnce = false;
		calculateMatrixNaAndPressureDeltasOnce = false;
		calculateNetWaterDeltaOnce = false;
		
		myfogColor = new Color(120f/255,120f/255,120f/255);
		RenderSettings.fogColor = myfogColor;
		myCamerabg = myfogColor;
		mainCamera.backgroundColor = myCamerabg;

		displayErrorDialogBox = false;

		//just hardcoded values, and deltas calculated form here...
		b_naSick = 113.5f;
		b_presSick = 22f;
		n_fRateSick = 4.5f;
		m_naSick = 137f;
		m_presSick = 27f;
		netwaterSick = 2.61f;
		waterSmokeEmissionsSick = 400f;
		bloodNa = b_naSick;
		bloodPres = b_presSick;
		neuronRate = n_fRateSick;
		matrixNa = m_naSick;
		matrixPres = m_presSick;
		netwater = netwaterSick;
		
		b_naAfter = 109f;
		b_presAfter = 21f;
		n_fRateAfter = 5.5f;
		m_naAfter = 115f;
		m_presAfter = 32.5f;
		netwaterAfter = 2.87f;
		waterSmokeEmissionsAfter = 800f;
		
		b_naDistance = b_naAfter - b_naSick;
		b_presDistance = b_presAfter - b_presSick;
		n_fRateDistance = n_fRateAfter - n_fRateSick;
		m_naDistance = m_naAfter - m_naSick;
		m_presDistance = m_presAfter - m_presSick;
		netwaterDistance = netwaterAfter - netwaterSick;
		waterSmokeEmissionsDistance = waterSmokeEmissionsAfter - waterSmokeEmissionsSick;
		
		treatmentTimeDistance = fixedTreatmentTimeInSeconds;
		treatmentTimeDelta = treatmentTimeDistance / totalNumFixedSteps;
		// The blood deltas stay constant for the whole run. The other four start at zero and are
		// filled in only when FixedUpdate's thresholds fire, which is why the Once flags are
		// cleared above.
		b_naDelta = b_naDistance / totalNumFixedSteps;
		b_presDelta = b_presDistance / totalNumFixedSteps;

		n_fRateDelta = 0;
		m_naDelta = 0;
		m_presDelta = 0;
		netwaterDelta = 0;
		
		//stay exponential for waterSmoke and others...
		waterSmokeEmissionsDelta = waterSmokeEmissionsDistance / totalNumFixedSteps * ((float)fixedTreatmentTimeInSeconds / 2.0f);
		
		// Smoke restarts at the sick rate of 400 that FixedUpdate grows from.
		waterSmoke.GetComponent<ParticleEmitter>().emit = true;
		waterSmoke.GetComponent<ParticleEmitter>().maxEmission = waterSmokeEmissionsSick;
		waterSmoke.GetComponent<ParticleEmitter>().minEmission = waterSmokeEmissionsSick;
	}

	public virtual void setInactive()
	{
		// With state NULL, FixedUpdate does nothing and Update makes no state changes.
		state = HYPOTONIC_STATE.NULL;
	}

	/// <summary>
	/// The get_ accessors return the live simulated values, which gotoEnd overwrites with the
	/// targets.
	/// </summary>
	public virtual float get_matrixNa()
	{
		return matrixNa;
	}

	public virtual float get_matrixPres()
	{
		return matrixPres;
	}

	public virtual float get_bloodNa()
	{
		return bloodNa;
	}

	public virtual float get_bloodPres()
	{
		return bloodPres;
	}

	public virtual float get_neuronRate()
	{
		return neuronRate;
	}

	public virtual float get_netwater()
	{
		return netwater;
	}
}
