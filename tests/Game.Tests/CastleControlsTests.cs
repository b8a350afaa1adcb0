/*
 * Drives Castle UI controls, each loaded from a layout by Load or made directly, through the
 * window manager's frame loop with simulated mouse input, and checks their positions, sizes,
 * states and events. Each test starts its own manager with StartManager, takes its windows by
 * name, and feeds input through Host, whose Step and RunFrames advance frames. Drag turns one
 * gesture into a press, per-frame moves and a release. RunUntil is for controls that time
 * themselves by the wall clock: it sleeps for real between frames.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Castle;
using Castle.Units;
using Castle.Utilities;
using UnityEngine;
using Xunit;
using static Game.Tests.TestScene;

namespace Game.Tests
{
	// Other Castle UI controls: each control built from a layout by its factory key (or its maker), used in the window manager's frame loop.
	[Collection("Host")]
	public class CastleControlsTests
	{
		// press at from, move in steps (one frame each) to to, release there
		static void Drag(Vector2i from, Vector2i to, int steps, int hold = 0)
		{
			// The press comes first and gets its own frame (plus hold more) before any move, so
			// the control sees the button down before the pointer starts to travel.
			Host.MouseDown(from.x, from.y);
			Host.RunFrames(1 + hold);
			// Steps run from 1 to steps inclusive, so the last move always lands exactly on to;
			// steps of 0 means no moves and a release straight at to.
			for (int i = 1; i <= steps; i++)
			{
				// The offset is multiplied before the integer division, so rounding never builds
				// up. From (100, 90) to (100, 30) in 3 steps gives y = 90 - 60*1/3 = 70, then 50,
				// then 30.
				Host.MouseMove(from.x + (to.x - from.x) * i / steps, from.y + (to.y - from.y) * i / steps);
				Host.Step();
			}
			Host.MouseUp(to.x, to.y);
			// Two frames after the release let drop, snap and stop handlers run before the caller
			// asserts.
			Host.RunFrames(2);
		}

		// frames with a short real pause each (the controls time themselves with DateTime.Now), until done or seconds have passed
		static void RunUntil(System.Func<bool> done, double seconds)
		{
			// The deadline is wall-clock time, not a frame count, because the animations read
			// DateTime.Now.
			System.DateTime end = System.DateTime.Now.AddSeconds(seconds);
			// done is checked before each sleep, so a condition that already holds costs no frame;
			// on timeout the loop just ends and the caller's next assertion reports the failure.
			while (!done() && System.DateTime.Now < end)
			{
				// Without the 15 ms pause, frames would run faster than the controls' clock moves
				// and an animation might not advance within the time allowed.
				Thread.Sleep(15);
				Host.Step();
			}
		}

		[Fact]
		public void ScrollingWindowScrollsItsContentWithADragAndStopsAtTheEnd()
		{
			cuiWindow root = Load(StartManager(), "Layouts/ControlsContainers");
			cuiScrollingWindow scroll = (cuiScrollingWindow)root.getWindowByName("Scroll");
			cuiWindow content = root.getWindowByName("Long");
			Assert.Equal(new Vector2i(200, 400), scroll.ScrollSize);

			// A 60-pixel upward drag in three steps scrolls the view 60 down: ScrollPos becomes
			// (0, 60) and the content's screen position moves the other way to (0, -60).
			Drag(new Vector2i(100, 90), new Vector2i(100, 30), 3);
			Assert.Equal(new Vector2i(0, 60), scroll.ScrollPos);
			Assert.Equal(new Vector2i(0, -60), content.ScreenPos);

			// An oversized scroll is clamped: asking for 1000 leaves ScrollPos at 300 of the
			// 400-pixel ScrollSize.
			scroll.scroll(new Vector2i(0, 1000));
			Assert.Equal(new Vector2i(0, 300), scroll.ScrollPos);
		}

		[Fact]
		public void DraggableWindowFollowsTheMouseAndFiresDragAndDrop()
		{
			cuiWindow root = Load(StartManager(), "Layouts/ControlsContainers");
			cuiDraggableWindow drag = (cuiDraggableWindow)root.getWindowByName("Drag");
			int dragged = 0, dropped = 0;
			drag.OnWindowDrag += (cuiDraggableWindow w) => dragged++;
			drag.OnWindowDrop += (cuiDraggableWindow w, cuiMouseEvent e) => dropped++;

			// The drag starts at the window's centre, so after the drop the centre (ScreenPos +
			// Size / 2) sits on the release point. Four moves still raise OnWindowDrag once and
			// OnWindowDrop once.
			Drag(Centre(drag), new Vector2i(500, 200), 4);
			Assert.Equal(new Vector2i(500, 200), drag.ScreenPos + drag.Size / 2);
			Assert.Equal(1, dragged);
			Assert.Equal(1, dropped);
		}

		[Fact]
		public void SnappableWindowDroppedOnADropWindowSnapsToItsCentreElseGoesBack()
		{
			cuiWindow root = Load(StartManager(), "Layouts/ControlsContainers");
			cuiSnappableDraggableWindow snap = (cuiSnappableDraggableWindow)root.getWindowByName("Snap");
			cuiDropWindow drop = (cuiDropWindow)root.getWindowByName("Drop");
			// The drop window must be in snapWindows before the drag; only listed windows are snap
			// targets here.
			snap.snapWindows.Add(drop);
			cuiWindow snappedTo = null;
			cuiSnappableDraggableWindow received = null;
			snap.OnWindowSnap += (cuiSnappableDraggableWindow s, cuiWindow to) => snappedTo = to;
			drop.OnSnap += (cuiDropWindow d, cuiSnappableDraggableWindow s) => received = s;

			// Released over the drop window, the snappable window snaps to it, both events fire,
			// and its centre moves onto the drop window's centre.
			Drag(Centre(snap), new Vector2i(430, 320), 4);
			Assert.Equal(drop, snap.SnappedTo);
			Assert.Equal(drop, snappedTo);
			Assert.Equal(snap, received);
			Assert.Equal(Centre(drop), Centre(snap));

			// Released far from any snap target, it is unsnapped and back at (0, 300).
			Drag(Centre(snap), new Vector2i(800, 700), 4);
			Assert.Null(snap.SnappedTo);
			Assert.Equal(new Vector2i(0, 300), snap.ScreenPos);
		}

		[Fact]
		public void ModalWindowOpensAndAClickOutsideClosesItAndFiresDismiss()
		{
			cuiWindow root = Load(StartManager(), "Layouts/ControlsContainers");
			cuiModalWindow modal = (cuiModalWindow)root.getWindowByName("modal.Modal");
			cuiButton inside = (cuiButton)root.getWindowByName("Inside");
			int dismissed = 0, clicks = 0;
			modal.onDismiss += (cuiWindow w) => dismissed++;
			inside.onClickDelegate += (cuiButton b) => clicks++;
			Assert.False(modal.WindowShow);

			// The modal starts hidden; ShowWindow and one frame show its contents, and a click
			// inside reaches the button without closing the modal.
			modal.ShowWindow();
			Host.Step();
			Assert.True(inside.WindowShow);
			Host.Click(Centre(inside).x, Centre(inside).y);
			Host.Step();
			Assert.Equal(1, clicks);
			Assert.Equal(cuiModalWindow.ModalWindowState.Open, modal.State);

			// (100, 700) lies outside the modal, so this click closes it, hides its contents and
			// raises onDismiss once.
			Host.Click(100, 700);
			Host.Step();
			Assert.Equal(cuiModalWindow.ModalWindowState.Closed, modal.State);
			Assert.False(inside.WindowShow);
			Assert.Equal(1, dismissed);
		}

		[Fact]
		public void SliderValueFollowsADragOfItsButton()
		{
			cuiWindow root = Load(StartManager(), "Layouts/ControlsContainers");
			cuiSlider slider = (cuiSlider)root.getWindowByName("Slider");
			cuiButton button = slider.Button;
			// A first frame lays out the slider before its button's centre is read and before the
			// value handler is attached.
			Host.Step();
			float last = -1;
			slider.onSliderValueChange += (cuiSlider s, float v) => last = v;
			Assert.Equal(0f, slider.SliderValue);

			Vector2i start = Centre(button);
			// A 200-pixel drag to the right over ten steps brings SliderValue to 50, rounded to
			// whole units by the precision argument, and the last value passed to
			// onSliderValueChange matches it.
			Drag(start, start + new Vector2i(200, 0), 10);
			Assert.Equal(50f, slider.SliderValue, 0);
			Assert.Equal(slider.SliderValue, last);
		}

		[Fact]
		public void TableCellsFromALayoutFillTheirRowsAndColumns()
		{
			// Cells are placed by their row and column in the grid: A fills one 100×100 cell at
			// the origin, B starts at (100, 100) and spans 300 wide. GetRow(1)[1] and
			// GetColumn(0)[0] index rows and columns from zero.
			cuiWindow root = Load(StartManager(), "Layouts/ControlsTables");
			Table grid = (Table)root.getWindowByName("Grid");
			Cell a = (Cell)root.getWindowByName("A"), b = (Cell)root.getWindowByName("B");

			Assert.Equal(new Vector2i(0, 0), a.ScreenPos);
			Assert.Equal(new Vector2i(100, 100), a.Size);
			Assert.Equal(new Vector2i(100, 100), b.ScreenPos);
			Assert.Equal(new Vector2i(300, 100), b.Size);
			Assert.Equal(b, grid.GetRow(1)[1]);
			Assert.Equal(a, grid.GetColumn(0)[0]);
			Assert.Equal("cell b", ((cuiTextControl)b.getWindowByName("BText")).Value);
		}

		[Fact]
		public void RadioButtonTableKeepsOneSelectionAcrossItsCells()
		{
			cuiWindow root = Load(StartManager(), "Layouts/ControlsTables");
			cuiRadioButtonTable choices = (cuiRadioButtonTable)root.getWindowByName("Choices");
			cuiRadioButton yes = (cuiRadioButton)root.getWindowByName("Yes"), no = (cuiRadioButton)root.getWindowByName("No");
			// The table collects the radio buttons of its cells: Yes and No make two.
			Assert.Equal(2, choices.RadioButtonWindows.Count);

			Host.Click(Centre(yes).x, Centre(yes).y);
			Host.Step();
			Assert.Equal(yes, choices.CurrentSelection);
			// Picking No takes the selection from Yes: only the current choice stays Depressed,
			// and Yes goes back to Normal.
			Host.Click(Centre(no).x, Centre(no).y);
			Host.Step();
			Assert.Equal(no, choices.CurrentSelection);
			Assert.Equal(cuiButton.ButtonState.Depressed, no.State);
			Assert.Equal(cuiButton.ButtonState.Normal, yes.State);
		}

		[Fact]
		public void PopUpAnimatesOpenFromSmallToItsFullSize()
		{
			cuiWindow root = Load(StartManager(), "Layouts/ControlsTables");
			cuiPopUp pop = (cuiPopUp)root.getWindowByName("Pop");
			// The full size is copied before animating, since pop.Size changes during the
			// animation.
			Vector2i full = new Vector2i(pop.Size);
			Assert.Equal(new Vector2i(256, 192), full);

			// One frame after AnimateShow the pop-up is narrower than its full 256×192; the timed
			// animation then grows it back within 1.5 s.
			pop.AnimateShow();
			Host.Step();
			Assert.True(pop.Size.x < full.x);
			RunUntil(() => pop.Size == full, 1.5);
			Assert.Equal(full, pop.Size);
			Assert.True(pop.WindowShow);
		}

		[Fact]
		public void ExpandAnimatorOpensAWindowToItsSizeThenHidesItAndInstantAnimatorSwitchesAtOnce()
		{
			cuiWindow root = Load(StartManager(), "Layouts/ControlsTables");
			cuiWindow box = root.getWindowByName("Box");
			Vector2i full = new Vector2i(box.Size);
			// The animator is made in code and pointed at an existing window through Target;
			// Animation_Show grows the box from smaller than its size, Animation_Hide ends with
			// Show false.
			ExpandWindowAnimator expand = new ExpandCenter_OutWindowAnimator();
			expand.Target = box;

			expand.play(ExpandWindowAnimator.Animation_Show);
			Host.Step();
			Assert.True(box.Size.x < full.x);
			RunUntil(() => box.Size == full, 1.5);
			Assert.Equal(full, box.Size);
			Assert.True(box.Show);
			expand.play(ExpandWindowAnimator.Animation_Hide);
			RunUntil(() => !box.Show, 1.5);
			Assert.False(box.Show);

			// The instant animator changes WindowShow inside the call itself, so no frame is
			// stepped between call and assertion.
			WindowShowAnimationController instant = new InstantOpenWindowAnimator();
			instant.Target = box;
			instant.AnimateHide();
			Assert.False(box.WindowShow);
			instant.AnimateShow();
			Assert.True(box.WindowShow);
		}

		[Fact]
		public void ImageSequenceShowsOneFrameAndPlaysThroughToTheLast()
		{
			cuiWindow root = Load(StartManager(), "Layouts/ControlsTables");
			cuiImageSequenceWindow frames = (cuiImageSequenceWindow)root.getWindowByName("Frames");
			Assert.Equal(3, frames.FrameCount);
			// Setting CurrentFrame shows only that frame's window and hides the others.
			frames.CurrentFrame = 1;
			Assert.False(frames.getFrame(0).Show);
			Assert.True(frames.getFrame(1).Show);

			// stop before play makes playback start again from the beginning. Without Loop,
			// playback leaves PLAYING as PAUSED on the last frame, index 2 of 3, with only that
			// frame shown.
			frames.stop();
			frames.play();
			RunUntil(() => frames.State != cuiAnimatedTexturedWindow.AnimationState.PLAYING, 1.5);
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.PAUSED, frames.State);
			Assert.Equal(2, frames.CurrentFrame);
			Assert.True(frames.getFrame(2).Show);
			Assert.False(frames.getFrame(0).Show);
		}

		[Fact]
		public void InputStreamRecordsAClickAndTheStreamCollectorReplaysItIntoTheWindowManager()
		{
			cuiWindowManagerMulti_Unity3DOrtho mgr = StartManager();
			cuiWindow root = Load(mgr, "Layouts/ControlsContainers");
			cuiButton go = (cuiButton)root.getWindowByName("Go");
			int clicks = 0;
			go.onClickDelegate += (cuiButton b) => clicks++;
			// The stream records what the manager receives between StartRecording and
			// StopRecording: here one click, which also reaches the button live.
			cuiInputStream stream = new cuiInputStream(mgr);
			stream.StartRecording();
			Host.Click(Centre(go).x, Centre(go).y);
			Host.Step();
			stream.StopRecording();
			Assert.Equal(1, clicks);

			// Both queues are reloaded from the recording before replay. The stream collector then
			// replaces the manager's input source, so the replayed click reaches the button as a
			// second click.
			stream.reloadMouseQueue();
			stream.reloadKeyQueue();
			cuiInputCollector_InputStream player = new cuiInputCollector_InputStream();
			player.stream = stream;
			mgr.InputCollector = player;
			player.play();
			// The collector reports its playback with the animation states; the extra Step lets
			// the last replayed event be handled after STOPPED.
			RunUntil(() => player.State == cuiAnimatedTexturedWindow.AnimationState.STOPPED, 1.5);
			Host.Step();
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.STOPPED, player.State);
			Assert.Equal(2, clicks);
		}

		[Fact]
		public void MeshButtonTakesAClickOnItsMeshSeenThroughTheCameraOnly()
		{
			cuiWindowManagerMulti_Unity3DOrtho mgr = StartManager();
			// An orthographic camera of size 1 at z = -10 looking at the origin puts the mesh's
			// ±0.5 bounds around the screen centre.
			Camera cam = new GameObject("MeshCamera").AddComponent<Camera>();
			cam.orthographic = true;
			cam.orthographicSize = 1f;
			cam.transform.position = new Vector3(0f, 0f, -10f);
			GameObject go = new GameObject("MeshButton");
			Mesh mesh = new Mesh();
			// Two corner vertices are enough to give the mesh bounds from (-0.5, -0.5, -0.5) to
			// (0.5, 0.5, 0.5).
			mesh.vertices = new Vector3[] { new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(0.5f, 0.5f, 0.5f) };
			go.AddComponent<MeshFilter>().sharedMesh = mesh;
			go.AddComponent<MeshRenderer>();
			go.AddComponent<Collider>();
			cuiMeshButton_UnityMono mono = go.AddComponent<cuiMeshButton_UnityMono>();
			// the serialized arrays as the Inspector gives them (empty, never null)
			mono.WindowMesh_Secondary = mono.DepressedMesh_Secondary = mono.HoverMesh_Secondary = mono.DisabledMesh_Secondary = mono.FocusedMesh_Secondary = new MeshRenderer[0];
			// The first frame lets the mono create its cuiMeshButton; only then can Window be read
			// and added to the manager.
			Host.Step();
			cuiMeshButton button = (cuiMeshButton)mono.Window;
			mgr.addTopWindow(button);
			// Picking goes through this camera: (100, 100) misses the mesh, while (512, 384), the
			// screen centre, hits it and counts one click.
			mono.Camera = cam;
			Host.RunFrames(2);
			int clicks = 0;
			button.onClickDelegate += (cuiButton b) => clicks++;

			Host.Click(100, 100);
			Host.Step();
			Assert.Equal(0, clicks);
			Host.Click(512, 384);
			Host.Step();
			Assert.Equal(1, clicks);
			Assert.Equal(mono, button.MeshMono);
		}

		[Fact]
		public void MovieControllerOnTheTheoraPluginPlaysPausesAndStopsWithItsPlayButton()
		{
			cuiWindow root = Load(StartManager(), "Layouts/ControlsMedia");
			cuiMovieController movie = (cuiMovieController)root.getWindowByName("Movie");
			cuiWindow playButton = movie.getWindowByName("PlayButton");
			// The movie controller builds its inner movie window as the Theora type.
			Assert.IsType<cuiMovieTexturedWindow_Theora>(movie.getWindowByName("Movie_Movie"));
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.STOPPED, movie.State);

			// Clicking the movie toggles it: the first click plays it and hides the play button,
			// the second pauses it and shows the button again. stop then brings it to STOPPED.
			Host.Click(Centre(movie).x, Centre(movie).y);
			Host.Step();
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.PLAYING, movie.State);
			Assert.False(playButton.Show);
			Host.Click(Centre(movie).x, Centre(movie).y);
			Host.Step();
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.PAUSED, movie.State);
			Assert.True(playButton.Show);
			movie.stop();
			Host.Step();
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.STOPPED, movie.State);
		}

		[Fact]
		public void GameObjectWindowPlacesItsPrefabInWindowSpaceAndScalesWithTheWindow()
		{
			cuiWindow root = Load(StartManager(), "Layouts/ControlsMedia");
			cuiGameObjectWindow window = (cuiGameObjectWindow)root.getWindowByName("Object");
			GameObject placed = window.UnityGameObject;
			Assert.NotNull(placed);
			Assert.StartsWith("ControlsCube", placed.name);
			// The placed prefab sits under a parent transform whose scale follows the window: 0.25
			// at first, 0.5 once the window is set to 384×384 and two frames pass.
			Transform geometry = placed.transform.parent;
			Assert.NotNull(geometry);
			Assert.Equal(0.25f, geometry.localScale.y, 3);

			window.Size = new Vector2i(384, 384);
			Host.RunFrames(2);
			Assert.Equal(0.5f, geometry.localScale.y, 3);
		}

		[Fact]
		public void CameraWindowFromALayoutSetsItsCamerasPixelRectToTheWindow()
		{
			cuiWindowManagerMulti_Unity3DOrtho mgr = StartManager();
			// The camera exists before the layout loads, and the window takes it: the assertion
			// below finds this same camera in view.Camera.
			Camera cam = new GameObject("ControlsSceneCamera").AddComponent<Camera>();
			cuiWindow root = Load(mgr, "Layouts/ControlsTools");
			cuiCameraWindow view = (cuiCameraWindow)root.getWindowByName("View");
			Assert.IsType<cuiCameraWindow_Unity3DOrtho>(view);
			Assert.Equal(cam, view.Camera);

			// Unity counts pixelRect y from the bottom, so y = screen height - top - height: with
			// a 768-high screen, top 100 and height 240 give 428, and after moving to (200, 300),
			// 768 - 300 - 240 = 228.
			Assert.Equal(new Rect(100, 428, 320, 240), cam.pixelRect);
			view.Pos = new Vector2i(200, 300);
			Host.RunFrames(2);
			Assert.Equal(new Rect(200, 228, 320, 240), cam.pixelRect);
		}

		[Fact]
		public void WysWidgetMovesItsWindowWithADragAndResizesItFromACorner()
		{
			cuiWindow root = Load(StartManager(), "Layouts/ControlsTools");
			cuiWindow target = root.getWindowByName("Target");
			WYSWidget wys = new WYSWidget();
			// assign attaches the widget to the target window; one frame passes before it takes
			// input.
			wys.assign(target);
			Host.Step();

			// the widget takes up a move on the first frame the button is held down
			Drag(new Vector2i(600, 450), new Vector2i(640, 430), 4, 1);
			// The drag moves the window by the mouse's offset: (40, -20) on top of its earlier
			// position gives (540, 380).
			Assert.Equal(new Vector2i(540, 380), target.Pos);

			// Dragging the south-east corner button by (30, 20) grows the size to (230, 120) and
			// leaves the position as it was.
			Drag(Centre(wys.SEButton), Centre(wys.SEButton) + new Vector2i(30, 20), 3, 1);
			Assert.Equal(new Vector2i(230, 120), target.Size);
			Assert.Equal(new Vector2i(540, 380), target.Pos);

			// a window placed by relative position at the top left corner moves by a drag as well
			target.RelativePos = new Vector2f(0, 0);
			Host.Step();
			Drag(new Vector2i(50, 50), new Vector2i(90, 70), 4, 1);
			Assert.Equal(new Vector2i(40, 20), target.Pos);
			Assert.True(target.UseRelativePos);
		}

		[Fact]
		public void BarGraphSetsItsBarHeightsFromItsValuesAndAnimatesToANewValue()
		{
			cuiWindow root = Load(StartManager(), "Layouts/ControlsTables");
			BarGraph graph = (BarGraph)root.getWindowByName("Bars");
			Assert.Equal(2, graph.Bars.Length);
			// Bar heights scale with the values, 200 pixels per unit: 0.25 gives 50 and 0.75 gives
			// 150.
			Assert.Equal(new Vector2i(60, 100), graph.Bars[0].Size);
			Assert.Equal(new Vector2i(60, 600), graph.Bars[0].ScreenPos);
			Assert.Equal(new Vector2i(60, 200), graph.Bars[1].Size);

			graph.Values = new float[] { 0.25f, 0.75f };
			Host.Step();
			Assert.Equal(50, graph.Bars[0].Size.y);
			Assert.Equal(150, graph.Bars[1].Size.y);
			// The change event moves bar 0 to value 1 over time: 100 after one frame, 200 (1 ×
			// 200) after five more, with Values[0] updated to 1.
			graph.SetChangeBarSizeEvent(0, 1f, 0.25f);
			Host.Step();
			Assert.Equal(100, graph.Bars[0].Size.y);
			Host.RunFrames(5);
			Assert.Equal(200, graph.Bars[0].Size.y);
			Assert.Equal(1f, graph.Values[0]);
		}
		static Material MaterialOf(cuiWindow w)
		{
			// The window's colour or texture is read from the material of its anchor's renderer,
			// which is why the window is cast through cuiAnchoredWindow to the Unity orthographic
			// anchor.
			return ((cuiWindowAnchor_Unity3DOrtho)((cuiAnchoredWindow)w).Anchor).Renderer.sharedMaterial;
		}

		[Fact]
		public void ColorAndTexturedWindowsFromALayoutPutTheirColourAndTextureOnTheAnchorsMaterial()
		{
			cuiWindow root = Load(StartManager(), "Layouts/ControlsPanels");
			cuiColorWindow red = (cuiColorWindow)root.getWindowByName("Red");
			cuiTexturedWindow tile = (cuiTexturedWindow)root.getWindowByName("Tile");
			Assert.IsType<cuiColorWindow_Unity3D>(red);
			Assert.IsType<cuiTexturedWindow_Unity3D>(tile);

			// A colour window carries its colour as a texture: pixel (0, 0) reads red from the
			// layout, then blue after setColor with "0x0000ff" and one frame.
			Color pixel = ((Texture2D)MaterialOf(red).mainTexture).GetPixel(0, 0);
			Assert.Equal(1f, pixel.r, 2);
			Assert.Equal(0f, pixel.g, 2);
			Assert.Equal("ControlsTile", MaterialOf(tile).mainTexture.name);

			red.setColor("0x0000ff");
			Host.Step();
			pixel = ((Texture2D)MaterialOf(red).mainTexture).GetPixel(0, 0);
			Assert.Equal(0f, pixel.r, 2);
			Assert.Equal(1f, pixel.b, 2);
		}

		[Fact]
		public void TitledPanelBordersAndPipArrayFromALayoutSizeTheirPiecesAndSwapPipGraphics()
		{
			cuiWindow root = Load(StartManager(), "Layouts/ControlsPanels");
			TitledPanel panel = (TitledPanel)root.getWindowByName("Panel");
			cuiWindow title = panel.getWindowByName("TitleBar"), content = panel.getWindowByName("ContentWindow");
			// The 76-pixel title bar stretches across the 400-wide panel; the content starts right
			// below it at y 76 and is 224 high, so the two make 300.
			Assert.Equal(new Vector2i(400, 76), title.Size);
			Assert.Equal(new Vector2i(0, 76), content.Pos);
			Assert.Equal(224, content.Size.y);
			Assert.IsAssignableFrom<cuiColorWindow>(title.Background);

			Border frame = (Border)root.getWindowByName("Frame");
			// Each side is a strip of the frame: the 10-high top spans the full 200, and the
			// bottom starts at 100 - 10 = 90.
			Assert.Equal(new Vector2i(200, 100), frame.Size);
			Assert.Equal(new Vector2i(200, 10), frame.getWindowByName("Top").Size);
			Assert.Equal(new Vector2i(0, 90), frame.getWindowByName("Bottom").Pos);
			Assert.Equal(new Vector2i(190, 9), frame.getWindowByName("Right").Pos);
			HighlightBorder lit = (HighlightBorder)root.getWindowByName("Highlight");
			Assert.Equal(new Vector2i(100, 5), lit.getWindowByName("Top").Size);

			PipArray pips = (PipArray)root.getWindowByName("Pips");
			// setPipState changes only the chosen pip: P1's ResourcePath becomes "0x00ff00" while
			// P0 keeps "0x444444".
			pips.setPipState(1, PipArray.PipState.Filled);
			Host.Step();
			Assert.Equal("0x00ff00", ((cuiGraphicControl)pips.getWindowByName("P1")).ResourcePath);
			Assert.Equal("0x444444", ((cuiGraphicControl)pips.getWindowByName("P0")).ResourcePath);
		}

		[Fact]
		public void DialogAnswersWithTheButtonClickedAndTheSizerCentresItOnItsParent()
		{
			cuiWindow root = Load(StartManager(), "Layouts/ControlsPanels");
			cuiDialog dialog = cuiDialog.makeDialog(root, "Quit?", cuiDialog.DialogType.YES_NO, "Ask");
			Host.RunFrames(2);
			List<cuiDialog.DialogResponse> answers = new List<cuiDialog.DialogResponse>();
			// OnDialogClose is set after the dialog is laid out; each button click adds its
			// response, so the list keeps clicking order: NO, then YES.
			dialog.OnDialogClose = (cuiDialog d, cuiDialog.DialogResponse r) => answers.Add(r);

			// the label, then Yes at (0, 300) and No at (300, 300) in the dialog
			cuiWindow yes = dialog.SubWindows[1], no = dialog.SubWindows[2];
			Assert.Equal(new Vector2i(700, 650), no.getScreenPos());
			Host.Click(Centre(no).x, Centre(no).y);
			Host.Step();
			Host.Click(Centre(yes).x, Centre(yes).y);
			Host.Step();
			Assert.Equal(new cuiDialog.DialogResponse[] { cuiDialog.DialogResponse.NO, cuiDialog.DialogResponse.YES }, answers.ToArray());

			// centerOnParent moves the dialog to (312, 209); centerHorizontalOnParent with 0.5
			// leaves x at 312 and gives y 384.
			cuiSizer.centerOnParent(dialog);
			Assert.Equal(new Vector2i(312, 209), dialog.Pos);
			cuiSizer.centerHorizontalOnParent(dialog, 0.5f);
			Assert.Equal(new Vector2i(312, 384), dialog.Pos);
		}

		[Fact]
		public void AnimatedTexturedWindowWithLoopWrapsBackToItsFirstFrame()
		{
			cuiWindow root = Load(StartManager(), "Layouts/ControlsTables");
			cuiImageSequenceWindow frames = (cuiImageSequenceWindow)root.getWindowByName("Frames");
			frames.Loop = true;
			frames.stop();
			frames.play();
			bool sawLast = false, wrapped = false;
			// The condition tracks the frames across calls: it must see frame 2 first and frame 0
			// after it, so a start at 0 does not count as a wrap. With Loop on, the sequence is
			// still PLAYING after wrapping.
			RunUntil(() =>
			{
				if (frames.CurrentFrame == 2)
					sawLast = true;
				else if (sawLast && frames.CurrentFrame == 0)
					wrapped = true;
				return wrapped;
			}, 1.5);
			Assert.True(wrapped);
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.PLAYING, frames.State);
		}

		[Fact]
		public void MovieFromALayoutPlaysPausesAndLoopsItsSoundThroughCasSound()
		{
			cuiWindow root = Load(StartManager(), "Layouts/ControlsMovies");
			cuiMovieTexturedWindow clip = (cuiMovieTexturedWindow)root.getWindowByName("Clip");
			Assert.IsType<cuiMovieTexturedWindow_Theora>(clip);
			// The movie's sound is registered with the sound manager under its UID plus "_Sound",
			// takes the layout's clip, and loops.
			casSound sound = casSoundManager_Unity.getSoundManager().getSound(clip.UID + "_Sound");
			Assert.NotNull(sound);
			Assert.Equal("ControlsIntro", sound.Clip.name);
			Assert.True(sound.Loop);

			// play and pause pass through to the sound's state; setting Loop on the movie clears
			// it on the sound at once, with no frame stepped.
			clip.play();
			Host.Step();
			Assert.Equal(casSound.SoundState.Play, sound.State);
			clip.pause();
			Host.Step();
			Assert.Equal(casSound.SoundState.Pause, sound.State);
			clip.Loop = false;
			Assert.False(sound.Loop);
		}

		[Fact]
		public void WindowDragNDropMovesAButtonAlongItsFreeAxisAndPutsItBackWhenTheStopIsRefused()
		{
			cuiWindow root = Load(StartManager(), "Layouts/ControlsContainers");
			cuiButton go = (cuiButton)root.getWindowByName("Go");
			WindowDragNDrop dnd = new WindowDragNDrop(go);
			// LockY keeps the y at 450, so only the x follows the drag; onStart and onStop each
			// fire once per drag.
			dnd.LockY = true;
			int started = 0, stopped = 0;
			dnd.onStart += (object s) => started++;
			dnd.onStop += (object s) => stopped++;

			Drag(Centre(go), Centre(go) + new Vector2i(40, 20), 4);
			Assert.Equal(1, started);
			Assert.Equal(1, stopped);
			Assert.True(go.Pos.x > 100);
			Assert.Equal(450, go.Pos.y);

			Vector2i before = new Vector2i(go.Pos);
			// Once validateStop returns false, the stop is refused: onStop still fires, and the
			// button goes back to where it was before the drag.
			dnd.validateStop += (object s) => false;
			Drag(Centre(go), Centre(go) + new Vector2i(40, 0), 4);
			Assert.Equal(2, stopped);
			Assert.Equal(before, go.Pos);
		}

		[Fact]
		public void AnimatedGameObjectWindowPlaysAnAnimationOnItsPrefabsAnimation()
		{
			cuiWindowManagerMulti_Unity3DOrtho mgr = StartManager();
			// the prefab as the art gives it: an Animation with a clip
			GameObject prefab = Resources.Load<GameObject>("Prefabs/ControlsCube");
			prefab.AddComponent<Animation>().AddClip(new AnimationClip(), "Spin");
			cuiWindow root = Load(mgr, "Layouts/ControlsMovies");
			cuiAnimatedGameObjectWindow spinner = (cuiAnimatedGameObjectWindow)root.getWindowByName("Spinner");
			Animation animation = spinner.UnityGameObject.GetComponent<Animation>();
			Assert.NotNull(animation);
			Assert.False(animation.isPlaying);

			// play with a clip name starts that clip on the placed object's Animation; after one
			// frame it is playing and the named state is enabled.
			spinner.play("Spin");
			Host.Step();
			Assert.True(animation.isPlaying);
			Assert.True(animation["Spin"].enabled);
		}

		[Fact]
		public void WebGLMovieWindowLoadsItsMovieIntoWebGLMovieTextureMonoAndStopsWhenTheMovieEnds()
		{
			cuiWindow root = Load(StartManager(), "Layouts/ControlsMovies");
			// The WebGL movie window is made in code under the layout's root; two frames set up
			// its anchor's WebGLMovieTextureMono with the path and the movie texture on its
			// renderer.
			cuiMovieTexturedWindow_WebGL web = cuiMovieTexturedWindow_WebGL.makeMovieTexturedWindow_WebGL(root, "Movies/ControlsIntro", "Web");
			Host.RunFrames(2);
			WebGLMovieTextureMono mono = ((cuiWebGLMovieTexturedWindowAnchor_Unity3DOrtho)web.Anchor).webGLMovieTexture;
			Assert.True(mono.isInitialized);
			Assert.Equal("Movies/ControlsIntro", mono.Path);
			Assert.IsType<WebGLMovieTexture>(mono.GetComponent<MeshRenderer>().material.mainTexture);

			// With Loop false, the mono's LoopCount is 0.
			web.Loop = false;
			Assert.Equal(0, mono.LoopCount);
			web.play();
			Host.Step();
			Assert.Equal(cuiMovieTexturedWindow.MovieState.PLAYING, web.State);
			Assert.False(mono.hasFinished);
			// the plug-in ends the movie: the window stops
			mono.Stop();
			Host.Step();
			Assert.Equal(cuiMovieTexturedWindow.MovieState.STOPPED, web.State);
			Assert.True(mono.hasFinished);
		}

		[Fact]
		public void PosableWindowFromALayoutTurnsItsObjectWithADragAndADoubleClickTurnsItBack()
		{
			cuiWindow root = Load(StartManager(), "Layouts/ControlsPosables");
			cuiPosableGameObjectWindow pose = (cuiPosableGameObjectWindow)root.getWindowByName("Turntable");
			Assert.True(pose.Turnable);
			Assert.True(pose.IgnoreVerticalTurn);
			Transform cube = pose.UnityGameObject.transform;
			float start = cube.eulerAngles.y;
			int turns = 0;
			pose.TurntableRotationChange += (cuiWindow w) => turns++;

			// A 75-pixel drag to the left, in three steps, turns the object +90° about y and
			// raises TurntableRotationChange once.
			Drag(Centre(pose), Centre(pose) + new Vector2i(-75, 0), 3);
			Assert.Equal(1, turns);
			Assert.Equal(start + 90f, cube.eulerAngles.y, 0);

			// Two clicks one frame apart make a double click, which turns the object back to the
			// angle it started at.
			Host.Click(Centre(pose).x, Centre(pose).y);
			Host.Step();
			Host.Click(Centre(pose).x, Centre(pose).y);
			Host.Step();
			Assert.Equal(start, cube.eulerAngles.y, 0);
		}
	}
}
