/*
 * Connects a player widget's play, pause and stop conditions to its animation controller. The
 * constructor subscribes a handler to each condition present, and Dispose removes the same ones.
 * Each handler acts on the widget's named animation and then fires the matching OnPlay, OnPause or
 * OnStop event.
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
	public class PlayerController : IDisposable
	{
		private iPlayerWidget_v1 widget;
		public PlayerController(iPlayerWidget_v1 widget)
		{
			this.widget = widget;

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
		}

		public virtual void Dispose()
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
		}

		private void play(ConditionalEvent eve) 
		{
			// With no animation controller the condition is ignored and no event fires.
			if(widget.AnimatedController != null) 
			{
				widget.AnimatedController.play(widget.AnimationName);
				widget.OnPlay.fire(widget);
			}
		}
		
		private void pause(ConditionalEvent eve)
		{
			if(widget.AnimatedController != null)
			{
				widget.AnimatedController.pause(widget.AnimationName);
				widget.OnPause.fire(widget);
			}
		}
		
		private void stop(ConditionalEvent eve)
		{
			if(widget.AnimatedController != null)
			{
				widget.AnimatedController.stop(widget.AnimationName);
				widget.OnStop.fire(widget);
			}
		}
	}
}
