using UnityEngine;
using Castle;

namespace CyleTia.References
{
    public class GlossaryController : CyleTia.ModuleController
    {
        public readonly Glossary glossary;

        public delegate void GlossaryControllerEntryEvent(string entry);
        public GlossaryControllerEntryEvent requestOpen;

        public delegate void GlossaryControllerEvent();
        public GlossaryControllerEvent requestClose;

        /// <summary>
        /// Static, so every controller shares it, and each load() replaces it.
        /// </summary>
        public static SimpleGlossaryView glossaryView;

        public GlossaryController(Glossary glossary, cuiWindowManagerMulti_Unity3DOrtho mgr)
            : base(mgr)
        {
            this.glossary = glossary;
			Castle.dtManager.loadSourceFromResource("Fonts/Glossary_DynamicFont.xml");
        }

        public override void load()
        {
            cuiTextControl.onAllAnchorPick += this.listenForAnchor_TextControl;
            cuiButton.onButtonAction += this.listenForAnchor_Button;
			
			// init view
            glossaryView = new SimpleGlossaryView();       
            glossaryView.requestClose += this.RequestClose;

            ((cuiWindowManager_Unity)this.mgr).getTopWindow().insertSubWindowAt(glossaryView.TopWindow, 0);
            // Builds the view's entry buttons from this controller's glossary.
            glossaryView.LoadEntryButtons(this.glossary);	
			
			SimClickable.OnSimActionEvent += listenForSimClickable;
        }

		/// <summary>
		/// Sim actions reuse the text-anchor path, with a null sender and an index of -1.
		/// </summary>
		void listenForSimClickable(string phrase) {
			listenForAnchor_TextControl(null, -1, phrase);
		}
		
        private void listenForAnchor_TextControl(cuiTextControl sender, int index, string phrase)
        {
            try
            {
                if (string.IsNullOrEmpty(phrase))
                    return;

                if (phrase.Contains("glossary://"))
                {
                    string referenceID = phrase.Replace("glossary://", string.Empty);
                    ((cuiWindowManager_Unity)this.mgr).OnNextFrameUpdate += delegate
                    {
                        this.RequestEntry(referenceID);                                                
						glossaryView.ClearSearch();
                    };
                }
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogError("Except when openning glossary: " + ex.Message + "\n" + ex.StackTrace.ToString());
            }
        }
		
		private void listenForAnchor_Button(cuiButton sender, string phrase) {
			try
            {
                if (string.IsNullOrEmpty(phrase))
                    return;

                if (phrase.Contains("glossary://"))
                {
                    string referenceID = phrase.Replace("glossary://", string.Empty);
                    ((cuiWindowManager_Unity)this.mgr).OnNextFrameUpdate += delegate
                    {
                        this.RequestEntry(referenceID);						
						glossaryView.ClearSearch();
                    };
                }
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogError("Except when openning glossary: " + ex.Message + "\n" + ex.StackTrace.ToString());
            }
		}

        private void RequestClose(IReferenceView view)
        {
            if (this.requestClose != null)
                this.requestClose();
        }

        /// <summary>
        /// Doesn't display anything itself; it raises requestOpen so the subscriber decides how to
        /// open the entry. GoToEntry shows an entry directly in the view.
        /// </summary>
        public void RequestEntry(string referenceID)
        {
            this.requestOpen(referenceID);
        }

        public string CurrentEntryReferenceID
        {
            get { return glossaryView.CurrentEntryReferenceID; }
        }

        public void GoToEntry(string referenceID)
        {
            glossaryView.DisplayEntry(referenceID);
        }

        /// <summary>
        /// Removes only the static subscriptions; the view's requestClose handler and the view
        /// window stay in place.
        /// </summary>
        public override void Dispose()
        {
            cuiTextControl.onAllAnchorPick -= this.listenForAnchor_TextControl;
            cuiButton.onButtonAction -= this.listenForAnchor_Button;
            SimClickable.OnSimActionEvent -= listenForSimClickable;
        }

        /// <summary>
        /// Shows the last entry viewed, or else the first entry; an empty or missing glossary shows
        /// no entry. The search is cleared on every open.
        /// </summary>
        public override void open()
        {
            _isOpen = true;
			if (glossaryView.LastEntryReferenceID != string.Empty) {
	            glossaryView.DisplayEntry(glossaryView.LastEntryReferenceID);
			} else {
				if (this.glossary != null && this.glossary.iEntries.Count > 0) 
					glossaryView.DisplayEntry(this.glossary.iEntries[0].ReferenceID);
			}
			glossaryView.ClearSearch();
            glossaryView.TopWindow.Show = true;
        }

        /// <summary>
        /// Clears the view's page before hiding it, while the view keeps its record of the last
        /// entry for the next open().
        /// </summary>
        public override void close()
        {
			Debug.LogWarning("GlossaryController.close " + glossaryView.LastEntryReferenceID);
            _isOpen = false;
            glossaryView.CurrentPage = null;
            glossaryView.TopWindow.Show = false;
        }

        public bool isOpen()
        {
            return _isOpen;
        }
        private bool _isOpen;
		
		public string LastEntryReferenceID {
			get { return glossaryView.LastEntryReferenceID; }
		}
    }
}
