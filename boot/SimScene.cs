using System;
using System.Text;
using UnityEngine;

namespace Boot
{
	// The 001 brain-treatment scene (not in the repo): the GameObjects the 001 scripts find by name, their engine
	// components (audio, particles, animations, renderers, colliders) and the scripts with the values the Inspector
	// held. Built under an inactive root and then activated, as Unity loads a scene: Awake/OnEnable run once every
	// field is set, then Start in the order the components were added. The art is blank.
	// The same content is the scene "BrainSim" that a sim module names (CyleTia.Sim.SimScene.SceneName): the host's
	// Host.LevelLoader is LoadLevel, which builds it when Application.LoadLevelAdditive asks for it.
	public static class SimScene
	{
		// The Unity scene's name, and the name of its top GameObject.
		public const string SceneName = "BrainSim";

		// The rig of `boot sim` (the boot's dump shows it instead of a window tree).
		public static GameObject Rig;

		public static GameObject Build()
		{
			GameObject rig = BuildScene();
			// The host's part for `boot sim` alone (the HUD's Administer and pause buttons are in the 002 case pages).
			GameObject.Find(SceneName + "/Treatments").AddComponent<Keys>();
			Rig = rig;
			return rig;
		}

		// The host's part of a fresh player: it loads the scenes that Application.LoadLevelAdditive names, and no sim
		// module is known yet (the registry is static; tests build many players in one process).
		public static void Install()
		{
			Host.LevelLoader = LoadLevel;
			CyleTia.Sim.SimManager.Sims.Clear();
		}

		// Host.LevelLoader: builds the scene of that name, as Unity loads a scene file additively. Loaded from the case
		// player, the scene mirrors Castle's effect volume and mute onto its sounds (SoundControlExtension).
		public static void LoadLevel(string name)
		{
			if (name == SceneName)
			{
				BuildScene();
				GameObject sounds = GameObject.Find(SceneName + "/BrainSoundManager");
				// The rig is already active here, so this component's Awake and OnEnable run
				// inside AddComponent, before _neuronSoundManager is set. Only Start and later see
				// the field.
				sounds.AddComponent<SoundControlExtension>()._neuronSoundManager = sounds.GetComponent<soundManager>();
				// a sim's play/pause/stop drive the animation controller on the scene's top GameObject
				GameObject.Find(SceneName).AddComponent<CyleTia.Sim.SimAnimationController>().defaultAnimation = "CameraSway";
			}
			else
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
		}

		static GameObject BuildScene()
		{
			GameObject rig = new GameObject(SceneName);
			// The root is inactive before any child is added, so no component Awakes until the
			// SetActive(true) at the end.
			rig.SetActive(false);

			Camera mainCamera = Child(rig, "Main Camera").AddComponent<Camera>();
			GameObject player = Child(rig, "Player");
			GameObject neuronCamera = Child(rig, "NeuronCamera");
			neuronCamera.AddComponent<Camera>();
			Animation neuronCameraAnim = Anim(neuronCamera, "CameraSway", "SeizureShake");

			GameObject everything = Child(rig, "Everything");
			Animation everythingAnim = Anim(everything, "SeizureColor");
			// The seizure colour must not start on activation. Dump reads this animation's
			// isPlaying as the seizure state.
			everythingAnim.playAutomatically = false;
			GameObject exterior = Child(everything, "Vessel_Exterior");
			Renderer(exterior);
			// the vessel's mesh (blank art: its extent) a unit in front of the scene's cameras: the Main Camera shows it across
			// the middle of the screen (x 253-771, y 310-458), where its collider (the mesh's bounds) is under the mouse
			exterior.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[] { new Vector3(-0.35f, -0.1f, -0.1f), new Vector3(0.35f, 0.1f, 0.1f) } };
			exterior.transform.position = new Vector3(0f, 0f, 1f);
			exterior.AddComponent<Collider>();
			GameObject interior = Child(everything, "Vessel_InteriorFlipped");
			Renderer(interior);
			GameObject bloodBaked = Child(interior, "Neurons_Blood_baked");
			GameObject bloodRoot = Child(bloodBaked, "BloodRoot");
			Animation bloodFlowAnim = Anim(bloodRoot, "BloodFlow");
			GameObject neurons = Child(everything, "Neurons");
			// The scripts find Neuron1-Neuron3 and Signal1-Signal3 by name, so these names must
			// stay as they are.
			for (int i = 1; i <= 3; i++)
				Renderer(Child(neurons, "Neuron" + i));
			GameObject neuronSignals = Child(everything, "NeuronSignals");
			GameObject[] signalEmitters = new GameObject[3];
			for (int i = 0; i < signalEmitters.Length; i++)
			{
				signalEmitters[i] = Child(neuronSignals, "Signal" + (i + 1));
				signalEmitters[i].AddComponent<ParticleEmitter>();
				signalEmitters[i].AddComponent<AudioSource>();
			}
			GameObject waterSmoke = Child(everything, "WaterSmoke");
			waterSmoke.AddComponent<ParticleEmitter>();
			GameObject bloodNaEmitter = Child(everything, "BloodNaEmitter");
			bloodNaEmitter.AddComponent<ParticleEmitter>();
			GameObject bloodParticles = Child(everything, "BloodParticles");
			bloodParticles.AddComponent<ParticleEmitter>();

			GameObject fogBarrier = Child(rig, "FogBarrier");
			PartTooltip sodium = Field(fogBarrier, "Sodium Field");
			PartTooltip pot = Field(fogBarrier, "Pot Field");
			fogBarrier.transform.position = new Vector3(0f, 0f, 2f);	// the fields around the neurons, behind the vessel

			GameObject sounds = Child(rig, "BrainSoundManager");
			sounds.AddComponent<AudioSource>();
			soundManager sm = sounds.AddComponent<soundManager>();
			// The one-shot players do not loop. The ambient, seizure, heartbeat and music sounds
			// loop.
			sm.soundObject = Sound(sounds, "SoundObject", false);
			sm.continuousPlayer = Sound(sounds, "ContinuousPlayer", false);
			sm.seizureObj = Sound(sounds, "SeizureSound", true);
			sm.waterObj1 = Sound(sounds, "Water1", true);
			sm.waterObj2 = Sound(sounds, "Water2", true);
			sm.waterObj3 = Sound(sounds, "Water3", true);
			sm.heartbeat1 = Sound(sounds, "Heartbeat1", true);
			sm.heartbeat2 = Sound(sounds, "Heartbeat2", true);
			sm.heartbeat3 = Sound(sounds, "Heartbeat3", true);
			sm.MenuMusicObj = Sound(sounds, "MenuMusic", true);
			sm.signalEmitters = signalEmitters;
			sm.MenuMusic = Clip("MenuMusic");
			sm.panelOpen = Clip("panelOpen");
			sm.panelClose = Clip("panelClose");
			sm.selectTool = Clip("selectTool");
			sm.rollOver = Clip("rollOver");
			sm.click = Clip("click");
			sm.radioButton = Clip("radioButton");
			sm.turnPage = Clip("turnPage");
			sm.medRef = Clip("medRef");
			sm.alert = Clip("alert");
			sm.measureBlood = Clip("measureBlood");
			sm.measureNeuron = Clip("measureNeuron");
			sm.measureMatrix = Clip("measureMatrix");
			sm.calculate = Clip("calculate");
			sm.treatClock = Clip("treatClock");
			sm.seizure = Clip("seizure");
			sm.squish = Clip("squish");
			sm.zoom = Clip("zoom");

			// One highlighter is shared by the seizure controller and all four treatments.
			NeuronAllHilight hilight = neurons.AddComponent<NeuronAllHilight>();

			SeizureController seizure = Child(rig, "SeizureController").AddComponent<SeizureController>();
			seizure.neuronCameraAnim = neuronCameraAnim;
			seizure.everythingAnim = everythingAnim;
			seizure.allHilight = hilight;
			seizure.BrainSoundManager = sm;

			VesselTooltip vessel = exterior.AddComponent<VesselTooltip>();
			vessel.BloodFlowAnim = bloodFlowAnim;

			GameObject treatments = Child(rig, "Treatments");
			// treatmentShared is added before the treatments, so its Start runs before theirs.
			treatmentShared shared = treatments.AddComponent<treatmentShared>();
			shared.BrainSoundManager = sm;
			shared.Player = player;
			shared.everything = everything;

			IsotonicTreatment iso = treatments.AddComponent<IsotonicTreatment>();
			iso.waterSmoke = waterSmoke;
			iso.neuronSignals = neuronSignals;
			iso.BloodNaEmitter = bloodNaEmitter;
			iso.neuronAllHilight = hilight;
			iso.treatshared = shared;
			iso.seizure = seizure;
			iso.BrainSoundManager = sm;
			iso.mainCamera = mainCamera;
			HypertonicTreatment hyper = treatments.AddComponent<HypertonicTreatment>();
			hyper.waterSmoke = waterSmoke;
			hyper.neuronSignals = neuronSignals;
			hyper.BloodNaEmitter = bloodNaEmitter;
			hyper.neuronAllHilight = hilight;
			hyper.treatshared = shared;
			hyper.seizure = seizure;
			hyper.BrainSoundManager = sm;
			hyper.mainCamera = mainCamera;
			HypotonicTreatment hypo = treatments.AddComponent<HypotonicTreatment>();
			hypo.waterSmoke = waterSmoke;
			hypo.neuronSignals = neuronSignals;
			hypo.BloodNaEmitter = bloodNaEmitter;
			hypo.neuronAllHilight = hilight;
			hypo.treatshared = shared;
			hypo.seizure = seizure;
			hypo.BrainSoundManager = sm;
			hypo.mainCamera = mainCamera;
			EpilepsyTreatment epi = treatments.AddComponent<EpilepsyTreatment>();
			epi.waterSmoke = waterSmoke;
			epi.neuronSignals = neuronSignals;
			epi.treatshared = shared;
			epi.neuronAllHilight = hilight;
			epi.BrainSoundManager = sm;
			epi.mainCamera = mainCamera;

			rig.SetActive(true);
			return rig;
		}

		static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go;
		}

		static void Renderer(GameObject go)
		{
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material(new Shader());
		}

		static Animation Anim(GameObject go, params string[] clips)
		{
			Animation anim = go.AddComponent<Animation>();
			foreach (string clip in clips)
			{
				anim.AddClip(new AnimationClip(), clip);
				// Every clip loops until it is stopped.
				anim[clip].wrapMode = WrapMode.Loop;
			}
			return anim;
		}

		static AudioClip Clip(string name)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			return clip;
		}

		static GameObject Sound(GameObject parent, string name, bool loop)
		{
			GameObject go = Child(parent, name);
			AudioSource source = go.AddComponent<AudioSource>();
			source.loop = loop;
			source.clip = Clip(name);
			return go;
		}

		static PartTooltip Field(GameObject parent, string name)
		{
			GameObject go = Child(parent, name);
			go.AddComponent<ParticleEmitter>();
			go.AddComponent<ParticleAnimator>();
			go.AddComponent<Collider>();
			return go.AddComponent<PartTooltip>();
		}

		// The rig's state: each treatment's values, the playback state, the seizure and its sound.
		public static string Dump()
		{
			StringBuilder sb = new StringBuilder();
			GameObject t = GameObject.Find(SceneName + "/Treatments");
			treatmentShared shared = t.GetComponent<treatmentShared>();
			// The format "0" rounds to whole units, so 12.6 prints as 13.
			sb.Append("treatmentShared " + shared.getPlayState() + " " + shared.getTreatmentState() + " treatElapsed " + shared.treatElapsed.ToString("0") + " timeScale " + Time.timeScale + "\n");
			foreach (Type type in new Type[] { typeof(IsotonicTreatment), typeof(HypertonicTreatment), typeof(HypotonicTreatment), typeof(EpilepsyTreatment) })
			{
				TreatmentScript s = (TreatmentScript)t.GetComponent(type);
				// Each of the four classes needs a public field named state. Otherwise GetField
				// gives null and this line throws.
				sb.Append(type.Name + " " + type.GetField("state").GetValue(s) + " bloodNa " + s.get_bloodNa().ToString("0.##") + " bloodPres " + s.get_bloodPres().ToString("0.##")
					+ " matrixNa " + s.get_matrixNa().ToString("0.##") + " matrixPres " + s.get_matrixPres().ToString("0.##") + " netwater " + s.get_netwater().ToString("0.##")
					+ " neuronRate " + s.get_neuronRate().ToString("0.##") + "\n");
			}
			// GameObject.Find matches only active objects by bare name. Both objects must exist
			// and be active, or this throws.
			sb.Append("seizure " + (GameObject.Find("Everything").GetComponent<Animation>().isPlaying ? "on" : "off") + ", sound " + (GameObject.Find("SeizureSound").GetComponent<AudioSource>().isPlaying ? "playing" : "off") + "\n");
			// what a sim widget's play / pause / stop drive in a loaded scene: the scene's animation (the camera's sway)
			CyleTia.Sim.SimAnimationController scene = GameObject.Find(SceneName).GetComponent<CyleTia.Sim.SimAnimationController>();
			AnimationState sway = GameObject.Find("NeuronCamera").GetComponent<Animation>()["CameraSway"];
			// Only LoadLevel adds the controller. A rig from Build (boot sim) has none, so this
			// line is left out.
			if (scene != null)
				sb.Append("animation " + scene.State + ", CameraSway " + (sway.enabled ? "speed " + sway.speed : "off") + "\n");
			// the vessel tooltip (under the mouse): it shows the vessel's inside and its blood flow in place of its wall
			VesselTooltip vessel = GameObject.Find("Vessel_Exterior").GetComponent<VesselTooltip>();
			sb.Append("vessel tooltip " + (vessel.rollover ? "on" : "off") + ": wall " + (vessel.VesselExterior.GetComponent<Renderer>().enabled ? "shown" : "hidden")
				+ ", interior " + (vessel.VesselInterior.activeSelf ? "shown" : "hidden") + ", blood flow " + (vessel.BloodFlow.activeSelf ? "on" : "off") + "\n");
			return sb.ToString();
		}

		// Keys 1-4 administer the Isotonic, Hypertonic, Hypotonic or Epilepsy treatment; P pauses, R resumes.
		class Keys : MonoBehaviour
		{
			void Update()
			{
				Type[] types = { typeof(IsotonicTreatment), typeof(HypertonicTreatment), typeof(HypotonicTreatment), typeof(EpilepsyTreatment) };
				for (int i = 0; i < types.Length; i++)
				{
					// Alpha1-Alpha4 are consecutive KeyCodes, so i 0 is key 1 (Isotonic) and i 3
					// is key 4 (Epilepsy).
					if (!Input.GetKeyDown(KeyCode.Alpha1 + i))
						continue;
					// All four are set inactive first, so only the chosen treatment runs.
					foreach (Type type in types)
						((TreatmentScript)GetComponent(type)).setInactive();
					TreatmentScript s = (TreatmentScript)GetComponent(types[i]);
					s.resetValues();
					s.begin();
					s.applyTreatment();
				}
				// If P and R arrive in the same frame, pause runs first and play last, so the sim
				// ends up playing.
				if (Input.GetKeyDown(KeyCode.P))
					GetComponent<treatmentShared>().pause();
				if (Input.GetKeyDown(KeyCode.R))
					GetComponent<treatmentShared>().play();
			}
		}
	}
}
