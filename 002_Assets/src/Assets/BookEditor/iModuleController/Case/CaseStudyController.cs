using System;
using System.Collections;
using System.Collections.Generic;

using Castle;
using Castle.Generics;
using static Castle.Generics.ConditionalEvent;

using Castle.Layouts;

using Castle.Units;

using Castle.Utilities;

using static Castle.Defines;

using CyleTia.Guide;

using UnityEngine;

namespace CyleTia.Case
{
    public class CaseStudyController : ModuleController
    {
        public const string CaseURL_Prefix = "case://";
        
		GuideController guideController;
        /// <summary>
        /// Swapping guides first detaches the old controller's handlers and then attaches the new
        /// one's, so only one guide at a time feeds page_blockCondition and the close and glossary
        /// requests. The setter writes to caseview, so it needs load() to have run.
        /// </summary>
        public GuideController GuideController {
            get { return guideController; }
            set {
                if (guideController != null) {
                    guideController.OnGuideBlockMessage -= page_blockCondition;
                    guideController.HandleRequestClose -= this.onGuideRequestClose;
                    guideController.HandleRequestGlossary -= this.onGuideRequestGlossary;
                }
				
				guideController = value;
				
                if (guideController != null) {
                    guideController.OnGuideBlockMessage += page_blockCondition;
                    guideController.HandleRequestClose += this.onGuideRequestClose;
                    guideController.HandleRequestGlossary += this.onGuideRequestGlossary;
                }
				
                // The return-to-case button stays disabled until the assigned guide's current
                // guide is completed.
                caseview.ShowGuideButton = (guideController == null) ? false : true;
                if (guideController != null)
				    GuideController.guideView.DisableReturnToCaseButton = !guideController.currentGuide.Completed;
            }
        }
		
		/// <summary>
		/// Toggles the glossary by its own open state. Unlike requestGlossary, this path changes
		/// neither the view's glossary toggle nor the case's glossary open and close notifications.
		/// </summary>
		void onGuideRequestGlossary(GuideController sender) {									
			if (glossaryController == null) return;			
			if (!glossaryController.isOpen()) glossaryController.open();
			else glossaryController.close();
		}
		
		/// <summary>
		/// Closing restores the content area and the progress bar, which requestGuide hides for
		/// full-screen guides. It also clears GuideOpen so that open() won't reopen the guide.
		/// </summary>
		void onGuideRequestClose(GuideController sender) {
            // When the case is set to GuideLockOpen, the guide has to be finished before it can be closed.
            if (this.CurrentCase.GuideLockOpen && !this.guideController.currentGuide.Completed) {
                UnityEngine.Debug.LogWarning("Cannot close guide. Case is set to GuideLockOpen and the guide isn't completed");
                return;
            }            
			caseview.ContentArea.Show = true;
            caseview.ShowProgressBar = true;
			caseview.ToggleGuideButton = false;
            this.CurrentCase.GuideOpen = false;
			guideController.close();																					
		}
		
		CyleTia.References.GlossaryController glossaryController;
		/// <summary>
		/// The glossary button is shown only while a controller is assigned. The setter writes to
		/// caseview, so it must come after load().
		/// </summary>
		public CyleTia.References.GlossaryController GlossaryController {
			get { return glossaryController; }
			set {
				glossaryController = value;				
				caseview.ShowGlossaryButton = (glossaryController == null) ? false : true;
			}
		}		
		
		iCase CurrentCase;
		/// <summary>
		/// Before load() there is no view, so the value is only stored; load() itself hands
		/// CurrentCase to the new view.
		/// </summary>
		public iCase CaseStudy {
			get { return CurrentCase; }
			set {
				CurrentCase = value;
				if (loaded) caseview.CurrentCase = CurrentCase;
			}
		}
		
		bool loaded = false;
		CaseStudyView caseview;
        cuiWindow popupAlertWindow; // root window of popup Alert
        cuiButton dismissButton;    // dismiss button for popup alert
        Vector2f popupAlertWindowSize;
        ExpandWindowAnimator animator;  // animation manager that expands the popup alert window
        /// <summary>
        /// Static registry of live controllers: the constructor adds each instance, and Dispose
        /// removes it.
        /// </summary>
        public static List<CaseStudyController> inst = new List<CaseStudyController>();

        /// <summary>
        /// Subscribes to every page in iPagesAll, so block conditions and progress-bar changes from
        /// any page reach this controller. It also builds the sync-tutorial popup, which hides
        /// once, 0.2 s after either its own Dismiss button or the top bar's status button is
        /// released.
        /// </summary>
        public CaseStudyController(iCase _case, cuiWindowManagerMulti_Unity3DOrtho mgr) : base(mgr) {
            this.CurrentCase = _case;
            var d = this.CurrentCase.iPagesAll;
            for (int i=0; i < d.Count; i++) {
                d[i].BlockCondition_ShowNext += new SenderDelegateResult<BlockCondition, BlockConditionMessage>(page_blockCondition);
                d[i].OnShowInProgressBarChange += new SenderDelegateResult<iPage, bool>(page_ShowInProgressBar);
            }
            CaseStudyController.inst.Add(this);

            this.popup_SyncTutorial = new Widgets.PopUpWidget_v2();
            this.popup_SyncTutorial.LayoutPath = "BookEditor/Resources/Layouts/CaseController/Popup_SyncTutorial.xml";
            // Two empty path objects are added first, so that indices 0 and 1 exist before their
            // paths are assigned.
            this.popup_SyncTutorial.HideConditions.EventPaths.Add(new ObservableEventPathObject());
            this.popup_SyncTutorial.HideConditions.EventPaths.Add(new ObservableEventPathObject());
            this.popup_SyncTutorial.HideConditions.EventPaths[0].ObservedEventPath = "window://Popup_SyncTutorial.cuiWindow:ContentGroup:Dismiss.cuiButton#event://onReleaseDelegate"; // event on button release
            this.popup_SyncTutorial.HideConditions.EventPaths[1].ObservedEventPath = "window://..:..:..:SimpleMenuBar:TopBar:StatusButton#event://onReleaseDelegate";
            this.popup_SyncTutorial.HideConditions.fireOnlyOnce = true;
            this.popup_SyncTutorial.HideConditions.FireDelay_Sec = 0.2f;            
            this.popup_SyncTutorial.HideConditions.Operator = ConditionalOperator.OR;
        }

        /// <summary>
        /// Creates the view, puts its window at index 0 under the window manager's top window and
        /// routes the view's guide, glossary and page buttons to this controller. It then loads the
        /// popup alert layout into the view and hides it until a block message asks for it.
        /// </summary>
        public override void load()
        {
            loaded = true;
            UnityEngine.Debug.Log("Loaded: " + (CurrentCase).ToString());

            // init view
            caseview = new SimpleCaseStudyView();
			caseview.CurrentCase = CurrentCase;
			caseview.onGuideClick += requestGuide;
			caseview.onGlossaryClick += requestGlossary;
			caseview.onPageChangeClick += requestChangePage;
			caseview.DestroyPageWindowOnEnd = false; // FOR top cases - DestroyPageWindowOnEnd MUST be false!
			
            ((cuiWindowManager_Unity)this.mgr).getTopWindow().insertSubWindowAt(caseview.TopWindow, 0);

            // These are static events, so Dispose must remove them; otherwise a disposed
            // controller would keep reacting to every anchor, button action and sim action.
            cuiTextControl.onAllAnchorPick += this.listenForAnchor;
			cuiButton.onButtonAction += this.listenForMessage;
			SimClickable.OnSimActionEvent += this.listenForMessage;
			
			// load popupAlert Window
        	cuiLayoutReader_XML layout = new cuiLayoutReader_XML();
			layout.loadFromResource("BookEditor/Resources/Layouts/CaseController/PopupAlert.xml");
			this.popupAlertWindow = layout.getTopWindow();
			this.dismissButton = this.popupAlertWindow.getWindowByName("Dismiss.cuiButton") as cuiButton;
			// If the layout has no Dismiss button, the alert can still be hidden by a page change
			// through requestChangePage.
			if (this.dismissButton != null) this.dismissButton.OnReleaseDelegate += popupAlert_Dismiss;
			caseview.TopWindow.addSubWindow(this.popupAlertWindow);					
			this.popupAlertWindowSize = this.popupAlertWindow.ScreenRelativeSize_Height;
            // Hide popup
            this.popupAlertWindow.Show = false; 
        }

        /// <summary>
        /// Builds a status line. For a tracked case on track "A" showing page "Intro", the result
        /// is "Track: A Page: Intro"; with no view page it is just the track part.
        /// </summary>
        public string OnGUI(){
			string output = string.Empty;
			if (caseview != null && caseview.CurrentPage != null) {            	
				output = "Page: " + caseview.CurrentPage.Name;
			}
			if (this.CurrentCase is TrackedModuleModel) {
				output = "Track: " + ((TrackedModuleModel)this.CurrentCase).CurrentTrackName + " " + output;
			}
			return output;
        }

        /// <summary>
        /// Removes the static and guide subscriptions before the view and model are torn down. The
        /// controller owns the iCase it was given and disposes it here.
        /// </summary>
        public override void Dispose()
        {
            // clean up!
            cuiTextControl.onAllAnchorPick -= this.listenForAnchor;
            cuiButton.onButtonAction -= this.listenForMessage;
            SimClickable.OnSimActionEvent -= this.listenForMessage;
            if (guideController != null) {
                guideController.OnGuideBlockMessage -= page_blockCondition;
                guideController.HandleRequestClose -= this.onGuideRequestClose;
                guideController.HandleRequestGlossary -= this.onGuideRequestGlossary;
            }
			if (caseview != null) {
				if (caseview.TopWindow != null)
					caseview.TopWindow.Parent = null; // so that we dont destroy it.
				caseview.Dispose();
				caseview = null;
			}
			
			if (this.CurrentCase != null) {
				((IDisposable)CurrentCase).Dispose();
				CurrentCase = null;
			}
			
			CaseStudyController.inst.Remove(this);		
        }

        /// <summary>
        /// Needs load() first. If CurrentPageID doesn't resolve, it falls back to the first page in
        /// iPages. It unlocks that page and its section so the user can always land on it, and
        /// starts navigation only when the view isn't already on that page.
        /// </summary>
        public override void open()
        {
            // show Case			
			caseview.TopWindow.Show = true;
			caseview.ContentArea.Show = true;
			
			if (this.CurrentCase.iPages.Count > 0) {
				Debug.LogError("Open: Case - " + this.CurrentCase.CurrentPageID);				
				iPage p = null;
				// current page ID may not work with older serialization...
                if (!this.CurrentCase.tryGetPageByUID(this.CurrentCase.CurrentPageID, out p)) {
					p = this.CurrentCase.iPages[0];
				}
				p.Section.locked = false;
				p.locked = false;
				// This goes straight to the _gotoPage coroutine, so the GuideLockOpen check and
				// the glossary closing in gotoPage are not applied on open.
				if (this.caseview.CurrentPage != p)
                    CoroutineManager.@get().startCoroutine(this._gotoPage, p);
			}
			
			// show guide
			if (this.CurrentCase.GuideOpen == true) {
	            this.guideController.open();
	            this.CurrentCase.GuideOpen = true;
	        }
			// show proper button
			caseview.GuideButtonEnabled = this.CurrentCase.GuideButtonEnabled;
        }

		/// <summary>
		/// Passes a page's serialization request on to OnRequestSerialization with this controller
		/// as sender. _gotoPage attaches it to each page that is visited.
		/// </summary>
		void Page_OnRequestSerialize() {
			if (OnRequestSerialization != null)
                OnRequestSerialization(this);
		}
		
		public delegate void CaseStudyControllerEvent(CaseStudyController sender);
		public event CaseStudyControllerEvent OnRequestSerialization;
        /// <summary>
        /// Navigating to null clears the view's current page through _gotoPage. If the guide lock
        /// check in gotoPage stops the navigation, the page is left as it is.
        /// </summary>
        public override void close()
        {
            // hide book
            caseview.TopWindow.Show = false;
            this.gotoPage(null);
        }
		
		/// <summary>
		/// The view's toggle state says what the user wants: true opens the guide, false closes it.
		/// A full-screen guide hides the content area and the progress bar, and closing restores
		/// both. A locked, unfinished guide returns early, before any state changes.
		/// </summary>
		void requestGuide(CaseStudyView sender) {	
			// handle no guide first (e.g. don't toggle toggle toggle)
			if (guideController == null) return;
			
			if (sender.ToggleGuideButton) {
				guideController.open();
				this.CaseStudy.GuideOpen = true;
				caseview.ToggleGuideButton = true;
                if (this.guideController.currentGuide.PreferredAspectRatio == SimpleGuideView.SupportedAspectRatio.FullScreen) {
                    this.caseview.ContentArea.Show = false;
                    this.caseview.ShowProgressBar = false;
                }
			} else {
                // prevent close of the guide if the case is set to GuideLockOpen and the guide isn't completed
                if (this.CurrentCase.GuideLockOpen && this.CurrentCase.GuideOpen && !this.guideController.currentGuide.Completed) {
                    UnityEngine.Debug.LogWarning("Cannot close guide. Case set to lockGuideOpen and guide isn't completed.");
                    return;
                }
                
				guideController.close();
				this.CurrentCase.GuideOpen = false;
				caseview.ToggleGuideButton = false;
				caseview.ContentArea.Show = true;
				caseview.ShowProgressBar = true;
			}
		}	
				
		/// <summary>
		/// Opening shows the last entry viewed or, if none is recorded, the first entry. The empty
		/// catch absorbs a glossary with no entries. The case is told about each open and close
		/// through its distribute calls.
		/// </summary>
		void requestGlossary(CaseStudyView sender) {			
			// handle no glossary first (e.g. don't toggle toggle toggle)
			if (glossaryController == null) return;
			
			if (sender.ToggleGlossaryButton) {
				glossaryController.open();	
				caseview.ToggleGlossaryButton = true;
				
				if (glossaryController.LastEntryReferenceID == string.Empty) { 				
					try { glossaryController.RequestEntry(glossaryController.glossary.iEntries[0].ReferenceID); } catch { }
				} else {
					glossaryController.RequestEntry(glossaryController.LastEntryReferenceID);
				}
                this.CurrentCase.distribute_onGlossaryOpen();
			} else {
				glossaryController.close();		
                this.CurrentCase.distribute_onGlossaryClose();
				caseview.ToggleGlossaryButton = false;
			}
		}
		/// <summary>
		/// Sets only the view's button state; the glossary itself is neither opened nor closed.
		/// </summary>
		public void SetGlossaryButtonToggle(bool val)
		{
			caseview.ToggleGlossaryButton = val;			
		}
		public void SetPeriodicTableButtonToggle(bool val)
		{
			caseview.TogglePeriodicTableButton = val;			
		}
		
		/// <summary>
		/// animator exists only after a block message has shown the alert, and the hide animation
		/// runs only while the alert window is showing.
		/// </summary>
		void popupAlert_Dismiss(cuiButton sender) {			
			if (this.popupAlertWindow.WindowShow) {
				animator.AnimateHide();
			}			
		}
		
		/// <summary>
		/// An unknown UID is ignored. A successful change also dismisses any popup alert that is
		/// showing.
		/// </summary>
		void requestChangePage(CaseStudyView sender, string pageUID) {
			iPage page = null;
			if (CurrentCase.tryGetPageByUID(pageUID, out page)) {
				gotoPage(page);
				// dismiss popupAlert if its showing
				if (this.popupAlertWindow.WindowShow) {
					animator.AnimateHide();
				}
			}
		}
		
		/// <summary>
		/// The lock check looks at CurrentCase for null, so a call after Dispose skips the lock.
		/// The glossary toggle is reset on every attempt that passes the lock, and the glossary
		/// closes only if it was open.
		/// </summary>
		void gotoPage(iPage page) {
            // prevent opening a page if the case is set to GuideLockOpen and the guide isn't completed
            if (this.CurrentCase != null && this.CurrentCase.GuideLockOpen && this.CurrentCase.GuideOpen && !this.guideController.currentGuide.Completed) {
                UnityEngine.Debug.LogWarning("Cannot open case page. Case set to lockGuideOpen and guide isn't completed.");
                return;
            }
            
			// turn off Glossary button if its open
			caseview.ToggleGlossaryButton = false;
			if (glossaryController != null && glossaryController.isOpen()) {
				glossaryController.close();
				this.CurrentCase.distribute_onGlossaryClose();
			}
			// goto page
			CoroutineManager.@get().startCoroutine(_gotoPage, page);			
		}
		
		/// <summary>
		/// Sets the view's page at once. The handler is removed before it is added, so revisiting a
		/// page doesn't subscribe it twice. The coroutine then yields one frame at a time until the
		/// page has loaded, and only then records CurrentPageID, so an unloaded page is never saved
		/// as current.
		/// </summary>
		IEnumerator _gotoPage(CoroutineAgentInterface sender, object param = null) {
			iPage page = (iPage) param;
			caseview.CurrentPage = page;
			if (page != null) {
				Debug.Log("start gotoPage - " + page.UID);
				page.OnRequestSerialize -= Page_OnRequestSerialize;
				page.OnRequestSerialize += Page_OnRequestSerialize;
				while (!page.IsLoaded)
					yield return null;
				Debug.LogWarning("CAseController.gotoPage: " + page.Name);
				this.CurrentCase.CurrentPageID = page.UID;
				Debug.Log("CurrentPageID: "+this.CurrentCase.CurrentPageID);
			} else {
				Debug.Log("page is null");
			}
			
			// close guide when you open the case, but only if the guide is already opened
            if (this.CurrentCase.GuideOpen && GuideController.guideView.TopWindow.Show) {
				guideController.close();
				this.CurrentCase.GuideOpen = false;
                caseview.ToggleGuideButton = false;
			}								
		}				
		
		#region BLock Page Messages
		
		/// <summary>
		/// Dispatches on the message's runtime type, and any type not listed is ignored. Both page
		/// block conditions and the guide's OnGuideBlockMessage feed this method. GuideStartMessage
		/// enables the guide button on both the case model and the view, so the setting survives
		/// serialization.
		/// </summary>
		public void page_blockCondition(BlockCondition b, BlockConditionMessage m) {
			if (m is CasePageCompletedMessage) {
				handleBlockMessage_CasePageCompletedMessage(b, (CasePageCompletedMessage) m);
			} else if (m is GuideStartMessage) {	
				caseview.HighlightGuideButton();
				CurrentCase.GuideButtonEnabled = caseview.GuideButtonEnabled = true;					
			} else if (m is GuideEndMessage) {				
				handleBlockMessage_GuideEndMessage(b,  (GuideEndMessage) m);
			} else if (m is ProgressBarMessage) {
				handleBlockMessage_ProgressBarMessage(b, (ProgressBarMessage) m);
			} else if (m is PageOrderMessage) {
				handleBlockMessage_PageOrderMessage(b, (PageOrderMessage) m);
			}
		}
		
		void handleBlockMessage_CasePageCompletedMessage(BlockCondition b, CasePageCompletedMessage m) {
			CasePageCompletedMessage message = m as CasePageCompletedMessage;								
			string nextPageID = message.NextPageID;			
			if (!nextPageID.StartsWith("page://") && 
				!nextPageID.StartsWith(CaseURL_Prefix)) 
				nextPageID = CaseURL_Prefix + nextPageID;
			
            iPage mpage = null;
            this.CurrentCase.tryGetPageRefByPageValue(b.Page, out mpage);            
			
			iPage next = this.ResolveCaseURL(nextPageID, mpage);
			
			// The completing page is marked done whether or not a next page was found.
			b.Page.isCompleted = true;
			
			if (next != null) {
				// show next page
				if (message.Unlock) {					
                	next.locked = false;
					caseview.HighlightAndUnlockPage(next.UID);
				} else {
					next.locked = true;
					caseview.LockPage(next.UID);
				}				
			} else {
				Debug.Log("CaseStudyController.page_blockCondition: page is null");
			}
			
			// handle popup alerts.
			// when pop alert is requested
			// show it
			if (message.ShowPopupAlert) {
				// Exceptions thrown while building the alert are logged and skipped, so a broken
				// alert layout never stops the unlock and serialization steps that follow.
				try {					
					this.popupAlertWindow.getWindowByType<cuiLabel>().Text.RawValue = message.PopupAlertMessage;				
					((cuiWindow) this.popupAlertWindow.getWindowByType<cuiLabel>()).Show = true; // its hidden by default
				
					// set anchoring target video_simulation progressbar for this page!
					((cuiStyler_Sourced) this.popupAlertWindow.getStylerByType<cuiStylerAnchorTo>()).Source = caseview.ProgressBar.getEntry(next.UID);
				
					// show
					this.popupAlertWindow.Show = true;
					this.dismissButton.Show = true;
					
					// animate
					this.popupAlertWindow.ScreenRelativeSize_Height = message.PopupAlert_ScreenRelativeSize_Height;
					// A new animator is created each time, and popupAlert_Dismiss and
					// requestChangePage hide the alert through whichever animator was created
					// last.
					this.animator = new ExpandRight_LeftWindowAnimator();
					this.animator.Speed = 1f; // world speed = 1
					this.animator.Target = this.popupAlertWindow; 
					this.animator.AnimateShow();
				} catch (System.Exception ex) {
					UnityEngine.Debug.LogException(ex);
				}
			}
			
            // The sync tutorial is shown at most once per case, because HasShownSyncTutorial is
            // set right after showing it. PageRef wrappers are unwrapped to the concrete page
            // differently by case version: Case_v2 holds the page directly, while Case_v3 holds it
            // inside a PageFileInfo.
            if (this.CurrentCase.ShowSyncTutorial && 
                !this.CurrentCase.HasShownSyncTutorial) {
                    // some resolved pages do not have a valid LinkingStartWindow, so the underlying page is used.
                    if (b.Page is CyleTia.Page) {
                        this.popup_SyncTutorial.Unit = (CyleTia.Page)b.Page;
                    } else if (b.Page is PageRef) {
                        var caseV2 = this.CurrentCase as Case_v2;
                        var caseV3 = this.CurrentCase as Case_v3;
                        if (caseV2 != null) {
                            this.popup_SyncTutorial.Unit = (CyleTia.Page)((PageRef)b.Page).Page;
                        } else if (caseV3 != null) {
                            this.popup_SyncTutorial.Unit = (CyleTia.Page)((PageFileInfo)((PageRef)b.Page).Page).Page;
                        }
                    }
                    // Parents the popup to the page window's parent, so it appears in the same
                    // window tree as the page.
                    this.popup_SyncTutorial.TopWindow.Parent = b.Page.TopWindow.Parent;
                    
                    this.popup_SyncTutorial.start();
                    this.popup_SyncTutorial.Show();
                    this.CurrentCase.HasShownSyncTutorial = true;
                }
			
			// Asks for serialization so that the new completed and locked flags and the tutorial
			// flag can be saved.
			if (this.OnRequestSerialization != null)
                this.OnRequestSerialization(this);
		}
		
		/// <summary>
		/// Completes one page and unlocks another, each found by UID. A UID that doesn't resolve is
		/// skipped. The popup alert is shown only when the unlock page resolves, and this path
		/// leaves the alert's height and dismiss button as they were.
		/// </summary>
		void handleBlockMessage_GuideEndMessage(BlockCondition b, GuideEndMessage endMessage) {
			// not sure if page value is updated for serialization. BlockCondition objects aren't stored as refernce.. So it would appear as false when serializing.
			if (endMessage.SetCasePageComplete) {
				iPage cPage;
				if (CurrentCase.tryGetPageByUID(endMessage.CompleteCasePageUID, out cPage))
					cPage.isCompleted = true;
				iPage uPage;
				if (CurrentCase.tryGetPageByUID(endMessage.UnlockCasePageUID, out uPage)) {
					uPage.locked = false;
					caseview.HighlightAndUnlockPage(uPage.UID);
					// handle popup alert
					if (endMessage.ShowPopupAlert) {
						try {					
							this.popupAlertWindow.getWindowByType<cuiLabel>().Text.RawValue = endMessage.PopupAlertMessage;				
							((cuiWindow) this.popupAlertWindow.getWindowByType<cuiLabel>()).Show = true; // its hidden by default
						
							// set anchoring target video_simulation progressbar for this page!
							((cuiStyler_Sourced) this.popupAlertWindow.getStylerByType<cuiStylerAnchorTo>()).Source = caseview.ProgressBar.getEntry(uPage.UID);
												
							// show
							this.popupAlertWindow.Show = true;
		
							// animate
							this.animator = new ExpandRight_LeftWindowAnimator();
							this.animator.Speed = 1f; // world speed = 1
							this.animator.Target = this.popupAlertWindow; 
							this.animator.AnimateShow();
						} catch (System.Exception ex) {
							UnityEngine.Debug.LogException(ex);
						}
					}				
				}
			}
		}
		
		/// <summary>
		/// Passing null to the resolver makes ResolveCaseURL use the view's current page for "next"
		/// and "prev". The message both sets the page's progress-bar visibility and its button
		/// highlight.
		/// </summary>
		void handleBlockMessage_ProgressBarMessage(BlockCondition b, ProgressBarMessage m) {
			iPage cPage = m.PagePath.resolve(ResolveCaseURL_FromPage(null)) as iPage;
			if (cPage != null) {
				cPage.ShowInProgressBar = m.ShowInProgressBar;			
				caseview.HighlightButton(cPage.UID, m.Highlight);
			} else {
				UnityEngine.Debug.LogError("handleBlockMessage_ProgressBarMessage failed to find pagePath=" + m.PagePath.str);
			}
		}		
		
		/// <summary>
		/// Case types that can't reorder their page references leave the model unchanged, but the
		/// view's page buttons are reordered in every case.
		/// </summary>
		void handleBlockMessage_PageOrderMessage(BlockCondition b, PageOrderMessage m) {
			iPage cPage = m.PagePath.resolve(ResolveCaseURL_FromPage(null)) as iPage;
			if (cPage != null) {
				// modify cases that support it to move page references
				CurrentCase.tryReorderPageInSection(cPage.UID, m.MoveToIndex);
				// in all cases modify page buttons
				caseview.ChangePageOrder(cPage.UID, m.MoveToIndex);			
			} else {
				UnityEngine.Debug.LogError("handleBlockMessage_PageOrderMessage failed to find pagePath=" + m.PagePath.str);
			}
		}		
		
		/// <summary>
		/// In a tracked case the progress-bar button belongs to the current track's PageRef, so its
		/// UID and its own ShowInProgressBar flag are used. Otherwise the page's UID and flag are
		/// used.
		/// </summary>
		protected void page_ShowInProgressBar(iPage p, bool showInProgressBar) {
			PageRef pref;
            if (p is CyleTia.Page && this.CurrentCase is TrackedModuleModel) {
                if (((TrackedModuleModel)this.CurrentCase).CurrentTrack.tryGetPageRefByPageValue(p, out pref)) {
                    caseview.ShowButton(pref.UID, pref.ShowInProgressBar);
                    return;
                }
            }
			caseview.ShowButton(p.UID, p.ShowInProgressBar);
		}		
		
		/// <summary>
		/// Every anchor phrase, button action message and sim action goes through handleMessage;
		/// anything that isn't a case URL simply resolves to nothing.
		/// </summary>
		void listenForAnchor(cuiTextControl sender, int index, string phrase) {
			this.handleMessage(phrase);
		}
		
		void listenForMessage(cuiButton sender, string message) {
			this.handleMessage(message);
		}
		
		void listenForMessage(string message) {
			this.handleMessage(message);
		}
		
        /// <summary>
        /// Adapts ResolveCaseURL to the path resolver delegate, fixing the page used for relative
        /// "next" and "prev" lookups.
        /// </summary>
        protected ObjectPathResolverDel ResolveCaseURL_FromPage(iPage currentPage) {
            return (url) => { 
                return this.ResolveCaseURL(url, currentPage);
            };
        }

		public iPage ResolveCaseURL(string url, iPage currentPage = null) {
            // use the current page for resolving "next" & "previous" page, so use the CurrentPage if no current page was specified.
            if (currentPage == null) currentPage = caseview.CurrentPage;
			iPage p = null;
            
			if (url.StartsWith(CaseURL_Prefix, System.StringComparison.InvariantCultureIgnoreCase)) {
                string cUrl = url.Substring(CaseURL_Prefix.Length);
				if (cUrl.Equals("next", System.StringComparison.InvariantCultureIgnoreCase)) {
                    this.CurrentCase.tryGetNextPage(currentPage, out p);
                } else if (cUrl.Equals("prev", System.StringComparison.InvariantCultureIgnoreCase) || cUrl.Equals("previous", System.StringComparison.InvariantCultureIgnoreCase)) {
                    this.CurrentCase.tryGetPrevPage(currentPage, out p);
                } else if (CurrentCase.tryGetPageByUID(cUrl, out p)) {
				} else if (CurrentCase.tryGetPageByReferenceID(cUrl, out p)) {
					Debug.Log("CaseStudyController.handleMessage  by ReferenceID" + cUrl);
				}				
			} else if (url.StartsWith("page://", System.StringComparison.InvariantCultureIgnoreCase)) {
                string cUrl = url.Substring("page://".Length);
				if (CurrentCase.tryGetPageByUID(cUrl, out p)) {
				} else if (CurrentCase.tryGetPageByReferenceID(cUrl, out p)) {
					Debug.Log("CaseStudyController.handleMessage by ReferenceID" + cUrl );
				}
            }
			return p;
		}
        
		/// <summary>
		/// Only a URL that resolves leads to action: the case is opened, then the page is navigated
		/// to through gotoPage, where the guide lock applies.
		/// </summary>
		private void handleMessage(string message) {
            iPage p = this.ResolveCaseURL(message);
            if (p != null) {
                this.open();
                if (p != null) gotoPage(p);
            }
		}
		
		#endregion
		
		/// <summary>
		/// Built in the constructor and shown at most once per case, from the page-completed
		/// handler.
		/// </summary>
		Widgets.PopUpWidget_v2 popup_SyncTutorial;
    }
}
