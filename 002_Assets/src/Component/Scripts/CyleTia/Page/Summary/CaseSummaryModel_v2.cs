/*
 * Runs a case-summary page where the user types answers into several text areas, then submits them
 * once. After the layout loads, doneLoading resolves the serialized window paths, restores saved
 * answers, applies the saved lock state and wires events; start or a show event then starts two
 * timers that animate tutorial hint boxes. While the user types, the page reflows the fields below
 * a growing area, hides help texts, shows the submit button once every area holds five characters,
 * and periodically sends a metric and saves. The lists fields, textAreas, helpTexts and
 * textAnswers are all read by the same index, so they must describe the same sections in the same
 * order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Castle;
using System.Xml.Serialization;

using CyleTia;
using Castle.Utilities;
using Castle.Serialization;
using Castle.Annotations;
using static Castle.Defines;
using Castle.Generics;
using Castle.Units;

/// <summary>
/// Serialized page whose public lists of window paths come from saved data and are resolved into
/// live windows in doneLoading.
/// </summary>
[XmlType("CaseSummaryModel_v2")]
public class CaseSummaryModel_v2 : Page
{
    /// <summary>
    /// Field containers in section order; the entry at index j is repositioned when an earlier text
    /// area grows.
    /// </summary>
    public List<WindowPath> FieldWindows = new List<WindowPath>();
    public List<WindowPath> TextAreas = new List<WindowPath>();
    public List<WindowPath> HelpTexts = new List<WindowPath>();
    public WindowPath SubmitButtonPath = new WindowPath();
    /// <summary>
    /// Live windows resolved from the path lists above; fields, textAreas and helpTexts are all
    /// looked up by the same section index.
    /// </summary>
    private List<cuiWindow> fields = new List<cuiWindow>();
    private List<cuiTextArea> textAreas = new List<cuiTextArea>();
    private List<cuiWindow> helpTexts = new List<cuiWindow>();
    private cuiButton submit;

    private SimpleMainThreadTimer tutTimer, scrollTimer;
    private cuiStylerAnimation animBox, animText;
    private int typeYOrig;
    private int submitYOrig;
    private cuiScrollingWindow scroller;
	public string metricUID = string.Empty;

    /// <summary>
    /// Each flag stops its hint box from being animated again while it stays true.
    /// </summary>
    [Castle.Serialization.Attribute("EditorHide")]
    public bool fillBoxShown, reviewBoxShown, scrollBoxShown = false;
    [XmlIgnore]
    public cuiWindow FillWindow, ScrollWindow, ReviewWindow;
    [Castle.Serialization.Attribute("EditorHide")]
    public System.Collections.Generic.List<string> textAnswers = new System.Collections.Generic.List<string>();

    #region OnEvaluationStart stuff

    /// <summary>
    /// Passes the page title plus the layout and text resource paths to the base page.
    /// </summary>
    public CaseSummaryModel_v2()
        : base("Case Summary", "Libraries/CaseStudy/Resources/Layouts/CaseSummary_v2.xml", "Libraries/CaseStudy/Resources/Text/CaseSummary.xml", string.Empty)
    {
        UID = "CaseSummaryModel";
        showBackground = true;
    }

    protected override void doneLoading()
    {
        TopWindow.onWindowShowEvent += OnShow;

        for (int i = 0; i < FieldWindows.Count; i++)
        {
            try
            {
                cuiWindow w = FieldWindows[i].resolve(WindowPathResolverDel);
                cuiStylerAnchorTo anchor = new cuiStylerAnchorTo();
                anchor.Target = w;
                fields.Add(w);
            }
            catch (Exception e)
            {
                // A bad field path aborts loading with the path in the message, whereas bad
                // text-area, help-text and submit paths below are silently skipped.
                throw new Exception("CaseSummaryModel_v2 Exception - Invalid path as FieldWindowPath: " + FieldWindows[i].ToString() + "\n" + e.Message + "\n" + e.StackTrace);
            }
        }

        // The fill hint is animated after the 2000 delay and the review hint after the 5000 delay;
        // both timers are only started in OnShow.
        tutTimer = new SimpleMainThreadTimer(2000, new Castle.Generics.Delegate(ShowFillLabel));
        scrollTimer = new SimpleMainThreadTimer(5000, new Castle.Generics.Delegate(ShowReviewLabel));
        animBox = new cuiStylerAnimation();
        animBox.Speed = 5f;

        FillWindow = TopWindow.getWindowByName("FillLabel");
        ScrollWindow = TopWindow.getWindowByName("ScrollLabel");
        ReviewWindow = TopWindow.getWindowByName("ReviewSecLabel");

        // The layout must contain a ScrollContainer of this type, since the subscription on the
        // next line needs a non-null scroller.
        scroller = TopWindow.getWindowByName("ScrollContainer") as cuiScrollingWindow;
        scroller.onScrollPosChange += UpdateScroll;

        animText = new cuiStylerAnimation();
        animText.Speed = 5f;
        TopWindow.OnKeyEvent += OnType;

        textAreas.Clear();
        helpTexts.Clear();
        for (int i = 0; i < TextAreas.Count; i++)
        {
            try
            {
                cuiTextArea ta = TextAreas[i].resolve(WindowPathResolverDel) as cuiTextArea;
                ta.Text.OnValueChange += OnWriteResponse;
                ta.OnParentEvent += OnTextFieldGrow;
                textAreas.Add(ta);
                // Restores a saved answer when enough are stored, otherwise grows textAnswers in
                // step: with an empty list, pass 0 sees counts 0 and 1 and adds one entry, pass 1
                // sees 1 and 2 and adds another, and so on.
                if (textAnswers.Count >= textAreas.Count && textAnswers.Count > 0)
                {
                    ta.Text.RawValue = textAnswers[i];
                }
                else
                {
                    textAnswers.Add(string.Empty);
                }
                // A page that was already submitted reopens with every answer read-only.
                if (isCompleted)
                {
                    ta.ReadOnly = true;
                }
            }
            catch (Exception e) { }
        }

        for (int i = 0; i < HelpTexts.Count; i++)
        {
            try
            {
                helpTexts.Add(HelpTexts[i].resolve(WindowPathResolverDel));
                // Help for a section starts hidden when the page is completed or that section
                // already has restored text.
                if (isCompleted || textAreas[i].Text.RawValue != string.Empty)
                {
                    helpTexts[i].Show = false;
                }
            }
            catch (Exception e) { }
        }

        try
        {
            submit = SubmitButtonPath.resolve(WindowPathResolverDel) as cuiButton;
            submit.onReleaseDelegate += OnSubmit;
            submit.onWindowShowEvent += debugShowSubmit;
        }
        catch (Exception e) { }

        // Assigning the property to itself runs its setter, which applies the stored lock to the
        // text areas and submit button resolved just above.
        lockText = lockText;

        return;
    }

    private void debugShowSubmit(cuiWindow sender, bool show)
    {
        Debug.LogError("submit button is shown: " + show);
    }
    /// <summary>
    /// Calls OnShow directly so the timers start and the help and submit state is checked even
    /// without a show event.
    /// </summary>
    public override void start()
    {
        Debug.Log("starting case summary: top is Loaded: " + IsLoaded);
        Debug.Log("starting case summary: " + TopWindow.Name);
        OnShow(TopWindow, true);
    }

    private void OnShow(cuiWindow sender, bool show)
    {
        Debug.Log("OnShow: " + sender.Name + ", show: " + show);
        if (show)
        {
            tutTimer.start();
            scrollTimer.start();
            HideHelpCheckAll();
            ShowSubmit();
        }
        else if (TopWindow != null)
        {
            FillWindow.Show = false;
            ScrollWindow.Show = false;
            tutTimer.stop();
            scrollTimer.stop();
        }
    }

    private void UpdateScroll(cuiWindow sender)
    {
        // The scroll hint is hidden once the user has scrolled down by 48 or more.
        if (scroller.ScrollPos.y >= 48)
        {
            ScrollWindow.Show = false;
        }
    }

    public void ShowReviewLabel()
    {
        if (!reviewBoxShown)
        {
            // animBox is shared by all three hints, so its keys are cleared and its target
            // replaced before each use.
            animBox.clearAllKeys();
            animBox.Target = ReviewWindow;
            animBox.Speed = 5f;
            // Starts as a 0.01 by 0.01 box at the window's position shifted right by its width and
            // eases to its full position and size.
            animBox.addRelativeKey(0f, true,
                ReviewWindow.RelativePos + new Vector2f(ReviewWindow.RelativeSize.x, 0f),
                new Vector2f(0.01, 0.01),
                cuiWindowAnimation.AnimationKey.MODE.EASE_IN_OUT);
            animBox.addRelativeKey(1f, true, ReviewWindow.RelativePos, ReviewWindow.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.EASE_IN_OUT);
            animBox.OnAnimationEnd += OnTutorialBoxAnimFinished;
            animBox.apply();
            reviewBoxShown = true;
        }
    }

    /// <summary>
    /// Expects the animation to pass the animated hint window, whose child named Comment is
    /// revealed when the box finishes growing.
    /// </summary>
    private void OnTutorialBoxAnimFinished(cuiWindow sender = null)
    {
        sender.getWindowByName("Comment").Show = true;
    }

    public void ShowFillLabel()
    {
        if (!fillBoxShown)
        {
            animBox.clearAllKeys();
            animBox.Target = FillWindow;
            animBox.Speed = 5f;
            // Grows from the point shifted by half its width and its full height.
            animBox.addRelativeKey(0f, true,
                FillWindow.RelativePos + new Vector2f(FillWindow.RelativeSize.x / 2, FillWindow.RelativeSize.y),
                new Vector2f(0.01, 0.01),
                cuiWindowAnimation.AnimationKey.MODE.EASE_IN_OUT);
            animBox.addRelativeKey(1f, true, FillWindow.RelativePos, FillWindow.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.EASE_IN_OUT);
            animBox.OnAnimationEnd += OnTutorialBoxAnimFinished;
            animBox.apply();
            fillBoxShown = true;
        }
    }

    public void ShowScrollLabel()
    {
        if (!scrollBoxShown)
        {
            animBox.clearAllKeys();
            animBox.Target = ScrollWindow;
            animBox.Speed = 5f;
            // Grows from the centre of the scroll hint's rectangle.
            animBox.addRelativeKey(0f, true,
                ScrollWindow.RelativePos + new Vector2f(ScrollWindow.RelativeSize.x / 2, ScrollWindow.RelativeSize.y / 2),
                new Vector2f(0.01, 0.01),
                cuiWindowAnimation.AnimationKey.MODE.EASE_IN_OUT);
            animBox.addRelativeKey(1f, true, ScrollWindow.RelativePos, ScrollWindow.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.EASE_IN_OUT);
            animBox.OnAnimationEnd += OnTutorialBoxAnimFinished;
            animBox.apply();
            scrollBoxShown = true;
        }
    }

    // all fields after the grower window shift to fit the window
    private void OnTextFieldGrow(cuiWindow sender)
    {
        if (sender != null)
        {
            FillWindow.Show = false;
            // For each later field, its top becomes the previous field's top plus that field's
            // content height plus 5% of the parent's height: top 100, content 60 and parent 400
            // give 100 + 60 + 20 = 180.
            int i = textAreas.IndexOf(sender as cuiTextArea);
            for (int j = i + 1; j < textAreas.Count; j++)
            {
                Vector2i extra = onChildResizeRecursive(fields[j - 1]);
                fields[j].Pos = new Vector2i(
                    fields[j].Pos.x,
                    (fields[j - 1].Pos.y + extra.y) + (int)(fields[j].Parent.Size.y * .05f));
            }

            if (i == textAreas.Count - 1)
            {
                // if i is the last item, scroll to the bottom when entering text
                scroller.calculateScrollSize();
                // The scroll size is recomputed first so that scrolling to 100% reaches the new
                // bottom of the grown content.
                scroller.scrollPercent(new Vector2f(0f, 1f));
            }
        }
    }

    /// <summary>
    /// Returns the size of the box that bounds every descendant of the field, depth first; a field
    /// with no children gives zero. Children at (0,0) sized (100,20) and at (0,30) sized (100,40)
    /// give (100,70).
    /// </summary>
    private Vector2i onChildResizeRecursive(cuiWindow field)
    {
        if (field.SubWindows.Count > 0)
        {
            Vector2i upperLeft = field.SubWindows[0].Pos;
            Vector2i lowerRight = field.SubWindows[0].Pos + field.SubWindows[0].Size;

            foreach (cuiWindow child in field.SubWindows)
            {
                if (upperLeft.x > child.Pos.x)
                {
                    upperLeft.x = child.Pos.x;
                }
                if (upperLeft.y > child.Pos.y)
                {
                    upperLeft.y = child.Pos.y;
                }
                if (lowerRight.x < (child.Pos.x + child.Size.x))
                {
                    lowerRight.x = child.Pos.x + child.Size.x;
                }
                if (lowerRight.y < (child.Pos.y + child.Size.y))
                {
                    lowerRight.y = child.Pos.y + child.Size.y;
                }

                onChildResizeRecursiveHelper(child, ref upperLeft, ref lowerRight);
            }

            return (lowerRight + -1 * upperLeft);
        }
        return new Vector2i(0, 0);
    }

    /// <summary>
    /// Widens the same running box with every deeper window, recursing into each.
    /// </summary>
    private void onChildResizeRecursiveHelper(cuiWindow child, ref Vector2i upperLeft, ref Vector2i lowerRight)
    {
        if (child.SubWindows.Count > 0)
        {
            foreach (cuiWindow subWindow in child.SubWindows)
            {
                if (upperLeft.x > subWindow.Pos.x)
                {
                    upperLeft.x = subWindow.Pos.x;
                }
                if (upperLeft.y > subWindow.Pos.y)
                {
                    upperLeft.y = subWindow.Pos.y;
                }
                if (lowerRight.x < (subWindow.Pos.x + subWindow.Size.x))
                {
                    lowerRight.x = subWindow.Pos.x + subWindow.Size.x;
                }
                if (lowerRight.y < (subWindow.Pos.y + subWindow.Size.y))
                {
                    lowerRight.y = subWindow.Pos.y + subWindow.Size.y;
                }

                onChildResizeRecursiveHelper(subWindow, ref upperLeft, ref lowerRight);
            }
        }
    }

    /// <summary>
    /// charCounter2 triggers a metric on every sixth change (it climbs to 6, exceeds 5, then
    /// resets), while charCounter saves and serializes every 35 changes.
    /// </summary>
    private int charCounter = 0, charCounter2 = 0;
    private void OnWriteResponse(string str)
    {
        if (FillWindow.Show)
        {
            FillWindow.Show = false;
        }
        charCounter++;
        charCounter2++;
        if (charCounter2 > 5)
        {
            SendMetric();
            charCounter2 = 0;
        }
        if (charCounter >= 35)
        {
            charCounter = 0;
            SaveText();
            RequestSerialize();
        }
        // Uses the cached focus index set by OnType; the focusedSize setter reflows the fields
        // whenever the focused area's height changes.
        focusedSize = textAreas[_focusedTextAreaIndex].Size.y;
    }

    private int _focusedSize = 0;
    /// <summary>
    /// When the value changes, the setter reflows before storing it, so equal heights cost nothing.
    /// </summary>
    private int focusedSize
    {
        get { return _focusedSize; }
        set
        {
            if (value != _focusedSize)
            {
                Debug.Log("Focusing size is new");
                OnTextFieldGrow(textAreas[_focusedTextAreaIndex]);
                _focusedSize = value;
            }
        }
    }

    private void OnType(cuiKeyEvent ev)
    {
        if (TopWindow.Show)
        {
            int i = FocusedTextAreaIndex;

            // Tab moves focus to the next text area; on the last one it does nothing.
            if (ev.isKey(Keycode.TAB, cuiKeyEvent.KeyState.KEY_DOWN) && (i + 1 < textAreas.Count))
            {
                cuiWindow.FocusedWindow = textAreas[i + 1];
            }

            ShowSubmit();
            HideHelp();
        }
    }

    private int _focusedTextAreaIndex = -1;
    /// <summary>
    /// The getter scans for a focused area and stores its index, keeping the previous index when
    /// none is focused. The setter saves and serializes whenever the index changes, so moving
    /// between sections persists the answers.
    /// </summary>
    private int FocusedTextAreaIndex
    {
        get
        {
            for (int i = 0; i < textAreas.Count; i++)
            {
                if (textAreas[i].Focused)
                {
                    FocusedTextAreaIndex = i;
                }
            }
            return _focusedTextAreaIndex;
        }
        set
        {
            if (_focusedTextAreaIndex != value)
            {
                _focusedTextAreaIndex = value;
                SaveText();
                RequestSerialize();
            }
        }
    }

    private void HideHelp()
    {
        int i = FocusedTextAreaIndex;
        // Only hides the help text of the focused section, and only when the index is valid for
        // helpTexts.
        if (i >= 0 && helpTexts.Count > i && helpTexts[i].Show)
        {
            helpTexts[i].Show = false;
        }
    }

    /// <summary>
    /// Hides help for every section whose area holds text; it expects at least as many text areas
    /// as help texts.
    /// </summary>
    private void HideHelpCheckAll()
    {
        for (int i = 0; i < helpTexts.Count; i++)
        {
            if (textAreas[i].Text.Value != string.Empty)
            {
                helpTexts[i].Show = false;
            }
        }
    }

    // displays submit button when enough text has been inputted into each section
    private void ShowSubmit()
    {
        // Does nothing while locked. Any area with fewer than five characters hides the button;
        // with no text areas the loop passes and the button is shown.
        if (!lockText)
        {
            // this doesn't need to be verified by science. 5 is a relatively small and arbitrary number; just demands some text
            foreach (cuiTextArea t in textAreas)
            {
                if (t.Text.RawValue.Length < 5)
                {
                    if (submit != null)
                        submit.Show = false;
                    return;
                }
            }
            // When the serialized path did not yield a button, it is looked up by name and wired
            // to OnSubmit once found.
            if (submit == null)
            {
                submit = TopWindow.getWindowByName("SubmitButton") as cuiButton;
                if (submit != null)
                    submit.onReleaseDelegate += OnSubmit;
            }
            if (submit != null)
                submit.Show = true;
        }
    }
    #endregion

    // converts recorded responses to text
    private string combinedResponses
    {
        // Pairs each section's localized title, keyed from 1 (CaseSummary.Field1.Title for index
        // 0), with its answer, separated by a blank line.
        get
        {
            string text = "";
            for (int i = 0; i < textAreas.Count; i++)
            {
                text += dtManager.getDTManager().getTextValue("CaseSummary.Field" + (i + 1) + ".Title") + ":\n";
                text += textAreas[i].Value + "\n\n";
            }
            return text;
        }
    }

    /// <summary>
    /// Copies each area's value into textAnswers at the same index; index errors are logged and the
    /// rest still copy.
    /// </summary>
    private void SaveText()
    {
        Debug.Log("SAVE TEXT");
        for (int i = 0; i < textAreas.Count; i++)
        {
            try
            {
                textAnswers[i] = textAreas[i].Value;
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }
    }

    /// <summary>
    /// Locking makes every area read-only and hides submit; unlocking shows submit without the
    /// five-character check ShowSubmit applies.
    /// </summary>
    [Castle.Serialization.Attribute("EditorHide")]
    public bool lockText
    {
        get { return _lockText; }
        set
        {
            _lockText = value;
            foreach (cuiTextArea t in textAreas)
            {
                t.ReadOnly = _lockText;
            }
            if (submit != null)
            {
                Debug.Log("lockText SubmitButton: " + submit.Show);
                submit.Show = !_lockText;
                Debug.Log("lockText SubmitButton done: " + submit.Show);
            }
        }
    }
    /// <summary>
    /// Hides the review hint, locks input and marks the page completed, then sends the final
    /// answers and saves them before serializing, so the stored state holds the submitted text.
    /// </summary>
    private void OnSubmit(cuiButton sender)
    {
        if (ReviewWindow != null)
        {
            ReviewWindow.Show = false;
        }
        lockText = true;
        Debug.Log("CaseSummary OnSubmit " + metricUID + ":" + combinedResponses);
        isCompleted = true;
        SendMetric();
        SaveText();
        RequestSerialize();
    }

    private bool _lockText = false;
    private void SendMetric()
    {
        // Logs the combined answers under metricUID as a medium-priority navigation event; called
        // during typing and once on submit.
        cmManager.get().addEvent(metricUID, cmEvent.EventClass.NAVIGATION, cmEvent.EventPriority.MED, cmEvent.EventInstance.UNKOWN, "case summary ", combinedResponses);
    }
}
