/*
 * Drives the Osmosis treatment pages and the brain scene their sim widget loads, then checks that
 * scene against the case. The treatment tests first walk the case pages with
 * OsmosisCaseTests.ToPredictions and Predict, which leave the case on a treatment page, and only
 * then click Administer. The HUD's text and sliders are compared with the getters of the treatment
 * component found under BrainSim/Treatments. Other tests cover the flow slider, the sound routing,
 * and a save-and-load round trip of a sim layout through the XML component writer and reader. The
 * "Host" collection keeps these tests from running in parallel with each other.
 */
using System;
using System.Linq;
using System.Reflection;
using Castle;
using Castle.Units;
using Castle.Utilities;
using CyleTia;
using CyleTia.Sim;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The treatment pages of the Osmosis case: the sim widget loads the brain scene through the host's level
	// loader, the HUD follows the 001 treatment script that Administer runs, the stopwatch, the saline drip, the flow slider.
	[Collection("Host")]
	public class OsmosisSimTests : CaseSceneTests
	{
		public OsmosisSimTests(SableServerFixture sable) : base(sable, "OsmosisSimTests_")
		{
		}

		/// <summary>
		/// Finds the page's unit by UID in the case module, failing the test if there is none, then
		/// casts the widget with the given UID to T; a widget of another type throws on the cast.
		/// </summary>
		static T Widget<T>(CyviNia cyvinia, string page, string widget) where T : Widget
		{
			iUnitModel unit;
			Assert.True(((ModuleModel)cyvinia.casestudy).tryGetUnit(page, out unit));
			return (T)unit.getWidgetByUID(widget);
		}

		static float Slider(string name)
		{
			return ((cuiSlider)Shown(name)).SliderValue;
		}

		// A GameObject of the brain scene by name, active or not.
		static GameObject InRig(string name)
		{
			// GameObject.Find only returns active objects, so the BrainSim root itself must be
			// active and loaded, or the Transform lookup throws.
			return InRig(GameObject.Find("BrainSim").transform, name);
		}

		/// <summary>
		/// Depth-first, parent before children. With duplicate names, the first match along the
		/// earliest branch wins.
		/// </summary>
		static GameObject InRig(Transform t, string name)
		{
			if (t.name == name)
				return t.gameObject;
			for (int i = 0; i < t.childCount; i++)
			{
				GameObject found = InRig(t.GetChild(i), name);
				if (found != null)
					return found;
			}
			return null;
		}

		static GameObject Treatments()
		{
			// Stays null until the brain scene has loaded, so the tests use it in StepUntil as the
			// load probe.
			return GameObject.Find("BrainSim/Treatments");
		}

		[Fact]
		public void AdministerRunsTheTreatmentTheHudFollowsItAndTheClockRunsSlowThenFast()
		{
			CyviNia cyvinia = OpenCase("student3");
			// Ranking Hypertonic first makes it the saline the predictions are graded for, so
			// Predict lands on its page, 151dd278.
			OsmosisCaseTests.ToPredictions("Hypertonic", "Isotonic", "Hypotonic");	// the treatment pages open from the predictions
			OsmosisCaseTests.Predict(cyvinia, "Increase", "Decrease", "Decrease", "IntoVessel", "151dd278");
			// The scene object and the HUD's first value appear on different frames, so both must
			// be present before reading.
			Assert.True(StepUntil(() => Treatments() != null && Text(Shown("BloodNaValue")) != ""), "the brain scene did not load\n" + Tree(Top()) + Log());
			HypertonicTreatment s = Treatments().GetComponent<HypertonicTreatment>();
			Host.RunFrames(2);
			float startNa = s.get_bloodNa();
			// The HUD truncates through the int cast: a blood sodium of 113.9 shows as "113".
			Assert.Equal(((int)startNa).ToString(), Text(Shown("BloodNaValue")));
			Assert.Equal(startNa, Slider("BloodNaGhostSlider"));
			StopWatchWIDGET clock = Widget<StopWatchWIDGET>(cyvinia, "151dd278", "151dd278_clock");
			Assert.Equal("0", Text(Shown("ClockHours")));
			Assert.Equal("0", Text(Shown("ClockMin")));

			ClickShown("AdministerButton");
			Host.RunFrames(300);	// 5 s of the treatment
			Assert.Equal(HYPERTONIC_STATE.UPDATE, s.state);
			Assert.NotEqual(startNa, s.get_bloodNa());
			Assert.Equal(((int)s.get_bloodNa()).ToString(), Text(Shown("BloodNaValue")));
			Assert.Equal(((int)s.get_matrixNa()).ToString(), Text(Shown("MatrixNaValue")));
			Assert.Equal(((int)s.get_matrixPres()).ToString(), Text(Shown("MatrixPressureValue")));
			Assert.Equal(((int)s.get_bloodPres()).ToString(), Text(Shown("BloodPressureValue")));
			// In "##.0" both digits before the point are optional, so 4.12 shows as "4.1" and 0.5
			// as ".5".
			Assert.Equal(s.get_neuronRate().ToString("##.0"), Text(Shown("NeuronFiringRateValue")));
			Assert.Equal(s.get_bloodNa(), Slider("BloodNaSlider"));
			Assert.Equal(s.get_netwater(), Slider("FreeWaterSlider"));
			Assert.Equal(startNa, Slider("BloodNaGhostSlider"));	// the ghost keeps the start
			cuiWindow drip = Top().getWindowByName("SalineDrip");

			// the clock: the first quarter of its 20 s covers 10 % of its 120 minutes, the rest 90 %
			Assert.True(clock.Timer > 0f && clock.Timer < 5f, "timer " + clock.Timer);
			// In the slow quarter the clock gains 120 × 0.10 / 5 = 2.4 minutes per second of
			// timer, checked to two decimals.
			Assert.Equal(120f * 0.10f / 5f, clock.CurrentValue / clock.Timer, 2);
			Assert.Equal(((int)(clock.CurrentValue % 60f)).ToString(), Text(Shown("ClockMin")));
			Assert.True(drip.Show);	// the saline drip grows while the clock runs slowly
			Assert.True(StepUntil(() => drip.ScreenRelativeSize.x > 0.449f), "drip " + drip.ScreenRelativeSize);
			Assert.True(StepUntil(() => clock.Timer > 6f), "timer " + clock.Timer);
			float t1 = clock.Timer, v1 = clock.CurrentValue;
			// The sleeps let real time pass between steps, so the timer moves measurably over this
			// sample.
			for (int i = 0; i < 30; i++) { Host.Step(); System.Threading.Thread.Sleep(5); }
			// In the fast phase it gains 120 × 0.90 / 15 = 7.2 minutes per second.
			Assert.Equal(120f * 0.90f / 15f, (clock.CurrentValue - v1) / (clock.Timer - t1), 2);
			// Hours are the truncated minutes over 60 and minutes the remainder: 75.3 minutes
			// shows "1" and "15".
			Assert.Equal(((int)(clock.CurrentValue / 60f)).ToString(), Text(Shown("ClockHours")));
			Assert.Equal(((int)(clock.CurrentValue % 60f)).ToString(), Text(Shown("ClockMin")));
			Assert.Equal(0.17f, drip.ScreenRelativeSize.x, 2);	// and shrinks once it runs fast

			// the treatment's 15 s have passed: the HUD shows its end values
			Assert.Equal(HYPERTONIC_STATE.END, s.state);
			Assert.Equal("139", Text(Shown("BloodNaValue")));
			Assert.Equal("11", Text(Shown("MatrixPressureValue")));
			Assert.Equal("2.9", Text(Shown("NeuronFiringRateValue")));
			Assert.Equal(1.52f, Slider("FreeWaterSlider"));

			// A second Administer restarts the run, so the same slow-phase ratio must hold again.
			ClickShown("AdministerButton");	// again: the clock starts from 0
			Host.RunFrames(60);
			Assert.True(clock.Timer > 0f && clock.Timer < 5f, "timer " + clock.Timer);
			Assert.Equal(120f * 0.10f / 5f, clock.CurrentValue / clock.Timer, 2);
		}

		[Fact]
		public void EachTreatmentPageRecordsItsTreatmentOnceAndItsHudFindsItsOwnScript()
		{
			CyviNia cyvinia = OpenCase("student3");
			Osmosis_PrioritizedTreatmentsData data = (Osmosis_PrioritizedTreatmentsData)((ModuleModel)cyvinia.casestudy).getModuleDataByUID("prioritizedTreatments");
			OsmosisCaseTests.ToPredictions("Hypotonic", "Isotonic", "Hypertonic");
			// Nothing is recorded until Administer in Predict moves to a treatment page.
			Assert.Empty(data.TestedTreatments);
			OsmosisCaseTests.Predict(cyvinia, "Decrease", "Increase", "Increase", "OutOfVessel", "edb7d3d9");
			Assert.Equal(new object[] { "Hypotonic Saline" }, data.TestedTreatments.ToArray());
			Assert.True(StepUntil(() => Treatments() != null && Text(Shown("BloodNaValue")) != ""), "the brain scene did not load\n" + Tree(Top()) + Log());
			ClickShown("AdministerButton");
			Host.RunFrames(60);
			HypotonicTreatment hypo = Treatments().GetComponent<HypotonicTreatment>();
			Assert.Equal(HYPOTONIC_STATE.UPDATE, hypo.state);

			OpenPage("ResultsSection", "WaterFlowEntryButton", "b6887059");	// Administer unlocked the results; they close the round
			// The hypotonic component drops to NULL as soon as its page is left.
			Assert.Equal(HYPOTONIC_STATE.NULL, hypo.state);	// leaving its page stopped the hypotonic run
			OpenPage("OsmosisSection", "PredictionsEntryButton", "a807a343");
			OsmosisCaseTests.Predict(cyvinia, "NoChange", "NoChange", "NoChange", "OutOfVessel", "ee36e06e");
			Host.RunFrames(2);
			Assert.Equal(new object[] { "Hypotonic Saline", "Isotonic Saline" }, data.TestedTreatments.ToArray());
			IsotonicTreatment iso = Treatments().GetComponent<IsotonicTreatment>();
			ClickShown("AdministerButton");
			Host.RunFrames(300);
			Assert.Equal(ISOTONIC_STATE.UPDATE, iso.state);
			Assert.Equal(((int)iso.get_bloodNa()).ToString(), Text(Shown("BloodNaValue")));
			Assert.Equal(iso.get_matrixPres(), Slider("MatrixPressureSlider"));

			// Returns through the Treatments section's button rather than Predict. The tested list
			// must keep its two entries in order.
			OpenPage("TreatmentsSection", "HypotonicEntryButton", "TreatmentHypotonic");	// back again: not recorded twice, the scene not loaded twice
			Host.RunFrames(2);
			Assert.Equal(new object[] { "Hypotonic Saline", "Isotonic Saline" }, data.TestedTreatments.ToArray());
			// A second load of BrainSim would add a second treatmentShared, so exactly one proves
			// the scene was reused.
			Assert.Single(GameObject.FindObjectsOfType<treatmentShared>());
		}

		[Fact]
		public void TheFlowSliderSetsTheSpeedOfTheBloodFlowAnimationInTheBrainScene()
		{
			OpenCase("student3");
			ClickShown("Dismiss.cuiButton");
			OpenPage("TreatmentsSection", "SimulationEntryButton", "TreatmentHypertonic");
			Assert.True(StepUntil(() => GameObject.Find("BrainSim/Everything") != null), "the brain scene did not load\n" + Log());
			Host.RunFrames(2);
			AnimationState flow = InRig("BloodRoot").GetComponent<Animation>()["BloodFlow"];
			Assert.Equal(1f, flow.speed);	// the widget's start value
			cuiSlider slider = (cuiSlider)Shown("FlowSpeedSlider");
			cuiWindow button = slider.getWindowByName("Button");
			// The drag starts at the knob's centre so the press lands on the button, not the
			// track.
			Vector2i from = button.getScreenPos() + button.Size / 2f;
			Host.MouseDown(from.x, from.y);
			Host.Step();
			for (int i = 1; i <= 4; i++)
			{
				Host.MouseMove(from.x + 15 * i, from.y);
				Host.Step();
			}
			// Four 15 px moves and a release at 60 px; the moves in between let the slider follow
			// the drag.
			Host.MouseUp(from.x + 60, from.y);
			Host.RunFrames(2);
			Assert.True(slider.SliderValue > 1.5f, "slider " + slider.SliderValue);
			Assert.Equal(slider.SliderValue, flow.speed);
		}

		[Fact]
		public void CastlesEffectVolumeAndMuteReachTheBrainSoundsAndTheToggleMutesThem()
		{
			// Loads the scene directly, with no case page involved.
			Application.LoadLevelAdditive("BrainSim");	// as a case page's sim widget asks for it
			Host.RunFrames(2);
			casSoundManager castle = casSoundManager_Unity.getSoundManager();
			SoundControlExtension control = InRig("BrainSoundManager").GetComponent<SoundControlExtension>();
			AudioSource water = InRig("Water1").GetComponent<AudioSource>();
			AudioSource signal = InRig("Signal2").GetComponent<AudioSource>();
			// One SFX setting must reach every effect source, both the water and the signal.
			castle.setTypeVolume("SFX", 0.25f);
			Assert.Equal(0.25f, water.volume);
			Assert.Equal(0.25f, signal.volume);
			// Only the type named is changed, so the effect sources keep 0.25.
			castle.setTypeVolume("MUSIC", 0.5f);	// music is not an effect
			Assert.Equal(0.25f, water.volume);
			castle.muteType("SFX", true);
			Assert.True(water.mute);
			castle.muteType("SFX", false);
			Assert.False(water.mute);
			// The scene's own toggle mutes the sources apart from the manager's per-type mute.
			control.toggleSound();
			Assert.True(control.isSoundMute());
			Assert.True(water.mute && signal.mute);
			control.toggleSound();
			Assert.False(water.mute);
			// The sound manager comes from a static getter, so the effect volume is put back to
			// full for the tests that follow.
			castle.setTypeVolume("SFX", 1f);
		}

		// A sim-state component of this test: its public members make up the state that the writer saves.
		public class DripState : MonoBehaviour, iSimState
		{
			/// <summary>
			/// The writer turns the public fields into attributes, while the array becomes a child
			/// element with one attribute per item.
			/// </summary>
			public float rate = 2.5f;
			public string label = "drip";
			public int[] steps = { 1, 2 };
		}

		/// <summary>
		/// Single throws if the key is missing or appears twice, failing the test either way.
		/// </summary>
		static string Attr(cuiWindowDataType wdt, string key)
		{
			return wdt.attributes.Single(a => a.Key == key).value;
		}

		[Fact]
		public void TheComponentWriterSavesSimStateMembersAndTheReaderReadsThemBackThroughAReference()
		{
			GameObject rig = new GameObject("Rig");
			GameObject drip = new GameObject("Drip");
			drip.transform.parent = rig.transform;
			// AudioSource is not an iSimState, so the writer skips it and Drip's only child is
			// DripState.
			drip.AddComponent<AudioSource>();	// not a sim state: not written
			drip.AddComponent<DripState>().rate = 0.75f;
			// The folder sits under Resources so that loadFromResource can find "SimLayouts/rig"
			// once dir is a resource root.
			string folder = System.IO.Path.Combine(dir, "Resources", "SimLayouts");
			System.IO.Directory.CreateDirectory(folder);
			new ComponentWriter_XML().saveToPath(rig, System.IO.Path.Combine(folder, "rig.xml"));
			System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "extra.xml"), "<castleUiLayout><GameObject name=\"Tube\" /></castleUiLayout>");
			// The root is removed in finally, so a failed assertion does not leave the folder
			// visible to later tests.
			Host.ResourceRoots.Add(dir);
			try
			{
				ComponentReader_XML reader = new ComponentReader_XML();
				reader.loadFromResource("SimLayouts/rig");
				cuiWindowDataType top = reader.getTopWindowDataType();
				Assert.Equal("Rig", top.Name);
				// The hierarchy Rig → Drip → DripState gives exactly one child of the single
				// child.
				cuiWindowDataType state = Assert.Single(Assert.Single(top.children).children);
				Assert.Equal(typeof(DripState).ToString(), state.Type);
				Assert.Equal("0.75", Attr(state, "rate"));
				Assert.Equal("drip", Attr(state, "label"));
				cuiWindowDataType steps = Assert.Single(state.children);
				Assert.Equal("steps", steps.Name);
				Assert.Equal(new string[] { "1", "2" }, steps.attributes.Select(a => a.value).ToArray());

				// a scene layout that takes the rig by reference and adds a part to its Drip
				reader = new ComponentReader_XML();
				// The wdtref pulls in the rig layout, and wdt-add hangs the extra layout under its
				// Drip as a child named Extra.
				reader.loadValue("<castleUiLayout><GameObject name=\"Scene\"><wdtref path=\"SimLayouts/rig\">"
					+ "<wdt-add window=\"Drip\" child=\"Extra\">SimLayouts/extra</wdt-add></wdtref></GameObject></castleUiLayout>");
				cuiWindowDataType reference = Assert.Single(reader.getTopWindowDataType().children);
				Assert.Equal("Rig", reference.Name);
				cuiWindowDataType copy = cuiWindowDataType.getNearestWDT("Drip", reference);
				// The added part follows the existing sim-state child rather than replacing it.
				Assert.Equal(new string[] { "Drip", "Extra" }, copy.children.Select(c => c.Name).ToArray());	// its sim state, the added part
				cuiWindowReferenceType extra = Assert.IsType<cuiWindowReferenceType>(copy.children[1]);
				Assert.Equal("SimLayouts/extra", extra.SourcePath);
				// The reference takes its type from the extra layout's root GameObject, not from
				// the name Extra.
				Assert.Equal(typeof(GameObject).ToString(), extra.Type);	// the Tube GameObject, under the name given
			}
			finally
			{
				Host.ResourceRoots.Remove(dir);
			}
		}
	}
}
