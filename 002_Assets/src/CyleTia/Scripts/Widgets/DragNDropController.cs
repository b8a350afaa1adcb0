/*
 * Grades a drag-and-drop exercise by listening to the widget's drop, reset, submit and load
 * events. Each drop is mirrored into the widget's Data entries, matched by drag window name, as
 * droppedPosition, and updateButtons recomputes Reset and Submit visibility from how many drop
 * windows are still empty. On submit, countCorrect checks each drag window against its entry's
 * correctDropNames. Pretest_SingleAttempt grades once and reports the score. Test mode reports the
 * attempt count once everything is right; otherwise it locks correct pieces and may send wrong
 * ones back. Dispose detaches the four handlers.
 */
using CyleTia.Widgets;
using Castle;
using  System;

namespace CyleTia.Widgets{
	public class DragNDropController: System.IDisposable
	{
		private DragNDropWidget widget;

		private class DragNDropGrade
		{
			public DragNDropData data;
			private bool correct;

		}

		public DragNDropController (DragNDropWidget widget)
		{
			this.widget = widget;
			this.widget.OnDrop += new DragNDropWidget.DragNDropWidgetSnapEvent(HandleOnDrop);
			this.widget.OnReset += new DragNDropWidget.DragNDropWidgetEvent(HandleOnReset);
			this.widget.OnSubmit += new DragNDropWidget.DragNDropWidgetEvent(HandleOnSubmit);
            this.widget.OnLoad += new DragNDropWidget.DragNDropWidgetEvent(HandleOnLoad);
			
			// When answers are already locked at construction, both buttons stay hidden however
			// many targets are filled.
			if(this.widget.LockAnswers)
			{
				this.widget.ShowSubmitButton = false;
				this.widget.ShowResetButton = false;
			}
			else
			{
				updateButtons();
			}
		}

		public void Dispose()
		{
			// Removing a newly created delegate still detaches the handler, because delegate
			// removal compares target and method rather than instance.
			widget.OnDrop -= new  DragNDropWidget.DragNDropWidgetSnapEvent(HandleOnDrop);
			widget.OnReset -= new DragNDropWidget.DragNDropWidgetEvent(HandleOnReset);
			widget.OnSubmit -= new DragNDropWidget.DragNDropWidgetEvent(HandleOnSubmit);
            widget.OnLoad -= new DragNDropWidget.DragNDropWidgetEvent(HandleOnLoad);
		}
     

        private void updateButtons()
        {
			// Example: 4 drop windows and 1 snapped drag window give 3 unfilled; Reset shows if 3
			// is below dragWindows.Count, and Submit only once the count reaches 0. Both stay
			// hidden while LockAnswers is set.
			int unfilledDropPositions = countUnfilledDropPositions(widget);
			widget.ShowResetButton = unfilledDropPositions < widget.dragWindows.Count && !widget.LockAnswers;
			widget.ShowSubmitButton = unfilledDropPositions == 0 && !widget.LockAnswers;
        }

		private void HandleOnDrop(DragNDropWidget sender, cuiSnappableDraggableWindow snapper)
		{
			widget.ShowIncorrectWindow = false;
			// A null SnappedTo means the piece landed outside any target, so the else branch
			// clears its recorded position.
			if(snapper.SnappedTo != null)
			{
				//find double snaps and reset the other one that had the same one
				for(int i = 0; i < sender.dragWindows.Count; i++)
				{
					// Only one piece may occupy a target. An unlocked occupant is sent back and
					// its Data cleared, while a locked occupant keeps the spot and the new piece
					// is sent back instead.
					if(sender.dragWindows[i] != snapper && sender.dragWindows[i].SnappedTo == snapper.SnappedTo)
					{
						//it was the same snap as the one you just dropped
						if(!sender.dragWindows[i].locked)
						{//only undrop it if it's not locked
							foreach (var item in widget.Data)
							{
								if(item.DragWindowName == sender.dragWindows[i].Name)
								{
									item.droppedPosition= null;
								}
							}
							sender.dragWindows[i].reset();

						}
						else
						{
							snapper.reset();
						}
					}
				}

				// Checked again because the loop above may have reset the dropped piece itself.
				if(snapper.SnappedTo != null)
				{
					foreach (var item in widget.Data)
					{
						//set the droppedPosition so the answer can be graded
						if(item.DragWindowName == snapper.Name)
						{
							item.droppedPosition = snapper.SnappedTo.Name;
						}

					}
				}
			}
			else
			{
				foreach (var item in sender.Data)
				{
					if(item.DragWindowName == snapper.Name)
					{
						item.droppedPosition = null;
					}
				}
			}
			
			updateButtons();
		}

		public static int countUnfilledDropPositions(DragNDropWidget sender)
		{
			// Starts from the drop-window count and subtracts one per snapped drag window. Since
			// HandleOnDrop keeps one piece per target, the result is the number of empty targets.
			int unfilledDropPositions = sender.dropWindows.Count;
			for(int i = 0; i < sender.dragWindows.Count; i++)
			{
				if(sender.dragWindows[i].SnappedTo != null)
				{
					unfilledDropPositions--;
				}
			}
			return unfilledDropPositions;
		}
		
		private void HandleOnReset(DragNDropWidget sender)
        {
			widget.ShowResetButton = false;
			for(int i = 0; i < widget.dragWindows.Count; i++ )
			{
				if(!widget.dragWindows[i].locked)
				{
					widget.dragWindows[i].reset();
					// Data[i] is taken to belong to dragWindows[i]. Locked pieces, which were
					// graded correct, keep their position and data.
					widget.Data[i].droppedPosition = null;
					widget.Data[i].locked = false;

				}
			}
			widget.ShowIncorrectWindow = false;
			sender.ShowSubmitButton = false;
			updateButtons();
        }
        private void HandleOnLoad(DragNDropWidget sender)
        {
			
        }
		private void HandleOnSubmit (DragNDropWidget sender)
		{
			UnityEngine.Debug.Log("DnD.HandleOnSubmit");
			widget.NumberOfAttempts++;
			widget.ShowSubmitButton = false;
			widget.ShowResetButton = false;
            int numberCorrect = countCorrect();
            // Single-attempt grading: answers lock, the correct or incorrect window depends on
            // whether every drag window was right, and the metric sent is the number correct.
            if (sender.mode == DragNDropWidget.Mode.Pretest_SingleAttempt)
            {
                var totalNumberCorrect = numberCorrect;
                sender.LockAnswers = true;
                widget.ShowSubmitButton = false;
                widget.ShowResetButton = false;
                widget.ShowCorrectWindow = totalNumberCorrect == widget.dragWindows.Count;
                widget.ShowIncorrectWindow = !(totalNumberCorrect == widget.dragWindows.Count);

				widget.Assessment.MetricValue = totalNumberCorrect.ToString();

				// An empty RubricID is only logged; the event is still sent.
				if(widget.Assessment.RubricID == string.Empty)
				{
					UnityEngine.Debug.LogError("ERROR! DnDWidget does not have a RubricID defined");
				}
				cmManager.AddEvent(cmEvent.makeEvent(widget.Assessment.RubricID, cmEvent.EventClass.ACTIVITY, cmEvent.EventPriority.DEFAULT, cmEvent.EventInstance.INITIALIZE, string.Empty, widget.Assessment.MetricValue));
				
                widget.setDone();
            }
            else if (sender.mode == DragNDropWidget.Mode.Test)
			{
				// Success needs every drag window correct. The metric is the attempt count, for
				// example 3 after two failed submits.
				if(numberCorrect == widget.dragWindows.Count)
				{
					widget.ShowCorrectWindow = true;
					widget.ShowIncorrectWindow = false;
						
					widget.ShowSubmitButton = false;
					widget.ShowResetButton = false;
					sender.LockAnswers = true;
					widget.Assessment.MetricValue = widget.NumberOfAttempts.ToString();

					if(widget.Assessment.RubricID == string.Empty)
					{
						UnityEngine.Debug.LogError("ERROR! DnDWidget does not have a RubricID defined");
					}
					cmEvent eve = cmEvent.makeEvent(widget.Assessment.RubricID, cmEvent.EventClass.ACTIVITY, cmEvent.EventPriority.DEFAULT, cmEvent.EventInstance.COMPLETE, string.Empty, widget.Assessment.MetricValue);
					UnityEngine.Debug.Log  ("send event: " + eve.ToString());
					cmManager.AddEvent(eve);
						
					widget.setDone();
				}
				else
				{
					// On a wrong attempt, correct pieces are locked so later resets skip them.
					// Wrong ones are sent back only when AllowResetPositionOnGrade is set;
					// otherwise they stay for the user to move.
					for(int i = 0; i < widget.dragWindows.Count; i++)
					{
						cuiSnappableDraggableWindow drag = widget.dragWindows[i];
						if(!evaluateRightWrong(drag))//it's incorrect
						{
							if(widget.AllowResetPositionOnGrade)
							{//needs to be able to reset
								drag.reset();
								widget.Data[i].droppedPosition = null;
								widget.Data[i].locked = false;
							}
						}
						else
						{
							//lock it in place but allow it to stay
							drag.locked = true;
							widget.Data[i].locked = true;
						}
					}
					widget.ShowIncorrectWindow = true;
				}
			}
			// Runs last so the buttons reflect the locks and resets above. In any other mode
			// nothing is graded, and this restores the buttons hidden at the top.
			updateButtons();
		}
		
		private int countCorrect()
		{
			int correct = 0;
			foreach (var drag in widget.dragWindows)
			{
				if(evaluateRightWrong(drag))
				{
					correct++;
				}
			}
			return correct;
		}

		private bool evaluateRightWrong(cuiSnappableDraggableWindow drag)
		{
			foreach (var data in widget.Data)
			{
				// The first entry with this drag window's name and non-null correctDropNames
				// decides the grade. A piece that is not snapped, or has no such entry, counts as
				// wrong.
				if(data.DragWindowName == drag.Name && data.correctDropNames != null && drag.SnappedTo != null)
				{
					return data.correctDropNames.Contains(drag.SnappedTo.Name);
				}
			}
			return false;
		}
		
	}

}
