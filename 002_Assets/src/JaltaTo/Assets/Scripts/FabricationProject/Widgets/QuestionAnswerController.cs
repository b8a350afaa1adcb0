/*
 * Drives a question widget through answering and submitting, keeping chosen answers and the
 * attempt count in the widget's data. Toggle changes rewrite the chosen answers and enable Submit
 * once the data reports an answer. Each submit counts an attempt and then, by mode, either ends
 * the question at once or ends it only when the choice matches the correct answers, recording an
 * event through cmManager when the question ends.
 */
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
using CL = Castle.cmEvent.EventClass;
using PR = Castle.cmEvent.EventPriority;
using IN = Castle.cmEvent.EventInstance;

namespace CyleTia 
{
	public class QuestionAnswerController : IDisposable
	{
		private QuestionAnswerWidget widget;

		/// <summary>
		/// onAnswered is passed by ref so the += below adds the handler to the caller's own
		/// delegate, not to a copy.
		/// </summary>
		public QuestionAnswerController(QuestionAnswerWidget widget, ref QuestionAnswerWidget.QuestionAnswerWidgetQuestionEvent onAnswered) 
		{
			this.widget = widget;
			
			onAnswered += HandleOnAnswered;
			
			this.widget.OnSubmit += HandleOnSubmit;

		}
		
		public void Dispose() 
		{
			widget.OnSubmit -= HandleOnSubmit;

		}
		
		private void HandleOnSubmit(QuestionAnswerWidget sender)
		{
			widget.data.numberOfAttempts++;

			Debug.Log ("widget.data.correctAnswers: " + widget.data.correctAnswer + " widget.data.chosenAnswers:" + widget.data.chosenAnswer);
			
			if (sender.mode == QuestionAnswerWidget.Mode.SingleAttempt)
			{
				sender.LockAnswers = true;
				widget.ShowSubmitButton = false;
				
				widget.Done.fire(widget);
				
				widget.ShowExplanations = true;

				string buttons = string.Empty;

				for(int i = 0; i<widget.data.chosenAnswers.Count; i++)
				{
					if(i > 0){
						buttons += ",";
					}

					// Chosen answers are button indices stored as strings; chosen ["0","2"] gives
					// the texts of buttons 0 and 2 joined by a comma.
					buttons += widget.buttons[int.Parse(widget.data.chosenAnswers[i])].MessageText.Value;
				}

				cmManager.get().addEvent(widget.data.questionRubricID, CL.ACTION, PR.STANDARD, IN.SUCCESS, string.Empty, buttons);
				
			} 
			else if (sender.mode == QuestionAnswerWidget.Mode.MultipleAttempts) 
			{
				widget.ShowExplanations = true;
				widget.apply_ShowExplanations();

				bool isCorrect = true;

				// Both loops together test set equality. With correct {"1","3"}, choosing {"1"}
				// fails the second loop and {"1","3","4"} fails the first.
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

				if(isCorrect)
				{
					sender.LockAnswers = true;
					widget.ShowSubmitButton = false;
					
					widget.Done.fire(widget);

					cmManager.get().addEvent(widget.data.questionRubricID, CL.ACTION, PR.STANDARD, IN.SUCCESS, string.Empty, widget.data.numberOfAttempts.ToString());
				}
				else
				{
					widget.Retry_IncorrectAttempt.fire(widget);
				}
			}
		}
		
		private void HandleOnAnswered(QuestionAnswerWidget sender, int answer, List<bool> on)
		{
			widget.data.chosenAnswer = string.Empty;

			// Index i of on is taken as button i, so each toggle adds or removes the string form
			// of its index.
			for(int i = 0; i < on.Count; i++)
			{
				if(on[i])
				{
					widget.data.addChosenAnswer(i.ToString());
				}
				else
				{
					widget.data.removeChosenAnswer(i.ToString());
				}
			}

			if (sender.mode == QuestionAnswerWidget.Mode.MultipleAttempts) 
			{
				widget.ShowExplanations = false;
			}
			
			widget.ShowSubmitButton = widget.data.Answered();
		}
	}
}
