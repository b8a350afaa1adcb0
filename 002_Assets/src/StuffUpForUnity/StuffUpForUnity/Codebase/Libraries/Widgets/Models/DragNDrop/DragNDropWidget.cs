/*
 * Runs a drag-and-drop exercise. Serialized settings (Data, SnapDestinations, explanation text and
 * display flags) list the draggable windows and the drop targets each may snap to. start() finds
 * or creates those windows under the layout's top window, hooks up snap, submit and reset
 * handlers, puts back saved drop positions, and last creates a controller that receives this
 * widget. CleanGenerate and Generate build a window tree from the same data: CleanGenerate builds
 * a new top window from the style sheet, while Generate reuses the loaded one when it exists.
 * OnSubmit and OnReset fire only while a controller exists, that is, between start() and end().
 */
using System;
using System.Collections.Generic;
using Castle.Generics;
using Castle;
using static Castle.Defines;
using Castle.Layouts;
using Castle.Serialization;
using Castle.Units;
using System.Linq;
using System.Xml.Serialization;
//using Attribute = Castle.Serialization.Attribute;

namespace CyleTia
{
	/// <summary>
	/// Drag and drop widget.
	/// </summary>
	[XmlType("CyleTia.DragNDropWidget")]
	public class DragNDropWidget : Widget, iAdditiveLayout
	{
		/// <summary>
		/// The style sheet.
		/// </summary>
		public string StyleSheet = "BookEditor/Resources/Layouts/Widgets/DragNDrop/ListStyle_Green.xml";
		/// <summary>
		/// Test has the same underlying value as RetryUntilCorrect, so code comparing modes cannot
		/// tell the two apart.
		/// </summary>
		[System.Xml.Serialization.XmlType("CyleTia.DragNDropWidget.Mode")]
		public enum Mode
		{
			RetryUntilCorrect,
			Pretest_SingleAttempt,
			Test = RetryUntilCorrect
		};
		
		Mode _mode;
		public Mode mode {
			get {
				return _mode;
			}
			set {
				_mode = value;
			}
		}

		AssessmentData assessment = new AssessmentData();

		public AssessmentData Assessment {
			get {
				return assessment;
			}
			set {
				assessment = value;
			}
		}

		/// <summary>
		/// This dictionary holds the names of the draggable windows and the names of the final drop window.
		/// The names will be used in the event handler to determine the results.
		/// </summary>
		[XmlIgnore]
		public Dictionary<string, DragNDropData> DraggableWindowNames = new Dictionary<string, DragNDropData>();

		/// <summary>
		/// start() clears and refills this list in Data order, so dragWindows[i] belongs to
		/// Data[i]; OnUpdate indexes both lists with the same i and depends on that pairing.
		/// </summary>
		List<cuiSnappableDraggableWindow> _dragWindows = new List<cuiSnappableDraggableWindow>();

		[XmlIgnore]
		public List<cuiSnappableDraggableWindow> dragWindows {
			get {
				return _dragWindows;
			}
			set {
				_dragWindows = value;
			}
		}

		/// <summary>
		/// All the window names that are possible snap destinations.
		/// </summary>
		[XmlArray("SnapDestinations")]
		[XmlArrayItem("DestinationName")]
		public List<string> SnapDestinations = new List<string>();
		List<cuiWindow> _dropWindows = new List<cuiWindow>();

		[XmlIgnore]
		public List<cuiWindow> dropWindows {
			get {
				return _dropWindows;
			}
			set {
				_dropWindows = value;
			}
		}

		/// <summary>
		/// The correct window name.
		/// </summary>
		public string CorrectWindowName = "CorrectExplanation";
		/// <summary>
		/// The incorrect window name.
		/// </summary>
		public string IncorrectWindowName = "IncorrectExplanation";

		int numberOfAttempts;
		[Attribute("EditorHide", "", null)]
		public int NumberOfAttempts {
			get {
				return numberOfAttempts;
			}
			set {
				numberOfAttempts = value;
			}
		}

		/// <summary>
		/// This indicates whether or not the widget is completed at this point.
		/// </summary>
		[Attribute("EditorHide", "", null)]
		public bool isDone = false;

		/// <summary>
		/// Set at the end of start() and disposed in end(), so a non-null value marks a running
		/// widget; the submit and reset handlers do nothing while it is null.
		/// </summary>
		CyleTia.Widgets.DragNDropController controller = null;
		List<DragNDropData> data = new List<DragNDropData>();
		[XmlArray("Data")]
		[XmlArrayItem(typeof(DragNDropData))]
		public List<DragNDropData> Data {
			get {
				return data;
			}
			set {
				data = value;
			}
		}
		/// <summary>
		/// The flag is set before Done fires, so listeners already see isDone as true.
		/// </summary>
		public void setDone()
		{
			isDone = true;
			Done.fire(this);
		}

		/// <summary>
		/// The correct explanation.
		/// </summary>
		public string correctExplanation = "";

		/// <summary>
		/// The incorrect explanation.
		/// </summary>
		public string incorrectExplanation = "";

		public delegate void DragNDropWidgetEvent(DragNDropWidget sender);
		public delegate void DragNDropWidgetSnapEvent(DragNDropWidget sender, cuiSnappableDraggableWindow snapper);
		/// <summary>
		/// The on drop event.
		/// </summary>
		public event DragNDropWidgetSnapEvent OnDrop;
		/// <summary>
		/// The on load event.
		/// </summary>
		public event DragNDropWidgetEvent OnLoad;
		/// <summary>
		/// The on submit.
		/// </summary>
		public event DragNDropWidgetEvent OnSubmit;
		/// <summary>
		/// The on reset.
		/// </summary>
		public event DragNDropWidgetEvent OnReset;

		/// <summary>
		/// start() can run more than once; it rebuilds the runtime window lists each time instead
		/// of adding to them.
		/// </summary>
		public override void start ()
		{
			base.start ();
			
			UnityEngine.Debug.Log("DnDWidget.start");

			if(Data != null) {
				// The drop list is first filled from SnapDestinations by name lookup only; the
				// per-item loops below also create any missing target windows.
				dropWindows.Clear();
				for(int x=0; x<SnapDestinations.Count; x++) {
					cuiWindow w = TopWindow.getSubWindowByName(SnapDestinations[x]);
					if(!dropWindows.Contains(w)) {
						dropWindows.Add(w);
					}
				}
				dragWindows.Clear();
				for(int i=0; i<Data.Count; i++) {
					cuiSnappableDraggableWindow dragWindow = null;
					// An existing window is reused only if it is a cuiSnappableDraggableWindow;
					// otherwise a new one with that name is created under TopWindow.
					if( (dragWindow = TopWindow.getSubWindowByName(Data[i].DragWindowName) as cuiSnappableDraggableWindow) == null)
						dragWindow = cuiFactory.makeCuiSnappableDraggableWindow( 
							Data[i].DragWindowName, 
							new List<cuiAttributePair>(),
							new List<cuiWindowDataType>(),
							TopWindow);
					// The handler is removed before it is added, so a second start() on the same
					// window leaves one subscription and each snap raises OnDrop once.
					dragWindow.OnWindowSnap -= HandleOnWindowSnap;
					dragWindow.OnWindowSnap += HandleOnWindowSnap;
					dragWindows.Add(dragWindow);
					// An item with no drop names of its own may snap to every snap destination.
					// For example, with SnapDestinations ["A","B"] and an empty list, the drag
					// window's snap targets become A and B.
					if(Data[i].dropWindowNames == null || Data[i].dropWindowNames.Count == 0) {
						for(int json=0; json<SnapDestinations.Count; json++) {
							cuiWindow droptarget;
							if( (droptarget = TopWindow.getSubWindowByName(SnapDestinations[json])) == null)
								droptarget = cuiFactory.makeCuiWindow( 
									SnapDestinations[json], 
									new List<cuiAttributePair>(),
									new List<cuiWindowDataType>(),
									TopWindow);
							if(!dropWindows.Contains(droptarget))
								dropWindows.Add(droptarget);
							dragWindow.snapWindows.Add(droptarget);
						}
					}
					else { 
						for(int j=0; j<Data[i].dropWindowNames.Count; j++) {
							cuiWindow droptarget;
							if( (droptarget = TopWindow.getSubWindowByName(Data[i].dropWindowNames[j])) == null)
								droptarget = cuiFactory.makeCuiWindow( 
									Data[i].dropWindowNames[j], 
									new List<cuiAttributePair>(),
									new List<cuiWindowDataType>(),
									TopWindow);
							if(!dropWindows.Contains(droptarget))
								dropWindows.Add(droptarget);
							if(!dragWindow.snapWindows.Contains(droptarget))
								dragWindow.snapWindows.Add(droptarget);
						}
					}
					//if there is a concrete position and the specified drop window exists within the dragWindows snapWindows
					if(Data[i].droppedPosition != null && Data[i].droppedPosition != string.Empty) { 
						for(int j=0; j<dragWindow.snapWindows.Count; j++) {
							if(dragWindow.snapWindows[j].Name == Data[i].droppedPosition) {
								dragWindow.SnappedTo = dragWindow.snapWindows[j];
								dragWindow.setSnapPos (dragWindow.snapWindows[j]);
								dragWindow.locked = Data[i].locked;
								//break out of loop to prevent last snap position from being read from
								break;
							}
						}
					}
					else { 
						dragWindow.reset();
					}
					// With answers locked, OnUpdate is queued on the top window's update so the
					// windows are placed again once the layout has updated; removing before adding
					// keeps it to one subscription, even though this runs for every item.
					if(lockAnswers) {
						UnityEngine.Debug.Log(dragWindows[i].Name + " : " + dragWindows[i].Pos);
						TopWindow.OnUpdateEvent -= OnUpdate;
						TopWindow.OnUpdateEvent += OnUpdate;
					}
				}
				
				// With no path, the button named "SubmitButton" under TopWindow is used. Otherwise
				// the path has the form "a/b/c#n": the part before '#' has '/' replaced by ':' and
				// is compared with each button's path relative to TopWindow.Parent, and n picks
				// among the matches (default 0). For example, "Page/Submit#1" matches
				// "Page:Submit" and takes the second match.
				if(string.IsNullOrEmpty(submitButtonPath)) {
					submitButton = TopWindow.getWindowByName("SubmitButton") as cuiButton;
				}
				else {
					List<cuiButton> buttons = TopWindow.Parent.getAllSubWindowsByBaseType<cuiButton>();
					List<cuiButton> buts = new List<cuiButton>();
					string[] splitPath = submitButtonPath.Split('#');
					buts = buttons.FindAll(button => button.getPathToParent(TopWindow.Parent) == splitPath[0].Replace('/', ':'));
					if(buts.Count > 0) {
						// The number after '#' must parse as an integer and be smaller than the
						// number of matching buttons.
						submitButton = buts[splitPath.Length > 1 ? System.Convert.ToInt32(splitPath[1]) : 0];
					}
				}
				if(submitButton != null) {
					submitButton.onReleaseDelegate -= HandleonReleaseDelegate;
					submitButton.onReleaseDelegate += HandleonReleaseDelegate;
					submitButton.Show = ShowSubmitButton;
				}
				resetButton = TopWindow.getWindowByName("ResetButton") as cuiButton;
				if(resetButton != null) {
					resetButton.onReleaseDelegate -= HandleOnReset;
					resetButton.onReleaseDelegate += HandleOnReset;
					resetButton.Show = ShowResetButton;
				}
				// OnLoad fires only after all windows and buttons are hooked up, and not at all
				// when Data is null.
				if(OnLoad != null)
					OnLoad(this);
			}
			else {
				UnityEngine.Debug.LogWarning("DragNDropWidget Data is null!");
			}
			// These run even when Data is null; each does nothing until the layout is loaded. They
			// also apply flag values that were set before loading.
			apply_LockAnswers();
			apply_ShowCorrectWindow();
			apply_ShowInCorrectWindow();
			// The controller is created last, after the lists and handlers are in place; any
			// earlier controller is disposed first, so only one is alive.
			if(controller != null) { controller.Dispose(); controller = null; }
			controller = new CyleTia.Widgets.DragNDropController(this);
		}

		public override void end ()
		{
			base.end ();
			if(controller != null) { controller.Dispose(); controller = null; }
		}

		/// <summary>
		/// Locks both the live window and its data entry, so start() restores the lock from
		/// Data[i].locked. The name must exist in both lists, because Find returns null otherwise.
		/// </summary>
		public void lockDragWindow(string name) {
			dragWindows.Find(s => s.Name == name).locked = true;
			Data.Find(s => s.DragWindowName == name).locked = true;
		}

		/// <summary>
		/// Runs once and then unsubscribes itself. For each item it sends the saved position
		/// through the snap handler and centers the drag window on its drop window. For example, a
		/// drop window at (100,100) of size (50,50) and a drag window of size (20,20) give Pos
		/// (115,115).
		/// </summary>
		void OnUpdate() {
			for(int i=0; i<dragWindows.Count; i++) {
				UnityEngine.Debug.Log(dragWindows.Count + " : " + Data.Count + " : " + Data[i].droppedPosition);
				HandleOnWindowSnap(dragWindows[i], TopWindow.getWindowByName(Data[i].droppedPosition));
				cuiWindow droppedWindow = dragWindows[i].snapWindows.Find(w => w.Name == Data[i].droppedPosition);
				if(droppedWindow != null)
					dragWindows[i].Pos = droppedWindow.Pos + droppedWindow.Size/2 - dragWindows[i].Size/2;
			}
			TopWindow.OnUpdateEvent -= OnUpdate;
		}
		/// <summary>
		/// snapTo is not passed on; OnDrop subscribers get only the window that was dropped.
		/// </summary>
		void HandleOnWindowSnap (cuiSnappableDraggableWindow sender, cuiWindow snapTo)
		{
			if(OnDrop != null)
				OnDrop(this, sender);
		}
		public void HandleOnSubmit_Delegate()
		{
			if(controller != null && OnSubmit != null)
				OnSubmit(this);
		}
		/// <summary>
		/// Submit button release: this forwards to OnSubmit only while a controller exists.
		/// </summary>
		public void HandleonReleaseDelegate(cuiButton sender)
		{
			if(controller != null) {
				HandleOnSubmit_Delegate();
			}
		}
		public void HandleOnReset_Delegate()
		{
			if(controller != null && OnReset != null)
				OnReset(this);
		}
		/// <summary>
		/// Reacts only to the reset button that start() found, even though the handler is public.
		/// </summary>
		public void HandleOnReset(cuiButton sender) {
			if (controller != null && sender == resetButton) {
				HandleOnReset_Delegate();
			}
		}
		
		/// <summary>
		/// Fired whenever ShowSubmitButton is set to true.
		/// </summary>
		[XmlIgnore]
		public ObservableEvent OnAnswered = new ObservableEvent();

		bool allowResetPositionOnGrate = true;
		public bool AllowResetPositionOnGrade {
			get {
				return allowResetPositionOnGrate;
			}
			set {
				allowResetPositionOnGrate = value;
			}
		}

		#region LayoutModel Implementation

		/// <summary>
		/// Owns the top window, layout and text paths, and the text managers; the LayoutModel
		/// members below pass calls through to it.
		/// </summary>
		LayoutModelBase layout = new LayoutModelBase();
		[XmlIgnore]
		public IList<cuiWindow> TopWindows {
			// Returns a new one-element list on each call, so changing it does not affect the
			// widget.
			get {
				return new List<cuiWindow>() { TopWindow };
			}
		}
		[XmlIgnore]
		public IList<LayoutModel> Views {
			// The widget is its own and only view.
			get {
				List<LayoutModel> ret = new List<LayoutModel>() { this };
				return ret;
			}
		}
		[XmlIgnore]
		public cuiWindow TopWindow {
			get {
				return layout.TopWindow;
			}
		}
		[XmlIgnore]
		public bool IsLoaded {
			get {
				return layout.IsLoaded;
			}
		}
		[Attribute("EditorHide", "", null)]
		public string LayoutPath {
			get {
				return layout.LayoutPath;
			}
			set {
				layout.LayoutPath = value;
			}
		}
		[Attribute("EditorHide", "", null)]
		public string MainTextPath {
			get {
				return layout.MainTextPath;
			}
			set {
				layout.MainTextPath = value;
			}
		}
		[Attribute("EditorHide", "", null)]
		public string EtcTextPath {
			get {
				return layout.EtcTextPath;
			}
			set {
				layout.EtcTextPath = value;
			}
		}
		[XmlIgnore]
		public dtSourceManager MainTextManager {
			get {
				return layout.MainTextManager;
			}
		}
		[XmlIgnore]
		public dtSourceManager EtcTextManager {
			get {
				return layout.EtcTextManager;
			}
		}
		public void destroyTopWindow() {
			layout.destroyTopWindow();
		}
		public void destroyTopWindows() {
			destroyTopWindow();
		}
		public override void Dispose() {
			layout.Dispose();
		}
		#endregion

		/// <summary>
		/// Builds a new top window that fills its parent and loads the style sheet. It takes the
		/// four window templates named IncorrectExplanation, CorrectExplanation, ResetButton and
		/// SubmitButton, then creates both buttons and both explanation windows. It then adds the
		/// drag and drop windows from Data. mainText stays empty, etcText gets the two explanation
		/// texts, and the method returns true.
		/// </summary>
		public bool CleanGenerate(out cuiWindowDataType wdt,
		                          out List<dtTextInterface> mainText,
		                          out List<dtTextInterface> etcText) {
			UnityEngine.Debug.Log("GENERATE DNDWIDGET");
			mainText = new List<dtTextInterface>();
			etcText = new List<dtTextInterface>();
			cuiWindow topWindow = cuiWindow.makeWindow(null, "DragNDrop.TopWindow");
			topWindow.RelativeSize = new Vector2f(1f, 1f);
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			reader.loadFromPath(StyleSheet, null);
			cuiWindowDataType incorrectExplanationWdt = null, correctExplanationWdt = null, resetWdt = null, submitWdt = null;
			foreach(cuiWindowDataType wdtloop in reader.getWindowsDataType()) {
				if(wdtloop.Name == "IncorrectExplanation")
					incorrectExplanationWdt = wdtloop;
				else if(wdtloop.Name == "CorrectExplanation")
					correctExplanationWdt = wdtloop;
				else if(wdtloop.Name == "ResetButton")
					resetWdt = wdtloop;
				else if(wdtloop.Name == "SubmitButton")
					submitWdt = wdtloop;
			}
			cuiFactory.make(resetWdt, topWindow);
			cuiFactory.make(submitWdt, topWindow);
			cuiWindow correctExplanationWindow = cuiFactory.make(correctExplanationWdt, topWindow);
			correctExplanationWindow.Name = "CorrectExplanation";
			// The explanation template must contain a cuiLabel, because the label's Text is set
			// without a null check.
			cuiLabel label = correctExplanationWindow.getWindowByType<cuiLabel>();
			// A fixed suffix is appended to the stored text; for example, "Well done" becomes
			// "Well done correct explanation". The incorrect text below works the same way.
			label.Text = dtText.makeText(".CorrectExplanation", correctExplanation + " correct explanation");
			etcText.Add(label.Text);
			cuiWindow incorrectExplanationWindow = cuiFactory.make(incorrectExplanationWdt, topWindow);
			incorrectExplanationWindow.Name = "IncorrectExplanation";
			label = incorrectExplanationWindow.getWindowByType<cuiLabel>();
			label.Text = dtText.makeText(".IncorrectExplanation", incorrectExplanation + " incorrect explanation");
			etcText.Add(label.Text);
			wdt = generateTopWindowFromData(topWindow).getWindowData();
			return true;
		}
		
		/// <summary>
		/// When a layout is already loaded, its windows and text managers are reused and only the
		/// windows from Data are added to them; otherwise the build starts fresh through
		/// CleanGenerate.
		/// </summary>
		public bool Generate(out cuiWindowDataType wdt,
		                     out List<dtTextInterface> mainText,
		                     out List<dtTextInterface> etcText) {
			UnityEngine.Debug.Log("ReGENERATE DNDWIDGET");
			if(TopWindow != null) {
				mainText = MainTextManager.getAllText();
				etcText = EtcTextManager.getAllText();
				wdt = generateTopWindowFromData(TopWindow).getWindowData();
				return true;
			}
			return CleanGenerate(out wdt, out mainText, out etcText);
		}
		
		/// <summary>
		/// Adds windows to the given top window and returns that same window. A missing drag window
		/// is created with a height-relative position and size of 0.1 and appended to dragWindows.
		/// A missing drop window is created with a "Drop" prefab label, and each drop window
		/// becomes a snap target of its drag window. Missing snap destinations are then created at
		/// 50x50 with the drop-location layout inside.
		/// </summary>
		cuiWindow generateTopWindowFromData(cuiWindow newTopWindow) {
			foreach(DragNDropData data in Data) {
				UnityEngine.Debug.Log("DRAG WINDOW: " + data.DragWindowName);
				cuiSnappableDraggableWindow dragWindow;
				if( (dragWindow = newTopWindow.getSubWindowByName(data.DragWindowName) as cuiSnappableDraggableWindow) == null) {
					dragWindow = cuiFactory.makeCuiSnappableDraggableWindow( 
							data.DragWindowName,
							new List<cuiAttributePair>(),
							new List<cuiWindowDataType>(),
							newTopWindow);
					dragWindow.RelativePos_Height = new Vector2f(.1f, .1f);
					dragWindow.RelativeSize_Height = new Vector2f(.1f, .1f);
					dragWindows.Add(dragWindow);
				}
				// Unlike start(), this loop needs dropWindowNames to be non-null; an empty list
				// simply adds no targets for that item.
				foreach(string dropWindowName in data.dropWindowNames) {
					UnityEngine.Debug.Log("DROP WINDOW: " + dropWindowName);
					cuiWindow dropWindow;
					if( (dropWindow = newTopWindow.getSubWindowByName(dropWindowName)) == null) {
						dropWindow = cuiFactory.makeCuiWindow( 
									dropWindowName, 
									new List<cuiAttributePair>(),
									new List<cuiWindowDataType>(),
									newTopWindow);
						
						dropWindow.RelativePos_Height = new Vector2f(.1f, .1f);
						cuiGameObjectWindow dropLabel = cuiGameObjectWindow.makeGameObjectWindow(dropWindow, "Libraries/Guide/Resources/NewGUI/Buttons/Zoom_ForestGreen.prefab", "Drop");
						dropLabel.RelativeSize = new Vector2f(1, 1);
					}
					if(!dropWindows.Contains(dropWindow))
						dropWindows.Add(dropWindow);
					dragWindow.snapWindows.Add(dropWindow);
				}
			}
			UnityEngine.Debug.Log("SNAP DESTINATIONs: " + SnapDestinations.Count);
			foreach(string snapDestination in SnapDestinations) {
				UnityEngine.Debug.Log("SNAP DESTINATION: " + snapDestination);
				cuiWindow snapWindow;
				// The drop-location layout is loaded for every destination, but its top window is
				// used only when a new snap window has to be created.
				cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
				reader.loadFromPath("BookEditor/Resources/Layouts/Widgets/DragNDrop/DropLocation_Window.xml", null);
				if( (snapWindow = newTopWindow.getSubWindowByName(snapDestination)) == null) {
					snapWindow = cuiFactory.makeCuiWindow( 
									snapDestination, 
									new List<cuiAttributePair>(),
									new List<cuiWindowDataType>(),
									newTopWindow);
					snapWindow.Size = new Vector2i(50, 50);
					cuiWindow wind = reader.getTopWindow();
					wind.Parent = snapWindow;
					// Anchors the loaded drop-location layout to the top-left corner of the new
					// snap window.
					new cuiStylerAnchor() { Horizontal = AlignmentHorizontal.LEFT, Vertical = AlignmentVertical.TOP }.Target = wind;
				}
			}
			return newTopWindow;
		}

		/// <summary>
		/// These setters apply their value at once when the layout is loaded; otherwise start()
		/// applies the stored value later.
		/// </summary>
		bool showIncorrectWindow = false;
		[Attribute("EditorHide", "", null)]
		public bool ShowIncorrectWindow {
			get {
				return showIncorrectWindow;
			}
			set {
				showIncorrectWindow = value;
				apply_ShowInCorrectWindow();
			}
		}

		bool showCorrectWindow = false;
		[Attribute("EditorHide", "", null)]
		public bool ShowCorrectWindow {
			get {
				return showCorrectWindow;
			}
			set {
				showCorrectWindow = value;
				apply_ShowCorrectWindow();
			}
		}

		/// <summary>
		/// resetButton is found only in start(), so a value set earlier is just stored and applied
		/// by start().
		/// </summary>
		bool showResetButton = false;
		cuiButton resetButton;
		[Attribute("EditorHide", "", null)]
		public bool ShowResetButton {
			get {
				return showResetButton;
			}
			set {
				showResetButton = value;
				if(resetButton != null)
					resetButton.Show = value;
			}
		}

		/// <summary>
		/// Setting this to true fires OnAnswered every time, even if the value was already true.
		/// </summary>
		bool showSubmitButton = false;
		cuiButton submitButton;
		public string submitButtonPath = string.Empty;
		[Attribute("EditorHide", "", null)]
		public bool ShowSubmitButton {
			get {
				return showSubmitButton;
			}
			set {
				showSubmitButton = value;
				if(submitButton != null)
					submitButton.Show = value;
				if(showSubmitButton)
					OnAnswered.fire();
			}
		}

		/// <summary>
		/// Setting this pushes the lock to the live drag windows at once through apply_LockAnswers.
		/// </summary>
		bool lockAnswers = false;
		[Attribute("EditorHide", "", null)]
		public bool LockAnswers {
			get {
				return lockAnswers;
			}
			set {
				lockAnswers = value;
				apply_LockAnswers();
			}
		}

		/// <summary>
		/// This can only add locks. A window that is already locked stays locked when lockAnswers
		/// turns false, so locks from lockDragWindow or from Data survive. For example, with one
		/// window locked and lockAnswers false, that window stays locked and the others stay free.
		/// </summary>
		void apply_LockAnswers() {
			if(IsLoaded) {
				foreach(cuiSnappableDraggableWindow drag in dragWindows) {
					if(!drag.locked)
						drag.locked = lockAnswers;
				}
			}
		}
		/// <summary>
		/// Looks the window up by the configurable IncorrectWindowName; if no window has that name,
		/// nothing happens.
		/// </summary>
		void apply_ShowInCorrectWindow() {
			if(IsLoaded) {
				cuiWindow window = TopWindow.getWindowByName<cuiWindow>(IncorrectWindowName);
				if(window != null) {
					window.Show = ShowIncorrectWindow;
				}
			}
		}
		void apply_ShowCorrectWindow() {
			if(IsLoaded) {
				cuiWindow window = TopWindow.getWindowByName<cuiWindow>(CorrectWindowName);
				if(window != null) {
					window.Show = ShowCorrectWindow;
				}
			}
		}

		#region TextLoading
		public void loadTextSource() {}
		public void unloadTextSource() {}
		#endregion
		#region LAYOUT CONTAINER
		/// <summary>
		/// Set from outside; this class only stores and returns it.
		/// </summary>
		iLayoutContainer layoutContainer;
		[XmlIgnore]
		public iLayoutContainer LayoutContainer { get { return layoutContainer; } set { layoutContainer = value; } }
		[XmlIgnore]
		public int LayoutContainerXMLParent { get { return 4; } }
		[XmlIgnore]
		public Type LayoutContainerType { get { return typeof(ContainerModel); } }
		#endregion
	}
}
