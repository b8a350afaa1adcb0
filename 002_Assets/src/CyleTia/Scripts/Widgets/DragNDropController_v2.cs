using CyleTia.Widgets;
using Castle;
using  System;

namespace CyleTia.Widgets{
	public class DragNDropController_v2: System.IDisposable
	{
        public delegate bool EvaluationDelegate ( cuiSnappableDraggableWindow sender );
		private DragNDropWidget_v2 widget;

        private class DragNDropGrade
        {
            public DragNDropData data;
        }
        private EvaluationDelegate EvaluationEvent;

        public DragNDropController_v2(DragNDropWidget_v2 widget)
		{
			this.widget = widget;
            this.widget.OnDrag += HandleOnDrag;
            this.widget.OnDrop += HandleOnDrop;
            this.widget.OnReset += HandleOnReset;
            this.widget.OnSubmit += HandleOnSubmit;
            this.widget.OnLoad += HandleOnLoad;
			
			if(this.widget.LockAnswers)
			{
				this.widget.ShowSubmitButton = false;
				this.widget.ShowResetButton = false;
			}
			else
			{
				updateButtons();
			}
            EvaluationEvent = new EvaluationDelegate(evaluateRightWrong);
		}

        /// <summary>
        /// Removes all the events registered in the constructor
        /// </summary>
		public void Dispose()
		{
			widget.OnDrag -= HandleOnDrag;
            widget.OnDrop -= HandleOnDrop;
            widget.OnReset -= HandleOnReset;
            widget.OnSubmit -= HandleOnSubmit;
            widget.OnLoad -= HandleOnLoad;
		}
     

        /// <summary>
        /// Updates the Show of the Submit and Reset buttons based on the number of unfilled drop positions counted via countUnfilledDropPositions
        /// </summary>
        private void updateButtons()
        {
            int unfilledDropPositions = countUnfilledDropPositions(widget);

            widget.ShowResetButton = unfilledDropPositions < widget.dragWindows.Count && !widget.LockAnswers;
            widget.ShowSubmitButton = unfilledDropPositions == 0 && !widget.LockAnswers;

            if (unfilledDropPositions == 0)
            {
                widget.OnAllAnswersFilled.fire(widget);
            }

        }

        #region droppers

        private void HandleOnDrag ( DragNDropWidget_v2 sender, cuiDraggableWindow snapper )
        {

        }

        /// <summary>
        /// Handles the OnDrop event fired in the DragNDropWidget.
        /// Where players will be able to first confirm a drop has taken place over a location.
        /// Prevents the user from dropping multiple before an answer is submitted.
        /// </summary>
        /// <param name="sender">DragNDropWidget</param>
        /// <param name="snapper">Dropper</param>
		private void HandleOnDrop ( DragNDropWidget_v2 sender, cuiSnappableDraggableWindow snapper )
		{
			widget.ShowIncorrectWindow = false;
			if(snapper.SnappedTo != null)
			{
				//find double snaps and reset the other one that had the same one
				for(int i = 0; i < sender.dragWindows.Count; i++)
				{
					if(sender.dragWindows[i] != snapper && sender.dragWindows[i].SnappedTo == snapper.SnappedTo)
					{
						//it was the same snap as the one you just dropped
						if(!sender.dragWindows[i].locked)
						{//only undrop it if it's not locked
							foreach (var item in widget.Data)
							{
								if(item.DragWindowPath.Window == sender.dragWindows[i])
								{
									item.droppedPosition = null;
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

				if(snapper.SnappedTo != null)
				{
                    for ( int i = 0; i < widget.Data.Count; i++ )
                    {
                        //set the droppedPosition so the answer can be graded
                        if (widget.Data[i].DragWindowPath.Window == snapper)
                        {
                            widget.Data[i].droppedPosition = snapper.SnappedTo.Name;
                        }

                    }
				}
			}
			else
			{
				foreach (var item in sender.Data)
				{
					if(item.DragWindowPath ==snapper.getPathToAnyRelative(widget.TopWindow))
					{
						item.droppedPosition = null;
					}
				}
			}
			
			updateButtons();
		}

		public static int countUnfilledDropPositions(DragNDropWidget_v2 sender)
		{
			int unfilledDropPositions = sender.dropWindows.Count;
			for(int i = 0; i < sender.dragWindows.Count; i++)
			{

				if(sender.dragWindows[i].SnappedTo != null && sender.dropWindows.Contains(sender.dragWindows[i].SnappedTo))
				{
					unfilledDropPositions--;
				}
			}

			return unfilledDropPositions;
		}
		
        /// <summary>
        /// Handles what happens when the DragNDropWidget_v2 fires the OnReset Event. 
        /// undrops any unlocked dropper and attempts to reset it's locked data.
        /// </summary>
        /// <param name="sender">DragNDropWidget_v2</param>
		private void HandleOnReset(DragNDropWidget_v2 sender)
        {
			widget.ShowResetButton = false;
            for ( int i = 0; i < widget.dragWindows.Count; i++ )
			{
				if(!widget.dragWindows[i].locked)
				{
					widget.dragWindows[i].reset();
                    try
                    {
                        var data = widget.Data.Find(x => x.DragWindowPath.Window == widget.dragWindows[i]);
                        data.droppedPosition = null;
                        data.locked = false;
                    }
                    catch (Exception)
                    {}
				}
			}
			widget.ShowIncorrectWindow = false;
			sender.ShowSubmitButton = false;
			updateButtons();
        }
        /// <summary>
        /// Handles what happens when the DragNDropWidget_v2 fires the OnLoad Event. 
        /// </summary>
        /// <param name="sender">DragNDropWidget_v2</param>
        private void HandleOnLoad(DragNDropWidget_v2 sender)
        {
			
        }

        /// <summary>
        /// Handles the logic that is supposed to occur when the DragNDropWidget_v2 fires the OnSubmit Event.
        /// </summary>
        /// <param name="sender">DragNDropWidget_v2</param>
		private void HandleOnSubmit (DragNDropWidget_v2 sender)
		{
			widget.NumberOfAttempts++;
			widget.ShowSubmitButton = false;
			widget.ShowResetButton = false;
            int numberCorrect = countCorrect();
            if (sender.mode == DragNDropWidget_v2.Mode.Pretest_SingleAttempt)
            {
                var totalNumberCorrect = numberCorrect;
                sender.LockAnswers = true;
                widget.ShowSubmitButton = false;
                widget.ShowResetButton = false;
                widget.ShowCorrectWindow = totalNumberCorrect == widget.dragWindows.Count;
                widget.ShowIncorrectWindow = !(totalNumberCorrect == widget.dragWindows.Count);

				widget.Assessment.MetricValue = totalNumberCorrect.ToString();

				if(widget.Assessment.RubricID == string.Empty)
				{
					UnityEngine.Debug.LogError("ERROR! DnDWidget does not have a RubricID defined");
				}
				cmManager.AddEvent(cmEvent.makeEvent(widget.Assessment.RubricID, cmEvent.EventClass.ACTIVITY, cmEvent.EventPriority.DEFAULT, cmEvent.EventInstance.INITIALIZE, string.Empty, widget.Assessment.MetricValue));
				
                widget.setDone();
            }
            else if (sender.mode == DragNDropWidget_v2.Mode.Test)
			{
				
				if(numberCorrect == widget.dragWindows.Count || numberCorrect == widget.dropWindows.Count)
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
                    UnityEngine.Debug.Log("Retry until complete REPEAT");
                    foreach (var drag in widget.dragWindows)
					{
						if (!EvaluationEvent(drag) || !possibleCorrectAnswer(drag))//it's incorrect
						{

							if(widget.AllowResetPositionOnGrade)
							{//needs to be able to reset

                                if (!drag.locked)
                                {
                                    drag.reset();

                                    try
                                    {
                                        var data = widget.Data.Find(x => x.DragWindowPath.Window == drag);
                                        data.droppedPosition = null;
                                        data.locked = false;
                                    }
                                    catch (Exception)
                                    {}
                                }
							}
						}
						else
						{
							//lock it in place but allow it to stay
							drag.locked = true;

                            try
                            {
                                var data = widget.Data.Find(x => x.DragWindowPath.Window == drag);
                                data.locked = true;
                            }
                            catch (Exception)
                            {}
						}
					}
					widget.ShowIncorrectWindow = true;
				}
                updateButtons();
			}
			
		}
		
        /// <summary>
        /// Counts the number of EvaluationEvent gets triggered to validate child drag windows of the widget
        /// </summary>
        /// <returns>Number of matched dragWindows</returns>
		public int countCorrect()
		{
			int correct = 0;
			foreach (cuiSnappableDraggableWindow drag in widget.dragWindows)
			{
                if (EvaluationEvent != null && EvaluationEvent(drag))
				{
					correct++;
				}
			}
			return correct;
		}
		
        /// <summary>
        /// Sets the evaluation method the controller will use to evaluate widget children
        /// </summary>
        /// <param name="method">EvaluationDelegate</param>
        public void SetNewEvalMethod(EvaluationDelegate method)
        {
            EvaluationEvent = method;
        }

        /// <summary>
        /// Default evaluation delegate.
        /// </summary>
		private bool evaluateRightWrong(cuiSnappableDraggableWindow drag)
		{
			foreach (var data in widget.Data)
			{
                if (data.DragWindowPath.str == widget.TopWindow.Parent.getPathToAnyRelative(drag).str && data.correctDropPaths != null && drag.SnappedTo != null)
				{
                    return data.correctDropPaths.Exists(path => path.str == widget.TopWindow.Parent.getPathToAnyRelative(drag.SnappedTo).str);
				}
			}
			return false;
		}

        private bool possibleCorrectAnswer(cuiSnappableDraggableWindow drag)
        {
            foreach (var data in widget.Data)
            {
                if(data.DragWindowPath.str == widget.TopWindow.Parent.getPathToAnyRelative(drag).str)
                {
                    return data.correctDropPaths !=null && data.correctDropPaths.Count >0;
                }
            }
            return false;
        }

        #endregion
	}

}
