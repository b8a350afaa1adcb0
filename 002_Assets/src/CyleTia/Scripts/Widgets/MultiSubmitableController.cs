/*
 * Drives one submit button shared by several child widgets. The button is shown when the
 * configured ShowSubmitEvent fires, and on release every child's HandleonReleaseDelegate runs. In
 * Test mode, attempts from QuestionAnswerWidget_v2 children are summed and reported to cmManager
 * only when each such child has locked its answers. Paths for the button and the event are
 * resolved once in the constructor, and Dispose detaches both handlers.
 */
using System;
using System.IO;//directoryinfo, fileinfo
using System.Xml;//we aren't doing xml no more!
using Castle;

using Castle.Generics;
using Debug = UnityEngine.Debug;

namespace CyleTia.Widgets
{
	public class MultiSubmitableController : IDisposable
	{
		private MultiSubmitableWidget widget;

		private cuiButton submitButton;
		public MultiSubmitableController (MultiSubmitableWidget widget)
		{
			this.widget = widget;

			if(this.widget.SubmitButtonPath != null)
			{
                // The path is resolved through the unit's window resolver, and the result must be
                // a cuiButton.
                submitButton = this.widget.SubmitButtonPath.resolve(this.widget.Unit.WindowPathResolverDel) as cuiButton;
				submitButton.onReleaseDelegate += OnSubmit;
			}

			if(this.widget.ShowSubmitEvent != null)
			{
				this.widget.ShowSubmitEvent.resolve (widget.ObservableEventPathResolverDel);
				this.widget.ShowSubmitEvent.Event += fireShowSubmit;
			}
		}

		public void Dispose ()
		{
			if(submitButton != null)
			{
				submitButton.onReleaseDelegate -= OnSubmit;
			}
			if(widget != null && widget.ShowSubmitEvent != null)
			{
				widget.ShowSubmitEvent.Event -= fireShowSubmit;
			}
		}

		void fireShowSubmit (ConditionalEvent e)
		{
            // Errors are logged instead of thrown, so they do not propagate back into the event
            // that called this.
            try
            {
                widget.ShowSubmitButton = true;
            }
            catch ( System.Exception ex )
            {
                Debug.LogError(ex.Message + "\n" + ex.StackTrace);
            }		
		}
		
		private void OnSubmit (cuiButton sender)
		{
            try
            {
                if (widget.mode == MultiSubmitableWidget.Mode.Test)
                {
                    int numberOfAttempts = 0;
                    bool answeredCorrectly = true;
                    for (int i = 0; i < widget.widgets.Count; i++)
                    {
                        widget.widgets[i].HandleonReleaseDelegate(sender);
                        // Other widget types add no attempts and never block the report.
                        if ((widget.widgets[i] as QuestionAnswerWidget_v2) != null)
                        {
                            QuestionAnswerWidget_v2 widget_v2 = (widget.widgets[i] as QuestionAnswerWidget_v2);
                            numberOfAttempts += widget_v2.data.numberOfAttempts;
                            // A child counts as correct only if it has locked its answers after
                            // handling the release. Example: two locked children with 1 and 3
                            // attempts report "4".
                            if (!widget_v2.LockAnswers)
                            {
                                answeredCorrectly = false;
                            }
                        }
                    }
                    if (answeredCorrectly)
                    {
                        Debug.Log(widget.rubricID);
                        Debug.Log(widget.Name);

                        cmManager.get().addEvent(widget.rubricID, cmEvent.EventClass.ACTIVITY, cmEvent.EventPriority.DEFAULT, cmEvent.EventInstance.INITIALIZE, widget.Name, numberOfAttempts.ToString());
                    }
                }
                else
                {
                    for (int i = 0; i < widget.widgets.Count; i++)
                    {
                        widget.widgets[i].HandleonReleaseDelegate(sender);
                    }
                }
                // Hidden after every submit, right or wrong; fireShowSubmit shows it again.
                widget.ShowSubmitButton = false;
            } 
            catch(Exception e)
            {
                Debug.LogError("Woo! I fired. But something unexpected happened and I can't send your data to SABLE.\n" + e.Message + "\n" + e.StackTrace);
            }
		}
	}
}
