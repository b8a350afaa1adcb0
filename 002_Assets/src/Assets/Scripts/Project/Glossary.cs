/*
 * Builds a glossary screen from named child windows. Each entry adds a cloned term button to the
 * left scrolling list and stores a definition window, and keywords map extra lookups onto terms.
 * Lookups ignore case because terms and keywords are stored lowercased, while a separate map keeps
 * each term's display casing. Opening an entry, from code or a button click, detaches the previous
 * definition, attaches the new one under the right scrolling window and updates button states. The
 * term list is restacked only the first time the top window is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

using Castle;
using Castle.Units;
using static Castle.Defines;
using Castle.Generics;

public class Glossary
{
    private cuiRadioButton termButtonTemplate;
    private cuiLabel termDefinitionTemplate;
    private cuiScrollingWindow leftScroll;
    private cuiScrollingWindow rightScroll;
    private cuiLabel termTitle;
    private cuiWindow topWindow;
    private cuiWindow currentDefinition;
    private cuiRadioButton currentButton;
    private bool once = true;

    private LinkedList<cuiRadioButton> termButtonList = new LinkedList<cuiRadioButton>();
    /// <summary>
    /// Keyed by lowercased term; values are the windows openEntry parents under rightScroll.
    /// </summary>
    private Dictionary<string, cuiWindow> definitionDict = new Dictionary<string, cuiWindow>();
    /// <summary>
    /// Maps lowercased keyword to lowercased term; findTerm consults it only after a direct
    /// definition match fails.
    /// </summary>
    private Dictionary<string, string> keywordDict = new Dictionary<string, string>();
    /// <summary>
    /// Set to the first term added unless setDefaultTerm overrides it; openEntry falls back to it
    /// when a lookup fails.
    /// </summary>
    private string defaultTerm = string.Empty;
    /// <summary>
    /// Maps lowercased term to the casing passed to addEntry, used for the title and to match
    /// button label text.
    /// </summary>
    private Dictionary<string, string> labelFormat = new Dictionary<string, string>(); 

    private string currentTerm = string.Empty;


    public Glossary(cuiWindow parent)
    {
        topWindow = parent;
        topWindow.OnShowEvent += new OnWindowShow(SetTermListPositions);
        termButtonTemplate = topWindow.getWindowByName("Term1") as cuiRadioButton;
        termDefinitionTemplate = topWindow.getWindowByName("DefinitionText") as cuiLabel;
        leftScroll = topWindow.getWindowByName("TermScrollWindow") as cuiScrollingWindow;
        rightScroll = topWindow.getWindowByName("DefinitionTextFrame") as cuiScrollingWindow;
        termTitle = topWindow.getWindowByName("DefinitionTitle") as cuiLabel;

        // Detaches the button template from the window tree; only the copies addEntry makes from
        // its window data appear in the term list.
        termButtonTemplate.Parent = null;
    }

    public cuiWindow TopWindow {
        get { return topWindow; }
    }
    public string CurrentTerm
    {
        get { return currentTerm; }
    }

    public void addEntry(string term, cuiWindow definition)
    {
        // Stores the term as the button's message text, which termClick later passes to openEntry.
        cuiRadioButton newTerm = cuiFactory.make(termButtonTemplate.getWindowData(), leftScroll) as cuiRadioButton;
        cuiLabel label = newTerm.getWindowByName("TermText") as cuiLabel;
        label.Value = term;
        newTerm.MessageText.RawValue = term;
        newTerm.onReleaseDelegate += new SenderDelegate<cuiButton>(termClick);
        newTerm.Show = true;

        // The first button keeps the template's position; later ones sit under the last with a gap
        // of 5% of its height, e.g. last at y 0.1 with height 0.2 puts the new one at 0.1 + 0.2 +
        // 0.01 = 0.31.
        if(termButtonList.Count != 0)
        {
            newTerm.RelativePos = new Vector2f(termButtonList.Last.Value.RelativePos.x, termButtonList.Last.Value.RelativePos.y + (termButtonList.Last.Value.RelativeSize.y + (termButtonList.Last.Value.RelativeSize.y * .05f)));                
        }

        if (defaultTerm == string.Empty)
            defaultTerm = term;

        termButtonList.AddLast(newTerm);

        // Adding the same term twice, in any casing, replaces the stored definition and display
        // casing but still adds another button.
        labelFormat[term.ToLower()] = term;
        definitionDict[term.ToLower()] = definition;
    }

    public void addEntry(string term, string definition)
    {
        // The label is made without a parent and named with the term as prefix; it stays detached
        // until openEntry parents it to rightScroll.
        cuiLabel newDefinition = cuiFactory.make(termDefinitionTemplate.getWindowData(), null) as cuiLabel;
        newDefinition.Name = term + newDefinition.Name;
        newDefinition.Value = definition;
        newDefinition.onTextPick += new TextPickDelegate(textPick);
        newDefinition.Show = true;

        addEntry(term, newDefinition);
    }

    public void addEntry(string term, dtTextInterface definition)
    {
        cuiLabel newDefinition = cuiFactory.make(termDefinitionTemplate.getWindowData(), null) as cuiLabel;
        newDefinition.Name = term + newDefinition.Name;
        newDefinition.Text = definition;
        newDefinition.onTextPick += new TextPickDelegate(textPick);
        newDefinition.Show = true;

        addEntry(term, newDefinition);
    }

    public void addKeyword(string keyword, string term)
    {
        // The target term isn't checked against the definitions here; findTerm returns it as the
        // defined term.
        keywordDict[keyword.ToLower()] = term.ToLower();
    }

    public void setDefaultTerm(string term)
    {
        defaultTerm = term;
    }

    public bool findTerm(string query, out string definedTerm)
    {
        // A direct definition wins over a keyword with the same spelling; either way definedTerm
        // comes back lowercased.
        string queryLower = query.ToLower();
        
        //Is term directly defined
        if (definitionDict.ContainsKey(queryLower.ToLower()))
        {
            definedTerm = queryLower;
            return true;
        }

        //Is term defined by keyword
        if(keywordDict.TryGetValue(queryLower,out definedTerm))
        {
            return true;
        }

        Debug.Log("Glossary Term not found [" + query + "]");
      return false;
    }

    public void openEntry(string term)
    {
        Debug.Log("openEntry");

        if(currentDefinition != null)
        {
            currentDefinition.Parent = null;
            currentDefinition = null;                        
        }


        string definedTerm;

        if (findTerm(term,out definedTerm))
        {
            currentTerm = definedTerm;
            currentDefinition = definitionDict[definedTerm];
            if (currentDefinition != null)
            {
                currentDefinition.Show = true;
                currentDefinition.Parent = rightScroll;
                rightScroll.ScrollPos = new Vector2i(0, 0);

                // Matches buttons by label text against the display casing. The matching button is
                // scrolled to and highlighted only when it lies above the scroll position or below
                // the visible height; every other button is set to Up.
                for (int i = 0; i < leftScroll.SubWindows.Count; i++)
                {
                    if (labelFormat[definedTerm] == ((leftScroll.SubWindows[i].getSubWindowByName("TermText")) as cuiLabel).Text.Value)
                    {
                        if(leftScroll.ScrollPos.y > leftScroll.SubWindows[i].Pos.y
                           || leftScroll.ScrollPos.y + leftScroll.Size.y < leftScroll.SubWindows[i].Pos.y)
                        {
                            leftScroll.ScrollPos = leftScroll.SubWindows[i].Pos;
                            (leftScroll.SubWindows[i] as cuiButton).State = cuiButton.ButtonState.Highlighted;
                        }

                    }
                    else
                    {
                        (leftScroll.SubWindows[i] as cuiButton).State = cuiButton.ButtonState.Up;
                    }
                }
            }
            termTitle.Value = labelFormat[definedTerm];
        }
        else if(findTerm(defaultTerm,out definedTerm))
        {
            openEntry(defaultTerm);
        }
        else
        {
            termTitle.Value = "Sorry, term not found.";
        }
    }

    private void SetTermListPositions(cuiWindow sender, bool show)
    {
        if (show)
        {
            if (once)
            {
                once = false; // just make sure it doesn't get run more than once in case of edit

                if (termButtonList.Count != 0)
                {
                    float lastPos = 0f;

                    // The first subwindow keeps its place; each later one goes to x 0 just below
                    // the previous with a 0.005 gap, e.g. a first button at y 0 and height 0.1
                    // puts the second at 0.105.
                    for (int i = 1; i < leftScroll.SubWindows.Count; i++)
                    {
                        lastPos = leftScroll.SubWindows[i - 1].RelativePos.y + leftScroll.SubWindows[i - 1].RelativeSize.y + .005f;


                        leftScroll.SubWindows[i].RelativePos = new Vector2f(0f, lastPos);
                    }
                }
            }
        }
    }

    protected void textPick(cuiTextControl sender, int index, string phrase)
    {
    }

    protected void termClick(cuiButton sender)
    {
        if(currentButton != null)
        {
            currentButton.State = cuiButton.ButtonState.Up;    
        }
        openEntry(sender.MessageText.Value);
        currentButton = sender as cuiRadioButton;
    }

    protected void screenPosUpdate(cuiWindow button)
    {
    }

}
