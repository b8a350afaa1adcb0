/*
 * Drives a case-summary page where the user types an answer into each of several text areas, then
 * submits them as one combined response. `doneLoading` resolves the serialized window paths into
 * live windows and restores saved answers. It also chains each field below the previous text-area
 * container with anchor stylers and wires the key, edit, scroll and show events. While the page is
 * shown, two timers and the scroll position pop up animated tutorial labels. Typing counts edits
 * to send metrics and save periodically. Submitting locks the text, marks the page completed,
 * sends the combined question/answer text as a metric and requests serialization.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization; //for XmlIgnores
using Castle;
using Cog = Castle;
using CyleTia;

[XmlType("CaseSummaryModel_v3")]
public class CaseSummaryModel_v3 : Page
{
    #region Style Names
    /// <summary>
    /// The styler lookups and the dummy subwindow lookup both use this same name.
    /// </summary>
    private const string StylerSpaceName = "CaseSummary_Spacing";

    private const string ScrollWindow_DummySubwindowName = "CaseSummary_Spacing";
    #endregion

    private cuiButton submit;

    private Cog.Utilities.SimpleMainThreadTimer tutTimer;
    private Cog.Utilities.SimpleMainThreadTimer scrollTimer;
    private cuiStylerAnimation animBox;
    private cuiStylerAnimation animText;

    private int typeYOrig;
    private int submitYOrig;

    /// <summary>
    /// Resolved from `ScrollingWindowPath`, or found by the name "ScrollContainer" when that fails.
    /// </summary>
    private cuiScrollingWindow scroller;
    //when we reload overriding the fill boxes, this must be reset
    [Cog.Serialization.Attribute("EditorHide", "", null)]
    public bool fillBoxShown = false;
    /// <summary>
    /// These flags are set the first time each tutorial label animates. Later calls then skip it,
    /// including after a reload that restores them.
    /// </summary>
    [Cog.Serialization.Attribute("EditorHide", "", null)]
    public bool reviewBoxShown = false;
    [Cog.Serialization.Attribute("EditorHide", "", null)]
    public bool scrollBoxShown = false;

    [XmlIgnore]
    public cuiWindow FillWindow;
    [XmlIgnore]
    public cuiWindow ScrollWindow;
    [XmlIgnore]
    public cuiWindow ReviewWindow;

    /// <summary>
    /// Each path list below is matched by index to the others: entry i of `TextAreas`,
    /// `TextAreaContainers`, `HelpTexts`, `ContextWindows` and `QuestionStrings` all belong to the
    /// same question.
    /// </summary>
    public List<Cog.Generics.WindowPath>    FieldWindows = new List<Cog.Generics.WindowPath>();
    public List<Cog.Generics.WindowPath>    TextAreaContainers = new List<Cog.Generics.WindowPath>();
    public List<Cog.Generics.WindowPath>    TextAreas = new List<Cog.Generics.WindowPath>();
    public List<Cog.Generics.WindowPath>    HelpTexts = new List<Cog.Generics.WindowPath>();
    public List<Cog.Generics.WindowPath>    ContextWindows = new List<Cog.Generics.WindowPath>();
    [XmlArrayItem(Type = typeof(string), ElementName = "string")]
    public List<string>                     QuestionStrings = new List<string>();

    public Cog.Generics.WindowPath          ScrollingWindowPath = new Cog.Generics.WindowPath();
    public Cog.Generics.WindowPath          SubmitButtonPath = new Cog.Generics.WindowPath();

    [XmlIgnore]
    public Cog.Generics.ObservableEvent     OnScrolledDown = new Cog.Generics.ObservableEvent();

    private List<cuiWindow> fields = new List<cuiWindow>();
    private List<cuiTextArea> textAreas = new List<cuiTextArea>();
    private List<cuiWindow> textAreaContainers = new List<cuiWindow>();
    private List<cuiWindow> helpTexts = new List<cuiWindow>();
    private List<cuiWindow> contextWindows = new List<cuiWindow>();
    /// <summary>
    /// `charCounter` triggers a save every 35 edits. `charCounter2` triggers a metric every 6
    /// edits.
    /// </summary>
    private int charCounter = 0;
    private int charCounter2 = 0;
    public string metricUID = string.Empty;

    /// <summary>
    /// Holds one saved answer per text area, by index, so it survives serialization and is written
    /// back into the text areas on load.
    /// </summary>
    [Cog.Serialization.Attribute("EditorHide", "", null)]
    public List<string> textAnswers = new List<string>();

    public float TextFieldVerticalSpace_Percent = 0.05f * 1;

    public CaseSummaryModel_v3() : base("Case Summary", "Libraries/CaseStudy/Resources/Layouts/CaseSummary_v3.xml", "Libraries/CaseStudy/Resources/Text/CaseSummary_v3_MainText.xml", string.Empty)
    {
        UID = "CaseSummaryModel";
        showBackground = true;
    }


    /// <summary>
    /// Runs once the layout is loaded. It turns every path into a window before any stylers are
    /// applied, because the stylers and handlers read the resolved lists.
    /// </summary>
    protected override void doneLoading()
    {
        TopWindow.onWindowShowEvent += OnShow;

        for (int i = 0; i < FieldWindows.Count; i++)
        {
            try
            {
                cuiWindow wind = FieldWindows[i].resolve(WindowPathResolverDel);
                fields.Add(wind);
            }
            catch(System.Exception e)
            {
				// An unresolvable field path is fatal, unlike the other lists below, where a
				// failing entry is silently skipped.
				throw new System.Exception("CaseSummaryModel_v3 Exception - Invalid path as FieldWindowPath: "+FieldWindows[i].ToString()+"\n"+e.Message+"\n"+e.StackTrace);
            }            
        }
        
        // The fill label gets the shorter delay, the review label the longer one. Both timers are
        // started and stopped by `OnShow`.
        tutTimer = new Cog.Utilities.SimpleMainThreadTimer(2000, ShowFillLabel);
        scrollTimer = new Cog.Utilities.SimpleMainThreadTimer(5000, ShowReviewLabel);
        animBox = new cuiStylerAnimation();
        animBox.Speed = 5;
        FillWindow = TopWindow.getWindowByName("FillLabel");
        ScrollWindow = TopWindow.getWindowByName("ScrollLabel");
        ReviewWindow = TopWindow.getWindowByName("ReviewSecLabel");

        scroller = ScrollingWindowPath.resolve(WindowPathResolverDel) as cuiScrollingWindow;

        // Falls back to the window named "ScrollContainer" when the configured path is empty or
        // does not resolve to a scrolling window.
        if(scroller == null || ScrollingWindowPath.str == string.Empty)
        {
            scroller = TopWindow.getWindowByName("ScrollContainer") as cuiScrollingWindow;
        }

        if(scroller != null)
        {
            scroller.onScrollPosChange += UpdateScroll;
        }
        

        animText = new cuiStylerAnimation();
        animText.Speed = 5;

        
        TopWindow.OnKeyEvent += OnType;

        textAreas.Clear();
        helpTexts.Clear();
        textAreaContainers.Clear();

        // An entry that fails to resolve to a text area throws on the delegate hookup and is left
        // out of `textAreas`.
        for (int i = 0; i < TextAreas.Count; i++)
        {
            try
            {
                cuiTextArea t = TextAreas[i].resolve(WindowPathResolverDel) as cuiTextArea;
                
                t.onTextEditDelegate += OnWriteResponse;
                t.OnParentEvent += OnTextFieldGrow;
                textAreas.Add(t);

                // Saved answers are restored only when `textAnswers` already has at least as many
                // entries as the text areas resolved so far. Otherwise an empty slot is appended,
                // so on a first load `textAnswers` ends up with one empty string per text area.
                if(textAnswers.Count >= textAreas.Count && textAnswers.Count > 0)
                {
                    t.Text.RawValue = textAnswers[i];
                }
                else
                {
                    textAnswers.Add(string.Empty);
                }

                if (ContextWindows.Count > i && ContextWindows.Count > 0)
                {
                    t.ContextWindow = ContextWindows[i].resolve(WindowPathResolverDel);
                }

                if(isCompleted)
                {
                    t.ReadOnly = true;
                }

                
            }
            catch (System.Exception e)
            {

            }
        }

        for (int i = 0; i < TextAreaContainers.Count; i++)
        {
            try
            {
                cuiWindow t = TextAreaContainers[i].resolve(WindowPathResolverDel);
                textAreaContainers.Add(t);
                Debug.Log("add TextAreaContainer" + TextAreaContainers[i].str);
                
            }
            catch (System.Exception e)
            {

            }
        }

        for (int i = 0; i < HelpTexts.Count; i++)
        {
            try
            {
                helpTexts.Add(HelpTexts[i].resolve(WindowPathResolverDel));
                
                // Help is hidden up front for a completed page or an area that already holds
                // restored text. This relies on `textAreas[i]` existing for every help text.
                if (isCompleted || textAreas[i].Text.RawValue != string.Empty)
                    helpTexts[i].Show = false;
            }
            catch (System.Exception e)
            {

            }
        }

        try
        {
            // If this path fails, `submit` stays null and `ShowSubmit` later looks the button up
            // by the name "SubmitButton".
            submit = SubmitButtonPath.resolve(WindowPathResolverDel) as cuiButton;
            submit.onReleaseDelegate += OnSubmit;
            submit.onWindowShowEvent += debugShowSubmit;
        }
        catch (System.Exception e)
        {

        }

        setupStylers();
        setupScrollWindow_DummySubwindow();

        lockText = lockText;//make sure readonly is consistant
    }

    /// <summary>
    /// Field 0 is left where the layout put it. Each later field i is anchored below container i-1
    /// with a vertical offset of -1.2, so growing text pushes the following sections down. A styler
    /// already named `StylerSpaceName` on the field is reused instead of a new one being built.
    /// This needs at least `fields.Count - 1` containers.
    /// </summary>
    private void setupStylers()
    {
        //typical article/column structure section, where each section has a writing field and is attached to the last field
        for (int i = 1; i < fields.Count; i++)
        {
            
            cuiStylerAnchorTo anchorStyler = fields[i].getStylerByName(StylerSpaceName) as cuiStylerAnchorTo;
            if (anchorStyler == null)
            {
                
                anchorStyler = new cuiStylerAnchorTo();

                anchorStyler.Horizontal = Cog.Defines.AlignmentHorizontal.Left;
                anchorStyler.Vertical = Cog.Defines.AlignmentVertical.Below;
                anchorStyler.RelativeOffset = new Cog.Units.Vector2f(0, -1.2f);

                anchorStyler.Target = fields[i]; 
            }
            anchorStyler.Source = textAreaContainers[i-1];
            anchorStyler.apply();
        }
    }

    /// <summary>
    /// Places a thin full-width window inside the scroller directly below the last text-area
    /// container, with zero offset. The scrolling content therefore follows that container as it
    /// grows. This needs a non-null `scroller` and at least one container.
    /// </summary>
    private void setupScrollWindow_DummySubwindow()
    {
        cuiWindow dummySubwindow = scroller.getSubWindowByName(ScrollWindow_DummySubwindowName);
        if(dummySubwindow == null)
        {
            dummySubwindow = cuiWindow.makeWindow(scroller, ScrollWindow_DummySubwindowName);
            dummySubwindow.RelativePos_Width = new Cog.Units.Vector2f(1,0.01f);
        }

        cuiStylerAnchorTo anchorStyler = textAreaContainers[textAreaContainers.Count - 1].getStylerByName(StylerSpaceName) as cuiStylerAnchorTo;
        if (anchorStyler == null)
        {
            
            anchorStyler = new cuiStylerAnchorTo();

            anchorStyler.Horizontal = Cog.Defines.AlignmentHorizontal.Left;
            anchorStyler.Vertical = Cog.Defines.AlignmentVertical.Below;
            anchorStyler.RelativeOffset = new Cog.Units.Vector2f(0, 0);

            
            anchorStyler.Target = dummySubwindow;
        }
        anchorStyler.Source = textAreaContainers[textAreaContainers.Count - 1];
        anchorStyler.apply();
    }

    private void debugShowSubmit(cuiWindow sender, bool show)
    {
        Debug.Log("submit button is shown: "+ show);
    }


    /// <summary>
    /// Calls `OnShow` directly so the timers and submit state are set up even if no show event
    /// arrives for the first display.
    /// </summary>
    public override void start()
    {
        Debug.Log("starting case summary: top is Loaded: " + IsLoaded);
        Debug.Log("starting case summary: " + TopWindow.Name);
        OnShow(TopWindow, true);
    }

    /// <summary>
    /// Showing starts the tutorial timers and refreshes help and submit visibility. Hiding closes
    /// the fill and scroll labels and stops the timers, so no label pops up while the page is
    /// hidden.
    /// </summary>
    private void OnShow(cuiWindow sender, bool show)
    {
        Debug.Log("OnShow: "+sender.Name+", show: "+show);
        if (show)
        {
            tutTimer.start();
            scrollTimer.start();
            HideHelpCheckAll();
            ShowSubmit();
        }
        else
        {
            if (TopWindow != null)
            {
                if(FillWindow != null)
                    FillWindow.Show = false;
                if(ScrollWindow != null)
                    ScrollWindow.Show = false;
                tutTimer.stop();
                scrollTimer.stop();
            }         
        }
    }

    private void UpdateScroll(cuiWindow sender)
    {
        if (scroller != null)
        {
            // The threshold is compared with the raw vertical scroll position. `OnScrolledDown`
            // fires on every scroll change at or past it, not just once.
            if (scroller.ScrollPos.y >= 48)
            {
                if(ScrollWindow != null)
                    ScrollWindow.Show = false;
                
                OnScrolledDown.fire();

            }
        }
    }

    /// <summary>
    /// Animates the review label in once: it starts at the label's position shifted right by its
    /// width with size 0.01, then moves and grows to its laid-out position and size. The animation
    /// end shows its "Comment" child.
    /// </summary>
    public void ShowReviewLabel()
    {
        if (ReviewWindow != null && !reviewBoxShown)
        {
            animBox.clearAllKeys();
            animBox.Target = ReviewWindow;
            animBox.Speed = 5;
            animBox.addRelativeKey(0.0f, true, ReviewWindow.RelativePos + new Cog.Units.Vector2f(ReviewWindow.RelativeSize.x, 0), new Cog.Units.Vector2f(0.01, 0.01), cuiWindowAnimation.AnimationKey.MODE.Manual);
            animBox.addRelativeKey(1.0f, true, ReviewWindow.RelativePos, ReviewWindow.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.Manual);
            // `animBox` is shared by all three labels, and a new end handler is attached on each
            // call that passes the guard.
            animBox.OnAnimationEnd += OnTutorialBoxAnimFinished;
            animBox.apply();
            reviewBoxShown = true;
        }
    }

    /// <summary>
    /// Expects the animation to pass the animated window. That window must contain a child named
    /// "Comment".
    /// </summary>
    void OnTutorialBoxAnimFinished(cuiWindow sender = null)
    {
        sender.getWindowByName("Comment").Show = true;
    }



    public void ShowFillLabel()
    {
        if (FillWindow != null && !fillBoxShown)
        {
            animBox.clearAllKeys();
            animBox.Target = FillWindow;
            animBox.Speed = 5;
            // The start key is derived from the label's size rather than its position, at 0.01
            // size. The label then grows to its real position and size.
            animBox.addRelativeKey(0.0f, true, FillWindow.RelativeSize + new Cog.Units.Vector2f(FillWindow.RelativeSize.x / 2f, FillWindow.RelativeSize.y), new Cog.Units.Vector2f(0.01, 0.01), cuiWindowAnimation.AnimationKey.MODE.Manual);
            animBox.addRelativeKey(1.0f, true, FillWindow.RelativePos, FillWindow.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.Manual);
            animBox.OnAnimationEnd += OnTutorialBoxAnimFinished;
            animBox.apply();
            fillBoxShown = true;
        }

    }

    public void ShowScrollLabel()
    {
        if (ScrollWindow != null && !scrollBoxShown)
        {
            animBox.clearAllKeys();
            animBox.Target = ScrollWindow;
            animBox.Speed = 5;
            // Starts from the centre of the label's rectangle (position plus half its size) and
            // expands to full size.
            animBox.addRelativeKey(0.0f, true, ScrollWindow.RelativePos + new Cog.Units.Vector2f(ScrollWindow.RelativeSize.x/2f, ScrollWindow.RelativeSize.y / 2f), new Cog.Units.Vector2f(0.01, 0.01), cuiWindowAnimation.AnimationKey.MODE.Manual);
            animBox.addRelativeKey(1.0f, true, ScrollWindow.RelativePos, ScrollWindow.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.Manual);
            animBox.OnAnimationEnd += OnTutorialBoxAnimFinished;
            animBox.apply();
            scrollBoxShown = true;
        }
    }

    /// <summary>
    /// Only growth of the last text area scrolls the view to the bottom, keeping the end of the
    /// newest answer visible. The cast throws if the sender is not a `cuiTextArea`.
    /// </summary>
    private void OnTextFieldGrow(cuiWindow sender)
    {
        if(sender != null)
        {
            int index = textAreas.IndexOf((cuiTextArea)sender);
            if (index == textAreas.Count - 1)
            {
                scroller.scrollPercent(new Cog.Units.Vector2f(0, 1)/*bottom*/);
            }
        }
    }

    /// <summary>
    /// go through all children of a window recursively to find the true size
    /// </summary>
    private Cog.Units.Vector2i onChildResizeRecursive(cuiWindow field)
    {
        if (field.SubWindows.Count > 0)
        {
            Cog.Units.Vector2i upperLeft = field.SubWindows[0].Pos;
            Cog.Units.Vector2i lowerRight = field.SubWindows[0].Pos + field.SubWindows[0].Size;
            for (int i = 0; i < field.SubWindows.Count; i++)
            {
                cuiWindow child = field.SubWindows[i];
                if (upperLeft.x > child.Pos.x)
                    upperLeft.x = child.Pos.x;
                if (upperLeft.y > child.Pos.y)
                    upperLeft.y = child.Pos.y;
                if (lowerRight.x < child.Pos.x + child.Size.x)
                    lowerRight.x = child.Pos.x + child.Size.x;
                if (lowerRight.y < child.Pos.y + child.Size.y)
                    lowerRight.y = child.Pos.y + child.Size.y;

                //also run through all children checks
                onChildResizeRecursiveHelper(child, ref upperLeft, ref lowerRight);
            }
            return lowerRight + (-1 * upperLeft);
        }
        else
            return new Cog.Units.Vector2i(0, 0);
    }

    /// <summary>
    /// Walks the subtree depth-first, widening the shared corners passed by reference.
    /// </summary>
    private void onChildResizeRecursiveHelper(cuiWindow child, ref Cog.Units.Vector2i upperLeft, ref Cog.Units.Vector2i lowerRight)
    {
        if(child.SubWindows.Count > 0)
        {
            for (int i = 0; i < child.SubWindows.Count; i++)
            {
                cuiWindow c = child.SubWindows[i];
                if (upperLeft.x > c.Pos.x)
                    upperLeft.x = c.Pos.x;
                if (upperLeft.y > c.Pos.y)
                    upperLeft.y = c.Pos.y;
                if (lowerRight.x < c.Pos.x + c.Size.x)
                    lowerRight.x = c.Pos.x + c.Size.x;
                if (lowerRight.y < c.Pos.y + c.Size.y)
                    lowerRight.y = c.Pos.y + c.Size.y;


                onChildResizeRecursiveHelper(c, ref upperLeft, ref lowerRight);
            }
        }
    }

    /// <summary>
    /// Any edit closes the fill tutorial label. After 6 edits a metric is sent; every 35 edits the
    /// answers are copied into `textAnswers` and serialization is requested.
    /// </summary>
    private void OnWriteResponse(cuiTextControl sender, string str)
    {
        if (FillWindow != null && FillWindow.Show)
            FillWindow.Show = false;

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
        // Uses the last known focus index without rescanning. A height change of that area goes
        // through the `focusedSize` setter to `OnTextFieldGrow`.
        focusedSize = textAreas[_focusedTextAreaIndex].Size.y;
    }

    private int _focusedSize = 0;
    /// <summary>
    /// Stores the last seen height of the focused text area. On a change it calls `OnTextFieldGrow`
    /// before storing the new value.
    /// </summary>
    private int focusedSize
    {
        get { return _focusedSize; }
        set
        {
            if(value != _focusedSize)
            {
                OnTextFieldGrow(textAreas[_focusedTextAreaIndex]);
                _focusedSize = value;
            }
        }
    }

    void OnType(cuiKeyEvent ev)
    {
        if(TopWindow.Show)
        {
            int ind = FocusedTextAreaIndex;
            // Tab moves focus to the next text area. On the last area it does nothing, so there is
            // no wrap-around.
            if (ev.isKey(Cog.Defines.Keycode.Tab, cuiKeyEvent.KeyState.Down) && (ind + 1 < textAreas.Count))
            {
                cuiWindow.FocusedWindow = textAreas[ind + 1];
            }
            ShowSubmit();
            HideHelp();
        }
    }

    private int _focusedTextAreaIndex = 0;
    /// <summary>
    /// Reading this scans every text area. The last focused one found becomes the index, and if
    /// none is focused the previous index is kept. Because the setter saves and requests
    /// serialization whenever the index changes, a plain read can trigger a save.
    /// </summary>
    private int FocusedTextAreaIndex
    {
        get
        {
            for (int i = 0; i < textAreas.Count; i++)
            {
                cuiTextArea t = textAreas[i];
                if (t.Focused)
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

    void HideHelp()
    {
        int index = FocusedTextAreaIndex;
        if (index >= 0)
        {
            if(helpTexts.Count > index)
                if (helpTexts[index].Show)
                {
                    helpTexts[index].Show = false;
                }
        }
    }

    /// <summary>
    /// Hides help for every area whose text is not empty. This assumes `textAreas` is at least as
    /// long as `helpTexts`.
    /// </summary>
    void HideHelpCheckAll()
    {
        for(int i = 0; i < helpTexts.Count; i++)
        {
            if (textAreas[i].Text.Value != string.Empty) //len > 0
            {
                helpTexts[i].Show = false;
            }
        }
    }

    /// <summary>
    /// The button shows only when every text area holds at least 5 raw characters. With answers of
    /// lengths 7 and 3 it stays hidden. With no text areas it is shown. Nothing changes while the
    /// text is locked.
    /// </summary>
    void ShowSubmit()
    {
        if (!lockText)
        {
            foreach (cuiTextArea t in textAreas)
            {
                if (t.Text.RawValue.Length < 5)
                {
                    if (submit != null)
                        submit.Show = false;
                    return;
                }
            }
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

    /// <summary>
    /// Builds "question:\nanswer\n\n" for each text area in order. A missing or null question
    /// string is logged and written as "NULL:".
    /// </summary>
    string combinedResponses
    {
        get
        {
            string str = string.Empty;
            for (int i = 0; i < textAreas.Count; i++)
            {
                if (i < QuestionStrings.Count && QuestionStrings[i] != null)
                    str += QuestionStrings[i] + ":\n";
                else
                {
                    Debug.LogError("Missing QuestionString definition. Index: "+i);
                    str += "NULL:\n";
                }
                str += textAreas[i].Value + "\n\n";
            }
            return str;
        }
    }

    /// <summary>
    /// Copies each text area's value into the same index of `textAnswers`. An index missing from
    /// `textAnswers` is logged and skipped.
    /// </summary>
    void SaveText()
    {
        Debug.Log("SAVE TEXT");
        for (int i = 0; i < textAreas.Count; i++)
        {
            try
            {
                textAnswers[i] = textAreas[i].Value;
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }
        
    }

    bool _lockText = false;
    [Cog.Serialization.Attribute("EditorHide", "", null)]
    public bool lockText
    {
        get
        {
            return _lockText;
        }
        // Applies read-only state to every resolved text area and shows the submit button exactly
        // when unlocked, ignoring the 5-character rule. If the setter runs before `doneLoading`,
        // the lists are empty and only the flag is stored.
        set
        {
            _lockText = value;
            foreach (cuiTextArea t in textAreas)
            {
                t.ReadOnly = _lockText;
            }
            if(submit != null)
            {
                Debug.Log("lockText SubmitButton: " + submit.Show);
                submit.Show = !_lockText;
                Debug.Log("lockText SubmitButton done: " + submit.Show);
            }
        }
    }

    /// <summary>
    /// The text is locked before completion is recorded, and the answers are saved before
    /// serialization is requested, so the serialized state holds the final answers.
    /// </summary>
    void OnSubmit(cuiButton sender)
    {
        if(ReviewWindow != null)
            ReviewWindow.Show = false;
        lockText = true;
        Debug.Log("CaseSummary OnSubmit " + this.metricUID + ":" + this.combinedResponses);
        this.isCompleted = true;
        SendMetric();
        SaveText();
        RequestSerialize();
    }

    /// <summary>
    /// Sends the current combined question/answer text under `metricUID` as a single stat event.
    /// </summary>
    private void SendMetric()
    {
        Cog.cmManager.get().addEvent(metricUID, Cog.cmEvent.EventClass.STAT, Cog.cmEvent.EventPriority.NORMAL, Cog.cmEvent.EventInstance.SINGLE, "case summary ", combinedResponses);
    }
}
