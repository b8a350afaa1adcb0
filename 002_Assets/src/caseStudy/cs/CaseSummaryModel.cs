/*
 * Runs a case-summary page where the user types answers into up to four text fields, then submits
 * them. loadUI finds the fields, restores any saved answers from textAnswers and hooks the text,
 * key, scroll and resize handlers. Text changes periodically send a content metric, copy the
 * fields into textAnswers and request serialization. Timers animate tutorial labels into view once
 * each, and a growing field pushes the fields below it down. Submitting or setting lockText makes
 * the fields read-only and hides the submit button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Castle;
using static Castle.Defines;
using Castle.Utilities;
using Castle.Generics;
using Castle.Serialization;
using Castle.Units;
using Castle.Appl;
using Castle.cmUtils;
using Castle.cmDebug;
using Castle.cdfServer.Controller;
using Castle.cdfServer.CDF.Servers;
using Castle.Log;
using Castle.ActivitySet;

[XmlType("CaseSummaryModel")]
public class CaseSummaryModel : CyleTia.Case.Page  {

	cuiLabel[] titles;
	cuiButton submit;
	SimpleMainThreadTimer tutTimer;
	SimpleMainThreadTimer scrollTimer;
	cuiStylerAnimation animBox;
	cuiStylerAnimation animText;
	int typeYOrig;
	int submitYOrig;
	cuiScrollingWindow scroller;
	
	/// <summary>
	/// Each flag records that its tutorial box has already been animated, so it plays at most once
	/// while the flag stays set.
	/// </summary>
	[Castle.Serialization.Attribute ("EditorHide", "", null)] public bool   fillBoxShown = false;
	[Castle.Serialization.Attribute ("EditorHide", "", null)] public bool   reviewBoxShown = false;
	[Castle.Serialization.Attribute ("EditorHide", "", null)] public bool   scrollBoxShown = false;

	[XmlIgnore] public cuiWindow FillWindow;
	[XmlIgnore] public cuiWindow ScrollWindow;
	[XmlIgnore] public cuiWindow ReviewWindow;

	/// <summary>
	/// Filled by loadUI in field order, with one placeholder window added per text area found.
	/// </summary>
	List<cuiTextArea> textAreas = new List<cuiTextArea>();

	List<cuiWindow> helpTexts = new List<cuiWindow>();
	
	/// <summary>
	/// charCounter counts text changes toward a save at 35, and charCounter2 counts them toward a
	/// metric send after more than 5.
	/// </summary>
	int charCounter = 0;
	int charCounter2 = 0;

	/// <summary>
	/// Last seen height of the focused text area, so a height change can trigger relayout.
	/// </summary>
	int _focusedSize;
	int _focusedTextAreaIndex = 0;
	/// <summary>
	/// The array length sets how many "FieldN" windows loadUI looks for.
	/// </summary>
	cuiWindow[] fields = new cuiWindow[4];
	//number of fields in layout. catch the OUT OF RANGE exception.

	public string metricUID = string.Empty;

	/// <summary>
	/// Holds one answer per text area and is written back into the areas on load.
	/// </summary>
	public List<string> textAnswers = new List<string>();

	public CaseSummaryModel()
		:base("Case Summary", "Libraries/CaseStudy/Resources/Layouts/CaseSummary.xml",
		      "Libraries/CaseStudy/Resources/Text/CaseSummary.xml",
       string.Empty)
	{
		UID = "CaseSummaryModel";

		showBackground = true;
	}
	
	protected override void loadUI()
	{
		TopWindow.onWindowShowEvent += new SenderDelegateResult<cuiWindow, bool>(OnShow);
		// The fill label is scheduled before the review label, at 2000 and 5000 timer units.
		tutTimer =new SimpleMainThreadTimer(2000, ShowFillLabel);
		scrollTimer = new SimpleMainThreadTimer(5000, ShowReviewLabel);
		animBox = new cuiStylerAnimation();
		animBox.Speed = 5.0f;

		FillWindow = TopWindow.getWindowByName("FillLabel");
		ScrollWindow = TopWindow.getWindowByName("ScrollLabel");
		ReviewWindow = TopWindow.getWindowByName("ReviewSecLabel");
		scroller = TopWindow.getWindowByName("ScrollContainer") as cuiScrollingWindow;
		scroller.onScrollPosChange += UpdateScroll;

		animText = new cuiStylerAnimation();
		animText.Speed = 5.0f;
		
		TopWindow.OnKeyEvent += OnType;

		textAreas.Clear();
		helpTexts.Clear();

		// Window names are 1-based ("Field1".."Field4") while the arrays are 0-based, hence i - 1.
		titles = new cuiLabel[fields.Length];
		for (int i=1; i<fields.Length+1; i++) {
			cuiWindow window = TopWindow.getWindowByName("Field" + i);
			if (window != null) {
				fields[i - 1] = window;
				titles[i - 1] = window.getWindowByName("BulletLabel") as cuiLabel;
				cuiTextArea textArea = window.getWindowByName("TextField" + i) as cuiTextArea;
				if (textArea == null) {
					Debug.LogError("CaseSummary misconfigured. Number of fields not correct.");
				}
				else {
					textArea.Text.OnValueChange += OnWriteResponse;
					textArea.OnParentEvent += OnTextFieldGrow;
					cuiWindow mwindow = TopWindow.getWindowByName("MobileContextWindow" + i);
					if(mwindow != null)
						textArea.ContextWindow = mwindow;
					
					textAreas.Add(textArea);
					// On a first load textAnswers is empty, so for i = 1 the count check (0 >= 1)
					// fails and an empty entry is added; with four saved answers, 4 >= 1 holds and
					// the saved text is restored.
					if(textAnswers.Count >= textAreas.Count)
						textArea.Text.RawValue = textAnswers[i - 1];
					else textAnswers.Add(string.Empty);
					helpTexts.Add (window.getWindowByName("PlaceText"));
					// A restored answer makes the placeholder text redundant.
					if(textArea.Text.RawValue != string.Empty)
						helpTexts[i - 1].Show = false;
				}
			}
		}
		
		submit = TopWindow.getWindowByName("SubmitButton") as cuiButton;
		submit.onReleaseDelegate += OnSubmit;
		// Self-assignment runs the setter, applying the stored lock state to the newly found text
		// areas and submit button.
		lockText = lockText;
	}
	

	void debugShowSubmit(cuiWindow sender, bool show){
		Debug.LogError("submit button is shown: " + show);
	}
	public override void start()
	{
		Debug.Log ("starting case summary: top is Loaded: " + IsLoaded);
		Debug.Log ("starting case summary: " + TopWindow.Name);

		// Runs the show path once so the timers start and placeholder and submit state are
		// refreshed.
		OnShow(TopWindow, true);
	}

	void OnShow(cuiWindow sender, bool show){
		if(show){
			tutTimer.start();
			scrollTimer.start();

			HideHelpCheckAll();
			ShowSubmit();

		}
		else{
			if(TopWindow != null){
				// Hiding the page also hides pending tutorial labels and stops both timers so they
				// do not fire while hidden.
				FillWindow.Show = false;
				if(ScrollWindow != null)
					ScrollWindow.Show = false;
				tutTimer.stop();
				scrollTimer.stop();
			}
		}
	}

	void UpdateScroll(cuiWindow sender){
		Vector2i value = scroller.ScrollPos;
		// Once the content is scrolled 48 or more, the scroll hint hides and the handler
		// unsubscribes itself, so this happens only once.
		if(value.y >= 48) {
		if(ScrollWindow != null)
				ScrollWindow.Show = false;
			scroller.onScrollPosChange -= UpdateScroll;
		}
	}

	public void ShowReviewLabel(){
		if(ReviewWindow != null && !reviewBoxShown){
			animBox.clearAllKeys();
			animBox.Target = ReviewWindow;
			animBox.Speed = 5.0f;
			// The first key, at time 0, places the box offset right by its width at a tiny size;
			// the second key, at time 1, reaches its real position and size, so the box grows into
			// place.
			animBox.addRelativeKey(
				0f,
				true,
				ReviewWindow.RelativePos + new Vector2f(ReviewWindow.RelativeSize.x, 0f),
				new Vector2f(0.01, 0.01),
				cuiWindowAnimation.AnimationKey.MODE.LINEAR);
			animBox.addRelativeKey(
				1f,
				true,
				ReviewWindow.RelativePos,
				ReviewWindow.RelativeSize,
				cuiWindowAnimation.AnimationKey.MODE.LINEAR);
			animBox.OnAnimationEnd += OnTutorialBoxAnimFinished;
			animBox.apply();
			reviewBoxShown = true;
		}
	}

	/// <summary>
	/// sender is the animated tutorial box, whose "Comment" child is revealed after the grow
	/// animation.
	/// </summary>
	void OnTutorialBoxAnimFinished(cuiWindow sender = null){
		sender.getWindowByName("Comment").Show = true;
	}

	public void ShowFillLabel(){
		if(!fillBoxShown){
			animBox.clearAllKeys();
			animBox.Target = FillWindow;
			animBox.Speed = 5.0f;
			// Same two-key grow animation as the review label, starting from a point derived from
			// the box size and ending at the real rectangle.
			animBox.addRelativeKey(
				0f,
				true,
				FillWindow.RelativeSize + new Vector2f(FillWindow.RelativeSize.x / 2, FillWindow.RelativeSize.y),
				new Vector2f(0.01, 0.01),
				cuiWindowAnimation.AnimationKey.MODE.LINEAR);
			animBox.addRelativeKey(
				1f,
				true,
				FillWindow.RelativePos,
				FillWindow.RelativeSize,
				cuiWindowAnimation.AnimationKey.MODE.LINEAR);
			animBox.OnAnimationEnd += OnTutorialBoxAnimFinished;
			animBox.apply();
			fillBoxShown = true;
		}
	}

	public void ShowScrollLabel(){
		if(!scrollBoxShown && ScrollWindow != null){
			animBox.clearAllKeys();
			animBox.Target = ScrollWindow;
			animBox.Speed = 5.0f;
			// Starts offset by half the box size and grows to the real rectangle.
			animBox.addRelativeKey(
				0f,
				true,
				ScrollWindow.RelativePos + new Vector2f(ScrollWindow.RelativeSize.x/2, ScrollWindow.RelativeSize.y/2),
				new Vector2f(0.01, 0.01),
				cuiWindowAnimation.AnimationKey.MODE.LINEAR);
			animBox.addRelativeKey(
				1f,
				true,
				ScrollWindow.RelativePos,
				ScrollWindow.RelativeSize,
				cuiWindowAnimation.AnimationKey.MODE.LINEAR);
			animBox.OnAnimationEnd += OnTutorialBoxAnimFinished;
			animBox.apply();
			scrollBoxShown = true;
		}
	}
	

	/// <summary>
	/// Restacks every field after the one that grew. Each field goes below the previous field's
	/// content extent plus a gap of 5% of the parent height: a previous field at y = 100 with
	/// content height 80 and a parent height of 600 gives 100 + 80 + 30 = 210.
	/// </summary>
	void OnTextFieldGrow(cuiWindow sender) {
		if(sender != null){
			Debug.Log ("growing: not null");
			FillWindow.Show = false;
			int i = textAreas.IndexOf((cuiTextArea)sender);
			for(int j = i + 1; j < textAreas.Count; j++){
				Vector2i resize = onChildResizeRecursive(fields[j - 1]);
				fields[j].Pos = new Vector2i(
					fields[j].Pos.x,
					fields[j - 1].Pos.y + resize.y + (int)(fields[j].Parent.Size.y * 0.05f)
				);
			}

			// Only the last field can extend the scroll area, so the scroll size is recalculated
			// and the view jumps to the bottom.
			if(i == textAreas.Count - 1){
				scroller.calculateScrollSize();
				scroller.scrollPercent(new Vector2f(0, 1));
			}
		}
	}
	/// <summary>
	/// Returns the width and height of the bounding box of all descendants, or (0,0) with no
	/// children. For example, children at (0,0) size (50,20) and at (10,30) size (40,40) give a
	/// lower right of (50,70) and an extent of (50,70).
	/// </summary>
	Vector2i onChildResizeRecursive(cuiWindow field){
		if(field.SubWindows.Count > 0){
			//This assumes that we're using a 4x4 relative grid, and all windows are aligned with the grid.
			//The comparisons may seem convoluted, but it's to lesson calculations.
			//The real answer is selecting the top-left-most window, and the bottom-right-most window.

			Vector2i upperLeft = field.SubWindows[0].Pos;
			Vector2i lowerRight = field.SubWindows[0].Pos + field.SubWindows[0].Size;

			foreach(cuiWindow window in field.SubWindows){
				if(upperLeft.x > window.Pos.x)
					upperLeft.x = window.Pos.x;
				if(upperLeft.y > window.Pos.y)
					upperLeft.y = window.Pos.y;
				if(lowerRight.x < window.Pos.x + window.Size.x)
					lowerRight.x = window.Pos.x + window.Size.x;
				if(lowerRight.y < window.Pos.y + window.Size.y)
					lowerRight.y = window.Pos.y + window.Size.y;
				
				onChildResizeRecursiveHelper(window, ref upperLeft, ref lowerRight);
			}
			return (lowerRight + (-1 * upperLeft));
		}
		else return (new Vector2i(0, 0));
	}

	/// <summary>
	/// Widens the same bounds through ref for every deeper descendant, depth first.
	/// </summary>
	void onChildResizeRecursiveHelper(cuiWindow child, ref Vector2i upperLeft, ref Vector2i lowerRight){
		if(child.SubWindows.Count > 0){
			foreach(cuiWindow window in child.SubWindows){
				if(upperLeft.x > window.Pos.x)
					upperLeft.x = window.Pos.x;
				if(upperLeft.y > window.Pos.y)
					upperLeft.y = window.Pos.y;
				if(lowerRight.x < window.Pos.x + window.Size.x)
					lowerRight.x = window.Pos.x + window.Size.x;
				if(lowerRight.y < window.Pos.y + window.Size.y)
					lowerRight.y = window.Pos.y + window.Size.y;

				onChildResizeRecursiveHelper(window, ref upperLeft, ref lowerRight);
			}
		}
	}
	
	/// <summary>
	/// Each change hides the fill hint and advances both counters: a metric goes out on every sixth
	/// change, and text is saved and serialized on every 35th.
	/// </summary>
	void OnWriteResponse(string str) {
		if(FillWindow.Show)
			FillWindow.Show = false;
		charCounter++;
		charCounter2++;
		if(charCounter2 > 5){
			SendMetric();
			charCounter2 = 0;
		}
		if(charCounter >= 35) {
			charCounter = 0;
			SaveText();
			RequestSerialize();
		}
		// Assigning the property triggers relayout only when the focused area's height has
		// changed.
		focusedSize = textAreas[_focusedTextAreaIndex].Size.y;
	}


	int focusedSize{
		get{ return _focusedSize; }
		// Relayout runs before the new height is stored.
		set{
			if(value != _focusedSize){
				Debug.Log("Focusing size is new");
				OnTextFieldGrow(textAreas[_focusedTextAreaIndex]);
				_focusedSize = value;
			}
		}
	}
	
	//Changes state when text changes
	
	void OnType(cuiKeyEvent ev) {
		if(TopWindow.Show) {
			ShowSubmit();
			HideHelp();
		}
	}
	
	int FocusedTextAreaIndex {
		// Picks the last focused area; if none is focused, the previous index is kept. Switching
		// focus saves the text and requests serialization through the setter.
		get {
			for (int i=0; i < this.textAreas.Count; i++) {
				if (textAreas[i].Focused) FocusedTextAreaIndex = i;
			}
			return _focusedTextAreaIndex;
		}
		set {
			if (_focusedTextAreaIndex != value) {
				_focusedTextAreaIndex = value;
				SaveText();
				RequestSerialize();
			}
		}
	}
	
	void HideHelp() {
		int index = FocusedTextAreaIndex;
		if (index >= 0 && index < helpTexts.Count) {
			if (helpTexts[index].Show) helpTexts[index].Show = false;
		}
	}

	/// <summary>
	/// Hides the placeholder for each area that already has text.
	/// </summary>
	void HideHelpCheckAll(){
		for (int i=0; i<helpTexts.Count; i++) {
			if (textAreas[i].Text.Value != string.Empty)
				helpTexts[i].Show = false;
		}
	}
	
	/// <summary>
	/// The button shows only when unlocked and every area has at least 5 raw characters; a single
	/// area holding "abcd" keeps it hidden.
	/// </summary>
	void ShowSubmit() {
		if(submit == null) return;
		if(!lockText) {
			foreach(cuiTextArea t in textAreas) {
				if (t.Text.RawValue.Length < 5) {
					submit.Show = false;
					return;
				}
			}
			if(submit == null)
				submit = TopWindow.getWindowByName("SubmitButton") as cuiButton;
			submit.Show = true;
		}
	}

	/// <summary>
	/// Builds "Title:\nanswer\n\n" for each field, used for logging and the metric payload.
	/// </summary>
	string combinedResponses {
	    get {
			string r = string.Empty;
			for (int i = 0; i < textAreas.Count; i++) {
				r += titles[i].Value + ":\n";
				r += textAreas[i].Value + "\n\n";
			}
			return r;
	    }
	}

	void SaveText() {
		Debug.Log("SAVE TEXT");
		// Errors are caught per index, so one failure is logged without stopping the other copies.
		for (int i = 0; i < textAreas.Count; i++) {
			try {
				textAnswers[i] = textAreas[i].Value;
			} catch (Exception e) {
				Debug.LogError(e.ToString());
			}
		}
	}
	
	[Castle.Serialization.Attribute ("EditorHide", "", null)] public bool lockText {
		get {
			return _lockText;
		}
		
		// Locking makes every text area read-only and hides submit; unlocking reverses both.
		set {
			_lockText = value;
			foreach(cuiTextControlDynamic ctextCtrl in textAreas) {
				ctextCtrl.ReadOnly = _lockText;
			}
			if (submit != null)	submit.Show = !_lockText;
		}
	}
	
	bool _lockText;
	
	/// <summary>
	/// Submission is final for this state: the review hint hides, fields lock, and the responses
	/// are logged, sent as a metric and copied into textAnswers.
	/// </summary>
	void OnSubmit(cuiButton sender) {
		if(ReviewWindow != null) ReviewWindow.Show = false;
		lockText = true;


		Debug.Log("CaseSummary OnSubmit " + metricUID + ":" + combinedResponses);
		SendMetric();
		SaveText();
	}

	/// <summary>
	/// Records a content event under metricUID, carrying all current answers with their titles.
	/// </summary>
	void SendMetric() {
		cmManager.get().addEvent(
			metricUID,
			cmEvent.EventClass.CONTENT,
			cmEvent.EventPriority.NORMAL,
			cmEvent.EventInstance.NONE,
			"case summary ",
			combinedResponses
			);

	}
}
