/*
 * Connects draggable windows to drop-target windows as described by the serialized Data and
 * SnapDestinations lists, restores each item's saved drop, and wires the submit and reset buttons
 * to widget events. start resolves the targets first. It then finds or creates one drag window per
 * Data entry, hooks its drag and snap callbacks, links its snap targets and places it. After that
 * it finds the buttons, fires OnLoad, applies the lock and show flags, and finally hands itself to
 * a fresh DragNDropController_v2. Submit and reset events fire only while that controller exists,
 * from the end of start until end. Generate and CleanGenerate build window data from Data for the
 * editor side.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using CyleTia.Widgets;

using Castle;
using static Castle.Defines;
using Castle.Events;
using Castle.Units;
using Castle.Generics;

using Castle.Diagnostics;

/// <summary>
/// Drag and Drop Widget
/// A widget that allows users to drag drawable objects to drop locations and save them
/// </summary>
namespace CyleTia
{
	[XmlTypeAttribute("CyleTia.DragNDropWidget_v2")]
	public class DragNDropWidget_v2 : Widgets.PopUpWidget_v2, iDragNDropWidget 
	{
		/// <summary>
		/// Test is declared equal to RetryUntilCorrect, so both names share one underlying value
		/// and code comparing the mode cannot tell them apart.
		/// </summary>
		[System.Xml.Serialization.XmlType("CyleTia.DragNDropWidget_v2.Mode")]
		public enum Mode { RetryUntilCorrect, Pretest_SingleAttempt, Test = RetryUntilCorrect }
		
		private Mode _mode = Mode.RetryUntilCorrect;
		private int numberOfAttempts = 0;
		
		/// <summary>
		/// Created as the last step of start and disposed in end. The submit and reset handlers
		/// check it for null, so those events fire only between the two calls.
		/// </summary>
		private DragNDropController_v2 controller = null;
        /// <summary>
        /// Layout read by CleanGenerate, which takes its window templates named
        /// IncorrectExplanation, CorrectExplanation, ResetButton and SubmitButton from this file.
        /// </summary>
        public string StyleSheet = "BookEditor/Resources/Layouts/Widgets/DragNDrop/ListStyle_Green.xml";
		
		AssessmentData assessment = new AssessmentData();

        /// <summary>
        /// Rebuilt by start in the same order as Data, so index i here and data[i] describe the
        /// same draggable item; OnUpdate relies on that pairing.
        /// </summary>
        private List<cuiSnappableDraggableWindow> _dragWindows = new List<cuiSnappableDraggableWindow>();

        // list of stuff that can be dropped to
        [XmlArray("SnapDestinationPaths")]
        [XmlArrayItem("DestinationPath")]
        public List<WindowPath> SnapDestinations = new List<WindowPath>();

        // list of windows that we can drop to
        private List<cuiWindow> _dropWindows = new List<cuiWindow>();
        //Feedback string fields
        private string _correctExplanation;
        private string _incorrectExplanation;
		/// <summary>
		/// Names looked up anywhere under TopWindow by the apply_Show methods. CleanGenerate names
		/// its created windows with the same default strings, so the defaults match generated
		/// layouts.
		/// </summary>
		public string CorrectWindowName = "CorrectExplanation";
		public string IncorrectWindowName = "IncorrectExplanation";
		private bool showIncorrectWindow;
		private bool showCorrectWindow;
		private bool showResetButton;
		private cuiButton resetButton;
		private bool showSubmitButton;
		private cuiButton submitButton;
		/// <summary>
		/// Applied only to drag windows that are not already locked, so clearing it never unlocks a
		/// window locked individually through Data or lockDragWindow.
		/// </summary>
		private bool lockAnswers;
		
		// the direction of the drag n drop
		public enum DragType
		{
			Drag,
			Snap
		}
		
		/// <summary>
		/// Each entry names one drag window and may carry its own drop paths, correct drop paths, a
		/// saved droppedPosition holding a snap window's Name, and a locked flag.
		/// </summary>
		private List<DragNDropData_v2> data = new List<DragNDropData_v2>();

        /// <summary>
        /// Fired from the snap callback with the dragged window only; the target it snapped to is
        /// not passed on.
        /// </summary>
        [XmlIgnore()]
        public ObservableEvent<DragNDropWidget_v2, cuiSnappableDraggableWindow> OnDrop = new ObservableEvent<DragNDropWidget_v2, cuiSnappableDraggableWindow>();
        [XmlIgnore()]
        public ObservableEvent<DragNDropWidget_v2, cuiDraggableWindow> OnDrag = new ObservableEvent<DragNDropWidget_v2, cuiDraggableWindow>();
        [XmlIgnore()]
        public ObservableEvent<DragNDropWidget_v2> OnLoad = new ObservableEvent<DragNDropWidget_v2>();
        [XmlIgnore()]
        public ObservableEvent<DragNDropWidget_v2> OnSubmit = new ObservableEvent<DragNDropWidget_v2>();
        [XmlIgnore()]
        public ObservableEvent<DragNDropWidget_v2> OnReset = new ObservableEvent<DragNDropWidget_v2>();

        /// <summary>
        /// When empty, start finds the submit button by the name SubmitButton. Otherwise the text
        /// before '#' is treated as a '/'-separated path, and an optional number after '#' picks
        /// one of the matching buttons.
        /// </summary>
        public WindowPath submitButtonPath = new WindowPath();
        private bool allowResetPositionOnGrate = true;

        /// <summary>
        /// Tells all listeners that all the answered have been filled
        /// </summary>
        [XmlIgnore()]
        public ObservableEvent<DragNDropWidget_v2> OnAllAnswersFilled = new ObservableEvent<DragNDropWidget_v2>();

        /// <summary>
        /// Fired each time ShowSubmitButton is set to true, including repeated true assignments.
        /// </summary>
        [XmlIgnore()]
        public ObservableEvent OnAnswered = new ObservableEvent();

        /// <summary>
        /// Fired with this widget each time ShowCorrectWindow is set to true.
        /// </summary>
        [XmlIgnore()]
        public ObservableEvent<Widget> OnCorrect = new ObservableEvent<Widget>();

        public AssessmentData Assessment {
			get {
				return assessment;
			}
			set {
				assessment = value;
			}
		}
		
		// property to access the drag windows
		[XmlIgnore()]
		public List<cuiSnappableDraggableWindow> dragWindows
		{
			get { return _dragWindows; }
			set { _dragWindows = value; }
		}
		
		// property to get / set where one can drop things
		[XmlIgnore()]
		public List<cuiWindow> dropWindows
		{
			get { return _dropWindows; }
			set { _dropWindows = value; }
		}
		
		public Mode mode {
			get {
				return _mode;
			}
			set {
				_mode = value;
			}
		}
		
		[Castle.Serialization.Attribute("EditorHide", "", (Type)null)]
		public int NumberOfAttempts {
			get {
				return numberOfAttempts;
			}
			set {
				numberOfAttempts = value;
			}
		}

		[XmlArray("Data")]
		[XmlArrayItem(typeof(DragNDropData_v2))]
		public List<DragNDropData_v2> Data {
			get {
				return data;
			}
			set {
				data = value;
			}
		}

        public bool AllowResetPositionOnGrade
        {
            get {
            	return allowResetPositionOnGrate;
            }
            set {
            	allowResetPositionOnGrate = value;
            }
        }
		// since this widget does not covers a view, we need to call back done after its dropped
		public void setDone()
        {
			Done.fire(this);
        }

        [XmlIgnore()]
        public DragNDropController_v2 Controller { get { return controller; } }

		// start
		public override void start()
		{
			base.start();
			UnityEngine.Debug.Log("DnDWidget.start");

			// all windows
    		if (Data != null)
    		{
                // clear and add the ones that we need
                dropWindows.Clear();
                // Each shared destination is resolved once and added only if not already present,
                // so duplicate paths yield one drop window.
                for (int i = 0; i < SnapDestinations.Count; i++)
                {
                    cuiWindow dw = (SnapDestinations[i]).resolve(Unit.WindowPathResolverDel);

                    if (!dropWindows.Contains(dw))
                    {
                        dropWindows.Add(dw);
                    }
                }

                //
                dragWindows.Clear();

                // initializes the data
                // need to call even on load up because the textures are not saved
                // in the book. since some textures have to be dynamically chosen, 
                // there's no way of knowing wat texture to apply unless we codify it here..
                for (int i=0; i<Data.Count; i++)
                {
                    cuiSnappableDraggableWindow dragWindow = null;

                    // An existing window at the entry's path under TopWindow's parent is reused;
                    // only when the lookup fails does the factory create a new snappable window
                    // under TopWindow.
                    dragWindow = TopWindow.Parent.getWindowByPath(data[i].DragWindowPath, false, false) as cuiSnappableDraggableWindow;
                    if(dragWindow == null) 
                    {
                        dragWindow = cuiFactory.makeCuiSnappableDraggableWindow((String)(data[i].DragWindowPath),
                                new List<cuiAttributePair>(), new List<cuiWindowDataType>(), TopWindow);
                    }
                    // Removing before adding keeps exactly one subscription per handler when start
                    // runs again on a window that was reused.
                    dragWindow.OnWindowDrag -= HandleOnWindowDrag;
                    dragWindow.OnWindowSnap -= HandleOnWindowSnap;
                    dragWindow.OnWindowDrag += HandleOnWindowDrag;
                    dragWindow.OnWindowSnap += HandleOnWindowSnap;

                    // Added in Data order so dragWindows[i] stays paired with data[i].
                    dragWindows.Add(dragWindow);
                    
                    data[i].DragWindowPath.resolve(Unit.WindowPathResolverDel);

                    // if its null, its meaning its the old version of drag n drop
                    // so do the old way where the snap destinations are used instead of the oen in the data
                    if (data[i].dropWindowPaths == null || data[i].dropWindowPaths.Count == 0)
                    {
                        for (int j = 0; j < SnapDestinations.Count; ++j)
                        {
                            cuiWindow dw = SnapDestinations[j].resolve(Unit.WindowPathResolverDel);
                            if (dw == null)
                            {
                                dw = cuiFactory.makeCuiWindow((String)(SnapDestinations[j]), new List<cuiAttributePair>(),
                                    new List<cuiWindowDataType>(), TopWindow);
                            }
                            if (!dropWindows.Contains(dw))
                            {
                                dropWindows.Add(dw);
                            }

                            dragWindow.snapWindows.Add(dw);
                        }
                    }
                    else
                    {
                        // Per-entry targets are created when missing, and the Contains checks keep
                        // both dropWindows and this window's snapWindows free of duplicates.
                        for (int e = 0; e < data[i].dropWindowPaths.Count; e++)
                        {
                            cuiWindow dw = data[i].dropWindowPaths[e].resolve(Unit.WindowPathResolverDel);
                            if (dw == null)
                            {
                                dw = cuiFactory.makeCuiWindow((String)(data[i].dropWindowPaths[e]), new List<cuiAttributePair>(),
                                    new List<cuiWindowDataType>(), TopWindow);
                            }
                            if (!dropWindows.Contains(dw))
                            {
                                dropWindows.Add(dw);
                            }
                            if (!dragWindow.snapWindows.Contains(dw))
                            {
                                dragWindow.snapWindows.Add(dw);
                            }
                        }

                        // Correct drop paths are resolved only in this branch; fallback entries
                        // have none to resolve.
                        for (int r = 0; r < data[i].correctDropPaths.Count; r++)
                        {
                            data[i].correctDropPaths[r].resolve(Unit.WindowPathResolverDel);
                        }
                    }
                    
                    // update the snap position
                    if(Data[i].droppedPosition != null && Data[i].droppedPosition != string.Empty)
                    {
                        for(int j = 0; j < dragWindow.snapWindows.Count; ++j)
                        {
                            if(dragWindow.snapWindows[j].Name == Data[i].droppedPosition)
                            {
                                dragWindow.SnappedTo = dragWindow.snapWindows[j];
                                dragWindow.setSnapPos(dragWindow.snapWindows[j]);
                                dragWindow.locked = Data[i].locked;
                                break;
                            }
                        }
                    }
                    // in the new data, the null means its meaning to reset
                    else
                    {
                        // An empty or null saved position sends the window back to its start
                        // position.
                        dragWindow.reset();
                    }

                    if (lockAnswers)
                    {
                        UnityEngine.Debug.Log(dragWindows[i].Name + " : " + dragWindows[i].Pos);
                    }
                }

				// With the path "Panel/Buttons#1", splitPath becomes ["Panel/Buttons", "1"].
				// Buttons whose path to TopWindow's parent equals "Panel:Buttons" are collected
				// and the second one is chosen. Without '#', the first match is used.
				if(submitButtonPath == null || string.IsNullOrEmpty(submitButtonPath.str)) {
					submitButton = TopWindow.getWindowByName("SubmitButton") as cuiButton;
				}
				else {
					List<cuiButton> buttons = TopWindow.Parent.getAllSubWindowsByBaseType<cuiButton>();
					List<cuiButton> sameButtons = new List<cuiButton>();
					String[] splitPath = submitButtonPath.str.Split('#');
					sameButtons = buttons.FindAll(button => button.getPathToParent(TopWindow.Parent) == splitPath[0].Replace('/',':'));
					if (sameButtons.Count > 0)
					{
						submitButton = sameButtons[(splitPath.Length>1?Convert.ToInt32(splitPath[1]):0)];
					}
				}
				
                // The same remove-then-add pattern avoids double submits after a restart, and Show
                // takes the flag that may have been set before start ran.
                if (submitButton != null)
                {
                	submitButton.onReleaseDelegate -= HandleonReleaseDelegate;
                    submitButton.onReleaseDelegate += HandleonReleaseDelegate;
                    
                    submitButton.Show = ShowSubmitButton;
                }
                
                // Unlike the submit button, the reset button is always found by name; there is no
                // path option.
                resetButton = TopWindow.getWindowByName("ResetButton") as cuiButton;
                if (resetButton != null)
                {
                	resetButton.onReleaseDelegate -= HandleOnReset;
                    resetButton.onReleaseDelegate += HandleOnReset;
                    resetButton.Show = ShowResetButton;
                }

                if (OnLoad != null) OnLoad.fire(this);      
            }
            else
            {
                Debug.LogWarning("DragNDropWidget Data is null!");
            }

            // These run even when Data is null, and each one acts only once IsLoaded is true.
            apply_LockAnswers();
			apply_ShowCorrectWindow();
			apply_ShowInCorrectWindow();
			
			// Disposing any previous controller before building a new one means a repeated start
			// leaves a single active controller.
			if (controller != null) {
				controller.Dispose();
				controller = null;
			}
            // Built last so it sees fully wired drag windows, drop windows and buttons.
            controller = new DragNDropController_v2(this);
            UnityEngine.Debug.Log("end Start");
        }
        
        /// <summary>
        /// Clearing the controller here disables HandleOnSubmit_Delegate and HandleOnReset_Delegate
        /// until the next start.
        /// </summary>
        public override void end() {
        	base.end();
        	if(controller != null) {
        		controller.Dispose();
        		controller = null;
        	}
        }

        /// <summary>
        /// Locks the named drag window and also the Data entry whose path ends in that name after
        /// the last ':'. For example, "Page:Panel:Card3" matches "Card3", so the lock is kept in
        /// Data. If either Find returns no match, the null result throws.
        /// </summary>
        public void lockDragWindow(string name)
        {
            dragWindows.Find(s=>s.Name == name).locked = true;
            data.Find(s => s.DragWindowPath.str.Split(':')[s.DragWindowPath.str.Split(':').Length - 1] == name).locked = true;
        }

        /// <summary>
        /// For each drag window this raises the drop handler as if it had snapped to the window
        /// named by the entry's droppedPosition. It then centres drag window i on its i-th snap
        /// window when one exists: a snap window at (100,200) of size (50,50) and a drag window of
        /// size (30,30) give (110,210). The method then unsubscribes itself, so it runs once per
        /// subscription.
        /// </summary>
        private void OnUpdate()
        {
            for(int i=0; i<dragWindows.Count; ++i)
            {
                Debug.Log(dragWindows.Count + " : " + Data.Count + " : " + Data[i].droppedPosition);
                HandleOnWindowSnap(dragWindows[i], TopWindow.getWindowByName(Data[i].droppedPosition));
                if(i < dragWindows[i].snapWindows.Count)
                    dragWindows[i].ScreenPos = dragWindows[i].snapWindows[i].ScreenPos + dragWindows[i].snapWindows[i].Size / 2 - dragWindows[i].Size / 2;
            }

            TopWindow.OnUpdateEvent -= this.OnUpdate;
        }

        /// <summary>
        /// Handles the drag delegate
        /// </summary>
        private void HandleOnWindowDrag(cuiDraggableWindow sender)
        {
            if (OnDrag != null) OnDrag.fire(this, sender);
        }

        /// <summary>
        /// Handles the snap delegate
        /// </summary>
        private void HandleOnWindowSnap(cuiSnappableDraggableWindow sender, cuiWindow snapTo)
        {
            if (OnDrop != null) OnDrop.fire(this, sender);
        }
        
        // internal handlers
		public void HandleOnSubmit_Delegate()
		{
			if (controller != null && OnSubmit != null) {
				OnSubmit.fire(this);
			}
		}
        // for events coming from template submit buttons
        public void HandleonReleaseDelegate(cuiButton sender)
        {
        	if (controller != null) {
	            HandleOnSubmit_Delegate();
			}
        }
        
		public void HandleOnReset_Delegate()
		{
			if (controller != null && OnReset != null) {
				OnReset.fire(this);
			}
		}
		/// <summary>
		/// Clicks from any button other than the one stored in resetButton are ignored.
		/// </summary>
		public void HandleOnReset(cuiButton sender)
		{
			if (controller != null && sender == resetButton) {
				HandleOnReset_Delegate();
			}
		}
        
        // [DEBUG] Correct Explanation property
        public string correctExplanation {
            get  {
                return _correctExplanation;
            }
            set  {
                _correctExplanation = value;
				// Also writes the text into the shared entry keyed ".CorrectExplanation", which is
				// the key CleanGenerate gives the correct-explanation label.
				dtManager.getDTManager().getText(".CorrectExplanation",true).RawValue = _correctExplanation;
            }
        }

        // [DEBUG] Incorrect Explanation property
        public string incorrectExplanation {
            get  {
                return _incorrectExplanation;
            }
            set  {
                _incorrectExplanation = value;
                // Mirrors correctExplanation for the ".IncorrectExplanation" text key.
                dtManager.getDTManager().getText(".IncorrectExplanation", true).RawValue = _incorrectExplanation;
            }
        }
		/// <summary>
		/// Builds a new top window from scratch. It reads StyleSheet, picks four templates by name,
		/// and creates the reset and submit buttons plus two named explanation windows whose labels
		/// are keyed text. Those two texts go into etcText while mainText stays empty. The drag and
		/// drop windows from Data are then added, and the top window's data is returned. The method
		/// returns true on every path.
		/// </summary>
		public bool CleanGenerate (out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
		{
            UnityEngine.Debug.Log("GENERATE DNDWIDGET");
			mainText = new List<dtTextInterface>();
			etcText = new List<dtTextInterface>();
			cuiWindow top = cuiWindow.makeWindow(null,"DragNDrop.TopWindow");
			top.RelativeSize = new Vector2f(1.0f,1.0f);
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			reader.loadFromPath(StyleSheet);
			cuiWindowDataType button_Submit = null, button_Reset = null, 
				window_Incorrect = null, window_Correct = null;
			// A template absent from the stylesheet leaves its variable null, and that null is
			// passed to the factory below.
			foreach (cuiWindowDataType type in reader.getWindowsDataType())
			{
				if (type.Name == "IncorrectExplanation")
					window_Incorrect = type;
				if (type.Name == "CorrectExplanation")
					window_Correct = type;
				if (type.Name == "ResetButton")
					button_Reset = type;
				if (type.Name == "SubmitButton")
					button_Submit = type;
			}
			cuiFactory.make(button_Reset,top);
			cuiFactory.make(button_Submit,top);
			cuiWindow temp = cuiFactory.make(window_Correct, top);
			temp.Name = "CorrectExplanation";
			cuiLabel label = temp.getWindowByType<cuiLabel>();
			// The default text appends a suffix: correctExplanation "Well done" gives "Well done
			// correct explanation", and a null explanation gives " correct explanation".
			label.Text = dtText.makeText(".CorrectExplanation", correctExplanation + " correct explanation");
			etcText.Add(label.Text);
			temp = cuiFactory.make(window_Incorrect, top);
			temp.Name = "IncorrectExplanation";
			label = temp.getWindowByType<cuiLabel>();
			label.Text = dtText.makeText(".IncorrectExplanation", incorrectExplanation + " incorrect explanation");
			etcText.Add(label.Text);
			wdt = generateTopWindowFromData(top).getWindowData();
			return true;
		}

        /// <summary>
        /// Generate this widget from the data in this class
        /// </summary>
        /// <param name="wdt"></param>
        /// <param name="mainText"></param>
        /// <param name="etcText"></param>
        /// <returns></returns>
		public bool Generate (out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
		{
            UnityEngine.Debug.Log("ReGENERATE DNDWIDGET");
			// With an existing TopWindow the current layout and the texts held by the text
			// managers are kept; only a widget without one is built fresh.
			if (TopWindow != null)
			{
				mainText = MainTextManager.getAllText();
				etcText = EtcTextManager.getAllText();
				wdt = generateTopWindowFromData(TopWindow).getWindowData();
				return true;
			}
			return CleanGenerate(out wdt, out mainText, out etcText);
		}
		
        /// <summary>
        /// Generate the top window of this widget based on the data stored in this class
        /// so that its data is actually replaced by this one instead of having a dual data
        ///     - useful for editor side
        /// if this is not called, then this widget data will be tossed out and regenerated from the widget's top window
        /// </summary>
        /// <param name="newTopWindow"></param>
        /// <returns></returns>
        private cuiWindow generateTopWindowFromData(cuiWindow newTopWindow)
		{
			// Brings the window tree in line with Data without touching windows that already
			// exist. Missing drag windows are created at 0.1 relative position and size and
			// appended to dragWindows. Missing drop windows get a prefab child labelled "Drop"
			// that fills them. Missing SnapDestinations get 50x50 placeholders with a centred
			// icon.
			foreach (DragNDropData_v2 dragNDropData in Data)
			{
                UnityEngine.Debug.Log("DRAG WINDOW: " + dragNDropData.DragWindowPath.str);
                cuiSnappableDraggableWindow dragWindow = null;

                dragWindow = newTopWindow.getSubWindowByName(dragNDropData.DragWindowPath.str) as cuiSnappableDraggableWindow;
				if (dragWindow == null)
				{
                    dragWindow = cuiFactory.makeCuiSnappableDraggableWindow((String)(dragNDropData.DragWindowPath.str),
                        new List<cuiAttributePair>(), new List<cuiWindowDataType>(), newTopWindow);

                    dragWindow.RelativePos_Height = new Vector2f(0.1f, 0.1f);
                    dragWindow.RelativeSize_Height = new Vector2f(0.1f, 0.1f);

                    dragWindows.Add(dragWindow);
				}

				// Unlike start, there is no fallback to SnapDestinations here, so an entry without
				// drop paths gets no snap windows.
				if (dragNDropData.dropWindowPaths != null)
				foreach (string dropWindow in dragNDropData.dropWindowPaths)
				{
                    UnityEngine.Debug.Log("DROP WINDOW: " + dropWindow);
					cuiWindow dw;
					if ((dw = newTopWindow.getSubWindowByName(dropWindow)) == null)
					{
                        dw = cuiFactory.makeCuiWindow((String)(dropWindow), new List<cuiAttributePair>(),
                                    new List<cuiWindowDataType>(), newTopWindow);
						dw.RelativePos_Height = new Vector2f(0.1f,0.1f);

                        cuiGameObjectWindow.makeGameObjectWindow(dw, "Libraries/Guide/Resources/NewGUI/Buttons/Zoom_ForestGreen.prefab", "Drop").RelativeSize = new Vector2f(1.0f, 1.0f);
					}
                    if (!dropWindows.Contains(dw))
                    {
                        dropWindows.Add(dw);
                    }
					// Added without a Contains check, so running this again on the same tree can
					// list a target twice in snapWindows.
					dragWindow.snapWindows.Add(dw);
				}
			}

            // generate drop location placeholders
            UnityEngine.Debug.Log("SNAP DESTINATIONs: " + SnapDestinations.Count);
            foreach (string dropLocationPlaceholder in SnapDestinations)
            {
                UnityEngine.Debug.Log("SNAP DESTINATION: " + dropLocationPlaceholder);
                cuiWindow dw;
                // The placeholder layout is loaded for every destination, but it is used only when
                // a window has to be created.
                cuiLayoutReader_XML layoutReader = new cuiLayoutReader_XML();
				layoutReader.loadFromPath("BookEditor/Resources/Layouts/Widgets/DragNDrop/DropLocation_Window.xml");

                // Placeholders made here are not added to dropWindows or to any snapWindows list;
                // start links them later.
                if ((dw = newTopWindow.getSubWindowByName(dropLocationPlaceholder)) == null)
                {
                    dw = cuiFactory.makeCuiWindow(dropLocationPlaceholder, new List<cuiAttributePair>(),
                                new List<cuiWindowDataType>(), newTopWindow);
                    dw.Size = new Vector2i(50, 50);

                    cuiWindow icon = layoutReader.getTopWindow();
					icon.Parent = dw;
					
					new cuiStylerAnchor() { Horizontal=Defines.AlignmentHorizontal.Center, Vertical=Defines.AlignmentVertical.Center}.Target = icon;
                }
            }

			return newTopWindow;
		}
		
		
		// property to show/hide the incorrect explanation window
		[Castle.Serialization.AttributeAttribute("EditorHide", "", null)]
		public bool ShowIncorrectWindow {
			get {
				return showIncorrectWindow;
			}
			// When the widget is not yet loaded only the flag is stored, and start applies it
			// later.
			set {
				showIncorrectWindow = value;
				apply_ShowInCorrectWindow();
			}
		}
		
		// property to show/hide the correct window
		[Castle.Serialization.AttributeAttribute("EditorHide", "", null)]
		public bool ShowCorrectWindow {
			get {
				return showCorrectWindow;
			}
			set {
				showCorrectWindow = value;
				apply_ShowCorrectWindow();
				// OnCorrect fires on every true assignment, even when the flag was already true.
				if (value && OnCorrect != null)
					OnCorrect.fire(this);
			}
		}

		// property to show/hide the reset button
		[Castle.Serialization.AttributeAttribute("EditorHide", "", null)]
		public bool ShowResetButton {
			get {
				return showResetButton;
			}
			set {
				showResetButton = value;
				// The button exists only after start, so earlier assignments are applied there
				// through ShowResetButton.
				if (resetButton != null) {
					resetButton.Show = value;
				}
			}
		}
		
		// property to show/hide the submit button
		[Castle.Serialization.AttributeAttribute("EditorHide", "", null)]
		public bool ShowSubmitButton {
			get {
				return showSubmitButton;
			}
			set {
				showSubmitButton = value;
				if (submitButton != null) {
					submitButton.Show = value;
				}
				// OnAnswered fires on every true assignment, before or after start.
				if (showSubmitButton && OnAnswered != null)
					OnAnswered.fire();
			}
		}
		
		// property to lock/unlock the answers
		[Castle.Serialization.AttributeAttribute("EditorHide", "", null)]
		public bool LockAnswers {
			get {
				return lockAnswers;
			}
			set {
				lockAnswers = value;
				apply_LockAnswers();
			}
		}
		
		// method to apply the lock state of the answers
		private void apply_LockAnswers()
		{
			// Before load only the flag changes, and start calls this again once windows exist.
			if (IsLoaded)
			{
				foreach (cuiSnappableDraggableWindow window in dragWindows)
				{
					// do not change it if its already is locked
					if (!window.locked)
						window.locked = lockAnswers;
				}
			}
		}
		
		// method to apply the incorrect window state
		private void apply_ShowInCorrectWindow()
		{
			// A missing window with the configured name is skipped without error.
			if (IsLoaded)
			{
				cuiWindow t;
				if ((t = TopWindow.getWindowByName<cuiWindow>(IncorrectWindowName)) != null)
					t.Show = ShowIncorrectWindow;
			}
				
		}
		
		// method to adpply the correct window state
		private void apply_ShowCorrectWindow()
		{
			// Same lookup as the incorrect window, keyed by CorrectWindowName.
			if (IsLoaded)
			{
				cuiWindow t;
				if ((t = TopWindow.getWindowByName<cuiWindow>(CorrectWindowName)) != null)
					t.Show = ShowCorrectWindow;
			}
				
		}
	}
	
}
