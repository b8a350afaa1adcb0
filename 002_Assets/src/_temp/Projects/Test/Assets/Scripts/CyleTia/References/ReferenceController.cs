/*
 * Abstract base for reference panels such as a glossary. A subclass supplies referenceView; load
 * wires its close request, inserts its window, fills its entry buttons from the reference, then
 * hides it. Link clicks carrying anchorTagPrefix are turned into entry IDs and handed to the
 * requestOpen delegate, so opening is left to whoever set that delegate.
 */
using System;

using Castle;
using Castle.Units;
using Castle.ActionStep;
using Castle.Utilities;
using Castle.Layouts;
using static Castle.Defines;

namespace CyleTia
{
		namespace References
		{
				/// <summary>
				/// Glossary Manager accepts a Glossary Model and dispalys it. 
				/// </summary>
				public abstract class ReferenceController : ModuleController
				{
						public delegate void ReferenceControllerEntryEvent (string entry);
			
			public delegate void ReferenceControllerEvent ();
						
						public readonly iReference reference;
						protected IReferenceView referenceView;
						/// <summary>
						/// Marker text that identifies this controller's links inside anchor
						/// phrases.
						/// </summary>
						protected string anchorTagPrefix;

						/// <summary>
						/// Public delegate fields rather than events, so assigning one replaces any
						/// earlier handler.
						/// </summary>
						public ReferenceControllerEntryEvent requestOpen;
						public ReferenceControllerEvent requestClose;

						private bool _isOpen = false;

						public ReferenceController (iReference reference, cuiWindowManagerMulti_Unity3DOrtho mgr, string anchorTagPrefix)
								: base (mgr)
						{
								this.reference = reference;
								this.anchorTagPrefix = anchorTagPrefix;

								// Subscribed in the constructor rather than in load, so links are
								// heard before load runs; Dispose removes them.
								cuiTextControl.onAllAnchorPick += listenForAnchor_TextControl;
								cuiButton.onButtonAction += listenForAnchor_Button;
						}

						/// <summary>
						/// referenceView must already be set by the subclass, since every step here
						/// uses it.
						/// </summary>
						public override void load ()
						{
								referenceView.requestClose += RequestClose;

								//unity specific crap. adds the glossary to the GUI Window
								mgr.getTopWindow ().insertSubWindowAt (referenceView.TopWindow, 0);
			
								//populated the button list with a Glossary Model
								referenceView.LoadEntryButtons (reference);

								close ();
						}

						private void listenForAnchor_TextControl (cuiTextControl sender, int index, string phrase)
						{
				try{
					if (string.IsNullOrEmpty (phrase))
						return;
				
					if (phrase.Contains (anchorTagPrefix)) {
						// Replace strips every occurrence of the prefix, e.g. with prefix "ref:"
						// the phrase "ref:heart" becomes "heart".
						string uid = phrase.Replace (anchorTagPrefix, string.Empty);

			
						RequestEntry (uid);
					}
				} catch (Exception e) {
						UnityEngine.Debug.LogError("Except when openning glossary: " + e.Message + "\n" + e.StackTrace.ToString());
				}
						}
		
						private void listenForAnchor_Button (cuiButton sender, string phrase)
						{
				try {
					if (string.IsNullOrEmpty (phrase))
						return;
				
					UnityEngine.Debug.Log ("link clicked with message: " + phrase);
				
					if (phrase.Contains (anchorTagPrefix)) {
						string uid = phrase.Replace (anchorTagPrefix, string.Empty);

			
						RequestEntry (uid);
					}
				} catch (Exception e) {
						UnityEngine.Debug.LogError("Except when openning glossary: " + e.Message + "\n" + e.StackTrace.ToString());
				}
						}
		
						private void RequestClose (IReferenceView view)
						{
								if (requestClose != null)
										requestClose ();
						}

						/// <summary>
						/// Opens nothing itself; it only hands the ID to requestOpen.
						/// </summary>
						public void RequestEntry (string referenceID)
						{
								requestOpen (referenceID);
						}

						public string CurrentEntryReferenceID {
								get { return referenceView.CurrentEntryReferenceID; }
						}

						public void GoToEntry (string referenceID)
						{
								UnityEngine.Debug.Log ("go to entry: " + referenceID);
								UnityEngine.Debug.Log (referenceView);
								referenceView.DisplayEntry (referenceID);
						}

						public override void Dispose ()
						{
								cuiTextControl.onAllAnchorPick -= listenForAnchor_TextControl;
								cuiButton.onButtonAction -= listenForAnchor_Button;
						}

						public override void open ()
						{
								_isOpen = true;

								referenceView.TopWindow.Show = true;
						}

						/// <summary>
						/// Clears the view's current page before hiding, so the next open starts
						/// without a shown entry.
						/// </summary>
						public override void close ()
						{
								UnityEngine.Debug.LogWarning ("ReferenceController.close " + referenceView.LastEntryReferenceID);

								_isOpen = false;

								referenceView.CurrentPage = null;
								referenceView.TopWindow.Show = false;
						}
						
			/// <summary>
			/// Reflects open and close calls, tracked separately from the window's Show flag.
			/// </summary>
			public bool isOpen(){
			return _isOpen;	
			}
			
						public string LastEntryReferenceID {
								get { return referenceView.LastEntryReferenceID; }
						}
				}
		}
}
