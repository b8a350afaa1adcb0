/*
 * Runs a timed epilepsy treatment. begin resets patient values to sick levels and starts the
 * shared treatment controller. Update moves the local state from BEGIN to UPDATE once that
 * controller reaches its value-updating stage. FixedUpdate steps the values toward their after
 * levels and fades fog and background, and gotoEnd snaps the six tracked values to their after
 * levels and stops playback. Simulated time runs far faster than real time, so a treatTime of
 * about five hours plays out over fixedTreatmentTimeInSeconds of fixed steps.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class EpilepsyTreatment : MonoBehaviour, TreatmentScript
{
	/// <summary>
	/// NULL until begin, BEGIN while waiting on the shared controller, UPDATE while stepping
	/// values, END after gotoEnd; setInactive returns it to NULL.
	/// </summary>
	public EPILEPSY_STATE state;

	public GameObject waterSmoke;

	public GameObject neuronSignals;

	public treatmentShared treatshared;

	public NeuronAllHilight neuronAllHilight;

	public soundManager BrainSoundManager;

	public Camera mainCamera;

	public Color myCamerabg;

	/// <summary>
	/// Simulated length in hours, drawn at random by resetValues; getElapsedTimeGoal turns it into
	/// seconds.
	/// </summary>
	public float treatTime;

	/// <summary>
	/// Derived in Start from Time.fixedDeltaTime; a step of 0.02 s gives 50.
	/// </summary>
	public float numFixedUpdatesPerSecond;

	public float fixedTreatmentTimeInSeconds;

	public float treatmentTimeDistance;

	/// <summary>
	/// Fixed steps in the 15-second run; at 50 steps per second that is 750.
	/// </summary>
	public float totalNumFixedSteps;

	public float treatmentStartTime;

	public float treatElapsed;

	public float elapsedTimeGoal;

	public float totalTreatTimeInSeconds;

	public float timeElapsed;

	public float matrixNa;

	public float matrixPres;

	public float bloodNa;

	public float bloodPres;

	public float neuronRate;

	public float netwater;

	/// <summary>
	/// Sick levels set by resetValues as the starting point of each run.
	/// </summary>
	private float b_naSick;

	private float b_presSick;

	private float n_fRateSick;

	private float m_naSick;

	private float m_presSick;

	private float netwaterSick;

	private float waterSmokeEmissionsSick;

	/// <summary>
	/// Targets that gotoEnd applies directly, whatever the stepping reached.
	/// </summary>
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

	private bool calculateNeuronRateDeltaOnce;

	public Color myfogColor;

	/// <summary>
	/// Each Distance is After minus Sick; each Delta below is the per-step increment FixedUpdate
	/// adds.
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

	private float b_naDelta;

	private float b_presDelta;

	private float n_fRateDelta;

	private float m_naDelta;

	private float m_presDelta;

	private float netwaterDelta;

	private float waterSmokeEmissionsDelta;

	public bool displayErrorDialogBox;

	public EpilepsyTreatment()
	{
		state = EPILEPSY_STATE.NULL;
	}

	public virtual void Start()
	{
		numFixedUpdatesPerSecond = 1f / Time.fixedDeltaTime;
		fixedTreatmentTimeInSeconds = 15f;
		totalNumFixedSteps = fixedTreatmentTimeInSeconds * numFixedUpdatesPerSecond;
		// resetValues divides by totalNumFixedSteps and numFixedUpdatesPerSecond, so it must run
		// after the lines above set them.
		resetValues();
		Debug.Log(RuntimeServices.op_Addition("Start Neuron Firing Rate:", neuronRate));
	}

	public virtual void OnEnable()
	{
		// Registers this component with the shared controller while enabled; OnDisable resets the
		// shared state.
		treatshared.treatmentController = this;
	}

	public virtual void OnDisable()
	{
		treatshared.reset();
	}

	public virtual void OnGUI()
	{
	}

	public virtual void drawEndState()
	{
	}

	public virtual void drawButtons()
	{
		// Starts a fresh run and sets the shared controller playing, like applyTreatment but
		// without its BEGIN check.
		if (GUI.Button(new Rect((float)0, (float)150, (float)100, (float)50), "Epilepsy"))
		{
			begin();
			treatshared.play();
		}
	}

	public virtual void Update()
	{
		// The Once flag makes this block act a single time per request, and it clears the off
		// flags so a later off request can take effect.
		if (state == EPILEPSY_STATE.UPDATE && !turnSignalsOnOnce && turnSignalsOn)
		{
			neuronSignals.SetActiveRecursively(true);
			turnSignalsOnOnce = true;
			turnSignalsOff = false;
			turnSignalsOffOnce = false;
			// Each child emitter gets a coin flip: about half start emitting and are pre-simulated
			// one second so particles already show, the rest stay off.
			foreach (ParticleEmitter childParticleEmitter in neuronSignals.GetComponentsInChildren(typeof(ParticleEmitter)))
			{
				if (!(UnityEngine.Random.value <= 0.5f))
				{
					childParticleEmitter.emit = true;
					childParticleEmitter.Simulate(1f);
				}
				else
				{
					childParticleEmitter.emit = false;
				}
			}
		}
		if (state == EPILEPSY_STATE.UPDATE && !turnSignalsOffOnce && turnSignalsOff)
		{
			neuronSignals.SetActiveRecursively(false);
			turnSignalsOffOnce = true;
			turnSignalsOn = false;
			turnSignalsOnOnce = false;
		}
		if (treatshared.getTreatmentState() == TREATMENT_STATE.SALINE_VIDEO)
		{
			// During the saline video stage, simulated time runs at 45 simulated seconds per real
			// second since begin.
			treatElapsed = (Time.time - treatmentStartTime) * 45f;
			treatshared.treatElapsed = treatElapsed;
		}
		if (state == EPILEPSY_STATE.BEGIN && (treatshared.getTreatmentState() == TREATMENT_STATE.UPDATE_VALUES || treatshared.getTreatmentState() == TREATMENT_STATE.END_STATE))
		{
			gotoUpdate();
		}
		else if (state == EPILEPSY_STATE.UPDATE && !(treatElapsed < getElapsedTimeGoal()))
		{
			gotoEnd();
		}
	}

	/// <summary>
	/// Acts only while playing. In the value-updating stages each call adds one fixed step of real
	/// time; with treatTime 5 the total is 18000 s, so after 7.5 of 15 real seconds treatElapsed is
	/// 9000, clamped at the goal.
	/// </summary>
	public virtual void updateTime()
	{
		if (treatshared.getPlayState() == PLAY_STATE.PLAY)
		{
			if (treatshared.getTreatmentState() == TREATMENT_STATE.SALINE_VIDEO)
			{
				treatElapsed = (Time.time - treatmentStartTime) * 45f;
			}
			else if (treatshared.getTreatmentState() == TREATMENT_STATE.UPDATE_VALUES || treatshared.getTreatmentState() == TREATMENT_STATE.END_STATE)
			{
				timeElapsed += fixedTreatmentTimeInSeconds / totalNumFixedSteps;
				treatElapsed = timeElapsed / fixedTreatmentTimeInSeconds * totalTreatTimeInSeconds;
				if (treatElapsed > 3600 * treatTime)
				{
					treatElapsed = 3600 * treatTime;
				}
			}
			treatshared.treatElapsed = treatElapsed;
		}
	}

	public virtual void FixedUpdate()
	{
		if (state == EPILEPSY_STATE.UPDATE)
		{
			updateTime();
			if (!(treatElapsed >= getElapsedTimeGoal()))
			{
				// Signals are requested on during the first simulated hour while the rate is below
				// 3.83, and off after 9000 simulated seconds once it is above.
				if (!(treatElapsed >= 3600) && !(neuronRate >= 3.83f))
				{
					turnSignalsOn = true;
				}
				if (!(treatElapsed <= 9000f) && !(neuronRate <= 3.83f))
				{
					turnSignalsOff = true;
				}
				// Lerping by a fraction of frame time eases fog and background toward a lighter
				// grey without snapping to it.
				myfogColor = Color.Lerp(myfogColor, new Color(0.78431374f, 0.78431374f, 0.78431374f), Time.deltaTime / 2);
				RenderSettings.fogColor = myfogColor;
				myCamerabg = myfogColor;
				mainCamera.backgroundColor = myCamerabg;
				// Emission grows by waterSmokeEmissionsDelta per step until it reaches 800,
				// truncated to int each time, with min and max kept equal.
				waterSmokeMaxEmissions = (int)waterSmoke.GetComponent<ParticleEmitter>().maxEmission;
				if (waterSmokeMaxEmissions < 800)
				{
					waterSmokeMaxEmissions = (int)(waterSmokeMaxEmissions + waterSmokeEmissionsDelta);
				}
				waterSmoke.GetComponent<ParticleEmitter>().maxEmission = (float)waterSmokeMaxEmissions;
				waterSmoke.GetComponent<ParticleEmitter>().minEmission = (float)waterSmokeMaxEmissions;
				// b_naDelta is zero, so bloodNa stays at its sick value until gotoEnd sets it.
				bloodNa += b_naDelta;
				bloodPres += b_presDelta;
				matrixNa += m_naDelta;
				matrixPres += m_presDelta;
				netwater += netwaterDelta;
				// After the first simulated hour the rate target becomes 4.8 and a delta is
				// computed once from the real time left; the rate itself then eases toward 4.8
				// through the Lerp below.
				if (!(treatElapsed <= 3600) && !calculateNeuronRateDeltaOnce)
				{
					n_fRateAfter = 4.8f;
					n_fRateDistance = n_fRateAfter - neuronRate;
					calculateNeuronRateDelta();
					calculateNeuronRateDeltaOnce = true;
				}
				if (!(treatElapsed <= 3600))
				{
					neuronRate = Mathf.Lerp(neuronRate, n_fRateAfter, Time.deltaTime);
				}
			}
			else
			{
				// treatElapsed has met the goal, which updateTime clamps it to.
				gotoEnd();
			}
		}
	}

	public virtual float getElapsedTimeGoal()
	{
		// Hours to simulated seconds: treatTime 5 gives 18000.
		elapsedTimeGoal = 3600 * treatTime;
		return elapsedTimeGoal;
	}

	public virtual void gotoUpdate()
	{
		Debug.Log("gotoUpdate");
		state = EPILEPSY_STATE.UPDATE;
	}

	public virtual void switchToolEvent(int tool)
	{
		displayErrorDialogBox = false;
	}

	/// <summary>
	/// Each calculate method here spreads a distance over timeToGetThere real seconds: a distance
	/// of -1 over 2 s at 50 steps per second gives -0.01 per step. This one sets b_naDeltaHigh and
	/// b_presDelta; of the two, FixedUpdate adds only b_presDelta.
	/// </summary>
	public virtual void calculateBloodNaAndPressureDeltaHigh(float timeToGetThere)
	{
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

	/// <summary>
	/// Spreads the distance over the real time left in the 15-second run; at timeElapsed 0 and 750
	/// steps, netwater's 0.26 gives about 0.000347 per step.
	/// </summary>
	public virtual void calculateNetWaterDelta()
	{
		float num = fixedTreatmentTimeInSeconds - timeElapsed;
		netwaterDelta = netwaterDistance / (num * numFixedUpdatesPerSecond);
	}

	public virtual void calculateMatrixNaAndPressureDeltas()
	{
		float num = fixedTreatmentTimeInSeconds - timeElapsed;
		Debug.Log(num);
		m_naDelta = m_naDistance / (num * numFixedUpdatesPerSecond);
		m_presDelta = m_presDistance / (num * numFixedUpdatesPerSecond);
	}

	public virtual void calculateNeuronRateDelta()
	{
		float num = fixedTreatmentTimeInSeconds - timeElapsed;
		n_fRateDelta = n_fRateDistance / (num * numFixedUpdatesPerSecond);
	}

	public virtual void begin()
	{
		// resetValues restores sick values before the shared controller is reset and put into
		// init; the start time anchors the saline-video clock.
		state = EPILEPSY_STATE.BEGIN;
		resetValues();
		treatshared.reset();
		treatshared.gotoInit();
		treatmentStartTime = Time.time;
	}

	public virtual void applyTreatment()
	{
		// A run already in BEGIN is not restarted, so repeated calls only resume play.
		if (state != EPILEPSY_STATE.BEGIN)
		{
			begin();
		}
		treatshared.play();
	}

	public virtual void gotoEnd()
	{
		state = EPILEPSY_STATE.END;
		neuronAllHilight.resetNeuronColors();
		displayErrorDialogBox = true;
		Screen.lockCursor = false;
		Cursor.visible = true;
		waterSmoke.GetComponent<ParticleEmitter>().emit = true;
		turnSignalsOn = false;
		bloodNa = b_naAfter;
		bloodPres = b_presAfter;
		matrixNa = m_naAfter;
		matrixPres = m_presAfter;
		netwater = netwaterAfter;
		// n_fRateAfter is 3 from resetValues, or 4.8 if FixedUpdate passed the first simulated
		// hour.
		neuronRate = n_fRateAfter;
		treatshared.stop();
		treatshared.enableReplay(true);
	}

	public virtual void resetValues()
	{
		timeElapsed = 0;
		Time.timeScale = 1f;
		treatElapsed = 0;
		treatshared.treatElapsed = 0;
		// Random length between 4.917 and 5.15 hours, so the goal falls between about 17701 and
		// 18540 simulated seconds.
		treatTime = UnityEngine.Random.Range(4.917f, 5.15f);
		totalTreatTimeInSeconds = treatTime * 60 * 60;
		turnSignalsOnOnce = false;
		turnSignalsOn = false;
		turnSignalsOffOnce = false;
		turnSignalsOff = false;
		calculateNeuronRateDeltaOnce = false;
		myfogColor = new Color(0.47058824f, 0.47058824f, 0.47058824f);
		RenderSettings.fogColor = myfogColor;
		myCamerabg = myfogColor;
		mainCamera.backgroundColor = myCamerabg;
		displayErrorDialogBox = false;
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
		n_fRateAfter = 3f;
		m_naAfter = 133f;
		m_presAfter = 32.5f;
		netwaterAfter = 2.87f;
		waterSmokeEmissionsAfter = 800f;
		b_presDistance = b_presAfter - b_presSick;
		n_fRateDistance = n_fRateAfter - n_fRateSick;
		b_naDistance = 0;
		m_naDistance = m_naAfter - m_naSick;
		m_presDistance = m_presAfter - m_presSick;
		netwaterDistance = netwaterAfter - netwaterSick;
		waterSmokeEmissionsDistance = waterSmokeEmissionsAfter - waterSmokeEmissionsSick;
		b_naDelta = 0;
		b_presDelta = b_presDistance / totalNumFixedSteps;
		// For treatTime 5 this span is 0.5 / 5 * 15 = 1.5 s; at 50 steps per second the -1.5
		// distance gives -0.02 per step.
		float num = 0.5f / treatTime * fixedTreatmentTimeInSeconds;
		n_fRateDelta = n_fRateDistance / (num * numFixedUpdatesPerSecond);
		m_naDelta = m_naDistance / totalNumFixedSteps;
		m_presDelta = m_presDistance / totalNumFixedSteps;
		// Uses timeElapsed, zeroed above, so the spread covers the full 15 s.
		calculateNetWaterDelta();
		// 400 over 750 steps times 7.5 gives 4 per step, so emission reaches 800 in 100 steps,
		// about two real seconds.
		waterSmokeEmissionsDelta = waterSmokeEmissionsDistance / totalNumFixedSteps * (fixedTreatmentTimeInSeconds / 2f);
	}

	public virtual void setInactive()
	{
		// Values are left as they are; FixedUpdate stops stepping because it acts only in UPDATE.
		state = EPILEPSY_STATE.NULL;
	}

	/// <summary>
	/// Accessors give other components the current simulated values.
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
