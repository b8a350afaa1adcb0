/*
 * Drives an animated player widget from six conditional events. Play, pause and stop act on the
 * clip named at AnimationNames[CurrentAnimation], next and prev move that index, and reset stops
 * the current clip and returns to the first. The constructor attaches a handler to each condition
 * that is not null, and Dispose detaches the same ones, so the widget's condition fields should
 * not change in between. The handlers are virtual so subclasses can replace them.
 */
using UnityEngine;
using System;
using Castle.UI;
using Castle;
using Castle.Layouts;
using Castle.UI.Components.GeneralLayouts;
using static Castle.Defines;
using Castle.Generics;
using System.Xml.Serialization;

namespace CyleTia.Widgets
{
	public class PlayerController_v2 : IDisposable
	{
		private PlayerWidget_v2 widget;
		public PlayerController_v2(PlayerWidget_v2 widget)
		{
			this.widget = widget;


			if(widget.PlayCondition != null) widget.PlayCondition.Event -= play;
			if(widget.PauseCondition != null) widget.PauseCondition.Event -= pause;
			if(widget.StopCondition != null) widget.StopCondition.Event -= stop;
			if(widget.NextCondition != null) widget.NextCondition.Event -= next;
			if(widget.PrevCondition != null) widget.PrevCondition.Event -= prev;
			if(widget.ResetCondition != null) widget.ResetCondition.Event -= reset;
			
			if(widget.PlayCondition != null)
			{
				widget.PlayCondition.Event += play;
			}
			
			if(widget.PauseCondition != null)
			{
				widget.PauseCondition.Event += pause;
			}
			
			if(widget.StopCondition != null)
			{
				widget.StopCondition.Event += stop;
			}

			if(widget.NextCondition != null)
			{
				widget.NextCondition.Event += next;
			}
			
			if(widget.PrevCondition != null)
			{
				widget.PrevCondition.Event += prev;
			}
			
			if(widget.ResetCondition != null)
			{
				widget.ResetCondition.Event += reset;
			}
		}
		
		public void Dispose()
		{
			if(widget.PlayCondition != null)
			{
				widget.PlayCondition.Event -= play;
			}
			
			if(widget.PauseCondition != null)
			{
				widget.PauseCondition.Event -= pause;
			}
			
			if(widget.StopCondition != null)
			{
				widget.StopCondition.Event -= stop;
			}
			
			if(widget.NextCondition != null)
			{
				widget.NextCondition.Event -= next;
			}
			
			if(widget.PrevCondition != null)
			{
				widget.PrevCondition.Event -= prev;
			}
			
			if(widget.ResetCondition != null)
			{
				widget.ResetCondition.Event -= reset;
			}
		}

		/// <summary>
		/// Requires CurrentAnimation to be a valid index into AnimationNames; with no
		/// AnimatedController nothing happens.
		/// </summary>
		protected virtual void play(ConditionalEvent eve) 
		{
			if(widget.AnimatedController != null) 
			{
				widget.AnimatedController.play(widget.AnimationNames[widget.CurrentAnimation]);
			}
		}
		
		protected virtual void pause(ConditionalEvent eve)
		{
			if(widget.AnimatedController != null)
			{
				widget.AnimatedController.pause(widget.AnimationNames[widget.CurrentAnimation]);
			}
		}
		
		protected virtual void stop(ConditionalEvent eve)
		{
			if(widget.AnimatedController != null)
			{
				widget.AnimatedController.stop(widget.AnimationNames[widget.CurrentAnimation]);
			}
		}

		/// <summary>
		/// Only moves the index without playing; the next play call uses the new clip. Example:
		/// with three names, index 1 becomes 2, and at 2 it stays 2.
		/// </summary>
		protected virtual void next(ConditionalEvent eve)
		{
			Debug.Log("Next");
			
			if(widget.CurrentAnimation + 1 < widget.AnimationNames.Count) {
				widget.CurrentAnimation++;
			}
		}
		
		protected virtual void prev(ConditionalEvent eve)
		{
			Debug.Log("Prev");
			
			// At index 0 the index stays where it is and showResetButton is called instead.
			if(widget.CurrentAnimation > 0) {
				widget.CurrentAnimation--;
			} else {
				showResetButton(); 
			}
		}
		
		/// <summary>
		/// Empty hook for subclasses, called when prev is requested at the first clip.
		/// </summary>
		protected virtual void showResetButton()
		{
		}
		
		protected virtual void reset(ConditionalEvent eve)
		{
			if(widget.AnimatedController != null)
			{
				widget.AnimatedController.stop(widget.AnimationNames[widget.CurrentAnimation]);
			}

			widget.CurrentAnimation = 0; // mend: set before the stop, which then stopped the first clip instead of the current one
		}
	}
}
