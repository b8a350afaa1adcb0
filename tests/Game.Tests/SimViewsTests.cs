/*
 * Drives three sim scenes end to end through the CaseSceneTests helpers and checks the windows,
 * cameras, states and files they produce. The first test boots the sim player, signs in, and
 * follows one sim object through CyviNia, SimController and the static SimController.simView as
 * its scene changes state. The second opens a case page that hosts a SimWidget and a
 * SimViewWidget, checks their window order and size against the page, then drives the state
 * buttons and play, pause and stop. The third deserializes a v2 case by hand, opens it through its
 * own CaseStudyController and checks the debug files written for a ClickMore widget. Loading is
 * waited for with StepUntil before anything is asserted.
 */
using System;
using System.IO;
using System.Linq;
using Castle;
using Castle.Utilities;
using CyleTia;
using CyleTia.Case;
using CyleTia.Sim;
using CyleTia.Widgets;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The rest of the sim views: the sim player (`boot simmodule`: CyviNia with RunType SimModule opens the
	// project's sim module through SimController and SimpleSimView), the v1 SimWidget on a case page, and the Osmosis guide's
	// debug page M0_TestClickMores on the v2 case model.
	[Collection("Host")]
	public class SimViewsTests : CaseSceneTests
	{
		/// <summary>
		/// Hands the shared Sable fixture and this class's prefix to CaseSceneTests, which supplies
		/// OpenCase, Shown, StepUntil and the other helpers used below.
		/// </summary>
		public SimViewsTests(SableServerFixture sable) : base(sable, "SimViewsTests_")
		{
		}

		/// <summary>
		/// Looks up a child of the BrainSim object by its hierarchy path; it returns null until the
		/// sim's scene exists, so callers poll it.
		/// </summary>
		static GameObject Rig(string name)
		{
			return GameObject.Find("BrainSim/" + name);
		}

		[Fact]
		public void TheSimPlayerSignsInAndShowsTheBrainSceneThroughTheSimsCameraWindow()
		{
			// Builds the sim player scene as the boot does; its CyviNia is then found by the
			// GameObject's name.
			cuiWindowManager_Unity mgr = Boot.Scenes.Build("simmodule");
			CyviNia cyvinia = GameObject.Find("CyviNia").GetComponent<CyviNia>();
			setups.Add(cyvinia.sable);
			Assert.True(StepUntil(() => Shown("SubmitButton") != null), "no login view\n" + Log());
			// The same name goes into the first dynamic text control of both the User and the Pass
			// field.
			TypeInto(Shown("User").getAllSubWindowsByType<cuiTextControlDynamic>()[0], "student3");
			TypeInto(Shown("Pass").getAllSubWindowsByType<cuiTextControlDynamic>()[0], "student3");
			Host.PressKey(KeyCode.Return);
			Host.RunFrames(2);
			ClickShown("StandardButton");
			ClickShown("SubmitButton");
			// Both the interface window and the rig's camera must exist, because the window can
			// appear before the scene's objects are loaded.
			Assert.True(StepUntil(() => Shown("BrainSimUX") != null && Rig("Main Camera") != null), "the sim did not open\n" + Tree(Top()) + Log());

			Assert.Null(cyvinia.casestudy);	// the sim player opens no case
			// These identity checks tie CyviNia's sim, the controller's current sim and the static
			// view's sim to one object.
			Assert.Same(cyvinia.sim, cyvinia.simController.CurrentSim);
			Assert.Equal("BrainSim", cyvinia.sim.Name);
			Assert.Same(Shown("SimpleSimView"), Shown("BrainSimUX").Parent);
			Assert.Same(cyvinia.sim, SimController.simView.Sim);
			SimScene scene = cyvinia.sim.SimScenes[0];
			// The camera is set on the window only after a state is loaded, so it is polled as
			// well.
			Assert.True(StepUntil(() => scene.CurrentState != null && ((cuiCameraWindow)Shown("BrainSimUX")).Camera != null), "no state\n" + Log());
			Assert.Equal("Vessel", scene.CurrentState.Name);	// its first state
			Assert.Same(Rig("Main Camera").GetComponent<Camera>(), ((cuiCameraWindow)Shown("BrainSimUX")).Camera);
			Assert.Same(scene, cyvinia.sim.SimUXs[0].scene);
			Assert.Equal("brainSimUX", cyvinia.sim.CurrentSimUX);
			Assert.True(scene.TopGameObject.activeSelf);

			// Load switches the state at once: the window's camera is checked on the next line
			// without stepping any frames.
			scene.Load("Neurons");	// a later state shows through its own camera
			Assert.Same(Rig("NeuronCamera").GetComponent<Camera>(), ((cuiCameraWindow)Shown("BrainSimUX")).Camera);
			// Closing the controller removes its SimpleSimView from the shown windows.
			cyvinia.simController.close();
			Assert.Null(Shown("SimpleSimView"));
		}

		[Fact]
		public void TheSimWidgetsShowTheBrainSceneBehindThePageTheirButtonsLoadTheStatesAndPlayTheScene()
		{
			CyviNia cyvinia = OpenCase("student3");
			ClickShown("Dismiss.cuiButton");	// the sync-tutorial pop-up
			OpenPage("TreatmentsSection", "SimViewEntryButton", "CaseSimView");
			iUnitModel unit;
			// The case is treated as a ModuleModel here, so the widgets are reached through the
			// unit's UIDs.
			Assert.True(((CyleTia.ModuleModel)cyvinia.casestudy).tryGetUnit("treatmentSimView", out unit));
			SimWidget widget = (SimWidget)unit.getWidgetByUID("treatmentSimView_sim");
			cuiCameraWindow view = (cuiCameraWindow)widget.TopWindow;
			Assert.True(StepUntil(() => view.Camera != null), "the brain scene did not load\n" + Log());
			Assert.Same(Rig("Main Camera").GetComponent<Camera>(), view.Camera);
			// A lower index among the siblings counts as behind: with the page at index 3, the
			// view must sit at index 0, 1 or 2.
			int page = view.Parent.SubWindows.IndexOf(Shown("CaseSimView"));
			Assert.True(view.Parent.SubWindows.IndexOf(view) < page, "the sim view is not behind its page");
			SimScene scene = widget.Sim.SimScenes[0];
			Assert.Equal("Vessel", scene.CurrentState.Name);
			Assert.Equal("Vessel", widget.LastOpenedState);
			Assert.True(scene.Show);

			// the sim view widget: the sim controller's view inside it, behind the page, its interface shows the scene's camera
			SimViewWidget player = (SimViewWidget)unit.getWidgetByUID("treatmentSimView_player");
			// The sim controller's view is placed inside the player widget's window, not directly
			// under the page's parent.
			Assert.Same(player.TopWindow, SimController.simView.TopWindow.Parent);
			Assert.True(player.TopWindow.Parent.SubWindows.IndexOf(player.TopWindow) < page, "the sim player is not behind its page");
			cuiWindow simView = SimController.simView.TopWindow;	// it fills the page
			Assert.Equal(Shown("CaseSimView").getScreenPos(), simView.getScreenPos());
			Assert.Equal(Shown("CaseSimView").Size, simView.Size);
			cuiCameraWindow ux = (cuiCameraWindow)widget.Sim.SimUXs[0].TopWindow;
			Assert.Same(SimController.simView.TopWindow, ux.Parent);
			Assert.True(StepUntil(() => ux.Camera != null), "no camera in the sim's interface\n" + Log());

			// Each state button sets both the scene's current state and the widget's last opened
			// state.
			ClickShown("NeuronsButton");
			Assert.Equal("Neurons", scene.CurrentState.Name);
			Assert.Equal("Neurons", widget.LastOpenedState);
			Assert.Same(Rig("NeuronCamera").GetComponent<Camera>(), ux.Camera);	// the controller follows each state
			scene.Show = false;
			ClickShown("VesselButton");	// loading a state shows a hidden scene again
			Assert.Equal("Vessel", scene.CurrentState.Name);
			Assert.True(scene.Show);

			// play (the player's button), pause and stop (the widget as the page's animation controller)
			AnimationState sway = Rig("NeuronCamera").GetComponent<Animation>()["CameraSway"];
			// The widget starts stopped; its state follows the scene's state, which is read
			// directly after the pause.
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.STOPPED, widget.State);
			ClickShown("PlayButton");
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.PLAYING, widget.State);
			Assert.True(sway.enabled);
			Assert.Contains("animation PLAYING, CameraSway speed 1", Boot.Scenes.Dump(cuiWindowManager_Unity.get()));	// the boot's dump
			// pause sets the clip's speed to 0 without disabling it, so the next press of
			// PlayButton resumes at speed 1.
			widget.pause(string.Empty);
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.PAUSED, scene.State);
			Assert.Equal(0f, sway.speed);
			ClickShown("PlayButton");	// resumes
			Assert.Equal(1f, sway.speed);
			// stop disables the clip, unlike pause.
			widget.stop(string.Empty);
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.STOPPED, widget.State);
			Assert.False(sway.enabled);
		}

		[Fact]
		public void TheClickMoresDebugPageWritesTheWidgetAndItsFirstStageWithTheAddedPathOnItsFirstStartOnly()
		{
			CyviNia cyvinia = OpenCase("student3");
			// The v2 case is built from its XML without editor data; a model of another type would
			// make the cast null.
			Module m = new Module(Module.ModuleType.CaseModule_v2, "Summaries");
			m.PathToModelXML = "BookEditor/Resources/Configs/SummariesCase_v2.xml";
			Case_v2 model = m.deserializeModel(cauSerializer.DeserializeMode.EXCLUDE_EDITOR) as Case_v2;
			// The v2_debug track selects the debug page whose first start writes the saves checked
			// below.
			model.CurrentTrackID = "v2_debug";
			Host.DataPath = Path.Combine(dir, "Data");	// the files go beside the data folder
			ClickShown("Dismiss.cuiButton");
			// The case opened by OpenCase is closed, so the new controller's case replaces it on
			// the same window manager.
			cyvinia.casestudyController.close();
			CaseStudyController controller = new CaseStudyController(model, cyvinia.mgr);
			controller.load();
			controller.open();
			string saves = Path.Combine(dir, "DebugGameSaves");
			// The save folder is dir/DebugGameSaves, beside the Data folder set above.
			Assert.True(StepUntil(() => Shown("PatientHistory") != null && File.Exists(Path.Combine(saves, "ClickMoreStage.xml"))), "no debug saves\n" + Tree(Top()) + Log());
			ClickMoreWidget widget = (ClickMoreWidget)model.iPages[0].getWidgetByUID("v2_clickmores_more");
			// The stage keeps its own button's release event and gains the added path after it.
			Assert.Equal(new string[] { "window://PatientHistory:MoreBirthButton#event://onReleaseDelegate", "some stupid path" },
				widget.Stages[0].ShowButtonEventPaths.Select(p => p.ObservedEventPath).ToArray());
			string more = File.ReadAllText(Path.Combine(saves, "ClickMore.xml"));
			Assert.Contains("CyleTia.ClickMoreWidget", more);
			Assert.Contains("some stupid path", more);
			Assert.Contains("PatientHistory:BirthStage", more);
			string stage = File.ReadAllText(Path.Combine(saves, "ClickMoreStage.xml"));
			Assert.Contains("some stupid path", stage);
			Assert.Contains("MoreBirthButton", stage);
			Host.RunFrames(30);	// the page has slid in
			ClickShown("MoreBirthButton");	// the stage opens on its own button still
			Assert.True(widget.Stages[0].IsOpen);
			Assert.NotNull(Shown("BirthStage"));

			// Leaving the page for the intro and coming back starts the page a second time.
			ClickShown("IntroEntryButton");
			Assert.True(StepUntil(() => Shown("CaseIntro") != null), "Intro did not open\n" + Tree(Top()));
			ClickShown("ClickMoresEntryButton");
			Assert.True(StepUntil(() => Shown("PatientHistory") != null), "back did not open\n" + Tree(Top()));
			// Still two paths: the added path is added on the first start only.
			Assert.Equal(2, widget.Stages[0].ShowButtonEventPaths.Count);	// not added again
			// The added path matches no event, so the stage logs it as unresolved.
			Assert.Contains("ClickMoreStage could not resolve show event: some stupid path", Log());
		}
	}
}
