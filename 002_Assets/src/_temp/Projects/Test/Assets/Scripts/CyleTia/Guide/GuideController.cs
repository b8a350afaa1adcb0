/*
 * Drives a paged guide on screen. The constructor hooks each page's show-next block condition;
 * load builds a GuideView (with a legend when the guide has one), wires its buttons and the global
 * anchor events, then hides it. Navigation requests from buttons, text links, sim clicks or
 * callers all end in the gotoPage coroutine. That coroutine swaps the shown page, waits for it to
 * load, stores its UID on the guide and sets the prev and next buttons. Lock state lives on the
 * pages and sections, and the view is a static field shared by every instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Castle;
using Castle.Units;
using Castle.Utilities;
using static Castle.Defines;

using Debug = UnityEngine.Debug;

namespace CyleTia
{
		namespace Guide
		{
				/**
				 * A Guide is series of Pages that are shown in order. 
				 */
				public class GuideController : ModuleController
				{
						public delegate void GuideControllerEvent (GuideController sender);

						public const string PageURL_Prefix = "guide://";
						/// <summary>
						/// Every constructed controller registers here, and Dispose removes it
						/// again.
						/// </summary>
						public static List<GuideController> inst = new List<GuideController> ();
						/// <summary>
						/// One static view shared across instances: each load replaces it, and
						/// Dispose on any instance disposes and clears whatever it holds.
						/// </summary>
						public static GuideView guideView = null;
						public int StartPage = 0;
						public event GuideControllerEvent OnPageChange;
						public event GuideControllerEvent OnPageUnlock;
						public event GuideControllerEvent HandleRequestClose;
						public event GuideControllerEvent HandleRequestGlossary;
						/// <summary>
						/// Raised from page_blockCondition only for case-completed and guide-end
						/// messages.
						/// </summary>
						public delegate void GuideComplete (BlockCondition block, BlockConditionMessage message);
						public event GuideComplete OnGuideBlockMessage;

						iGuide CurrentGuide;
						public iGuide currentGuide { get { return CurrentGuide; } }
		

						public GuideController (iGuide guide, cuiWindowManagerMulti_Unity3DOrtho mgr)
								: base (mgr)
						{
								CurrentGuide = guide;
				
								IList<iPage> pages;
				
				
				
								// Uses the guide's iPages when it has any, otherwise falls back to
								// iPagesAll, so a guide with an empty iPages still gets its block
								// conditions hooked.
								if (guide.iPages != null && guide.iPages.Count > 0) {
										pages = guide.iPages;
								} else {
										pages = guide.iPagesAll;
								}
				

								for (int i=0; i<pages.Count; i++) {
										// Each page reports through page_blockCondition when its
										// block condition allows moving on.
										pages [i].BlockCondition_ShowNext += page_blockCondition;
								}
				
				
								inst.Add (this);
						}

						public override void load ()
						{
								Debug.Log ("Loaded: " + CurrentGuide.ToString ());

				

								if (CurrentGuide.legend != null) {
										// The view type is chosen by whether the guide defines a
										// legend; the aspect ratio comes from the guide in both
										// cases.
										guideView = new GuideWithLegendView (CurrentGuide.PreferredAspectRatio);
										(guideView as GuideWithLegendView).legend = CurrentGuide.legend;
								} else {
										guideView = new SimpleGuideView (CurrentGuide.PreferredAspectRatio);
								}
                
								// Inserting at index 0 places the guide window first among the top
								// window's children.
								mgr.getTopWindow ().insertSubWindowAt (guideView.TopWindow, 0);

								guideView.CurrentGuide = CurrentGuide;
                
								guideView.onPageChangeClick += requestChangePage;
								guideView.onNextButtonClick += requestNextPage;
								guideView.onPrevButtonClick += requestPrevPage;
								guideView.onGlossaryClick += requestGlossary;
								guideView.onGuideClick += requestClose;

								// These are static events, so every anchor click anywhere in the
								// UI reaches this controller; Dispose must remove them or a
								// disposed controller keeps receiving clicks.
								cuiTextControl.onAllAnchorPick += listenForAnchor_TextControl;
								cuiButton.onButtonAction += listenForAnchor_Button;
								
								SimClickable.OnSimActionEvent += listenForAnchor;

								// Ends hidden: close hides the window, starts gotoPage with null
								// to clear the current page, and fires the guide's OnClose.
								close ();
						}

						/// <summary>
						/// Builds a one-line status string for the shown page, e.g.
						/// "Intro:Welcome". It adds the referenced page name for a PageRef and a
						/// track prefix for tracked guides, and returns empty when nothing is
						/// shown.
						/// </summary>
						public string OnGUI ()
						{
								string info = string.Empty;

								if (guideView != null && guideView.CurrentPage != null) {
										if (guideView.CurrentPage is PageRef) {
												info = "Ref: " + guideView.CurrentPage.Section.Name + ":" + guideView.CurrentPage.Name + " Page: " + (guideView.CurrentPage as PageRef).Page.Name;
										} else {
												info = guideView.CurrentPage.Section.Name + ":" + guideView.CurrentPage.Name;
										}

										if (this.currentGuide is TrackedModuleModel) {
												info = " Track: " + (this.currentGuide as TrackedModuleModel).CurrentTrackName + " \t" + info;
										}
								}

								return info;
						}

						/// <summary>
						/// Undoes load and the constructor: unsubscribes the static anchor events,
						/// detaches and disposes the shared view, disposes the guide and removes
						/// this instance from inst.
						/// </summary>
						public override void Dispose ()
						{
								cuiTextControl.onAllAnchorPick -= listenForAnchor_TextControl;
								cuiButton.onButtonAction -= listenForAnchor_Button;
								SimClickable.OnSimActionEvent -= listenForAnchor;

								if (guideView != null) {
										// Clearing Parent detaches the window from the window
										// manager's tree before the view is disposed.
										if (guideView.TopWindow != null)
												guideView.TopWindow.Parent = null;
					
										guideView.Dispose ();
										guideView = null;
								}
				
								if (CurrentGuide != null) {
										CurrentGuide.Dispose ();
										CurrentGuide = null;
								}
				
								inst.Remove (this);
						}

						/// <summary>
						/// Shows the window, fires OnOpen, and starts gotoPage on the page stored
						/// as CurrentPageID, falling back to the first page when that UID isn't
						/// found. The starting page and its section, plus the section's direct
						/// super-section, are unlocked first so their buttons can be used. Nothing
						/// is navigated when iPages is empty.
						/// </summary>
						public override void open ()
						{
								// Show the Guide window
								guideView.TopWindow.Show = true;
								guideView.OpenProgressBar = true;

								// notify everybody we are opening the page
								currentGuide.OnOpen.fire (currentGuide);

								// Jump to open page
								if (CurrentGuide.iPages.Count > 0) {
										iPage p;
				
										if (!CurrentGuide.tryGetPageByUID (CurrentGuide.CurrentPageID, out p)) {
												Debug.Log ("Coudn't find Guide.Page UID (" + CurrentGuide.CurrentPageID + ") to load on start. Loading first page.");
												p = CurrentGuide.iPages [0];
										}

										// unlock the starting page and its section
										p.Section.locked = false;
										p.locked = false;
										guideView.UnlockButtonByID (p.Section.UID);
				
										// Only one level up is unlocked here, unlike
										// UnlockNextSection, which walks every super-section.
										if (p.Section.Subsection) {
												iSection superSection;
												if (CurrentGuide.tryGetSuperSection (p.Section, out superSection)) {
														Debug.LogError ("superSection.locked= false");
							
														superSection.locked = false;
														guideView.UnlockButtonByID (superSection.UID);
														guideView.OpenProgressBar = false;
												} else {
														Debug.Log ("did not find supersection for section " + p.Section.UID);
												}
						
										} else {
												Debug.Log (p.Section.UID + " section is not a subsection");
										}

										CoroutineManager.get ().startCoroutine (gotoPage, p);
								}


						}

						public override void close ()
						{
								// Close the Guide window
								guideView.TopWindow.Show = false;
								guideView.OpenProgressBar = false;
				
								Debug.Log ("Close Guide");

								CoroutineManager.get ().startCoroutine (gotoPage, null);


				

								currentGuide.OnClose.fire (currentGuide);
						}

						/// <summary>
						/// False before any view exists; otherwise mirrors the window's Show flag.
						/// </summary>
						public bool isOpen {
								get { 
										if (guideView != null)
												return guideView.TopWindow.Show;
										else
												return false;
								}
						}

						/// <summary>
						/// Handles a page-button click in the view: unknown UIDs log an error and
						/// locked pages are ignored, so locked content is never reached from here.
						/// </summary>
						void requestChangePage (GuideView sender, string pageUID)
						{
								iPage p;
				
								if (CurrentGuide.tryGetPageByUID (pageUID, out p)) {
										if (!p.locked) {
												CoroutineManager.get ().startCoroutine (gotoPage, p);
										} else {
												Debug.Log ("requestChangePage: is locked: " + pageUID);
										}
								} else {
										Debug.LogError ("requestChangePage: failed to find" + pageUID);
								}
						}
	
						/// <summary>
						/// Unlocks every page in iPages, enables the next, prev and return-to-case
						/// buttons, and unlocks each section with its super-sections through
						/// UnlockNextSection.
						/// </summary>
						public void unlockAll ()
						{
								for (int i=0; i<currentGuide.iPages.Count; i++) {
										iPage page = currentGuide.iPages [i];
										page.locked = false;
					
				
										guideView.DisableNextButton = false;
										guideView.DisablePrevButton = false;
										guideView.DisableReturnToCaseButton = false;
								}
				
								for (int i=0; i<currentGuide.iSections.Count; i++) {
										UnlockNextSection (currentGuide.iSections [i]);
								}
						}
						
						/// <summary>
						/// Goes to the given page without any lock check.
						/// </summary>
						public void requestPage (iPage page)
						{
								CoroutineManager.get ().startCoroutine (gotoPage, page);
						}

						/// <summary>
						/// Steps back within the current section. From a section's first page it
						/// walks backward through sections, skipping hidden or empty ones, to the
						/// last page of the first usable one. If no earlier section remains,
						/// nothing happens, and unlike requestNextPage it unlocks nothing.
						/// </summary>
						public void requestPrevPage (GuideView sender)
						{
								iSection section = guideView.CurrentPage.Section;
				
								int idx = section.iPages.IndexOf(guideView.CurrentPage);
								if(idx > 0)
								{
										CoroutineManager.get().startCoroutine(gotoPage, section.iPages[idx-1]);
								}
								else
								{
										iSection next_section;
										// E.g. from page 0 of section C, with B hidden and A
										// holding 3 pages, the loop skips B and opens A's third
										// page (index 2).
										while(CurrentGuide.tryGetPrevSection(section, out next_section))
										{
												if(next_section.AccessLevel == AccessLevelRight.HIDDEN)
														section = next_section;
												else if(next_section.iPages.Count == 0)
														section = next_section;						
												else
												{
														CoroutineManager.get().startCoroutine(gotoPage, next_section.iPages[next_section.iPages.Count-1]);
														break;
												}
										}
								}
						}

						/// <summary>
						/// Only forwards to HandleRequestClose; the listener decides whether the
						/// guide actually closes.
						/// </summary>
						void requestClose (GuideView sender)
						{
								if (HandleRequestClose != null)
										HandleRequestClose (this);
						}
		
						void requestGlossary (GuideView sender)
						{
								if (HandleRequestGlossary != null)
										HandleRequestGlossary (this);
						}

						/// <summary>
						/// Mirror of requestPrevPage: the next page in the section, or the first
						/// page of the next visible non-empty section, is unlocked with its section
						/// chain before gotoPage runs. Moving forward is therefore what unlocks
						/// content.
						/// </summary>
						public void requestNextPage (GuideView sender)
						{
								iSection section = guideView.CurrentPage.Section;
				
								int idx = section.iPages.IndexOf (guideView.CurrentPage);
								if (idx < section.iPages.Count - 1) {
										UnlockNextPage (section.iPages [idx + 1]);
										CoroutineManager.get ().startCoroutine (gotoPage, section.iPages [idx + 1]);
								} else {
										iSection next_section;
										while (CurrentGuide.tryGetNextSection (section, out next_section)) {
												if (next_section.AccessLevel == AccessLevelRight.HIDDEN)
														section = next_section;
												else if (next_section.iPages.Count == 0)
														section = next_section;									
												else {
														UnlockNextPage (next_section.iPages [0]);
							
														CoroutineManager.get ().startCoroutine (gotoPage, next_section.iPages [0]);
							
														break;
												}
										}
								}
				
		
						}
		
						/// <summary>
						/// Unlocks a page and its view button, then its whole section chain.
						/// </summary>
						protected void UnlockNextPage (iPage page)
						{

								page.locked = false;
								guideView.UnlockButtonByID (page.UID);
								
								iSection section = page.Section;
								
								UnlockNextSection (section);
						}
		
						/// <summary>
						/// Unlocks a section and its button, then recurses into the super-section
						/// while the section is a subsection, so a page deep in nested sections
						/// opens every ancestor.
						/// </summary>
						protected void UnlockNextSection (iSection section)
						{

								section.locked = false;
								guideView.UnlockButtonByID (section.UID);
								
								if (section.Subsection) {
										iSection super;
										if (CurrentGuide.tryGetSuperSection (section, out super)) {
												UnlockNextSection (super);
										}
								}
						}
		

						/// <summary>
						/// Advances by the block page's position in the flat, guide-level iPages
						/// list rather than within its section. An index of -1 from IndexOf moves
						/// to the first page, and the last page leads nowhere.
						/// </summary>
						void requestNextPage (BlockCondition block, BlockConditionMessage message)
						{
								int idx = CurrentGuide.iPages.IndexOf (block.Page as Page);

								if (idx < CurrentGuide.iPages.Count - 1) {
										UnlockNextPage (CurrentGuide.iPages [idx + 1]);
										CoroutineManager.get ().startCoroutine (gotoPage, CurrentGuide.iPages [idx + 1]);
								}
						}

						/// <summary>
						/// The coroutine behind every navigation; param is the target page or null.
						/// Nothing is redone when the target is already shown. Otherwise it waits
						/// one frame at a time until the page reports IsLoaded, then saves the UID,
						/// fires OnPageChange and sets the buttons.
						/// </summary>
						IEnumerator gotoPage (CoroutineAgentInterface sender, object param = null)
						{
								iPage page = (iPage)param;
								
								if (guideView.CurrentPage != page) {
										guideView.CurrentPage = page;
						
										if (page != null) {
												while (!guideView.CurrentPage.IsLoaded) {
														yield return null;
												}

						
						
												// store the UID on the Guide. In the future if we support more than one Guide this will need to be changed
												CurrentGuide.CurrentPageID = page.UID;
						
						
												if (OnPageChange != null)
														OnPageChange (this);
						
												// Prev is disabled only on the guide's first page;
												// next starts disabled only on its last page.
												guideView.DisablePrevButton = CurrentGuide.iPages [0] == page;
						
												bool disableNextButton = CurrentGuide.iPages [CurrentGuide.iPages.Count - 1] == page;

												// An uncompleted page keeps next disabled while any
												// of its block conditions is still blocked;
												// page_blockCondition re-enables it later.
												if (!guideView.CurrentPage.isCompleted) {
														for (int x = 0; x < guideView.CurrentPage.Block.Count; x++) {

																if (page.Block != null && page.Block [x] != null) {
																		if (page.Block [x].isBlocked) {
																				disableNextButton = true;
																		}
																} else {
																		Debug.LogError (page.Name + " does not have a block condition. Please add one.");
																}
														}
												}


						
												guideView.DisableNextButton = disableNextButton;
										}
								}

								// Make sure the Legend is hidden
								if (guideView != null && guideView is GuideWithLegendView)
										(guideView as GuideWithLegendView).ShowLegend = false;
						}
		
						/// <summary>
						/// Handles a page's show-next signal. It re-enables next if that page is
						/// showing and is not the guide's last, handles the two completion
						/// messages, then marks the page completed. OnPageUnlock fires only the
						/// first time a page is completed.
						/// </summary>
						void page_blockCondition (BlockCondition block, BlockConditionMessage message)
						{
								// if the page is the current page and it is not the last page enable the next button)
								if (block.Page.isSamePage (guideView.CurrentPage)
					&& !block.Page.isSamePage (guideView.CurrentGuide.iPages [guideView.CurrentGuide.iPages.Count - 1])) {
										guideView.DisableNextButton = false;
								}

								//Check for completed case condition
								if (message.GetType () == (typeof(CasePageCompletedMessage))) {
										
										Debug.Log ("Guide completed");
										
										CurrentGuide.Completed = true;
						
										// Completed was just set to true, so this always enables
										// the return-to-case button.
										guideView.DisableReturnToCaseButton = !CurrentGuide.Completed;
										
										guideView.HighlightGuideButton ();

										if (OnGuideBlockMessage != null)
												OnGuideBlockMessage (block, message);
								}

								if (message.GetType () == (typeof(GuideEndMessage))) {
										
										Debug.Log ("Guide completed");
										
										CurrentGuide.Completed = true;
						
										guideView.DisableReturnToCaseButton = !CurrentGuide.Completed;
										
										guideView.HighlightGuideButton ();

										if (OnGuideBlockMessage != null)
												OnGuideBlockMessage (block, message);
								}

								//mark the page completed if it is not already
								if (!block.Page.isCompleted) {
										block.Page.isCompleted = true;

										if (OnPageUnlock != null)
												OnPageUnlock (this);
								}
						}

						/// <summary>
						/// Both static anchor sources funnel into listenForAnchor with only the
						/// phrase.
						/// </summary>
						void listenForAnchor_Button (cuiButton sender, string phrase)
						{

								listenForAnchor (phrase);
						}

						void listenForAnchor_TextControl (cuiTextControl sender, int index, string phrase)
						{

								listenForAnchor (phrase);
						}

						void listenForAnchor (string phrase)
						{
				if (phrase.Contains (PageURL_Prefix)) {
										string uid = phrase.Substring (PageURL_Prefix.Length);
										Debug.Log ("listenForAnchor page:" + uid);
										if (uid.Equals ("next", System.StringComparison.OrdinalIgnoreCase)) {
												Debug.Log ("listenForAnchor request next page");
												requestNextPage (guideView);
										} else if (uid.Equals ("prev", System.StringComparison.OrdinalIgnoreCase) || uid.Equals ("previous", System.StringComparison.OrdinalIgnoreCase)) {
												Debug.Log ("GuideController.listenForAnchor prev page");
												requestPrevPage (guideView);
										} else if (uid.Equals ("close", System.StringComparison.OrdinalIgnoreCase)) {
												Debug.Log ("GuideController.listenForAnchor close");
												this.requestClose (guideView);
										} else {
												iPage target;
						
												if (CurrentGuide.tryGetPageByUID (uid, out target)) {
														Debug.Log ("GuideController.listenForAnchor gotoPage by UID" + uid);
								
														this.open ();
								
														CoroutineManager.get ().startCoroutine (gotoPage, target);
												} else if (CurrentGuide.tryGetPageByReferenceID (uid, out target)) {
														Debug.Log ("GuideController.listenForAnchor gotoPage by ReferenceID" + uid);
								
														this.open ();
								
														CoroutineManager.get ().startCoroutine (gotoPage, target);
												} else {
														Debug.Log ("GuideController.listenForAnchor no page found for: " + uid);
												}
										}
								}
						}
				}

		}
}
