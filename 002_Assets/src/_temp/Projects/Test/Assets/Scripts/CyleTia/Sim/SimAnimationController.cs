/*
 * Plays the legacy Animation clips of a sim scene behind the Castle.AnimationController interface.
 * Awake takes the Animation on this GameObject or else on a child, and Start plays the default
 * clip when playOnStart is set. Each frame, Update checks a clip in the PLAYING state that has
 * ended by itself and either replays it or sets STOPPED and fires OnStop. Pausing sets the clip's
 * speed to 0, so play and stop set it back to 1. Every state change goes through setState, which
 * fires OnAnimationStateChange with the current clip name.
 */
using UnityEngine;
using Castle;
using Castle.Generics;

namespace CyleTia.Sim
{
	/// <summary>
	/// Sits on the top GameObject of a sim scene and plays the scene's legacy Animation clips for the sim
	/// widgets: play/pause/stop, progress of the clip, a state event, looping or stopping at the clip's end.
	/// </summary>
	public class SimAnimationController : MonoBehaviour, Castle.AnimationController
	{
		public bool playOnStart = false;
		public bool loopAnimation = false;
		public string defaultAnimation = string.Empty;

		Animation anim;
		string current = string.Empty;
		cuiAnimatedTexturedWindow.AnimationState state = cuiAnimatedTexturedWindow.AnimationState.STOPPED;

		ObservableEvent _onAnimationLoopDelegate = new ObservableEvent();
		ObservableEvent<Castle.AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> _OnAnimationStateChange = new ObservableEvent<Castle.AnimationController, string, cuiAnimatedTexturedWindow.AnimationState>();
		ObservableEvent<Castle.AnimationController, string> _onStop = new ObservableEvent<Castle.AnimationController, string>();

		void Awake()
		{
			anim = GetComponent<Animation>();
			if (anim == null)
				anim = gameObject.GetComponentInChildren<Animation>();
		}

		void Start()
		{
			if (playOnStart)
				play(defaultAnimation);
		}

		void Update()
		{
			// Passes only when this controller thinks it is playing but the Animation has finished
			// the clip.
			if (state != cuiAnimatedTexturedWindow.AnimationState.PLAYING || anim == null || anim.isPlaying)
				return;

			// the clip came to its end
			if (loopAnimation)
			{
				anim.Play(current);
				_onAnimationLoopDelegate.fire();
			}
			else
			{
				setState(cuiAnimatedTexturedWindow.AnimationState.STOPPED);
				_onStop.fire(this, current);
			}
		}

		public bool AutoPlay { get { return playOnStart; } set { playOnStart = value; } }

		public bool PlayAll { get { return false; } set { } }

		public bool Loop { get { return loopAnimation; } set { loopAnimation = value; } }

		public float Progress
		{
			get
			{
				// Example: a clip at time 1.5 of a 3 s length gives 0.5. Clamp01 keeps the result
				// in the 0..1 range.
				if (anim == null || anim[current] == null || anim[current].length <= 0f)
					return 0f;
				if (state == cuiAnimatedTexturedWindow.AnimationState.STOPPED)
					return 0f;
				return Mathf.Clamp01(anim[current].time / anim[current].length);
			}
		}

		public cuiAnimatedTexturedWindow.AnimationState State { get { return state; } }

		public ObservableEvent onAnimationLoopDelegate { get { return _onAnimationLoopDelegate; } set { _onAnimationLoopDelegate = value; } }

		public ObservableEvent<Castle.AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> OnAnimationStateChange { get { return _OnAnimationStateChange; } set { _OnAnimationStateChange = value; } }

		public ObservableEvent<Castle.AnimationController, string> OnStop { get { return _onStop; } set { _onStop = value; } }

		/// <summary>
		/// Plays a clip (empty: the clip playing or paused, else the default one); a paused clip resumes.
		/// </summary>
		public void play(string animation)
		{
			if (anim == null)
				return;
			if (string.IsNullOrEmpty(animation))
				animation = string.IsNullOrEmpty(current) ? defaultAnimation : current;

			// Resuming the same paused clip only restores its speed, so it goes on from where it
			// stopped instead of restarting.
			if (animation == current && state == cuiAnimatedTexturedWindow.AnimationState.PAUSED && anim[current] != null)
			{
				anim[current].speed = 1f;
			}
			else
			{
				// Restores the speed of the clip being left, so that a clip paused earlier does
				// not stay frozen at speed 0 when it is played again later.
				if (!string.IsNullOrEmpty(current) && anim[current] != null)
					anim[current].speed = 1f;
				// When the Animation has no clip of that name, current and state stay as they
				// were.
				if (!anim.Play(animation))
				{
					Debug.LogWarning("SimAnimationController has no animation: " + animation);
					return;
				}
				current = animation;
			}
			setState(cuiAnimatedTexturedWindow.AnimationState.PLAYING);
		}

		public void pause(string animation)
		{
			if (state != cuiAnimatedTexturedWindow.AnimationState.PLAYING || anim == null || anim[current] == null)
				return;
			anim[current].speed = 0f;
			setState(cuiAnimatedTexturedWindow.AnimationState.PAUSED);
		}

		public void stop(string animation)
		{
			if (state == cuiAnimatedTexturedWindow.AnimationState.STOPPED || anim == null)
				return;
			if (anim[current] != null)
				anim[current].speed = 1f;
			anim.Stop(current);
			setState(cuiAnimatedTexturedWindow.AnimationState.STOPPED);
			_onStop.fire(this, current);
		}

		public void reset()
		{
			// When already stopped, stop returns early and play starts the same clip again from
			// its beginning.
			string clip = current;
			stop(clip);
			play(clip);
		}

		void setState(cuiAnimatedTexturedWindow.AnimationState newState)
		{
			// Fires even when the state does not change; listeners such as SimScene move on to the
			// next state when they see STOPPED.
			state = newState;
			_OnAnimationStateChange.fire(this, current, state);
		}
	}
}
