/*
 * Runs the brain-treatment scene that Scenes.Build("sim") makes, inside a freshly reset host for
 * each test, with the data paths in a new temporary folder that Dispose deletes. Treatment tests
 * start a treatment script the way the HUD does through Administer. They then step the host
 * through the whole treatment and compare the script's end values, the particle emission and the
 * fog. Other tests check pausing through Time.timeScale, a seizure episode, the sound manager and
 * the vessel tooltip, finding each object by its scene path.
 */
using System;
using System.IO;
using Boot;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The 001 brain-treatment rig as `boot sim` builds it: the four treatments run for their 15 s of fixed steps,
	// pause through Time.timeScale, the seizure episodes, the brain sounds and the scene the scripts find by name.
	[Collection("Host")]
	public class SimTests : IDisposable
	{
		/// <summary>
		/// The temporary folder used as both data paths. It is unique per test instance and deleted
		/// in Dispose.
		/// </summary>
		string dir;
		/// <summary>
		/// The object carrying every treatment script and the shared treatment state, found once
		/// after the scene is built.
		/// </summary>
		GameObject treatments;

		public SimTests()
		{
			// The host is reset before the scene is built, so no objects or time carry over from
			// the previous test in the collection.
			Host.Reset();
			Host.SetScreenSize(1024, 768);
			dir = Path.Combine(Path.GetTempPath(), "SimTests_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Host.DataPath = dir;
			Host.PersistentDataPath = Path.Combine(dir, "persistent");
			Scenes.Build("sim");
			treatments = GameObject.Find("BrainSim/Treatments");
		}

		public void Dispose()
		{
			Host.Reset();
			Directory.Delete(dir, true);
		}

		// What HUDUpdater_WIDGET does on Administer.
		T Administer<T>() where T : Component, TreatmentScript
		{
			// The order matters: the values are reset, then the run begins, then the treatment is
			// applied. Calling applyTreatment alone would start from whatever state was left
			// before.
			T s = treatments.GetComponent<T>();
			s.resetValues();
			s.begin();
			s.applyTreatment();
			return s;
		}

		// 15 s at 60 frames a second give the 750 fixed steps of 0.02 s; a few frames more let Update see the end.
		static void RunTreatment()
		{
			// 15 × 60 + 10 = 910 frames.
			Host.RunFrames(15 * 60 + 10);
		}

		static ParticleEmitter WaterSmoke()
		{
			return GameObject.Find("Everything/WaterSmoke").GetComponent<ParticleEmitter>();
		}

		[Fact]
		public void IsotonicRaisesBloodSodiumAndDrainsWaterToItsEndValues()
		{
			IsotonicTreatment s = Administer<IsotonicTreatment>();
			// 300 frames are five seconds into the treatment, so the values should lie between
			// their start and end, not at either.
			Host.RunFrames(300);
			Assert.Equal(ISOTONIC_STATE.UPDATE, s.state);
			Assert.True(s.get_bloodNa() > 113.5f && s.get_bloodNa() < 119f);
			Assert.True(s.get_bloodPres() > 22f);
			RunTreatment();
			Assert.Equal(ISOTONIC_STATE.END, s.state);
			Assert.Equal(TREATMENT_STATE.END_STATE, treatments.GetComponent<treatmentShared>().getTreatmentState());
			Assert.Equal(119f, s.get_bloodNa());
			Assert.Equal(23.5f, s.get_bloodPres());
			Assert.Equal(137f, s.get_matrixNa());
			Assert.Equal(24f, s.get_matrixPres());
			Assert.Equal(1f, s.get_netwater());
			Assert.Equal(4.1f, s.get_neuronRate());
			Assert.True(WaterSmoke().maxEmission <= 100f);
			Assert.True(RenderSettings.fogColor.r < 120f / 255f);
		}

		[Fact]
		public void HypertonicPullsWaterOutOfTheBrainAndStopsTheSeizure()
		{
			HypertonicTreatment s = Administer<HypertonicTreatment>();
			// Blood sodium is tracked frame by frame, because it rises to at least 159 before
			// settling at 139. The emission minimum shows it never drops below zero on the way.
			float maxNa = 0f;
			float minEmission = float.MaxValue;
			for (int i = 0; i < 15 * 60 + 10; i++)
			{
				Host.Step();
				maxNa = Math.Max(maxNa, s.get_bloodNa());
				minEmission = Math.Min(minEmission, WaterSmoke().maxEmission);
			}
			Assert.Equal(HYPERTONIC_STATE.END, s.state);
			Assert.True(maxNa >= 159f);
			Assert.Equal(139f, s.get_bloodNa());
			Assert.Equal(24.5f, s.get_bloodPres());
			Assert.Equal(139f, s.get_matrixNa());
			Assert.Equal(11.1f, s.get_matrixPres());
			Assert.Equal(1.52f, s.get_netwater());
			Assert.Equal(2.9f, s.get_neuronRate());
			Assert.True(minEmission >= 0f);
			Assert.False(GameObject.Find("Everything").GetComponent<Animation>()["SeizureColor"].enabled);
		}

		[Fact]
		public void HypotonicLowersBloodSodiumAndSwellsTheMatrix()
		{
			HypotonicTreatment s = Administer<HypotonicTreatment>();
			RunTreatment();
			Assert.Equal(HYPOTONIC_STATE.END, s.state);
			Assert.Equal(109f, s.get_bloodNa());
			Assert.Equal(21f, s.get_bloodPres());
			Assert.Equal(115f, s.get_matrixNa());
			Assert.Equal(32.5f, s.get_matrixPres());
			Assert.Equal(2.87f, s.get_netwater());
			Assert.Equal(5.5f, s.get_neuronRate());
			Assert.True(WaterSmoke().maxEmission > 400f);
		}

		[Fact]
		public void EpilepsyTreatmentSlowsTheNeuronsToItsEndRate()
		{
			EpilepsyTreatment s = Administer<EpilepsyTreatment>();
			RunTreatment();
			Assert.Equal(EPILEPSY_STATE.END, s.state);
			Assert.Equal(4.8f, s.get_neuronRate());
		}

		[Fact]
		public void PauseStopsTimeAndTheValuesUntilPlay()
		{
			IsotonicTreatment s = Administer<IsotonicTreatment>();
			Host.RunFrames(200);
			treatmentShared shared = treatments.GetComponent<treatmentShared>();
			// Pausing sets Time.timeScale to 0, so fixed steps stop: neither sodium nor the
			// elapsed treatment time may move across the next 300 frames.
			shared.pause();
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(PLAY_STATE.PAUSE, shared.getPlayState());
			float na = s.get_bloodNa();
			float elapsed = shared.treatElapsed;
			Host.RunFrames(300);
			Assert.Equal(na, s.get_bloodNa());
			Assert.Equal(elapsed, shared.treatElapsed);
			// Play restores a time scale of 1, and one second of frames is enough for sodium to
			// rise again.
			shared.play();
			Assert.Equal(1f, Time.timeScale);
			Host.RunFrames(60);
			Assert.True(s.get_bloodNa() > na);
		}

		[Fact]
		public void SeizureEpisodeShakesTheCameraColoursTheBrainAndPlaysItsSound()
		{
			Animation camera = GameObject.Find("NeuronCamera").GetComponent<Animation>();
			Animation everything = GameObject.Find("Everything").GetComponent<Animation>();
			AudioSource sound = GameObject.Find("BrainSoundManager/SeizureSound").GetComponent<AudioSource>();
			// The counter is shared by both loops, so the episode must start within 240 steps and
			// end by 600 in all. A missing episode fails the assertions instead of hanging the
			// test.
			int frames = 0;
			while (!everything["SeizureColor"].enabled && frames++ < 4 * 60)
				Host.Step();
			Assert.True(camera["SeizureShake"].enabled);
			Assert.True(sound.isPlaying);
			Assert.Equal("seizure", sound.clip.name);
			while (everything["SeizureColor"].enabled && frames++ < 10 * 60)
				Host.Step();
			Assert.True(camera["CameraSway"].enabled);
			Assert.False(sound.isPlaying);
			// After the episode, the neuron's material red channel is back at the value the test
			// expects.
			Assert.Equal(0.4627451f, GameObject.Find("Everything/Neurons/Neuron1").GetComponent<MeshRenderer>().material.color.r);
		}

		[Fact]
		public void SoundManagerMutesAndSetsTheVolumeOfEveryEffectAndPlaysTheWaterLoops()
		{
			soundManager sm = GameObject.Find("BrainSoundManager").GetComponent<soundManager>();
			sm.muteSFX(true);
			sm.volumeSFX(0.25f);
			Assert.True(sm.isMuteSFX());
			// Muting and volume reach each listed effect object, including the water, heartbeat
			// and signal emitter sources.
			foreach (GameObject g in new GameObject[] { sm.gameObject, sm.continuousPlayer, sm.seizureObj, sm.waterObj1, sm.waterObj2, sm.waterObj3, sm.heartbeat1, sm.heartbeat2, sm.heartbeat3, sm.signalEmitters[0], sm.signalEmitters[2] })
			{
				Assert.True(g.GetComponent<AudioSource>().mute);
				Assert.Equal(0.25f, g.GetComponent<AudioSource>().volume);
			}
			sm.muteMusic(true);
			Assert.True(sm.isMuteMusic());
			// ChangeBGMusic takes command strings: Start Osmosis plays the water loops and Stop
			// Osmosis stops them.
			sm.ChangeBGMusic("Start Osmosis");
			Assert.True(sm.waterObj1.GetComponent<AudioSource>().isPlaying);
			sm.ChangeBGMusic("Stop Osmosis");
			Assert.False(sm.waterObj3.GetComponent<AudioSource>().isPlaying);
			sm.PlayContinuous("Start Clock");
			Assert.Equal("treatClock", sm.continuousPlayer.GetComponent<AudioSource>().clip.name);
		}

		[Fact]
		public void VesselTooltipShowsTheInteriorUnderTheMouseAndHidesItWhenTheMouseLeaves()
		{
			GameObject interior = GameObject.Find("Everything/Vessel_InteriorFlipped");
			Renderer exterior = GameObject.Find("Everything/Vessel_Exterior").GetComponent<Renderer>();
			// At (300, 440) the mouse is over the vessel. At (300, 480) it is off it, and two
			// frames let the hover be noticed.
			Host.MouseMove(300, 440);	// the vessel, across the middle of the screen
			Host.RunFrames(2);
			Assert.True(interior.activeSelf);
			Assert.False(exterior.enabled);
			// The scene dump includes the line logged when the tooltip turns on.
			Assert.Contains("vessel tooltip on: wall hidden, interior shown, blood flow on", Scenes.Dump(cuiWindowManager_Unity.get()));
			Host.MouseMove(300, 480);
			Host.RunFrames(2);
			Assert.False(interior.activeSelf);
			Assert.True(exterior.enabled);
		}
	}
}
