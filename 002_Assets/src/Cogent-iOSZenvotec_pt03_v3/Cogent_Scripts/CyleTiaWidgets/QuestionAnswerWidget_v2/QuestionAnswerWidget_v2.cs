/*
 * Runs a multiple-choice question widget. On start it restores the learner's earlier answer from
 * module data and binds the answer radio buttons named by data.answerMetricValues. It also wires
 * the submit button and applies the lock and explanation settings. start must run first:
 * apply_LockAnswers and apply_ShowExplanations return early until IsStarted, and only ApplyData
 * during start fills buttons and buttonGroups. Radio group events go through HandleonButtonEvent,
 * which fires OnAnswered and OnAnswerCheck with the down state of every button; releasing the
 * submit button raises OnSubmit. Generate and CleanGenerate build an editor layout from
 * StyleSheet, but only for the AnswerRows style.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Cogent;
using Castle;
using Castle.Generics;
using Attribute = Castle.Serialization.AttributeAttribute;
using SimpleMainThreadTimer = Castle.Utilities.SimpleMainThreadTimer;
using Vector2f = Castle.Units.Vector2f;

namespace CyleTia.Widgets
{
    [XmlType("CyleTia.Widgets.QuestionAnswerWidget_v2")]
    public class QuestionAnswerWidget_v2
        : PopUpWidget_v2
        , ISubmitableWidget
        , GeneratedLayout
    {
        [System.Xml.Serialization.XmlType("CyleTia.Widgets.QuestionAnswerWidget_v2.Mode")]
        public enum Mode
        {
            RetryUntilCorrect,
            SingleAttempt,
            Locked,
            /// <summary>
            /// MultipleAttempts has the same underlying value as RetryUntilCorrect, so the two
            /// compare equal and code that tests for one also matches the other.
            /// </summary>
            MultipleAttempts = RetryUntilCorrect
        }

        [System.Xml.Serialization.XmlType("CyleTia.Widgets.QuestionAnswerWidget_v2.Style")]
        public enum Style
        {
            AnswerRows,
            AnswerColumns,
        }

        public delegate void QuestionAnswerWidgetEvent(QuestionAnswerWidget_v2 sender);
        public delegate void QuestionAnswerWidgetQuestionEvent(QuestionAnswerWidget_v2 sender, int answer, List<bool> selected);
        
        public QuestionAnswerData_v2 data = new QuestionAnswerData_v2();
        public Mode mode;

        [Attribute("EditorHide", "")]
        public Style style;

        [Attribute("EditorHide", "")]
        public String StyleSheet = "BookEditor/Resources/Layouts/Widgets/MultipleChoice/ListStyle_Blue.xml";


        /// <summary>
        /// The new modifier hides a base member of the same name; code in this class uses this
        /// list, which start clears and rebuilds.
        /// </summary>
        [XmlIgnore]
        public new List<cuiRadioButton> buttons = new List<cuiRadioButton>();
        [XmlIgnore]
        public new List<cuiRadioButtonGroupInterface> buttonGroups = new List<cuiRadioButtonGroupInterface>();
        /// <summary>
        /// ApplyData copies this onto each bound group. For a cuiRadioButtonTable it is converted
        /// by member name through Enum.Parse, so the table's enum needs a member with the same name
        /// or the parse throws.
        /// </summary>
        public cuiRadioButtonGroup.SelectionOptions SelectionOption;
        [XmlIgnore]
        public QuestionAnswerModuleData moduleData;
        /// <summary>
        /// start resolves this path; if the result is not a QuestionAnswerModuleData, moduleData is
        /// null and ApplyModuleData leaves data.chosenAnswer unchanged.
        /// </summary>
        public ObjectPath ModuleDataObjectPath = new ObjectPath();
        #region iControllable
        QuestionAnswerController_v2 controller;
        [XmlIgnore]
        public QuestionAnswerController_v2 Controller
        {
            get { return controller; }
        }
        #endregion

        [XmlIgnore]
        public ObservableEvent<QuestionAnswerWidget_v2, int, List<bool>> OnAnswered = new ObservableEvent<QuestionAnswerWidget_v2, int, List<bool>>();
        [XmlIgnore]
        public ObservableEvent<Widget> Retry_IncorrectAttempt = new ObservableEvent<Widget>();
        [XmlIgnore]
        public ObservableEvent<Widget> OnCorrect = new ObservableEvent<Widget>();
        public event QuestionAnswerWidgetQuestionEvent OnAnswerCheck;
        public event QuestionAnswerWidgetEvent OnSubmit;

        public WindowPath submitButtonPath = new WindowPath();
        private bool showSubmitButton = false;
        private cuiButton submitButton;

        private bool lockAnswers = false;//if true then lock the radio buttons

        [Attribute("EditorHelpText", "Delay showing the explanations for X seconds after the submit button is fired")]
        public float Delay_ShowExplanations_Sec = 0;
        /// <summary>
        /// Animate_ShowExplanations stops this timer and replaces it on each call, so only the
        /// latest delay ends up applying explanations.
        /// </summary>
        protected SimpleMainThreadTimer Delay_ShowExplanations_Timer;
        private bool showExplanations = false;//only show the explanations

        /// <summary>
        /// Joins moduleData.CurrentText into one comma-separated string: every entry but the last
        /// gets a trailing comma, then the last is added alone, so ["0","2"] becomes "0,2". An
        /// empty list gives an empty string.
        /// </summary>
        public void ApplyModuleData()
        {
            if(moduleData!=null)
            {
                String chosenAnswer_str = string.Empty;
                if(moduleData.CurrentText.Count>0)
                {
                    for(int q=0;q<moduleData.CurrentText.Count-1;q++)
                    {
                        chosenAnswer_str += moduleData.CurrentText[q] + ",";
                    }
                    chosenAnswer_str += moduleData.CurrentText[moduleData.CurrentText.Count - 1];
                }
                data.chosenAnswer = chosenAnswer_str;
            }
        }
        /// <summary>
        /// Resolves each answer path against the unit and appends the button it finds, binds the
        /// button's group to HandleonButtonEvent, copies SelectionOption and records each distinct
        /// group once. It then preselects every answer whose index appears in data.chosenAnswers.
        /// It does not clear the lists itself, so callers clear them first, as start does.
        /// </summary>
        public void ApplyData()
        {
            for (int q = 0; q < data.answerMetricValues.Count; q++)
            {
                data.answerMetricValues[q].resolve(Unit.WindowPathResolverDel);//resolve the raw data with the unit data
                cuiRadioButton button=data.answerMetricValues[q].getWindow<cuiRadioButton>();
                // A null button is appended too, so buttons[q] always belongs to answer q; later
                // loops check each entry for null.
                buttons.Add(button);
                if(buttons[q]!=null)
                {
                    // Removing before adding keeps exactly one subscription when several buttons
                    // share a group or ApplyData runs again.
                    buttons[q].RadioButtonGroup.onButtonEvent -= HandleonButtonEvent;
                    buttons[q].RadioButtonGroup.onButtonEvent += HandleonButtonEvent;
                    if(buttons[q].RadioButtonGroup is cuiRadioButtonGroup)
                    {
                        ((cuiRadioButtonGroup)buttons[q].RadioButtonGroup).SelectionOption = SelectionOption;
                    }
                    else if(buttons[q].RadioButtonGroup is cuiRadioButtonTable)
                    {
                        ((cuiRadioButtonTable)buttons[q].RadioButtonGroup).SelectionOption = (cuiRadioButtonTable.SelectionOptions)Enum.Parse(typeof(cuiRadioButtonTable.SelectionOptions), SelectionOption.ToString());
                    }

                    if(!buttonGroups.Contains(buttons[q].RadioButtonGroup))
                    {
                        buttonGroups.Add(buttons[q].RadioButtonGroup);
                    }
                }
                else
                {
                    UnityEngine.Debug.LogError(string.Format("QuestionAnswerWidget [{0}] Error. Path to Button[{1}] is invalid. Path [{2}]", name, q, (string)data.answerMetricValues[q]));
                }
                // Indices are compared as decimal strings, so answer 2 is preselected when
                // chosenAnswers contains "2".
                if(button!=null && data.chosenAnswers.Contains(q.ToString()))//if the answer is contained within the module data, default to the user's previous response
                {
                    button.click();
                    if(button.RadioButtonGroup!=null)
                    {
                        // Setting CurrentSelection after the click makes the group record the
                        // restored button as its selection.
                        button.RadioButtonGroup.CurrentSelection = button;
                    }
                }
            }
        }
        /// <summary>
        /// Order matters here. Module data is applied before ApplyData reads the chosen answers.
        /// Every cuiRadioButtonGroup under TopWindow.Parent rescans its buttons before the answer
        /// paths are resolved. The lists are cleared so a repeated start does not hold duplicates.
        /// </summary>
        public override void start()
        {
            base.start();
            moduleData = (ModuleDataObjectPath.resolve(Unit.ObjectPathResolverDel) as QuestionAnswerModuleData);
            ApplyModuleData();
            // The old controller is disposed before a new one is made, so a restart does not leave
            // two controllers bound to this widget.
            if (controller != null)
            {
                controller.Dispose();
                controller = null;
            }
            controller = new QuestionAnswerController_v2(this);
            List<cuiRadioButtonGroup> found_cuiRadioButtongroups = TopWindow.Parent.getAllSubWindowsByType<cuiRadioButtonGroup>();
            if(found_cuiRadioButtongroups.Count>0)
            {
                for(int q=0;q<found_cuiRadioButtongroups.Count;q++)
                {
                    cuiRadioButtonGroup thisGroup=found_cuiRadioButtongroups[q];
                    thisGroup.findRadioButtonWindows();
                }
            }

            
            buttons.Clear();
            buttonGroups.Clear();
            ApplyData();
            submitButton = submitButtonPath.resolve(Unit.WindowPathResolverDel) as cuiButton;
            // The cast to object forces a plain reference test, skipping any == operator that
            // cuiButton may overload.
            if ((object)submitButton!=null)
            {
                submitButton.onReleaseDelegate -= HandleonReleaseDelegate;
                submitButton.onReleaseDelegate += HandleonReleaseDelegate;
                // The current ShowSubmitButton value is applied now, and OnShow applies it again
                // each time the button window is shown, so showing the window cannot override the
                // setting.
                @submitButton.Show = ShowSubmitButton;
                submitButton.onWindowShowTrue += OnShow;
            } else
            {
                UnityEngine.Debug.LogError("QuestionAnswerWidget [" + name + "] Error. Path to SubmitButton is invalid. Path [" + (string)submitButtonPath + "]\nIgnore if this is being controlled by a MultiSubmitableWidget.");
            }

            // Locked mode forces the lock; in the other modes lockAnswers keeps whatever value it
            // already had.
            if(mode==Mode.Locked)//force lock if QuestionAnswerWidget_v2.Mode.Locked
            {
                LockAnswers = true;
            }
            // This call is needed even when LockAnswers was just set, because the setter's own
            // call does nothing when lockAnswers was never set or the widget is not yet started.
            apply_LockAnswers();
            apply_ShowExplanations();
        }
        /// <summary>
        /// Clears the selection in every recorded group, then fires OnAnswered with -1 as the
        /// answer index to signal that no answer is chosen, along with each button's current down
        /// state.
        /// </summary>
        public void resetButtons()
        {
            for(int q=0;q<buttonGroups.Count;q++)
            {
                buttonGroups[q].CurrentSelection = null;
            }
            List<bool> downStates = new List<bool>();
            for(int q=0;q<buttons.Count;q++)
            {
                downStates.Add(buttons[q] != null && buttons[q].isDown());
            }
            if(OnAnswered!=null)
            {
                OnAnswered.fire(this, -1, downStates);
            }
        }
        void OnShow(cuiWindow sender)
        {
            sender.Show = ShowSubmitButton;
        }
        void testClick(cuiButton sender)
        {
            UnityEngine.Debug.Log(sender.Name + " : " + sender.State);
        }
        void testRelease(cuiButton sender)
        {
            UnityEngine.Debug.Log(sender.Name + " : " + sender.State);
        }
        /// <summary>
        /// Only raises OnSubmit; subscribers decide how the answers are checked.
        /// </summary>
        public void HandleonReleaseDelegate(cuiButton sender)
        {
            if (OnSubmit != null) OnSubmit(this);
        }
        /// <summary>
        /// Builds one bool per entry in buttons, in answer order, with null buttons counted as not
        /// down; buttonNum is whatever index the group reports.
        /// </summary>
        private void HandleonButtonEvent(cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum)
        {
            List<bool> downStates = new List<bool>();
            for (int q = 0; q < buttons.Count; q++)
            {
                downStates.Add(buttons[q] != null && buttons[q].isDown());
            }
                if (OnAnswered != null) OnAnswered.fire(this, buttonNum, downStates);
                if (OnAnswerCheck != null) OnAnswerCheck(this, buttonNum, downStates);
        }


        /// <summary>
        /// Same dispatch as Generate: only AnswerRows builds a layout, and any other style returns
        /// false with wdt null and empty text lists.
        /// </summary>
        public bool CleanGenerate(out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
        {
            mainText = new List<dtTextInterface>();
            etcText = new List<dtTextInterface>();
            wdt = null;
            switch (style)
            {
                case Style.AnswerRows:
                    {
                        return Generate_AnswerRows(out wdt, out mainText, out etcText);
                    }
            }
            return false;
        }

        public bool Generate(out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
        {
            mainText = new List<dtTextInterface>();
            etcText = new List<dtTextInterface>();
            wdt = null;
            switch (style)
            {
                case Style.AnswerRows:
                    {
                        return Generate_AnswerRows(out wdt, out mainText, out etcText);
                    }
            }
            return false;
        }


        /// <summary>
        /// Loads StyleSheet and picks four templates by window name. It builds a top window holding
        /// one question block with its label and a radio group, plus one answer block per answer
        /// value with a correct or incorrect explanation under each answer button. Every text it
        /// creates goes into etcText, while mainText stays empty.
        /// </summary>
        public bool Generate_AnswerRows(out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
        {
            mainText = new List<dtTextInterface>();
            etcText = new List<dtTextInterface>();

            cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
            reader.loadFromPath(StyleSheet);
            cuiWindowDataType AnswerBlockWDT = null;
            cuiWindowDataType IncorrectExplanationWDT = null;
            cuiWindowDataType CorrectExplanationWDT = null;
            cuiWindowDataType QuestionBlockWDT = null;
            // If two templates share a name, the later one wins.
            foreach(cuiWindowDataType wdt_comp in reader.getWindowsDataType())
            {
                if(wdt_comp.Name=="AnswerBlock")
                {
                    AnswerBlockWDT = wdt_comp;
                }
                if (wdt_comp.Name == "IncorrectExplanation")
                {
                    IncorrectExplanationWDT = wdt_comp;
                }
                if (wdt_comp.Name == "CorrectExplanation")
                {
                    CorrectExplanationWDT = wdt_comp;
                }
                if(wdt_comp.Name=="QuestionBlock")
                {
                    QuestionBlockWDT = wdt_comp;
                }
            }

            cuiWindow replay = cuiWindow.makeWindow(null, "Multichoice.TopWindow");
            replay.RelativeSize = new Vector2f(1, 1);
            // Only one question is built (the loop runs once, with q = 0), so the scale is 1 and
            // the question fills the top window.
            float q_scaleY = 1.0f/1;
            for (int q = 0; q < 1; q++)
            {
                cuiWindow question = cuiFactory.make(QuestionBlockWDT, replay);
                question.Name = "Question" + q;
                question.RelativePos = new Vector2f(question.RelativePos.x, q * q_scaleY);
                question.RelativeSize = new Vector2f(question.RelativeSize.x, q_scaleY);
                cuiLabel question_label = question.getWindowByName<cuiLabel>("line1.cuiLabel");
                question_label.Text = dtText.makeText(data.questionRubricID + ".QuestionText", "Question Text Here");
                etcText.Add(question_label.Text);
                cuiRadioButtonGroup group = cuiRadioButtonGroup.makeRadioButtonGroup(question, data.questionRubricID, data.questionRubricID);
                group.RelativePos = new Vector2f(0, question_label.RelativeSize.y);
                // The group takes the height left below the label: a label at y 0 with height 0.2
                // gives a group at y 0.2 with height 0.8.
                group.RelativeSize = new Vector2f(1, 1 - (question_label.RelativePos.y + question_label.RelativeSize.y));
                group.SelectionOption = SelectionOption;
                // Answers share the group's height equally; with 4 answers each block is 0.25
                // high, placed at y 0, 0.25, 0.5 and 0.75. With no answers the division gives
                // infinity, but the loop below does not run.
                float answerSet_scaleY = 1f / data.answerMetricValues.Count;
                
                for (int a = 0; a < data.answerMetricValues.Count; a++)
                {
                    String answerBlockName = (string)data.answerMetricValues[a];
                    cuiWindow answerBlock = cuiFactory.make(AnswerBlockWDT, group);
                    answerBlock.Name = answerBlockName;
                    cuiRadioButton answerButton = answerBlock.getWindowByName<cuiRadioButton>("Answer");
                    answerButton.MessageText.RawValue=answerBlockName;
                    cuiLabel answerLabel = answerButton.getWindowByName<cuiLabel>("Toggle.cuiLabel");
                    answerLabel.Text = dtText.makeText(answerBlock.Name + ".AnswerText", answerBlockName + " text here");
                    etcText.Add(answerLabel.Text);

                    // Correct answers are matched by index string, for example "1" for the second
                    // answer.
                    if (data.correctAnswers.Contains(a.ToString()))//add some explanations
                    {
                        cuiWindow explanation = cuiFactory.make(CorrectExplanationWDT, answerButton);
                        explanation.Name = "Explanation";
                        cuiLabel explanation_label = explanation.getWindowByType<cuiLabel>();
                        explanation_label.Text = dtText.makeText(answerBlock.Name + ".CorrectExplanation", answerBlockName + " correct explanation");
                        etcText.Add(explanation_label.Text);
                    }
                    else
                    {
                        cuiWindow explanation = cuiFactory.make(IncorrectExplanationWDT, answerButton);
                        explanation.Name = "Explanation";
                        cuiLabel explanation_label = explanation.getWindowByType<cuiLabel>();
                        explanation_label.Text = dtText.makeText(answerBlock.Name + ".IncorrectExplanation", answerBlockName + " incorrect explanation");
                        etcText.Add(explanation_label.Text);
                    }
                    
                    answerBlock.RelativeSize = new Vector2f(answerBlock.RelativeSize.x, answerSet_scaleY);
                    answerBlock.RelativePos = new Vector2f(0, a * answerSet_scaleY);

                }
                
            }

            // The window tree built above is returned as window data.
            wdt = replay.getWindowData();

            return true;
        }

        /// <summary>
        /// Before start, the setter only stores the value; start applies it once the submit button
        /// has been resolved.
        /// </summary>
        [Attribute("EditorHide", "")]
        public bool ShowSubmitButton
        {
            get
            {
                return showSubmitButton;
            }
            set
            {
                showSubmitButton = value;
                if (submitButton!=null) submitButton.Show = value;
            }
        }

        [Attribute("EditorHide", "")]
        public bool LockAnswers
        {
            get { return lockAnswers; }
            set
            {
                lockAnswers = value;
                apply_LockAnswers();
            }
        }
        /// <summary>
        /// Collects every radio group and table under TopWindow, plus the groups of answer buttons
        /// found elsewhere. It rescans each group, sets ReadOnly from LockAnswers, and unbinds
        /// HandleonButtonEvent while locked or rebinds it exactly once while unlocked.
        /// </summary>
        private void apply_LockAnswers()
        {
            if (!IsStarted) { return; }
                List<cuiRadioButtonGroupInterface> allGroups = new List<cuiRadioButtonGroupInterface>();

                allGroups.AddRange(TopWindow.getAllSubWindowsByType<cuiRadioButtonGroup>().Cast<cuiRadioButtonGroupInterface>());
                allGroups.AddRange(TopWindow.getAllSubWindowsByType<cuiRadioButtonTable>().Cast<cuiRadioButtonGroupInterface>());
                for (int q = 0; q < data.answerMetricValues.Count; q++)
                {
                    cuiRadioButton answerButton = data.answerMetricValues[q].getWindow<cuiRadioButton>();
                    if (answerButton != null && !allGroups.Contains(answerButton.RadioButtonGroup))
                    {
                        allGroups.Add(answerButton.RadioButtonGroup);
                    }
                }
                if (allGroups.Count > 0)
                {
                    for (int q = 0; q < allGroups.Count; q++)
                    {
                        cuiRadioButtonGroupInterface group = allGroups[q];
                        if (group is cuiRadioButtonGroup)
                        {
                            ((cuiRadioButtonGroup)group).findRadioButtonWindows();
                        }
                        group.ReadOnly = LockAnswers;
                        if (group.ReadOnly)//do not handle the event when in lock mode, too confusing for the user
                        {
                            group.onButtonEvent -= HandleonButtonEvent;
                        }
                        else
                        {
                            group.onButtonEvent -= HandleonButtonEvent;
                            group.onButtonEvent += HandleonButtonEvent;
                        }
                    }
                }
                foreach (cuiRadioButtonTable table in TopWindow.getAllSubWindowsByType<cuiRadioButtonTable>())
                {
                        table.ReadOnly = LockAnswers;
                }
        }
        [Attribute("EditorHide", "")]
        public bool ShowExplanations
        {
            get { return showExplanations; }
            set
            {
                showExplanations = value;
                apply_ShowExplanations();
            }
        }
        /// <summary>
        /// The flag changes at once, but visibility only updates when the timer fires after
        /// Delay_ShowExplanations_Sec seconds; calling again cancels the pending timer.
        /// </summary>
        public void Animate_ShowExplanations()
        {
            showExplanations = true;
            if (Delay_ShowExplanations_Timer != null)
            {
                Delay_ShowExplanations_Timer.stop();
                Delay_ShowExplanations_Timer = null;
            }
            Delay_ShowExplanations_Timer = new SimpleMainThreadTimer(Delay_ShowExplanations_Sec, apply_ShowExplanations);
            Delay_ShowExplanations_Timer.start();
        }
        /// <summary>
        /// An explanation is shown only when explanations are on and its button is in the DOWN
        /// state; every other explanation window is hidden.
        /// </summary>
        public void apply_ShowExplanations()
        {
            if(!IsStarted) {return;}
                for (int q = 0; q < buttons.Count; q++)
                {
                    cuiWindow explain = buttons[q] != null ? buttons[q].getWindowByName("Explanation") : null;
                    if (explain != null)
                    {
                        explain.Show = showExplanations && buttons[q].State == cuiButton.ButtonState.DOWN;
                    }
                }
        }

    }
}
