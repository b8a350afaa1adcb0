/*
 * Links a multiple-choice widget's events to its data: each answer is stored and decides whether
 * Submit shows, and a submit in Test mode locks the answers, fires Done, shows explanations and
 * sends one cmManager event per question rubric ID.
 */
using System;
using System.IO;//directoryinfo, fileinfo
using System.Xml;//we aren't doing xml no more!
using Castle;
using CyleTia.Widgets;


namespace CyleTia{
	public class MultipleChoiceController: IDisposable
	{
		private MultipleChoiceWidget widget;

        public MultipleChoiceController ( MultipleChoiceWidget widget )
		{
			this.widget = widget;
			this.widget.OnAnswered += HandleOnAnswered;
			this.widget.OnSubmit += new MultipleChoiceWidget.MultipleChoiceWidgetEvent(HandleOnSubmit);
		}
		
		public void Dispose ()
		{
			widget.OnAnswered -= HandleOnAnswered;
			widget.OnSubmit -= HandleOnSubmit;
		}
		
		private void HandleOnSubmit (MultipleChoiceWidget sender)
		{	
			if(sender.mode == MultipleChoiceWidget.Mode.Test)
			{	
				sender.LockAnswers = true;
				widget.ShowSubmitButton = false;
				widget.Done.fire(widget);

				widget.ShowExplanations = true;


				// Index i serves as both the rubric position and the question number, so
				// questionRubricIDs must follow question order.
				for(int i = 0; i < widget.data.questionRubricIDs.Count; i++)
				{
					cmManager.AddEvent (widget.data.questionRubricIDs[i], cmEvent.EventClass.MULTIPLECHOICE, cmEvent.EventPriority.DEFAULT, cmEvent.EventInstance.INITIALIZE, string.Empty, widget.data.getChosenAnswerForQuestion (i));
				}
			}
		}
		
		private void HandleOnAnswered (MultipleChoiceWidget sender, int question, int answer)
		{
			// A repeat answer to the same question overwrites the earlier one.
			widget.data.chosenAnswers[question] = answer;
			widget.ShowSubmitButton = widget.data.allAnswered();
		}
		
	}
	
}
