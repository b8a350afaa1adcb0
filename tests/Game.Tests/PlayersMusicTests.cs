/*
 * Drives the case's Players pages, a question widget's window generation, the background music
 * stack, the music scene and the debug metric log, each by clicking shown buttons and stepping the
 * host until an expected state appears. Page tests open the case with OpenCase, reach a page with
 * OpenPlayers, then use PageWidget to fetch the page's widget model by page and UID, so its
 * controller can be compared with the window that Shown finds. StepUntil waits for a condition.
 * RunSeconds is used where an animation advances by the clock or Time.time, which a fixed frame
 * count does not guarantee. The music and debug tests build the separate `music` scene through
 * BuildMusicScene instead of opening the case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Castle;
using Castle.Generics;
using Castle.Units;
using CyleTia;
using CyleTia.Widgets;
using UnityEngine;
using Xunit;
using static Game.Tests.TestScene;

namespace Game.Tests
{
	// The animation players and the background music on the pages of the case's Players section, through the
	// `case` scene against the Sable stand-in.
	[Collection("Host")]
	public class PlayersMusicTests : CaseSceneTests
	{
		public PlayersMusicTests(SableServerFixture sable) : base(sable, "PlayersMusicTests_")
		{
		}

		// Opens a page of the Players section through the progress bar.
		static void OpenPlayers(string entry, string widgetWindow)
		{
			// Meant to follow OpenCase directly, while the tutorial pop-up is up: ClickShown needs
			// its dismiss button to be shown, so it is clicked away before the section is opened.
			ClickShown("Dismiss.cuiButton");	// the sync-tutorial pop-up
			// OpenPage takes the section, the page's entry button and a window that must show once
			// the page is open. Later calls pass null for the section when the progress bar
			// already shows the Players entries.
			OpenPage("PlayersSection", entry, widgetWindow);
		}

		/// <summary>
		/// Fetches a page's widget model by page name and UID, so a test can hold the model behind
		/// the windows it clicks.
		/// </summary>
		static T PageWidget<T>(CyviNia cyvinia, string page, string uid) where T : Widget
		{
			iUnitModel unit;
			Assert.True(((ModuleModel)cyvinia.casestudy).tryGetUnit(page, out unit), "no page " + page);
			// Assert.IsType checks the exact type and fails the test on a mismatch, so the wrong
			// widget under the UID is reported here rather than later as a null or a bad cast.
			return Assert.IsType<T>(unit.getWidgetByUID(uid));
		}

		// Windows animate by the clock and Unity's animations by Time.time: steps frames of about their length for that long.
		static void RunSeconds(double seconds)
		{
			// Bounded by wall-clock time, not a frame count: each pass steps one frame, then
			// sleeps 15 ms. So 1.4 s gives at most about 93 frames, and fewer when steps take
			// time.
			DateTime until = DateTime.Now.AddSeconds(seconds);
			while (DateTime.Now < until)
			{
				Host.Step();
				Thread.Sleep(15);
			}
		}

		[Fact]
		public void PlayerButtonsPlayPauseAndStopTheAnimation()
		{
			CyviNia cyvinia = OpenCase("student3");
			OpenPlayers("PlayerDemoEntryButton", "PlayerControls");
			PlayerWidget player = PageWidget<PlayerWidget>(cyvinia, "p9c_player", "osmosisPlayer");
			cuiImageSequenceWindow frames = (cuiImageSequenceWindow)Shown("Frames");
			// The widget must drive the very window shown as Frames, so the state checks below on
			// that window also say what the widget did.
			Assert.Same(frames, player.AnimatedController);
			List<string> heard = new List<string>();
			// The three handlers record the order in which the widget raises its events, and the
			// final assertion compares that order.
			player.OnPlay += (iPlayerWidget_v1 w) => heard.Add("play");
			player.OnPause += (iPlayerWidget_v1 w) => heard.Add("pause");
			player.OnStop += (iPlayerWidget_v1 w) => heard.Add("stop");
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.STOPPED, frames.State);

			ClickShown("PlayButton");
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.PLAYING, frames.State);
			// At one frame a second, 1.4 s lands inside frame 1 with margin on both sides: about
			// 0.4 s past its start and 0.6 s before frame 2.
			RunSeconds(1.4);
			Assert.Equal(1, frames.CurrentFrame);	// a frame a second
			ClickShown("PauseButton");
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.PAUSED, frames.State);
			// If the pause did not hold, a further second would move the clip to frame 2.
			RunSeconds(1);
			Assert.Equal(1, frames.CurrentFrame);	// held
			ClickShown("StopButton");
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.STOPPED, frames.State);
			Assert.Equal(0, frames.CurrentFrame);	// stop rewinds
			Assert.Equal(new string[] { "play", "pause", "stop" }, heard);
		}

		[Fact]
		public void PlayReplayOffersReplayOnceTheAnimationEndsAndReplayPlaysItFromTheStart()
		{
			OpenCase("student3");
			OpenPlayers("ReplayDemoEntryButton", "ReplayControls");
			cuiImageSequenceWindow clip = (cuiImageSequenceWindow)Shown("Clip");
			Assert.NotNull(Shown("PlayButton"));
			Assert.Null(Shown("ReplayButton"));

			ClickShown("PlayButton");
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.PLAYING, clip.State);
			// The Replay button is what signals the end of the clip, so the wait is on it rather
			// than on the frame index.
			Assert.True(StepUntil(() => Shown("ReplayButton") != null), "no replay\n" + Tree(Top()));	// half a second of frames
			Assert.Null(Shown("PlayButton"));
			Assert.Equal(3, clip.CurrentFrame);	// held on the last frame
			ClickShown("ReplayButton");
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.PLAYING, clip.State);
			// Replay both plays again and rewinds: the frame index drops below the last index, 3.
			Assert.True(clip.CurrentFrame < 3);
		}

		[Fact]
		public void KeyFramesFireAsTheAnimationPassesThemFreezeItForTheirDurationAndResetOnStop()
		{
			CyviNia cyvinia = OpenCase("student3");
			OpenPlayers("KeyFrameDemoEntryButton", "KeyFrameControls");
			PlayerWidget_v1_Popup player = PageWidget<PlayerWidget_v1_Popup>(cyvinia, "p9c_keyframes", "osmosisKeyFrames");
			cuiAnimatedGameObjectWindow stage = (cuiAnimatedGameObjectWindow)Shown("Stage");
			Assert.Same(stage, player.AnimatedController);
			// The key frames are taken by their list index: the first is expected to freeze the
			// animation, the second only to fire.
			PlayerKeyFrame hold = player.KeyFrames[0], cue = player.KeyFrames[1];
			List<string> heard = new List<string>();
			hold.OnStart += (PlayerKeyFrame f) => heard.Add("hold");
			hold.OnEnd += (PlayerKeyFrame f) => heard.Add("hold end");
			cue.OnStart += (PlayerKeyFrame f) => heard.Add("cue");

			ClickShown("PlayButton");
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.PLAYING, stage.State);
			Assert.True(StepUntil(() => hold.Fired), "the hold frame did not fire\n" + Log());
			// A key frame fires only once the animation has passed its point, here at a quarter of
			// its progress or later.
			Assert.True(stage.Progress >= 0.25f);
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.PAUSED, stage.State);	// frozen
			// Half a second into the hold, the animation is still paused, so the cue further along
			// cannot have been reached.
			RunSeconds(0.5);
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.PAUSED, stage.State);
			Assert.False(cue.Fired);
			Assert.True(StepUntil(() => stage.State == cuiAnimatedTexturedWindow.AnimationState.PLAYING), "the hold did not end");	// after its second
			Assert.True(stage.Progress >= 0.25f);	// it goes on from where it held
			Assert.True(StepUntil(() => cue.Fired), "the cue frame did not fire");
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.PLAYING, stage.State);	// a plain frame does not freeze
			Assert.Equal(new string[] { "hold", "hold end", "cue" }, heard);

			ClickShown("StopButton");
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.STOPPED, stage.State);
			Assert.False(hold.Fired);	// ready to fire on the next play
			Assert.False(cue.Fired);
		}

		[Fact]
		public void PlayerV2ConditionsPlayPauseStopAndStepThroughItsClips()
		{
			CyviNia cyvinia = OpenCase("student3");
			OpenPlayers("StepsDemoEntryButton", "StepControls");
			PlayerWidget_v2 player = PageWidget<PlayerWidget_v2>(cyvinia, "p9c_steps", "osmosisSteps");
			cuiAnimatedGameObjectWindow stage = (cuiAnimatedGameObjectWindow)Shown("Stage");
			// Unity's Animation component on the stage's GameObject tells which clip is active,
			// through each clip state's enabled flag.
			Animation animation = stage.UnityGameObject.GetComponent<Animation>();

			ClickShown("PlayButton");
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.PLAYING, stage.State);
			Assert.True(animation["Spin"].enabled);
			ClickShown("PauseButton");
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.PAUSED, stage.State);
			ClickShown("StopButton");
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.STOPPED, stage.State);

			// Next while stopped changes only the clip index and name. The clip starts when Play
			// is clicked.
			ClickShown("NextButton");
			Assert.Equal(1, player.CurrentAnimation);
			Assert.Equal("Wobble", player.CurrentAnimationName);
			ClickShown("PlayButton");
			Assert.True(animation["Wobble"].enabled);
			Assert.False(animation["Spin"].enabled);
			// Next on the last clip keeps index 1, and the second Prev below keeps index 0: the
			// index is held within the two clips.
			ClickShown("NextButton");
			Assert.Equal(1, player.CurrentAnimation);	// the last clip
			ClickShown("PrevButton");
			ClickShown("PrevButton");
			Assert.Equal(0, player.CurrentAnimation);	// the first clip
			ClickShown("NextButton");
			// Reset stops the clip that played and returns the index, the name and the window
			// state to the first clip, stopped.
			ClickShown("ResetButton");
			Assert.False(animation.isPlaying);	// the clip that played (Wobble) stopped
			Assert.Equal(0, player.CurrentAnimation);
			Assert.Equal("Spin", player.CurrentAnimationName);
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.STOPPED, stage.State);

			// ClipsDemo's stage is another copy of the prefab: its Spin plays while this one stays paused where it was
			ClickShown("PlayButton");
			ClickShown("PauseButton");
			// The progress at the pause is captured so the test can show that playing the other
			// page's stage leaves this one untouched.
			float paused = stage.Progress;
			OpenPage(null, "ClipsDemoEntryButton", "ClipsControls");
			ClickShown("PlayButton");
			Host.RunFrames(20);
			OpenPage(null, "StepsDemoEntryButton", "StepControls");
			// The state and progress are compared as one tuple, so a failure reports both values
			// together.
			Assert.Equal((cuiAnimatedTexturedWindow.AnimationState.PAUSED, paused), (stage.State, stage.Progress));
		}

		[Fact]
		public void PlayReplayV2PlaysEachClipShowsResetAtItsEndAndResetStartsOverFromTheFirst()
		{
			CyviNia cyvinia = OpenCase("student3");
			OpenPlayers("ClipsDemoEntryButton", "ClipsControls");
			PlayReplayWidget_v2 player = PageWidget<PlayReplayWidget_v2>(cyvinia, "p9c_clips", "osmosisClips");
			cuiAnimatedGameObjectWindow stage = (cuiAnimatedGameObjectWindow)Shown("Stage");
			Animation animation = stage.UnityGameObject.GetComponent<Animation>();
			Assert.NotNull(Shown("PlayButton"));
			// Before anything plays, only Play is offered. Reset appears once a clip has run to
			// its end.
			Assert.Null(Shown("ResetButton"));

			ClickShown("PlayButton");
			Assert.True(animation["Spin"].enabled);
			// Each clip ends on its own: the wait is for the stage to return to STOPPED without
			// any click.
			Assert.True(StepUntil(() => stage.State == cuiAnimatedTexturedWindow.AnimationState.STOPPED), "Spin did not end");
			Assert.Null(Shown("PlayButton"));
			Assert.NotNull(Shown("ResetButton"));
			ClickShown("NextButton");
			Assert.Equal(1, player.CurrentAnimation);
			// Moving on to the next clip withdraws Reset until that clip ends in turn.
			Assert.Null(Shown("ResetButton"));
			ClickShown("PlayButton");
			Assert.True(animation["Wobble"].enabled);
			Assert.True(StepUntil(() => stage.State == cuiAnimatedTexturedWindow.AnimationState.STOPPED), "Wobble did not end");
			ClickShown("NextButton");	// no clip after the last: Reset only
			Assert.Null(Shown("PlayButton"));
			Assert.NotNull(Shown("ResetButton"));

			// Reset does more than rewind: it returns to clip 0 and starts playing at once, and
			// Play comes back in place of Reset.
			ClickShown("ResetButton");
			Assert.Equal(0, player.CurrentAnimation);
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.PLAYING, stage.State);	// from the first clip again
			Assert.True(animation["Spin"].enabled);
			Assert.NotNull(Shown("PlayButton"));
			Assert.Null(Shown("ResetButton"));

			// the toolkit sets the buttons: each path is written from where start reads it (the widget's parent)
			player.NextButton = (cuiButton)Shown("NextButton");
			// The PlayButton setter runs even when it is given the button it already holds, so
			// this line writes PlayButtonPath without changing the button.
			player.PlayButton = player.PlayButton;
			Assert.Equal("ClipsControls:PlayButton", (string)player.PlayButtonPath);
			Assert.Equal("ClipsControls:NextButton", (string)player.NextButtonPath);
		}

		[Fact]
		public void QuestionAnswerGenerateBuildsItsWindowsAndTextsFromTheStyleSheet()
		{
			// the editor's data folder (Unity's Assets), where the widget's style sheet path starts
			Host.DataPath = Path.GetFullPath(Path.Combine(TestsFolder(), "..", "..", "002_Assets", "src"));
			// The window manager GameObject gives Top and cuiFactory a manager to build into, and
			// the two frames let the component start before the widget is used.
			new GameObject("Castle.Instance").AddComponent<cuiWindowManagerMulti_Unity3DOrtho>();
			Host.RunFrames(2);
			QuestionAnswerWidget_v2 widget = new QuestionAnswerWidget_v2();
			widget.data.questionRubricID = "osmosis.fluid";
			widget.data.answerMetricValues.Add("Saline");
			widget.data.answerMetricValues.Add("Water");
			// The correct answer is given as the index "0", so Saline is the correct answer and
			// Water an incorrect one, as the explanation UIDs below show.
			widget.data.correctAnswer = "0";

			cuiWindowDataType wdt;
			List<dtTextInterface> mainText, etcText;
			// Generate puts no text in the main list and all five texts in the other list: the
			// question text first, then each answer's text, followed by its correct or incorrect
			// explanation, chosen by correctAnswer.
			Assert.True(widget.Generate(out wdt, out mainText, out etcText));
			Assert.Empty(mainText);
			Assert.Equal(new string[] { "osmosis.fluid.QuestionText", "Saline.AnswerText", "Saline.CorrectExplanation", "Water.AnswerText", "Water.IncorrectExplanation" },
				etcText.Select(t => t.getUID()).ToArray());
			Assert.Equal("Multichoice.TopWindow", wdt.Name);
			// The generated tree runs Multichoice.TopWindow, then Question0, then a radio group
			// named after the rubric, then one window per answer in the order they were added.
			cuiWindowDataType question = Assert.Single(wdt.children);
			Assert.Equal("Question0", question.Name);
			cuiWindowDataType group = question.children.Single(c => c.Name == "osmosis.fluid");	// a radio group named after the rubric
			Assert.Equal(new string[] { "Saline", "Water" }, group.children.Select(c => c.Name).ToArray());

			// the window data makes the widget's windows: each answer a radio button with its explanation from the style
			cuiWindow made = cuiFactory.make(wdt, Top());
			cuiRadioButton water = (cuiRadioButton)made.getWindowByName("Water").getWindowByName("Answer");
			Assert.Equal("Water", water.MessageText.Value);
			// The explanation texts are read from the style sheet under Host.DataPath, which is
			// why the data path is set before the widget is built.
			Assert.Equal("Water incorrect explanation", Text(water.getWindowByName("Explanation").getWindowByType<cuiLabel>()));
			Assert.Equal("Saline correct explanation", Text(made.getWindowByName("Saline").getWindowByName("Explanation").getWindowByType<cuiLabel>()));

			widget.style = (QuestionAnswerWidget_v2.Style)1;	// a style without a generator
			// For a style with no generator, CleanGenerate returns false and leaves the window
			// data null.
			Assert.False(widget.CleanGenerate(out wdt, out mainText, out etcText));
			Assert.Null(wdt);
		}

		[Fact]
		public void MusicPageEffectsPlayPauseAndStopTheCaseThemeOnTheBackgroundMusicStack()
		{
			CyviNia cyvinia = OpenCase("student3");
			// The stack exists as soon as the case is open, but it holds nothing until the music
			// page's effects push a track.
			Assert.NotNull(BackgroundMusicController.Stack);	// loaded from the project (none shipped: an empty one)
			Assert.Null(BackgroundMusicController.peek());
			OpenPlayers("MusicDemoEntryButton", "PauseMusicButton");
			// Opening the music page is what pushes and plays the theme, so the wait is for the
			// stack's top to appear.
			Assert.True(StepUntil(() => BackgroundMusicController.peek() != null), "no music\n" + Log());
			BackgroundMusicModel theme = BackgroundMusicController.peek();
			Assert.Equal("caseTheme", theme.UID);
			Assert.Equal(Castle.Utilities.casSound.SoundState.Play, theme.Sound.State);
			Assert.True(theme.Sound.Loop);
			Assert.Equal("CaseTheme", theme.Sound.Clip.name);

			ClickShown("PauseMusicButton");
			Assert.True(StepUntil(() => theme.Sound.State == Castle.Utilities.casSound.SoundState.Pause), "not paused\n" + Log());
			ClickShown("StopMusicButton");
			Assert.True(StepUntil(() => theme.Sound.State == Castle.Utilities.casSound.SoundState.Stop), "not stopped\n" + Log());
			Assert.Single(BackgroundMusicController.Stack.Music);	// the same track is not pushed twice

			// the stack is a config of the project that the save keeps: a continued case loads it and plays its top track
			string user = Path.Combine(Host.PersistentDataPath, "osmosis_case", "student3");
			cyvinia.SerializeAllModules();	// the save each page unlock makes
			Assert.Contains("caseTheme", File.ReadAllText(Path.Combine(user, "project.xml")));
			// Loading the project back from that folder and reading its music stack config shows
			// that the top track, with its resource path, came through the save.
			BackgroundMusicStack saved = ProjectController.loadProject(user).getConfig<BackgroundMusicStack>();
			Assert.Equal("caseTheme", saved.peek().UID);
			Assert.Equal("Sounds/CaseTheme", saved.peek().ResourcePath);
		}

		/// <summary>
		/// Builds the music scene and adds its CastleSetup to setups.
		/// </summary>
		void BuildMusicScene()
		{
			Boot.Scenes.Build("music");
			setups.Add(GameObject.Find("CastleSetup").GetComponent<CastleSetup>());
		}

		[Fact]
		public void MusicManagerPlaysItsPlaylistAndMenuSongAndKeepsVolumesInPlayerPrefsBetweenStarts()
		{
			BuildMusicScene();
			AudioSource music = GameObject.Find("MusicSource").GetComponent<AudioSource>();
			AudioSource[] fx = GameObject.Find("MusicManager").GetComponent<MusicManager>().fxSource;
			// With no saved volumes, the music source, the effect sources and the saved effects
			// preference all start at 0.75.
			Assert.Equal(0.75f, music.volume);	// no saved volumes: the defaults, saved
			Assert.Equal(0.75f, fx[0].volume);
			Assert.Equal(0.75f, MusicManager.GetEffectsPrefs());

			MusicManager.startExplorePlaylist();
			Assert.Equal("CaseMusic", music.clip.name);
			Assert.True(music.isPlaying);
			// 130 frames are a little over two seconds at 60 frames a second, so the song has
			// ended, and the check that it is still playing shows the playlist restarted it.
			Host.RunFrames(130);	// the song (two seconds) ended: the playlist plays it again
			Assert.True(music.isPlaying);
			MusicManager.playMenuMusic();
			Assert.Equal("AmbientMenuSong", music.clip.name);
			Host.RunFrames(130);
			Assert.True(music.isPlaying);	// the menu song repeats
			Assert.Equal("AmbientMenuSong", music.clip.name);

			// Volumes are clamped: 1.5 becomes 1 and -1 becomes 0. The effects volume reaches
			// every effect source (fx[1] is checked) and is stored as the effects preference.
			MusicManager.setMusicVolume(1.5f);
			Assert.Equal(1f, music.volume);
			MusicManager.setFXVolume(-1f);
			Assert.Equal(0f, fx[1].volume);
			Assert.Equal(0f, MusicManager.GetEffectsPrefs());
			MusicManager.Mute(true);
			Assert.True(music.mute);
			// A continuous effect plays on the first effect source and loops.
			MusicManager.playContinuousFX(MusicManager.HUDFX.autoPilot);
			Assert.True(fx[0].loop);

			// The music volume is set once more so the restart has a value other than the default
			// to read back. The effects volume is still the 0 set above.
			MusicManager.setMusicVolume(0.4f);
			Application.Quit();	// at the end of the frame: saves PlayerPrefs
			Host.Step();
			Host.Reset();	// a second start reads the volumes the first left
			BuildMusicScene();
			Assert.Equal(0.4f, GameObject.Find("MusicSource").GetComponent<AudioSource>().volume);
			Assert.Equal(0f, GameObject.Find("MusicManager").GetComponent<MusicManager>().fxSource[0].volume);
		}

		[Fact]
		public void DebugMetricLoggerWritesEachMetricSentWhileItIsInTheSceneToTheDebugSession()
		{
			// The debug session is written under the data folder, so the test gives the scene a
			// Data folder of its own, holding a copy of the test folder's server.conf.
			string data = Path.Combine(dir, "Data");
			Directory.CreateDirectory(data);
			File.Copy(Path.Combine(dir, "server.conf"), Path.Combine(data, "server.conf"));
			Host.DataPath = data;
			BuildMusicScene();
			string session = Path.Combine(dir, "Temp", "osmosis_case_DEBUG.session");	// <dataPath>/../Temp/<sable_game_name>_DEBUG.session
			Assert.True(File.Exists(session), "no debug session\n" + Log());
			// Two events are sent: a HIGH-priority user action carrying "42", and a VERBOSE app
			// log that the logger leaves out.
			cmManager.AddEvent("osmosis.debug.check", cmEvent.EventClass.USER_ACTION, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, "a check", "42");
			cmManager.AddEvent("osmosis.debug.verbose", cmEvent.EventClass.APP_LOG, cmEvent.EventPriority.VERBOSE, cmEvent.EventInstance.INSTANCE, "", "below the threshold");
			// Blank lines are dropped. The first line holds the column header, and exactly one
			// line names an osmosis.debug event: the HIGH one, with its fields in backquotes.
			string[] lines = File.ReadAllLines(session).Where(l => l.Length > 0).ToArray();
			Assert.StartsWith("'sessionID','Time'", lines[0]);
			string line = Assert.Single(lines, l => l.Contains("osmosis.debug"));
			Assert.Contains("`osmosis.debug.check`", line);
			Assert.Contains("`42`", line);
		}
	}
}
