/*
 * Shows a glossary as a scrollable list of term buttons next to the selected entry's content, with
 * a search box that filters the list. LoadEntryButtons must run first: it builds the button list
 * and the ReferenceID-to-page dictionary, and the search and DisplayEntry methods read both.
 * Search hides the terms that do not match and restacks the rest from the top. DisplayEntry
 * selects the matching term, makes its entry the current page (handlePageChange then copies the
 * page name into the header), and scrolls the list to the term if it is out of view. Both close
 * buttons only raise requestClose; the owner decides what closing does.
 */
namespace CyleTia.References
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Castle;
	using Castle.Generics;
	using Castle.Units;
	using UnityEngine;

	public class SimpleGlossaryView : PageView_Base, IDisposable, IReferenceView
	{
		#region --- Class Members ---

		private cuiLabel headerText;
		private cuiScrollingWindow entriesList;
		private cuiScrollingWindow entryContainer;
		private cuiTextControlDynamic	searchBox;
		private cuiButton clearSearchButton;
		private cuiButton closeGlossaryButton;
		private cuiButton closeGlossaryOutsideButton;
		private List<cuiButton> entryButtons;
		private cuiRadioButtonGroup termGroup;
		/// <summary>
		/// Keyed by ReferenceID. On a duplicate ID the first entry is kept and later ones are only
		/// logged.
		/// </summary>
		public Dictionary<string, iPage> entryDictionary;
		private cuiWindow topWindow;
		private cuiButton entryButton;
		#region --- iPage_Base overrides ---
		

		public override cuiWindow TopWindow
		{
			get { return topWindow; }
		}

		public override cuiWindow ContentArea
		{
			get { return entryContainer; }
		}

		protected override cuiColorWindow BackgroundColor
		{
			get { return null; }
		}

		protected override void handlePageChange(iPage currentPage)
		{			
			headerText.Text.RawValue = currentPage.Name;
								//Get the text of the current page and put it in the header
		}

		#endregion --- iPage_Base overrides ---

		/// <summary>
		/// Stays empty until DisplayEntry succeeds for a known ID.
		/// </summary>
		string lastReferenceID;

		#endregion --- Class Members ---

		#region --- Constructors ---

		public SimpleGlossaryView()
		{
			lastReferenceID = string.Empty;

			dtManager.loadSourceFromResource("Fonts/Glossary_DynamicFont.xml");

			cuiLayoutReader_XML layoutReader = new cuiLayoutReader_XML();
			layoutReader.loadFromResource(Application.dataPath + "/BookEditor/Resources/Layouts/SimpleGlossaryView.xml", null);

			topWindow = layoutReader.getTopWindow();
			topWindow.Show = false;

			entriesList = topWindow.getWindowByName("RightScrollingWindow") as cuiScrollingWindow;
			termGroup = entriesList.getSubWindowByName("TermGroup") as cuiRadioButtonGroup;
			termGroup.SelectionOption = cuiRadioButtonGroup.SelectionOptions.ONE;

			entryContainer = topWindow.getWindowByName("LeftScrollingWindow") as cuiScrollingWindow;

			headerText = topWindow.getWindowByName("Guide.BodyText") as cuiLabel;
			searchBox = topWindow.getWindowByName("TextArea") as cuiTextControlDynamic;
			searchBox.onTextEditDelegate += SearchTextChange;
			clearSearchButton = topWindow.getWindowByName("clearSearchButton") as cuiButton;
			clearSearchButton.onClickDelegate += ClearSearch;
						closeGlossaryButton = topWindow.getWindowByName("CloseButton") as cuiButton;
			closeGlossaryButton.onReleaseDelegate += CloseGlossary;
			closeGlossaryOutsideButton = topWindow.getWindowByName("Close Outside Button") as cuiButton;
			closeGlossaryOutsideButton.onReleaseDelegate += CloseGlossary;

			
			SwapMode = SwapModeType.RemovePrevThenLoad;

		}

		#endregion --- Constructors ---

		#region --- public methods ---

		public event ReferenceViewEvent requestClose;

		#region --- System.IDisposable members ---

		public virtual void Dispose()
		{
			TopWindow.destroy();
		}

		#endregion --- System.IDisposable members ---

		public void ClearSearch()
		{
			searchBox.Value = string.Empty;
			searchBox.CursorPosition = 0;
		}

		private void ClearSearch(cuiButton sender)
		{
			if (sender == clearSearchButton)
				ClearSearch();
		}

		private void CloseGlossary(cuiButton sender)
		{
			if (requestClose != null)
				requestClose(this);
		}

		/// <summary>
		/// Keeps the buttons whose label contains the text, ignoring case, and stacks them with no
		/// gaps. For example, for labels "Acid", "Base", "Salt" and the text "s", Acid is hidden,
		/// Base goes to offset 0 and Salt to 1 × button height. Empty text shows all the buttons in
		/// their loaded order.
		/// </summary>
		private void SearchTextChange(cuiTextControl sender, string newValue)
		{
			int buttonOffset = 0;
			entriesList.ScrollPos = new Vector2i(0, 0);
			string firstButtonName = string.Empty;
			for (int counter = 0; counter < entryButtons.Count; counter++)
			{
				if (string.IsNullOrEmpty(newValue) || (entryButtons[counter].getWindowByName("Label") as cuiLabel).Text.RawValue.ToLower().Contains(newValue.ToLower()))
				{
					if (firstButtonName == string.Empty)
						firstButtonName = (entryButtons[counter].getWindowByName("Label") as cuiLabel).Text.RawValue;
					entryButtons[counter].Show = true;

					entryButtons[counter].RelativePos = new Vector2f(entryButtons[counter].RelativePos.x, entryButtons[counter].RelativeSize.y * buttonOffset);
					buttonOffset++;
				}
				else
				{
					entryButtons[counter].Show = false;
				}
			}
			
				// After restacking, the scroll size is recomputed and the visible buttons update
				// their poses. Scrolling down 10 and back up 10 leaves the list at the top.
				entriesList.calculateScrollSize();
				
				entriesList.ScrollPos = new Vector2i(0, 0);
				for (int counter = 0; counter < entryButtons.Count; counter++)
				{
					if (entryButtons[counter].Show == true)
					entryButtons[counter].updateWindowPose(true);
				}
      

				
				entriesList.scroll(new Vector2i(0, 10));
				entriesList.scroll(new Vector2i(0, -10));
		}


		public void LoadEntryButtons(iReference glossary)
		{
			entryButtons = new List<cuiButton>();
			entryDictionary = new Dictionary<string, iPage>();
			List<iPage> entries = null;

			if (glossary.iEntries.Count > 0)
				entries = glossary.iEntries.OrderBy(o => o.Name).ToList();
			else
				entries = new List<iPage>();

			cuiLayoutReader_XML buttonReader = new cuiLayoutReader_XML();
			buttonReader.loadFromResource(Application.dataPath + "/BookEditor/Resources/Layouts/GlossaryButton.xml", null);

			for (int counter = 0; counter < entries.Count; counter++)
			{
				entryButton = buttonReader.getTopWindow() as cuiButton;
				(entryButton.getWindowByName("Label") as cuiLabel).Text.RawValue = entries[counter].Name;
				termGroup.addSubWindow(entryButton);
				entryButton.RelativePos = new Vector2f(entryButton.RelativePos.x, entryButton.RelativeSize.y * counter);
				entryButton.MessageText.RawValue = "glossary://" + entries[counter].ReferenceID;
				entryButtons.Add(entryButton);
				if (!entryDictionary.ContainsKey(entries[counter].ReferenceID))
					entryDictionary.Add(entries[counter].ReferenceID, entries[counter]);
				else
					Debug.LogWarning("duplicate glossary ReferenceID: " + entries[counter].ReferenceID);
			}
		}

		/// <summary>
		/// Unknown IDs do nothing. The term button is matched by label text equal to the entry
		/// name, so when two entries share a name the first button wins. The list scrolls only when
		/// the selected button lies above the visible top or below the visible bottom, and then it
		/// puts the button's top at the top of the view.
		/// </summary>
		public void DisplayEntry(string referenceID)
		{
			if (entryDictionary.ContainsKey(referenceID))
			{
				for (int counter = 0; counter < entryButtons.Count; counter++)
				{
					if ((entryButtons[counter].getWindowByName("Label") as cuiLabel).Text.RawValue == entryDictionary[referenceID].Name)
					{
						if (termGroup.CurrentSelection != null)
							termGroup.CurrentSelection.release(false);
						termGroup.CurrentSelection = (cuiRadioButton)entryButtons[counter];
						break;
					}
				}

				CurrentPage = entryDictionary[referenceID];
				lastReferenceID = referenceID;

				if (entriesList.ScrollPos.y > termGroup.CurrentSelection.Pos.y || (entriesList.ScrollPos.y + entriesList.Size.y) < termGroup.CurrentSelection.Pos.y)
					entriesList.ScrollPos = new Vector2i(0, termGroup.CurrentSelection.Pos.y);
			}
		}

		/// <summary>
		/// Casts the current page to Entry and gives an empty string when no page is shown.
		/// </summary>
		public string CurrentEntryReferenceID
		{
			get
			{
				if (CurrentPage != null)
					return ((Entry)CurrentPage).ReferenceID;
				else
					return string.Empty;
			}
		}

		public string LastEntryReferenceID
		{
			get { return lastReferenceID; }
		}

		#endregion --- public methods ---

		#region --- IPageView explicit interface members ---
		//When you explicitly define members in an interface, you need to specify the name of the interface followed by the name of the member:
		iPage IReferenceView.CurrentPage
		{
			get { return CurrentPage; }
			set { CurrentPage = value; }
		}

		bool IReferenceView.DestroyPageWindowOnEnd
		{
			get { return DestroyPageWindowOnEnd; }
			set { DestroyPageWindowOnEnd = value; }
		}

		#endregion --- IPageView explicit interface members ---
	}
}
