/*
 * Adds a legend to the guide view in three forms: a mini legend over the progress bar, a full
 * legend display and an optional pull-out legend with its own small corner legend, plus filter
 * toggles they share. setupProgressBar builds all of these once under one parent window, then
 * pushes a starting state with no segment and every filter off. SetLegendState records the current
 * segment and the highest one reached. ShowHideSegments then applies that state to each visible
 * legend window: it highlights the current segment's buttons, shows unlocked segments and shows or
 * hides each filter's windows. Button handlers switch between the full and pull-out views and
 * re-apply the filter state read back from the toggles.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Castle;
using static Castle.Defines;
using Castle.Generics;
using Castle.Units;
using CyleTia.Configuration;
using CyleTia.Support;
using CyleTia.Widgets;
using UnityEngine;

#endregion


namespace CyleTia.Guide
{
    public class GuideWithLegendView : SimpleGuideView
    {
        /// <summary>
        /// Segment that was current before the last SetLegendState call; ShowHideSegments gives its
        /// buttons their unselected look back. -1 means none.
        /// </summary>
        int previousSegment                                   = 0;

        /// <summary>
        /// Highest segment ever passed to SetLegendState. It only grows, so segments 0 through this
        /// value stay visible after moving back to an earlier segment; -1 shows none.
        /// </summary>
        int unlockedToSegment                                 = -1;

        /// <summary>
        /// Segment from the latest SetLegendState; while it is negative the mini and corner legend
        /// buttons ignore clicks.
        /// </summary>
        int currentSegement                                   = -1;

        /// <summary>
        /// Segment shown through the pull-out legend; in every other window later segments
        /// highlight this one instead.
        /// </summary>
        int popoutIndex                                       = 17;

        cuiWindow progressBarSource                           = null;

        cuiWindow legendMiniWindow                            = null;

        /// <summary>
        /// Shared parent of the full display, the pull-out and the filters, so hiding it closes all
        /// of them at once; ShowLegend reads and writes its visibility.
        /// </summary>
        cuiWindow fullAndPopoutParent                         = null;

        cuiWindow fullLegendDisplay                           = null;

        cuiWindow filtersParent                               = null;

        /// <summary>
        /// Maps filter names to the radio buttons taken from the full legend; a key must equal a
        /// name in the legend state and a 'filter &lt;name&gt;' window inside a segment for
        /// ShowHideSegments to link them.
        /// </summary>
        Dictionary<string, cuiRadioButton> filterToggles      = null;

        cuiWindow popOutLegend                                = null;

        cuiWindow popoutMiniLegend                            = null;

        /// <summary>
        /// First pop-up widget of the pull-out legend, hidden when the corner legend switches back
        /// to the full display.
        /// </summary>
        PopUpWidget pulloutBackPopup                          = null;

        /// <summary>
        /// Size and anchor stylers of the full display, kept as fields and filled in
        /// SetUpFullDisplayWindow.
        /// </summary>
        cuiStylerRelativeTo fullLedgendSize                   = null;

        cuiStylerAnchorTo fullLegendAnchor                    = null;

        /// <summary>
        /// Must be assigned before setupProgressBar runs, since every setup step and
        /// ShowHideSegments read it.
        /// </summary>
        public Legend legend { get; set; }

        public GuideWithLegendView (SupportedAspectRatio preferredAspectRatio = SupportedAspectRatio.Native) : base(preferredAspectRatio)  {
        }

        /// <summary>
        /// Builds the legend windows only once; on later calls the existing parent window makes it
        /// stop after the base setup.
        /// </summary>
        protected override void setupProgressBar (iGuide _guide) {
            
            base.setupProgressBar(_guide);
            if (fullAndPopoutParent != null) {
                return;
            }
            
            // A full-size button fills the parent, and releasing it calls
            // CloseFullLegendButtonClicked, so clicking the backdrop closes the legend.
            fullAndPopoutParent = cuiWindow.makeWindow(TopWindow, "legend parent");
            fullAndPopoutParent.RelativeSize = new Vector2f(1f, 1f);
            cuiButton layoutCreatorfullLegendShader = cuiButton.makeButton(fullAndPopoutParent);
            layoutCreatorfullLegendShader.RelativeSize = new Vector2f(1f, 1f);
            
            layoutCreatorfullLegendShader.onReleaseDelegate += CloseFullLegendButtonClicked;

            // The order matters: the pop-out and full display are created inside
            // fullAndPopoutParent, and the full display setup hides that parent and builds
            // filterToggles, which ShowHideSegments reads during SetLegendState below.
            SetUpMiniWindow();
            SetUpPopOutWindow();
            SetUpFullDisplayWindow();

            // In full-screen guides the mini window's anchor is moved to the top of the glossary
            // group instead of the bottom right of the top window.
            if (_guide != null && _guide.PreferredAspectRatio == SupportedAspectRatio.FullScreen) {
                cuiStylerAnchorTo stylerAnchorTo = this.legendMiniWindow.getStylerByType<cuiStylerAnchorTo>();
                stylerAnchorTo.Source   = this.glossaryCaseGroup;
                stylerAnchorTo.Vertical = AlignmentVertical.Top;
                stylerAnchorTo.RelativeOffset = new Vector2f(0f, -1f);

            }

            // Segment -1 leaves unlockedToSegment at -1, so every segment is hidden, and one
            // TurnOff entry per filter name hides each filter window.
            LegendState originalState = new LegendState();
            originalState.segment = -1;
            foreach (String filter in this.legend.filterNames) {
                originalState.legendFilterStates.Add(new LegendFilterState(filter, LegendFilterChange.TurnOff));
            }
            this.SetLegendState(originalState);
        }

        /// <summary>
        /// Puts the legend's mini view in a window sized from the progress bar's section area and
        /// anchored to the top window's bottom right corner, with a button over it that opens the
        /// full legend.
        /// </summary>
        void SetUpMiniWindow() {

            if (legendMiniWindow != null)
                return;

            //relative size and position the legend positioning window to the progress bar
            progressBarSource = progressBar.SectionArea;
            legendMiniWindow = cuiWindow.makeWindow(TopWindow, "legend mini window");
            cuiStylerRelativeTo stylerRelativeTo = new cuiStylerRelativeTo();
            stylerRelativeTo.RelativeSize   = new Vector2f(0.99, 0.99);
            // Size follows the section area's height at 0.99, while position uses both width and
            // height.
            stylerRelativeTo.SizeOptions    = cuiStylerRelativeTo.RelativeOptions.HEIGHT;
            stylerRelativeTo.PosOptions     = cuiStylerRelativeTo.RelativeOptions.WIDTHHEIGHT;
            stylerRelativeTo.Target         = legendMiniWindow;
            stylerRelativeTo.Source         = progressBarSource;

            //anchor the legend positioning window to the bottom right
            cuiStylerAnchorTo stylerAnchorTo = new cuiStylerAnchorTo();
            stylerAnchorTo.Horizontal       = AlignmentHorizontal.Right;
            stylerAnchorTo.Vertical         = AlignmentVertical.Bottom;
            stylerAnchorTo.Target  = legendMiniWindow;
            stylerAnchorTo.Source  = TopWindow;

            legendMiniWindow.addSubWindow(legend.miniLegend.TopWindow);

            //add button to show the full legend
            cuiButton miniLegend = cuiButton.makeButton(legendMiniWindow);
            // The button gets a hover graphic stretched over its whole area.
            miniLegend.setGraphic(cuiButton.ButtonState.OnHover, cuiColorWindow.makeColorWindow(miniLegend, "00000090", "hover"));
            miniLegend.getGraphic(cuiButton.ButtonState.OnHover).sizeRelativeToParent(1f, 1f);
            miniLegend.RelativeSize = new Vector2f(1f, 1f);
            miniLegend.ExtendWindowToFitText = WindowDimension.HEIGHT; // keep the size relative to the mini window, not to the (empty) text
            // The release goes through ShowFullLegendFromProgressBar, which toggles the full
            // legend rather than only opening it.
            miniLegend.onReleaseDelegate += ShowFullLegendFromProgressBar;
        }

        void SetUpPopOutWindow() {
            // Skipped when the legend has no pull-out part; popOutLegend and popoutMiniLegend then
            // stay null, which ShowHideSegments checks for.
            if (popOutLegend != null || legend.pullOutLegend == null)
                return;
            
            
            //add the full legend and mini legend for the pull out to the parent
            popOutLegend = cuiWindow.makeWindow(fullAndPopoutParent, "pop out legend");

            //relative size to the project content
            cuiStylerRelativeTo stylerRelativeTo = new cuiStylerRelativeTo();
            stylerRelativeTo.Target = popOutLegend;
            stylerRelativeTo.Source = TopWindow;
            stylerRelativeTo.RelativeSize   = new Vector2f(1f, 1f);
            stylerRelativeTo.SizeOptions    = cuiStylerRelativeTo.RelativeOptions.WIDTHHEIGHT;
            stylerRelativeTo.PosOptions     = cuiStylerRelativeTo.RelativeOptions.WIDTHHEIGHT;
            
            //anchor to the project content
            cuiStylerAnchorTo stylerAnchorTo = new cuiStylerAnchorTo();
            stylerAnchorTo.Target = popOutLegend;
            stylerAnchorTo.Source = contentArea;
            stylerAnchorTo.Horizontal = AlignmentHorizontal.Center;
            stylerAnchorTo.Vertical = AlignmentVertical.Center;


            popOutLegend.addSubWindow(legend.pullOutLegend.TopWindow);
            // Starts hidden and is revealed by ShowPopOutLegend. Because ShowHideSegments skips
            // hidden windows, that method re-applies the state each time.
            popOutLegend.Show = false;
            legend.pullOutLegend.start(popOutLegend);

            //add the mini legend to show in the corner after the full pull out legend is closed
            popoutMiniLegend = cuiWindow.makeWindow(popOutLegend, "popout mini legend");
            

            //position in the lower right corner
            //size relative to the parent
            cuiStylerRelativeTo stylerRelativeTo2 = new cuiStylerRelativeTo();
            // The corner legend is a child of the pull-out, takes 0.4 of its width and height, and
            // is anchored to its right side with a relative offset of (0, 0.6).
            stylerRelativeTo2.RelativeSize = new Vector2f(0.4f, 0.4f);
            stylerRelativeTo2.SizeOptions = cuiStylerRelativeTo.RelativeOptions.WIDTHHEIGHT;
            stylerRelativeTo2.PosOptions = cuiStylerRelativeTo.RelativeOptions.WIDTHHEIGHT;
            stylerRelativeTo2.Target = popoutMiniLegend;
            stylerRelativeTo2.Source = popOutLegend;
            //anchor to the pull out
            cuiStylerAnchorTo stylerAnchorTo2 = new cuiStylerAnchorTo();
            stylerAnchorTo2.Horizontal = AlignmentHorizontal.Right;
            stylerAnchorTo2.Vertical = AlignmentVertical.Center;
            stylerAnchorTo2.RelativeOffset = new Vector2f(0f, 0.6f);
            stylerAnchorTo2.Target = popoutMiniLegend;
            stylerAnchorTo2.Source = popOutLegend;

            
            // A second copy of the mini legend is loaded from its layout resource, because
            // legend.miniLegend's own top window already sits in legendMiniWindow; its border and
            // background windows are hidden.
            cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
            reader.loadFromResource(legend.miniLegend.LayoutPath);
            popoutMiniLegend.addSubWindow(reader.getTopWindow());
            popoutMiniLegend.getWindowByName("border ColorWindow").Show = false;
            popoutMiniLegend.getWindowByName("background ColorWindow").Show = false;

            // Takes the first PopUpWidget, so the pull-out layout must contain at least one or the
            // indexing throws.
            pulloutBackPopup = legend.pullOutLegend.GetAllWidgetsOfType<PopUpWidget>()[0];

            //clicking on the minified legend will show the full legend
            cuiButton popoutMiniLegendButton = cuiButton.makeButton(popoutMiniLegend);
            popoutMiniLegendButton.RelativeSize = new Vector2f(1f, 1f);
            popoutMiniLegendButton.ExtendWindowToFitText = WindowDimension.HEIGHT; // keep the size relative to its window, not to the (empty) text
            popoutMiniLegendButton.onReleaseDelegate += ShowFullLegendFromPopOutMiniLegend;
        }

        /// <summary>
        /// Builds the full legend display, sized to the top window and centred on the content area.
        /// It then moves the filter label and four toggles out of it into a filters parent that is
        /// sized and anchored the same way.
        /// </summary>
        void SetUpFullDisplayWindow() {
            if (fullLegendDisplay != null)
                return;
            
            fullLegendDisplay = cuiWindow.makeWindow(fullAndPopoutParent, "legend display");

            //start off taking the size on production and anchoring in the center
            fullLedgendSize = new cuiStylerRelativeTo();
            fullLedgendSize.Target = fullLegendDisplay;
            fullLedgendSize.Source = TopWindow;

            fullLegendAnchor = new cuiStylerAnchorTo();
            fullLegendAnchor.Target = fullLegendDisplay;
            fullLegendAnchor.Source = contentArea;

            fullLedgendSize.RelativeSize   = new Vector2f(1f, 1f);
            fullLedgendSize.SizeOptions    = cuiStylerRelativeTo.RelativeOptions.WIDTHHEIGHT;
            fullLedgendSize.PosOptions     = cuiStylerRelativeTo.RelativeOptions.WIDTHHEIGHT;

            fullLegendAnchor.Horizontal    = AlignmentHorizontal.Center;
            fullLegendAnchor.Vertical      = AlignmentVertical.Center;
            fullLegendAnchor.RelativeOffset      = new Vector2f(0f, 0f);

            fullLegendDisplay.addSubWindow(legend.fullLegend.TopWindow);

            legend.fullLegend.start(fullLegendDisplay);

           
            // Any exception here is swallowed and ends the block early. For example, if
            // 'BioToggle' is missing, the cast gives null, setting its Show throws, and
            // filterToggles holds only 'chemical'.
            try {
                //pop out legend
                cuiButton popoutButton = fullLegendDisplay.getWindowByName("Button - Popout") as cuiButton;
                if (popoutButton != null) {
                    popoutButton.onReleaseDelegate += ShowPopOutLegend;
                }

                // Keeps the whole legend closed until a button opens it.
                fullAndPopoutParent.Show = false;

                filtersParent = cuiWindow.makeWindow(fullAndPopoutParent, "filters parent");


                cuiStylerRelativeTo stylerRelativeToFilters = new cuiStylerRelativeTo();
                stylerRelativeToFilters.Target = filtersParent;
                stylerRelativeToFilters.Source = TopWindow;

                cuiStylerAnchorTo stylerAnchorToFilters = new cuiStylerAnchorTo();
                stylerAnchorToFilters.Target = filtersParent;
                stylerAnchorToFilters.Source = contentArea;

                stylerRelativeToFilters.RelativeSize = new Vector2f(1f, 1f);
                stylerRelativeToFilters.SizeOptions = cuiStylerRelativeTo.RelativeOptions.WIDTHHEIGHT;
                stylerRelativeToFilters.PosOptions = cuiStylerRelativeTo.RelativeOptions.WIDTHHEIGHT;

                stylerAnchorToFilters.Horizontal = AlignmentHorizontal.Center;
                stylerAnchorToFilters.Vertical = AlignmentVertical.Center;
                stylerAnchorToFilters.RelativeOffset = new Vector2f(0f, 0f);


                

                
                // Keys are fixed strings; a filter name without a toggle still shows or hides its
                // windows but has no button to change it.
                filterToggles = new Dictionary<string, cuiRadioButton>();

                cuiWindow filtersLabel = fullLegendDisplay.getWindowByName("Filters label");
                Debug.Log(filtersLabel.ToString());
                Debug.Log(fullAndPopoutParent.ToString());
                // The label and toggles now sit under fullAndPopoutParent instead of inside
                // fullLegendDisplay, so hiding the full display for the pull-out does not take
                // them with it.
                filtersLabel.Parent = this.filtersParent;

                cuiRadioButton chemLegend = fullLegendDisplay.getWindowByName("ChemToggle") as cuiRadioButton;
                // Each toggle starts hidden and appears only once ShowHideSegments shows a 'filter
                // <name>' window with the same key.
                chemLegend.Show = false;
                // Wired to both click and release; each call reads isDown afresh, so the latest
                // call sets the filter from the toggle's state at that moment.
                chemLegend.onClickDelegate += new SenderDelegate<cuiButton>(FilterClicked);
                chemLegend.onReleaseDelegate += new SenderDelegate<cuiButton>(FilterClicked);
                chemLegend.Parent = this.filtersParent;
                filterToggles.Add("chemical", chemLegend);

                cuiRadioButton bioLegend = fullLegendDisplay.getWindowByName("BioToggle") as cuiRadioButton;
                bioLegend.Show = false;
                bioLegend.onClickDelegate += new SenderDelegate<cuiButton>(FilterClicked);
                bioLegend.onReleaseDelegate += new SenderDelegate<cuiButton>(FilterClicked);
                bioLegend.Parent = filtersParent;
                filterToggles.Add("biological", bioLegend);

                cuiRadioButton processLegend = fullLegendDisplay.getWindowByName("ProcToggle") as cuiRadioButton;
                processLegend.Show = false;
                processLegend.onClickDelegate += new SenderDelegate<cuiButton>(FilterClicked);
                processLegend.onReleaseDelegate += new SenderDelegate<cuiButton>(FilterClicked);
                processLegend.Parent = filtersParent;
                filterToggles.Add("processes and reactions", processLegend);

                cuiRadioButton foodLegend = fullLegendDisplay.getWindowByName("FoodToggle") as cuiRadioButton;
                foodLegend.Show = false;
                foodLegend.onClickDelegate += new SenderDelegate<cuiButton>(FilterClicked);
                foodLegend.onReleaseDelegate += new SenderDelegate<cuiButton>(FilterClicked);
                foodLegend.Parent = filtersParent;
                filterToggles.Add("food to waste", foodLegend);
            } catch (Exception) {
            
            }
            

        }

        /// <summary>
        /// Finds the filter name by searching filterToggles for the sender, then applies a state
        /// that holds only that filter, so other filters keep their visibility. Segment
        /// highlighting is redone from currentSegement, since ShowHideSegments never reads the
        /// state's segment.
        /// </summary>
        private void FilterClicked(cuiButton sender) {
            //compute the new /updated state of the filters
            String key = filterToggles.FirstOrDefault(x => x.Value == (sender as cuiRadioButton)).Key;
            Debug.Log("filter clicked " + key);
            LegendState newStateOfFilter = new LegendState();
            LegendFilterChange change = LegendFilterChange.TurnOff;
            if ((sender as cuiRadioButton).isDown()) {
                change = LegendFilterChange.TurnOn;
            }
            newStateOfFilter.legendFilterStates.Add(new LegendFilterState(key, change));
            //set everything to the value of the changed filter
            ShowHideSegments(fullLegendDisplay, newStateOfFilter);
            ShowHideSegments(popOutLegend, newStateOfFilter);
            ShowHideSegments(popoutMiniLegend, newStateOfFilter);
        }

        /// <summary>
        /// Builds a full state with one entry per toggle key, TurnOn when the toggle is down. It
        /// brings a window that was hidden during filter clicks up to date.
        /// </summary>
        private LegendState GetCurrentLegendState() {
            LegendState state = new LegendState();
            foreach (String filter in filterToggles.Keys) {
                LegendFilterChange change = LegendFilterChange.TurnOff;
                if (filterToggles[filter].isDown()) {
                    change = LegendFilterChange.TurnOn;
                }
                state.legendFilterStates.Add(new LegendFilterState(filter, change));
            }
            return state;
        }

        /// <summary>
        /// Does nothing before the first segment. At popoutIndex it opens the pull-out; otherwise
        /// it toggles the full display, and opening it also hides the pull-out.
        /// </summary>
        void ShowFullLegendFromProgressBar (cuiButton sender) {
            Debug.Log("mini legend clicked");
            if (currentSegement >= 0) {
                if (currentSegement == popoutIndex) {
                    ShowPopOutLegend(sender);
                }
                else if (!fullAndPopoutParent.Show) {
                    fullAndPopoutParent.Show    = true;
                    fullLegendDisplay.Show      = true;
                    if (popOutLegend != null)
                        popOutLegend.Show       = false;
                }
                else {
                    CloseFullLegendButtonClicked(sender);
                }
            }           
        }

        /// <summary>
        /// Relies on the pull-out existing, as this button is only created with it. It swaps the
        /// pull-out for the full display and refreshes the display's filters from the toggles.
        /// </summary>
        void ShowFullLegendFromPopOutMiniLegend(cuiButton sender) {
            Debug.Log("mini legend clicked");   
            if (currentSegement >= 0) {
                fullAndPopoutParent.Show        = true;
                fullLegendDisplay.Show          = true;
                popOutLegend.Show               = false;
                this.pulloutBackPopup.Hide();
                LegendState legendState         = GetCurrentLegendState();
                ShowHideSegments(fullLegendDisplay, legendState);
            }
        }

        /// <summary>
        /// Shows the pull-out in place of the full display, then refreshes the pull-out and its
        /// corner legend from the toggles.
        /// </summary>
        private void ShowPopOutLegend (cuiButton sender) {
            
            Debug.Log("pop out legend clicked");
            fullAndPopoutParent.Show        = true;
            fullLegendDisplay.Show          = false;
            popOutLegend.Show               = true;

            LegendState legendState = GetCurrentLegendState();
            ShowHideSegments(this.popOutLegend, legendState);
            ShowHideSegments(popoutMiniLegend, legendState);

            
        }


        

        /// <summary>
        /// The sender is ignored, so handlePageChange can pass null.
        /// </summary>
        void CloseFullLegendButtonClicked (cuiButton sender) {
            if (fullAndPopoutParent.Show) {
                Debug.Log("close legend clicked");
                fullAndPopoutParent.Show = false;
            }
        }

        /// <summary>
        /// Uses fullAndPopoutParent, which exists only after setupProgressBar has run.
        /// </summary>
        public bool ShowLegend { 
            get {
               return fullAndPopoutParent.Show;
            } 
            set { 
                fullAndPopoutParent.Show = value;
            } 
        }


        //make sure the full legend is closed when trying to show the new content
        protected override void handlePageChange (iPage currentPage)
        {


            // Closing first means the new page is not covered by the full legend.
            CloseFullLegendButtonClicked(null);
            base.handlePageChange(currentPage);

        }

        /// <summary>
        /// For example, segments 3, 5, then 2 leave previousSegment 5, currentSegement 2 and
        /// unlockedToSegment 5. The mini window gets highlighting and segment visibility but no
        /// filter changes; the other three windows also apply the filters.
        /// </summary>
        public void SetLegendState (LegendState legendState) {
            this.previousSegment = this.currentSegement;
            currentSegement = legendState.segment;
            if (currentSegement > this.unlockedToSegment) { 
                this.unlockedToSegment = currentSegement;
            }

            ShowHideSegments(legendMiniWindow, legendState, false);
            ShowHideSegments(fullLegendDisplay, legendState);
            ShowHideSegments(popOutLegend, legendState);
            ShowHideSegments(popoutMiniLegend, legendState);

        }

        /// <summary>
        /// Restores the unselected look for one segment's buttons. Buttons of exact type
        /// cuiMeshButton get their window mesh as the pressed mesh and no normal mesh; other
        /// buttons lose their normal graphic. Segment -1 or a missing 'Segment N' window changes
        /// nothing.
        /// </summary>
        void DeselectSegmentButtons (int segment, cuiWindow window) {
            if (segment != -1) {
                cuiWindow segmentWindow = window.getWindowByName("Segment " + segment);
                if (segmentWindow == null)
                    return;
                List<cuiButton> buttons = segmentWindow.getAllSubWindowsByType<cuiButton>();
                for (int i = 0; i < buttons.Count; i++) {
                    if (buttons[i].GetType() == typeof(cuiMeshButton)) {
                        if ((buttons[i] as cuiMeshButton).MeshMono.WindowMesh != null) {
                            (buttons[i] as cuiMeshButton).SetMeshGraphic(cuiButton.ButtonState.Down, (buttons[i] as cuiMeshButton).MeshMono.WindowMesh);
                        }
                        (buttons[i] as cuiMeshButton).SetMeshGraphic(cuiButton.ButtonState.Normal, null);
                    } else {
                        buttons[i].setGraphic(cuiButton.ButtonState.Normal, null);
                    }
                }
            }
        }

        /// <summary>
        /// Gives each button in the segment its pressed look as its normal look, mesh buttons
        /// through their depressed mesh with the pressed mesh cleared. The button named 'Button -
        /// NH3_InSoil' is left as it is, and a missing segment window changes nothing.
        /// </summary>
        void SelectSegmentButtons (int segment, cuiWindow window) {
            cuiWindow segmentWindow = window.getWindowByName("Segment " + segment);
            if (segmentWindow == null)
                return;

            List<cuiButton> buttons = segmentWindow.getAllSubWindowsByType<cuiButton>();
            for (int i = 0; i < buttons.Count; i++) {
                if (buttons[i].Name != "Button - NH3_InSoil") {
                    if (buttons[i].GetType() == typeof(cuiMeshButton)) {
                        if ((buttons[i] as cuiMeshButton).MeshMono.DepressedMesh != null) {
                            (buttons[i] as cuiMeshButton).SetMeshGraphic(cuiButton.ButtonState.Normal, (buttons[i] as cuiMeshButton).MeshMono.DepressedMesh);
                        }
                        (buttons[i] as cuiMeshButton).SetMeshGraphic(cuiButton.ButtonState.Down, null);
                    } else {
                        buttons[i].setGraphic(cuiButton.ButtonState.Normal, buttons[i].getGraphic(cuiButton.ButtonState.Down));
                    }
                }
            }
        }

        

        void ShowHideSegments (cuiWindow window, LegendState legendState, bool showHideFilters = true) {
            // Null or hidden windows are skipped, so every caller that shows a window must
            // re-apply the state afterwards.
            if (window == null || !window.Show)
                return;

            // The previous segment is cleared before the current one is selected; when both are
            // the same, the selection wins.
            DeselectSegmentButtons(this.previousSegment, window);

            int indexToSelect = currentSegement;
            // Outside the pull-out, segments past popoutIndex fall back to it, so current 19
            // highlights segment 17 and keeps that highlight. In every other case segment 17's
            // highlight is cleared first, for example when moving back from 19 to 5.
            if (window != popOutLegend && currentSegement > popoutIndex) {
                indexToSelect = popoutIndex;
            } else {
                DeselectSegmentButtons(popoutIndex, window);

            }

            SelectSegmentButtons(indexToSelect, window);
            
            // Runs over legend.numSegments; a missing 'Segment i' window only logs a warning.
            for (int i = 0; i < legend.numSegments; i++) {
                cuiWindow segmentWindow = window.getWindowByName("Segment " + i);
                if (segmentWindow == null) {
                    Debug.LogWarning("couldn't find segment " + i + " window");
                    continue;
                }
                
                //show the segment if it has been unlocked
                segmentWindow.Show = i <= this.unlockedToSegment;



                //show the individual filter if enabled by the provided fillter

                if (showHideFilters) {
                    // Each entry shows its filter window only on TurnOn. A matching toggle is
                    // revealed once a filter window shows and is never hidden again here. The
                    // toggle's pressed state mirrors the entry.
                    for (int ii = 0; ii < legendState.legendFilterStates.Count; ii++) {
                        String filterName = legendState.legendFilterStates[ii].filterName;
                        cuiWindow filterWindow = segmentWindow.getWindowByName("filter " + filterName);
                        if (filterWindow == null)
                            continue;
                        filterWindow.Show = legendState.legendFilterStates[ii].change == LegendFilterChange.TurnOn;
                        if (!this.filterToggles.ContainsKey(filterName))
                            continue;
                        if (filterWindow.Show)
                            this.filterToggles[filterName].Show = true;
                        if (filterWindow.Show) {
                            this.filterToggles[filterName].State = cuiButton.ButtonState.Down;
                        } else {
                            this.filterToggles[filterName].State = cuiButton.ButtonState.Normal;
                        }
                    }
                }
            }
        }
    }
}
