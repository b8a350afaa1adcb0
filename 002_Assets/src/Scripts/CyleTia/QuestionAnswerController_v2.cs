/*
 * Connects a question widget's answer and submit events to scoring, keeping the chosen answers,
 * the attempt count, a comma-joined metric string and, when module data exists, a history of
 * submitted choices. Each toggle rebuilds the choices and metric text and enables Submit only when
 * the data reports an answer and every radio group tied to the answer metrics has a selection.
 * Each submit counts an attempt, reveals explanations and, by mode, ends the question at once or
 * only once Solved holds. Dispose removes both subscriptions.
 */
using System.Collections;
using System.Collections.Generic;

using Castle;
using Castle.XML;

using UnityEngine; 

using System;
using Castle.Entities;
using Castle.UI;
using static Castle.Defines;
using Castle.Generics;
using Castle.Layouts;
using Castle.UI.Components.GeneralLayouts;
using System.Xml.Serialization;
using Castle.XML.Readers;
using System.Linq;
using CL = Castle.cmEvent.EventClass;
using PR = Castle.cmEvent.EventPriority;
using IN = Castle.cmEvent.EventInstance;

namespace CyleTia.Widgets 
{
	public class QuestionAnswerController_v2 : IDisposable
	{
		private QuestionAnswerWidget_v2 widget;

		public QuestionAnswerController_v2(QuestionAnswerWidget_v2 widget) 
		{
			this.widget = widget;

			this.widget.OnAnswered += HandleOnAnswered;
			this.widget.OnSubmit += HandleOnSubmit;
		}
		
		public void Dispose() 
		{
			widget.OnAnswered -= HandleOnAnswered;
			widget.OnSubmit -= HandleOnSubmit;
		}
        
        private void HandleOnSubmit(QuestionAnswerWidget_v2 sender)
        {
			
			widget.data.numberOfAttempts++;
            
            if (sender.mode == QuestionAnswerWidget_v2.Mode.SingleAttempt)
            {
                sender.LockAnswers = true;
                widget.ShowSubmitButton = false;

                widget.Animate_ShowExplanations();

                // In single-attempt mode the question ends whatever the result; OnCorrect fires
                // only for a correct answer and is null-checked, unlike Done.
                if(Solved && widget.OnCorrect != null)
                {
                    widget.OnCorrect.fire(widget);
                }
				
                widget.Done.fire(widget);

                // The event carries the button texts built in HandleOnAnswered, so it reports the
                // choice as of the last toggle.
                cmManager.get().addEvent(widget.data.questionRubricID, CL.ACTION, PR.STANDARD, IN.SUCCESS, string.Empty, widget.data.MetricValue);
				
            } 
            else if (sender.mode == QuestionAnswerWidget_v2.Mode.MultipleAttempts) 
            {
                widget.Animate_ShowExplanations();

                if(Solved)
                {
                    sender.LockAnswers = true;
                    widget.ShowSubmitButton = false;

                    if(widget.OnCorrect != null)
                    {
                        widget.OnCorrect.fire(widget);
                    }

                    widget.Done.fire(widget);

                    // Here the event value is the attempt count, such as "3" when the third submit
                    // is the first correct one.
                    cmManager.get().addEvent(widget.data.questionRubricID, CL.ACTION, PR.STANDARD, IN.SUCCESS, string.Empty, widget.data.numberOfAttempts.ToString());
                }
                else
                {
                    widget.Retry_IncorrectAttempt.fire(widget);
                }
            }

			// Runs after either branch, so every submit, right or wrong, appends a new list copied
			// from the chosen answers to Revisions.
			if(widget.moduleData != null) {
				widget.moduleData.Revisions.Add(widget.data.chosenAnswers.ToList());
			}

        }

        /// <summary>
        /// True only when the chosen and correct answers hold the same items. With correct
        /// {"0","2"}, choosing {"0"} fails the second loop and {"0","1","2"} fails the first. Two
        /// empty lists count as solved.
        /// </summary>
        private bool Solved {
            get {
                bool isCorrect = true;
                
                for(int i = 0; i < widget.data.chosenAnswers.Count; i++)
                {
                    if (!widget.data.correctAnswers.Contains(widget.data.chosenAnswers[i]))
                    {
                        isCorrect = false;
                        break;
                    }
                }
                
                for(int i = 0; i < widget.data.correctAnswers.Count; i++)
                {
                    if (!widget.data.chosenAnswers.Contains(widget.data.correctAnswers[i]))
                    {
                        isCorrect = false;
                        break;
                    }
                }   
                return isCorrect;
            }
        }

        private void HandleOnAnswered(QuestionAnswerWidget_v2 sender, int answerButton, List<bool> on)
        {
            widget.data.chosenAnswer = string.Empty;

            for(int i = 0; i < on.Count; i++)
            {
                if(on[i]) {
                    widget.data.addChosenAnswer(i.ToString());
				}
                else {
                    widget.data.removeChosenAnswer(i.ToString());
				}
            }

			string buttons = string.Empty;
			IList<string> chosenAnswers = widget.data.chosenAnswers;
			for(int i = 0; i < chosenAnswers.Count; i++)
			{
				if(i > 0){
					buttons += ",";
				}
				
				// Each chosen answer is a button index stored as a string, so it is parsed to pick
				// that button's text.
				buttons += widget.buttons[int.Parse(chosenAnswers[i])].MessageText.Value;
			}
			widget.data.MetricValue = buttons;
			Debug.Log("<color=orange> QAController_v2.HandleOnAnswered -> widget.data.MetricValue: " + widget.data.MetricValue + " </color>");

			if (sender.mode == QuestionAnswerWidget_v2.Mode.MultipleAttempts) 
			{
                widget.ShowExplanations = false;
            }

			// Several answer entries can share a radio group, so the groups list makes each group
			// count once. Entries without a group are skipped.
			List<cuiRadioButtonGroupInterface> groups = new List<cuiRadioButtonGroupInterface>();

			bool allGroupsAnswered = true;
			
			for(int i = 0; i < widget.data.answerMetricValues.Count; i++)
			{
				cuiRadioButtonGroupInterface group = widget.data.answerMetricValues[i].getWindow<cuiRadioButton>().RadioButtonGroup;

				if(!groups.Contains(group) && group != null) 
				{
					if(group.CurrentSelection != null) {
						Debug.Log("group.CurrentSelection: " + group.Name + " selection: " + ((cuiManagedObject)group.CurrentSelection).Name);
					}

					allGroupsAnswered = allGroupsAnswered && group.CurrentSelection != null;
					groups.Add(group);
				}
			}

			Debug.Log("allGroupsAnswered: " + allGroupsAnswered);

			// Submit shows only when the data counts as answered and no radio group lacks a
			// selection.
			widget.ShowSubmitButton = widget.data.Answered() && allGroupsAnswered;

        }

        public int countCorrect() {
            return widget.data.CountCorrect();
        }
		
	}
}
