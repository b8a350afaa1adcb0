/*
 * Two controllers add play and replay buttons to animated player widgets, building on
 * PlayerController and PlayerController_v2. The first plays one named animation: Play starts it,
 * and when the animation controller reports STOPPED, Play hides and Replay appears. The _v2
 * version steps through AnimationNames by CurrentAnimation. It wires Play each time the top window
 * is shown and switches to the Reset button when an animation stops or the last one is passed. Its
 * next, prev, showResetButton and reset override the base handlers.
 */
using System;
using System.IO;//directoryinfo, fileinfo
using System.Xml;//we aren't doing xml no more!
using Castle;

using Castle.Generics;

namespace CyleTia.Widgets
{
	public class PlayReplayController:PlayerController,IDisposable
	{
		/// <summary>
		/// Redeclares widget with the specific type so members such as PlayButton can be used; the
		/// constructor assigns the same object it passes to the base.
		/// </summary>
		private new iPlayReplayWidget_v1 widget;


		public PlayReplayController (iPlayReplayWidget_v1 widget):base(widget)
		{
			this.widget = widget;

			if(widget.PlayButton != null)
			{
				// Start state: Play visible, Replay hidden until the first STOPPED state change.
				widget.PlayButton.Show = true;
				widget.PlayButton.onReleaseDelegate += play; 
			}

			if(widget.ReplayButton != null)
			{
				widget.ReplayButton.onReleaseDelegate += replay;
				widget.ReplayButton.Show = false;
			}

			if(widget.AnimatedController != null)
			{
				widget.AnimatedController.OnAnimationStateChange += stateChange;    
			}
			else
			{
				UnityEngine.Debug.LogError ("AnimatedController is null. Why are you using this controller if its null?");
			}
		}
		public override void Dispose(){

			// The base class's handlers are detached first.
			base.Dispose();

			if(widget.PlayButton != null)
			{
				widget.PlayButton.onReleaseDelegate -= play; 
			}
			
			if(widget.ReplayButton != null)
			{
				widget.ReplayButton.onReleaseDelegate -= replay;
			}
			
			if(widget.AnimatedController != null)
			{
				widget.AnimatedController.OnAnimationStateChange -= stateChange;    
			}
			else
			{
				UnityEngine.Debug.LogError ("AnimatedController is null. Why are you using this controller if its null?");
			}
		}

		void play (cuiWindow win)
		{
			if(widget.AnimatedController != null)
			{
				widget.AnimatedController.play(widget.AnimationName);
			}
			// OnPlay fires even without an AnimatedController, whereas replay fires it only when
			// the animation was restarted.
			widget.OnPlay.fire(widget);
		}
		
		void replay(cuiWindow win)
		{
			if(widget.AnimatedController != null)
			{
				widget.AnimatedController.stop(widget.AnimationName);
				widget.AnimatedController.play(widget.AnimationName);
				widget.OnPlay.fire(widget);
			}
		}

		void stateChange (AnimationController sender, string animationName, cuiAnimatedTexturedWindow.AnimationState state)
		{
			// Only STOPPED changes the buttons. animationName is not checked, so any animation
			// stopping on this controller swaps them.
			if(state == cuiAnimatedTexturedWindow.AnimationState.STOPPED)
			{
				if(widget.PlayButton != null)
				{
					widget.PlayButton.Show = false;
				}
				if(widget.ReplayButton != null)
				{
					widget.ReplayButton.Show = true;
				}
			}
		}
	}
	
	public class PlayReplayController_v2:PlayerController_v2,IDisposable
	{
		private new PlayReplayWidget_v2 widget;

		public PlayReplayController_v2 (PlayReplayWidget_v2 widget):base(widget)
		{
			this.widget = widget;

			this.widget.TopWindow.onWindowShowTrue += OnShow;
			if(this.widget.TopWindow.WindowShow) OnShow(this.widget.TopWindow); // mend: a widget shown at start was never wired

			if(this.widget.AnimatedController != null)
			{
				this.widget.AnimatedController.OnAnimationStateChange_v2 += stateChange;    
			}
			else
			{
				UnityEngine.Debug.LogError ("AnimatedController is null. Why are you using this controller if its null?");
			}
		}

		/// <summary>
		/// Declared with new and listed with IDisposable again, so calls through IDisposable reach
		/// this method, which detaches only this class's handlers.
		/// </summary>
		public new void Dispose()
		{
			widget.TopWindow.onWindowShowTrue -= OnShow;
			if(widget.AnimatedController != null)
			{
				widget.AnimatedController.OnAnimationStateChange_v2 -= stateChange;    
			}
		}

		/// <summary>
		/// Each time the top window becomes visible, Play is re-armed and Reset hidden.
		/// </summary>
		void OnShow (cuiWindow sender)
		{
			if(widget.PlayButton != null)
			{
				widget.PlayButton.Show = true;
				widget.PlayButton.onReleaseDelegate -= play; // mend: each show added the handler again (one click played N times)
				widget.PlayButton.onReleaseDelegate += play; 
			}
			
			if(widget.ResetButton != null)
			{
				widget.ResetButton.Show = false;
			}
		}

		void play (cuiWindow win)
		{
			if(widget.AnimatedController != null)
			{
				// Plays the AnimationNames entry at CurrentAnimation; next, prev and reset move
				// that index.
				widget.AnimatedController.play(widget.AnimationNames[widget.CurrentAnimation]);
			}
		}	
		void replay(cuiWindow win)
		{
			if(widget.AnimatedController != null)
			{
				widget.AnimatedController.stop(widget.AnimationNames[widget.CurrentAnimation]);
				widget.AnimatedController.play(widget.AnimationNames[widget.CurrentAnimation]);
			}
		}

		void stateChange (AnimationController_v2 sender, string animationName, cuiAnimatedTexturedWindow.AnimationState state)
		{
			if(state == cuiAnimatedTexturedWindow.AnimationState.STOPPED)
			{
				if(widget.PlayButton != null)
				{
					widget.PlayButton.Show = false;
				}

				if(widget.ResetButton != null)
				{
					widget.ResetButton.Show = true;
				}
			}
		}

		protected override void next (ConditionalEvent eve)
		{
			UnityEngine.Debug.Log("Next");
			// Example: with 3 names and CurrentAnimation 1, next moves to 2 and shows Play again.
			// At 2 there is no further entry, so Reset is shown instead.
			if(widget.CurrentAnimation + 1 < widget.AnimationNames.Count)
			{
				widget.CurrentAnimation ++;
				if(widget.PlayButton != null)
				{
					widget.PlayButton.Show = true;
				}
				
				if(widget.ResetButton != null)
				{
					widget.ResetButton.Show = false;
				}
			}
			else
			{
				//we done, so let's leave
				showResetButton();
			}
		}
		
		protected override void prev (ConditionalEvent eve)
		{
			UnityEngine.Debug.Log("Prev");
			// Stops at 0, and the buttons are left as they are.
			if(widget.CurrentAnimation > 0)
			{
				widget.CurrentAnimation --;
			}
		}

		protected override void showResetButton ()
		{
			// Base behaviour runs first, then Play is hidden and Reset shown.
			base.showResetButton ();
			if(widget.PlayButton != null)
			{
				widget.PlayButton.Show = false;
			}
			
			if(widget.ResetButton != null)
			{
				widget.ResetButton.Show = true;
			}
		}

		/// <summary>
		/// Stops the current animation, rewinds to the first entry, shows Play, hides Reset and
		/// plays the first animation straight away.
		/// </summary>
		protected override void reset (ConditionalEvent eve)
		{
			if(widget.AnimatedController != null)
			{
				widget.AnimatedController.stop(widget.AnimationNames[widget.CurrentAnimation]);
			}

			widget.CurrentAnimation = 0;

			if(widget.PlayButton != null)
			{
				widget.PlayButton.Show = true;
			}
			
			if(widget.ResetButton != null)
			{
				widget.ResetButton.Show = false;
			}

			if(widget.AnimatedController != null)
			{
				widget.AnimatedController.play(widget.AnimationNames[widget.CurrentAnimation]);
			}
		}


	}


}
