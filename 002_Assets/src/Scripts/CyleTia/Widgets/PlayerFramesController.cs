/*
 * Runs keyframes along a widget's animation. On each window update while the animation plays, it
 * starts every keyframe that has not fired and whose progress value the animation has passed. A
 * stop resets all keyframes so they can fire again. A keyframe with the Freeze action pauses the
 * animation when it starts and resumes it when it ends.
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
	public class PlayerFramesController : IDisposable
	{
		private iPlayerWidgetWithKeyframes widget;
		public PlayerFramesController(iPlayerWidgetWithKeyframes keysWidget)
		{
			widget = keysWidget;

			if(widget.AnimatedController != null)
			{
				// Removing before adding keeps each handler subscribed once, even if the
				// controller or keyframe was already wired.
				widget.AnimatedController.OnAnimationStateChange -= onStateChange;
				widget.AnimatedController.OnAnimationStateChange += onStateChange;
			}
			
			for(int i = 0; i < widget.KeyFrames.Count; i++) 
			{
				widget.KeyFrames[i].OnStart -= StartFrame;
				widget.KeyFrames[i].OnEnd -= EndFrame;
				
				widget.KeyFrames[i].OnStart += StartFrame;
				widget.KeyFrames[i].OnEnd += EndFrame;
			}

			
			widget.TopWindow.OnWindowUpdateEvent -= OnUpdate;
			widget.TopWindow.OnWindowUpdateEvent += OnUpdate;

		}

		public void Dispose()
		{
			if(widget.AnimatedController != null)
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

			for(int i = 0; i < widget.KeyFrames.Count; i++) 
			{
				widget.KeyFrames[i].OnStart -= StartFrame;
				widget.KeyFrames[i].OnEnd -= EndFrame;
			}

			widget.TopWindow.OnWindowUpdateEvent -= OnUpdate;
		}

		private void OnUpdate(cuiWindow sender)
		{
			if(widget.AnimatedController != null)
			{
				if(widget.AnimatedController.State == cuiAnimatedTexturedWindow.AnimationState.PLAYING)
				{
					for(int i = 0; i < widget.KeyFrames.Count; i++) 
					{
						// The comparison is strict: a keyframe at 0.5 starts on the first update
						// where Progress exceeds 0.5. A keyframe whose Fired flag is set is
						// skipped.
						if(!widget.KeyFrames[i].Fired && widget.AnimatedController.Progress > widget.KeyFrames[i].ProgressValue)
						{
							widget.KeyFrames[i].start();
						}
					}
				}
			}
			else
			{
				Debug.LogError(widget.Name + " widget.AnimatedController == null");
			}
		}

		private void onStateChange(AnimationController sender, string animationName, cuiAnimatedTexturedWindow.AnimationState state)
		{
			// Only PLAYING, STOPPED and PAUSED are handled; any other state is ignored.
			switch(state)
			{
				case cuiAnimatedTexturedWindow.AnimationState.PLAYING:
					play(null);
					break;
				case cuiAnimatedTexturedWindow.AnimationState.STOPPED:
					stop(null);
					break;
				case cuiAnimatedTexturedWindow.AnimationState.PAUSED:
					pause(null);
					break;
			}
		}

		private void play(ConditionalEvent eve) 
		{
			
		}
		
		private void pause(ConditionalEvent eve)
		{
			
		}
		
		private void stop(ConditionalEvent eve)
		{
			// Resetting every keyframe here is the only work a state change does, since play and
			// pause are empty.
			for(int i = 0; i < widget.KeyFrames.Count; i++) 
			{
				widget.KeyFrames[i].reset();
			}
		}

		private void StartFrame(PlayerKeyFrame f)
		{
			if(f.Action == PlayerKeyFrame.PlayerKeyFrameAction.Freeze && widget.AnimatedController != null)
			{
				// The handler is detached around the pause so this freeze does not come back
				// through onStateChange. Re-attaching afterwards keeps later outside state changes
				// handled.
				widget.AnimatedController.OnAnimationStateChange -= onStateChange;
				
				widget.AnimatedController.pause(widget.AnimationName);
				
				widget.AnimatedController.OnAnimationStateChange += onStateChange;
			}
		}
		
		private void EndFrame(PlayerKeyFrame f)
		{
			if(f.Action == PlayerKeyFrame.PlayerKeyFrameAction.Freeze && widget.AnimatedController != null)
			{
				// Same detach-and-reattach as StartFrame, so resuming after a freeze is not
				// handled as an outside play.
				widget.AnimatedController.OnAnimationStateChange -= onStateChange;
				
				widget.AnimatedController.play(widget.AnimationName);
				
				widget.AnimatedController.OnAnimationStateChange += onStateChange;
			}
		}
	}
}
