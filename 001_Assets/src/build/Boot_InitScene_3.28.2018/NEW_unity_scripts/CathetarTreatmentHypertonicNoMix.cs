/*
 * Drives a timed hypertonic treatment animation for the brain scene: a six-hour treatment is
 * squeezed into 15 seconds of fixed-step time. During that time blood sodium and pressure, net
 * water, matrix sodium and pressure, and neuron firing rate move from fixed "sick" values toward
 * fixed "after" values. begin or applyTreatment resets everything through resetValues and enters
 * BEGIN. Update switches to UPDATE once treatmentShared reports UPDATE_VALUES or END_STATE, and
 * FixedUpdate then advances the clock and applies precomputed per-step deltas in five equal time
 * segments. gotoEnd snaps every value to its target and enables replay; the get_ accessors expose
 * the current values.
 */
using UnityEngine;

[System.Serializable]
public class HypertonicTreatment : MonoBehaviour, TreatmentScript {
	
	//states
	//0-> state not currently treated in a hypertonic way
	//1-> treat with a hypertonic treatment analogy
	//2-> go back to homeostasis
	//3-> brain alive
	
	public HYPERTONIC_STATE state = HYPERTONIC_STATE.NULL;
	
	public GameObject waterSmoke;
	public GameObject neuronSignals;
	public GameObject BloodNaEmitter;
	public NeuronAllHilight neuronAllHilight;
	public treatmentShared treatshared;
	public SeizureController seizure;
	public soundManager BrainSoundManager;

	/// <summary>
	/// Simulated treatment length in hours; 3600 * treatTime is the elapsed-time goal, 21600
	/// seconds for the 6 hours set in Start and begin.
	/// </summary>
	public float treatTime;
	/// <summary>
	/// Set in Start as 1 / Time.fixedDeltaTime, e.g. 50 for a 0.02 s step; every per-step delta
	/// divides by it.
	/// </summary>
	public float numFixedUpdatesPerSecond;
	public float fixedTreatmentTimeInSeconds;
	public float treatmentTimeDistance;
	public float treatmentTimeDelta;
	/// <summary>
	/// Number of FixedUpdate steps in the 15-second compressed run, 750 at 50 steps per second.
	/// </summary>
	public float totalNumFixedSteps;
	public float treatmentStartTime;
	public float treatElapsed;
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
	/// <summary>
	/// One fifth of the 15-second run, 3 seconds; FixedUpdate splits the run into five segments of
	/// this length.
	/// </summary>
	private float treatmentSegmentTime;
	public float matrixNa, matrixPres, bloodNa, bloodPres, neuronRate, netwater;
	
	// Use this for initialization
	public virtual void Start ()
	{
		treatTime = 6f;
		totalTreatTimeInSeconds = treatTime * 60 * 60;
		numFixedUpdatesPerSecond = 1 / Time.fixedDeltaTime;
		fixedTreatmentTimeInSeconds = 15f;
		totalNumFixedSteps = fixedTreatmentTimeInSeconds * numFixedUpdatesPerSecond;

		// Must come after the lines above, because resetValues divides by totalNumFixedSteps and
		// numFixedUpdatesPerSecond, which would still be zero otherwise.
		resetValues();
	

	}

	public virtual void OnEnable()
	{
		// Registers this component each time it is enabled, so whichever treatment script was
		// enabled last is the one treatshared holds.
		treatshared.treatmentController = this;
	}

	//this function is called whenever the HypertonicTreatment class is active through the update call
	public virtual void begin ()
	{
		// Restarts the run from scratch: seizure on, state BEGIN, all values back to sick levels,
		// and the shared controller returned to its initial state; the saline clock origin is
		// taken at the end.
		seizure.StartSeizure();

		state = HYPERTONIC_STATE.BEGIN;
		
		resetValues();

		treatshared.reset();
		treatshared.enableReplay(false);
		treatshared.shrinkVideoEnable(true);
		treatshared.gotoInit();
		treatshared.showButtonAlert (false);
		treatshared.showButtonAlert (true);

		treatshared.setAdminButton("AdminHyper");

		treatTime = 6f;

		treatmentStartTime = Time.time;
		
		waterSmoke.GetComponent<ParticleEmitter>().emit = true;
		waterSmoke.GetComponent<ParticleEmitter>().maxEmission = waterSmokeEmissionsSick;
		waterSmoke.GetComponent<ParticleEmitter>().minEmission = waterSmokeEmissionsSick;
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

		// Immediate-mode button; a click restarts the treatment and starts shared playback in the
		// same frame.
		if (GUI.Button (new Rect(0, 200, 100, 50), "Hypertonic")) {
			begin ();
			treatshared.play();
		}

	}

	// Update is called once per frame
	public virtual void Update ()
	{
		// Runs once per request: turnSignalsOnOnce blocks repeats until a turn-off request clears
		// it. Each child emitter is switched on with a 50% chance and pre-simulated by one second.
		if(state == HYPERTONIC_STATE.UPDATE && turnSignalsOnOnce == false && turnSignalsOn == true)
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
		// Turning off clears the on flags, so a later request can turn the signals on again.
		if(state == HYPERTONIC_STATE.UPDATE && turnSignalsOffOnce == false && turnSignalsOff == true)
		{
			neuronSignals.SetActiveRecursively(false);
			turnSignalsOffOnce = true;
			turnSignalsOn = false;
			turnSignalsOnOnce = false;
		}
		
		// Counts 1h to the clock during saline
		if (treatshared.getTreatmentState() == TREATMENT_STATE.SALINE_VIDEO)
		{
			// 2700/60 is integer division giving exactly 45, so 80 real seconds of the saline
			// video count as 3600 simulated seconds.
			treatElapsed = (Time.time - treatmentStartTime) * (2700/60);
			treatshared.treatElapsed = treatElapsed;
		}

		if (state == HYPERTONIC_STATE.BEGIN)
		{
			// Returning here defers the end check below to the next frame.
			if(treatshared.getTreatmentState() == TREATMENT_STATE.UPDATE_VALUES || treatshared.getTreatmentState() == TREATMENT_STATE.END_STATE)		{
				gotoUpdate();
				return;
			} 
		}
		
		// End check in frame time; FixedUpdate makes the same goal check on the fixed clock.
		if (state == HYPERTONIC_STATE.UPDATE && treatElapsed >= getElapsedTimeGoal()) {
			gotoEnd();
		}
	}
	
	/// <summary>
	/// Advances the simulated clock only while shared playback is in PLAY. In the value phase each
	/// call adds 15 / 750 = 0.02 s, which equals Time.fixedDeltaTime, and maps timeElapsed linearly
	/// onto 21600 s. So 15 s of fixed time reach the six-hour goal, and the clamp stops it there.
	/// The value-phase formula uses timeElapsed alone, so treatElapsed does not continue from the
	/// saline count.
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
		// Only UPDATE runs the simulation. After updateTime, every value change below is keyed on
		// timeElapsed or on thresholds.
		if(state == HYPERTONIC_STATE.UPDATE)
		{
			updateTime();
			if(treatElapsed < getElapsedTimeGoal())
			{
				// Past one simulated hour (timeElapsed above 2.5 s) the smoke rate changes by
				// waterSmokeEmissionsDelta per step, -4 at 50 steps per second, so 400 reaches 0
				// after 100 steps. The fog also fades toward dark grey; inside FixedUpdate
				// Time.deltaTime is the fixed step.
				if (treatElapsed > 3600)
				{
					waterSmokeMaxEmissions = (int)waterSmoke.GetComponent<ParticleEmitter>().maxEmission;
					// The guard stops further decreases once the rate is no longer positive.
					if(waterSmokeMaxEmissions > 0)
						waterSmokeMaxEmissions = (int)(waterSmokeMaxEmissions + waterSmokeEmissionsDelta);
					waterSmoke.GetComponent<ParticleEmitter>().maxEmission = waterSmokeMaxEmissions;
					waterSmoke.GetComponent<ParticleEmitter>().minEmission = waterSmokeMaxEmissions;
					myfogColor = Color.Lerp(myfogColor, new Color(70f/255, 70f/255, 70f/255), Time.deltaTime * 0.5f);
					RenderSettings.fogColor = myfogColor;
					myCamerabg = myfogColor;
					mainCamera.backgroundColor = myCamerabg;
				}
				// netwater first drops past 1.52 during segment 2, which switches the smoke off.
				if (netwater <= 1.52f)
				{
					waterSmoke.GetComponent<ParticleEmitter>().emit = false;
				}
				// 14400 simulated seconds is a timeElapsed of 10 s, inside segment 4.
				if (treatElapsed > 14400) // turn on signals when second segment of treatment is reached
				{
					turnSignalsOn = true;
				}
				float treatmentSegmentTime2 = treatmentSegmentTime;
				
				// Segment 1 (timeElapsed under 3 s): blood sodium climbs 46.5, from 113.5 to 160,
				// over 150 steps at 0.31 per step. Pressure rises 2.5 to 24.5 and is pinned to
				// that target afterwards.
				if(timeElapsed < 1 * treatmentSegmentTime2)
				{
					bloodNa += b_naDeltaHigh;
					bloodPres += b_presDelta;
				}
				else
					bloodPres = b_presAfter;
				// Segment 2: net water falls 2.21 toward 0.4 over 150 steps while blood sodium is
				// held at 160. The strict comparisons mean a step landing exactly on a boundary
				// updates neither neighbouring segment.
				if (timeElapsed > 1 * treatmentSegmentTime2 && timeElapsed < 2 * treatmentSegmentTime2)
				{
					netwater += netwaterDeltaIn;
					bloodNa = 160;
				}
				
				// Segment 3: matrix pressure falls 15.9, from 27 toward 11.1, about 0.106 per
				// step.
				if (timeElapsed > 2 * treatmentSegmentTime2 && timeElapsed < 3 * treatmentSegmentTime2)
				{
					bloodNa = 160;//homeostatis bloodNa resettle
					matrixPres += m_presDelta;
				}
				
				// Segment 4: matrix sodium rises 2, from 137 to 139; the two blocks below also run
				// only in this segment.
				if ( timeElapsed > 3 * treatmentSegmentTime2 && timeElapsed < 4 * treatmentSegmentTime2)
				{
					matrixNa += m_naDelta;
				}

				//varying netwater
				if( timeElapsed > 3 * treatmentSegmentTime2 && timeElapsed < 4 * treatmentSegmentTime2 && netwater < netwaterAfter)
				{
					// The homeostasis delta (1.12 over 150 steps) is scaled by 1.2, so net water
					// climbs from 0.4 to 1.52 in about 125 of the 150 steps, and the netwaterAfter
					// check stops it there.
					netwater += netwaterDeltaHomeo * 1.2f;
				}

				// To get nicer slope
				if( timeElapsed > 3 * treatmentSegmentTime2 && timeElapsed < 4 * treatmentSegmentTime2)
				{
					// b_naDeltaHomeo is -21 / 150 = -0.14 per step, taking blood sodium from 160
					// to 139 by the end of segment 4.
					bloodNa += b_naDeltaHomeo;
				}

				// Neuron rate starts falling once matrix pressure is at or below 15, about 113
				// steps into segment 3. It moves -1.6 / 150 per step and stops at 2.9.
				if(matrixPres <= 15 && neuronRate > n_fRateAfter)
				{
					neuronRate += n_fRateDelta;
				}
				
				// Below 3.5, StopSeizure is called on every step, not once.
				if(neuronRate < 3.5f)
					{
					seizure.StopSeizure();
					}
			
			}
			else
			{
				// Reached when updateTime's clamp makes treatElapsed equal the goal.
				gotoEnd();
			}


		}
	}
	
	public virtual float getElapsedTimeGoal()
	{
		return 3600 * treatTime;
    }

	public virtual void gotoUpdate()
	{
		Debug.Log("gotoUpdate");
		state = HYPERTONIC_STATE.UPDATE;
	}

	/// <summary>
	/// Ends the run: state END, a stop message to the sound manager, smoke off. Every displayed
	/// value is snapped to its target, so the final numbers do not depend on how far the stepping
	/// got.
	/// </summary>
	public virtual void gotoEnd()
	{
		state = HYPERTONIC_STATE.END;
		Debug.Log("<color=green>BroadcastMessage (Seizure, STOP</color>");
		BrainSoundManager.Seizure("Stop Seizure");

		neuronAllHilight.resetNeuronColors();
		waterSmoke.GetComponent<ParticleEmitter>().emit = false;
		turnSignalsOn = true;
		
		bloodNa = b_naAfter;
		bloodPres = b_presAfter;
		matrixNa = m_naAfter;
		matrixPres = m_presAfter;
		netwater = netwaterAfter;
		neuronRate = n_fRateAfter;

		Screen.lockCursor = false;
		Cursor.visible = true;
		treatshared.stop();
		treatshared.enableReplay(true);
	}

	public virtual void switchToolEvent(int tool) {
	}

	public virtual void calculateBloodNaAndPressureDeltaHigh(float timeToGetThere)
	{
		// Each timed calculate method divides a distance by the number of fixed steps in
		// timeToGetThere to get a per-step increment, e.g. 46.5 / (3 * 50) = 0.31.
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
		// The no-argument variants spread the distance over the fixed time still left in the
		// 15-second run; a timeLeft of zero gives an infinite delta.
		float timeLeft = fixedTreatmentTimeInSeconds - timeElapsed;
		netwaterDelta = netwaterDistance / (timeLeft * numFixedUpdatesPerSecond);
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

	public virtual void applyTreatment()
	{
		// Restarts only when not already in BEGIN, so repeated calls before the value phase just
		// resume playback.
		if (state != HYPERTONIC_STATE.BEGIN)
			begin ();
		treatshared.play();
	}

	//reset all values like b_na, pressure, etc
	public virtual void resetValues()
	{
		//set signals to false, so it is not running...
		neuronSignals.SetActiveRecursively(false);
		timeElapsed = 0;
		Time.timeScale = 1f;
		treatElapsed = 0;
		treatshared.treatElapsed = 0;
		turnSignalsOnOnce = false;
		turnSignalsOn = false;
		turnSignalsOffOnce = false;
		turnSignalsOff = false;
		calculateNeuronRateDeltaOnce = false;
		calculateMatrixNaAndPressureDeltasOnce = false;
		calculateNetWaterDeltaOnce = false;
		
		// Fog and camera background start at mid grey 120, the colour FixedUpdate later lerps away
		// from.
		myfogColor = new Color(120f/255,120f/255,120f/255);
		RenderSettings.fogColor = myfogColor;
		myCamerabg = myfogColor;
		mainCamera.backgroundColor = myCamerabg;
		
		//currently equal to values in Hypotonic Treatment...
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
		
		b_naAfter = 139f;
		b_presAfter = 24.5f;
		n_fRateAfter = 2.9f;
		m_naAfter = 139f;
		m_presAfter = 11.1f;
		netwaterAfter = 1.52f;
		waterSmokeEmissionsAfter = 0;

		// Blood sodium first aims at 160, above its 139 target; segment 4 brings it back down.
		b_naDistance = 160 - b_naSick;
		b_presDistance = b_presAfter - b_presSick;
		n_fRateDistance = n_fRateAfter - n_fRateSick;
		m_naDistance = m_naAfter - m_naSick;
		m_presDistance = m_presAfter - m_presSick;
		netwaterDistance = 0.4f - netwaterSick;
		waterSmokeEmissionsDistance = waterSmokeEmissionsAfter - waterSmokeEmissionsSick;
		
		treatmentTimeDistance = fixedTreatmentTimeInSeconds;
		treatmentTimeDelta = treatmentTimeDistance / totalNumFixedSteps;

		treatmentSegmentTime = fixedTreatmentTimeInSeconds/5.0f;

		float timeToGetThere = treatmentSegmentTime;

		//time to get to 160, would be the end of segment 1...
		//Pressure delta is also used in this method...
		calculateBloodNaAndPressureDeltaHigh(timeToGetThere);

		// b_naDistance is overwritten to -21 for the return leg, so this must come after
		// calculateBloodNaAndPressureDeltaHigh has used the 46.5 value.
		b_naDistance = (float)b_naAfter - 160;
		
		calculateBloodNaAndPressureDeltaHomeo(timeToGetThere);
		
		calculateNetWaterDeltaIn(timeToGetThere);
		// The same reuse applies to net water: -2.21 toward 0.4 for the inflow leg, then 1.12 from
		// 0.4 back up to 1.52, computed only after netwaterDeltaIn.
		netwaterDistance = netwaterAfter - 0.4f;
		calculateNetWaterDeltaHomeo(timeToGetThere);

		calculateMatrixPressureDelta(timeToGetThere);
		calculateMatrixNaDelta(timeToGetThere);
		
		//calculate n_fRateDelta...
		calculateNeuronRateDelta(timeToGetThere);
		
		
		//special case for WaterSmoke...
		waterSmokeEmissionsDelta = waterSmokeEmissionsDistance / totalNumFixedSteps * (fixedTreatmentTimeInSeconds / 2.0f);

		waterSmoke.GetComponent<ParticleEmitter>().emit = true;
		waterSmoke.GetComponent<ParticleEmitter>().maxEmission = waterSmokeEmissionsSick;
		waterSmoke.GetComponent<ParticleEmitter>().minEmission = waterSmokeEmissionsSick;
	}

	public virtual void setInactive()
	{
		// With state NULL, FixedUpdate does nothing and Update makes no state changes.
		state = HYPERTONIC_STATE.NULL;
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
