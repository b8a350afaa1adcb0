/*
 * Moves one window through a list of AnimationKey entries kept sorted by time. play hooks the
 * private update to the OnUpdate event of the target's window manager, or of
 * cuiWindowManager_Unity.get() when the target has none, and updater remembers which manager holds
 * that handler. pause, stop and the end of a run unhook it again. Each update advances time by the
 * manager's elapsed time times Speed, and applyAt writes position or relative position, size and
 * Show for that time. Keys can also be written to and read from semicolon-separated strings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Castle;
using Castle.Generics;
using Castle.Units;
namespace Castle{

/// <summary>
/// Key frame animation of one window: between two keys the window's position and size are
/// interpolated and its Show is the one of the key reached last.  Key times are seconds at Speed 1;
/// the animation is driven by the update of the target's window manager.
/// At the end of a non looping animation the state is PAUSED (as cuiImageSequenceWindow does) and OnAnimationEnd fires.
/// </summary>
public class cuiWindowAnimation : AnimationController {

	public class AnimationKey{
		/// <summary>
		/// CONST holds the key until the next key is reached, LINEAR (and NONE, Manual) interpolate linearly,
		/// CUBIC eases out, EASE_INOUT / EASE_IN_OUT ease in and out.
		/// MOD_POS only the position is animated (the size is left alone), MOD_REL_POS the position is written as RelativePos.
		/// </summary>
		[Flags]
		public enum MODE { NONE = 0, CONST = 1, LINEAR = 2, CUBIC = 4, EASE_INOUT = 8, EASE_IN_OUT = 16, Manual = 32, MOD_POS = 64, MOD_REL_POS = 128 }

		public float timePoint;
		public bool show;
		public Vector2i pos;
		public Vector2i size;
		public MODE mode;

		public AnimationKey(float _timePoint, bool _show, Vector2i _pos, Vector2i _size, MODE _mode = MODE.NONE){
			timePoint = _timePoint;
			show = _show;
			pos = _pos;
			size = _size;
			mode = _mode;
		}

		/// <summary>
		/// Writes the five-field form that parseKeyAttr reads back. A combined mode is written by
		/// Enum ToString as comma-separated names, which Enum.Parse accepts.
		/// </summary>
		public string getKeyAttr(){
			string attr = this.timePoint.ToString() + ";" + this.show.ToString() + ";" + cuiFactory.makeVector2i(this.pos) + ";" + cuiFactory.makeVector2i(this.size) + ";" + this.mode.ToString();
			return attr;
		}
		/// <summary>
		/// Four fields give MODE.NONE, and five fields also parse the mode. Any other field count,
		/// or any parse failure, falls through to a hidden key at time 0 with position and size
		/// 0,0.
		/// </summary>
		public static AnimationKey parseKeyAttr(string keyAttr){
			string[] keys = keyAttr.Split(';');
			try{
				if(keys.Length == 4){
					return new AnimationKey(	float.Parse(keys[0])	,	bool.Parse(keys[1])		,	cuiFactory.parseVector2i(keys[2])		,	cuiFactory.parseVector2i(keys[3])		,	MODE.NONE	);
				}else if(keys.Length == 5){
					return new AnimationKey(	float.Parse(keys[0])	,	bool.Parse(keys[1])		,	cuiFactory.parseVector2i(keys[2])		,	cuiFactory.parseVector2i(keys[3])		,	(MODE) System.Enum.Parse ( typeof ( MODE ) , keys[4] )	);
				}
			}catch(Exception){}

			return new AnimationKey(	0f	,	false		,	new Vector2i ( 0, 0 ), new Vector2i ( 0, 0 ) 	);
		}
	}

	private cuiWindow target;
	private List<AnimationKey> keys = new List<AnimationKey>();
	private float time = 0f;
	private bool loop = false;
	private float speed = 1f;
	private cuiAnimatedTexturedWindow.AnimationState state = cuiAnimatedTexturedWindow.AnimationState.STOPPED;
	private cuiWindowManager updater = null; // the window manager whose update drives the animation while it plays

	private ObservableEvent _onAnimationLoopDelegate = new ObservableEvent();
	private ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> _onAnimationStateChange = new ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState>();
	private ObservableEvent<AnimationController, string> _onStop = new ObservableEvent<AnimationController, string>();

	public event Defines.BasicWindowDelegate OnAnimationEnd;

	public cuiWindowAnimation(cuiWindow target){
		this.target = target;
	}

	public cuiWindow Target{
		get{ return target; }
		set{ target = value; }
	}

	#region keys
	/// <summary>
	/// adds a key, keeping the keys in time order
	/// </summary>
	public void addKey(AnimationKey key){
		// Steps back from the end past every key with a later time, so a key with the same time as
		// an existing one goes after it. For example, with keys at 0, 1 and 2, a new key at 1 is
		// inserted at index 2.
		int i = keys.Count;
		while(i > 0 && keys[i-1].timePoint > key.timePoint){
			i--;
		}
		keys.Insert(i, key);
	}
	public List<AnimationKey> getKeys(){
		return keys;
	}
	/// <summary>
	/// removes every key and rewinds the animation
	/// </summary>
	public void clear(){
		keys.Clear();
		time = 0f;
	}
	/// <summary>
	/// The time of the last key, so the first key's time does not shorten the length. With no keys
	/// it is 0.
	/// </summary>
	private float Length{
		get{
			if(keys.Count == 0){
				return 0f;
			}
			return keys[keys.Count-1].timePoint;
		}
	}
	#endregion

	#region AnimationController
	public bool AutoPlay{
		get{ return false; }
		set{}
	}
	public bool PlayAll{
		get{ return false; }
		set{}
	}
	public bool Loop{
		get{ return loop; }
		set{ loop = value; }
	}
	public float Speed{
		get{ return speed; }
		set{ speed = value; }
	}
	/// <summary>
	/// For example, time 1.5 with the last key at 3 gives 0.5. It is 0 when there are no keys or
	/// the last key is at time 0 or earlier.
	/// </summary>
	public float Progress{
		get{
			if(Length <= 0f){
				return 0f;
			}
			return time / Length;
		}
	}
	public cuiAnimatedTexturedWindow.AnimationState State{
		get{ return state; }
	}
	public ObservableEvent onAnimationLoopDelegate{
		get{ return _onAnimationLoopDelegate; }
		set{ _onAnimationLoopDelegate = value; }
	}
	public ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> OnAnimationStateChange{
		get{ return _onAnimationStateChange; }
		set{ _onAnimationStateChange = value; }
	}
	public ObservableEvent<AnimationController, string> OnStop{
		get{ return _onStop; }
		set{ _onStop = value; }
	}

	/// <summary>
	/// A finished run (time at or past Length) restarts from 0, while a paused one resumes where it
	/// was. The current frame is applied at once instead of waiting for the next update.
	/// </summary>
	public void play(string animation){
		if(target == null || state == cuiAnimatedTexturedWindow.AnimationState.PLAYING){
			return;
		}
		if(time >= Length){
			time = 0f;
		}
		state = cuiAnimatedTexturedWindow.AnimationState.PLAYING;
		attach();
		applyAt(time);
		if(OnAnimationStateChange != null) OnAnimationStateChange.fire(this, animation, state);
	}
	public void pause(string animation){
		if(state == cuiAnimatedTexturedWindow.AnimationState.PLAYING){
			detach();
			state = cuiAnimatedTexturedWindow.AnimationState.PAUSED;
			if(OnAnimationStateChange != null) OnAnimationStateChange.fire(this, animation, state);
		}
	}
	public void stop(string animation){
		if(state == cuiAnimatedTexturedWindow.AnimationState.PLAYING || state == cuiAnimatedTexturedWindow.AnimationState.PAUSED){
			detach();
			state = cuiAnimatedTexturedWindow.AnimationState.STOPPED;
			time = 0f;
			if(OnAnimationStateChange != null) OnAnimationStateChange.fire(this, animation, state);
			if(OnStop != null) OnStop.fire(this, animation);
		}
	}
	public void reset(){
		time = 0f;
		applyAt(time);
	}
	#endregion

	#region update
	private void attach(){
		detach();
		updater = target.WindowManager;
		if(updater == null){
			updater = cuiWindowManager_Unity.get();
		}
		if(updater != null){
			updater.OnUpdate += update;
		}else{
			Debug.LogWarning("Warning: Cannot Play cuiWindowAnimation. No WindowManagerDefined");
		}
	}
	private void detach(){
		if(updater != null){
			updater.OnUpdate -= update;
			updater = null;
		}
	}
	/// <summary>
	/// With Length 2 and loop on, time 1.9 plus 0.3 s at speed 1 gives 2.2, which wraps to 0.2.
	/// Without loop, the last frame is applied and stop unhooks the handler and notifies listeners.
	/// stop also resets time to 0 and sets STOPPED, so both are overwritten afterwards to leave the
	/// animation PAUSED at its end.
	/// </summary>
	private void update(){
		if(state != cuiAnimatedTexturedWindow.AnimationState.PLAYING || updater == null){
			return;
		}
		time += updater.getElapsedTime() * speed;
		if(time < Length){
			applyAt(time);
		}else if(loop && Length > 0f){
			time = time % Length;
			applyAt(time);
			if(onAnimationLoopDelegate != null) onAnimationLoopDelegate.fire();
		}else{
			time = Length;
			applyAt(time);
			stop(string.Empty);
			time = Length;
			state = cuiAnimatedTexturedWindow.AnimationState.PAUSED;
			if(OnAnimationEnd != null){
				OnAnimationEnd(target);
			}
		}
	}
	/// <summary>
	/// next is the first key later than t. from is the key before it, or the first key when t
	/// precedes all keys. to is next, or from itself past the last key, which then holds the last
	/// key's values. The blend factor uses from's mode, so each key sets how the segment after it
	/// moves. For example, a LINEAR key at 0 with pos 0 and a key at 2 with pos 100 give f 0.25 and
	/// pos 25 at t 0.5.
	/// </summary>
	private void applyAt(float t){
		if(target == null || keys.Count == 0){
			return;
		}
		int next = 0;
		while(next < keys.Count && keys[next].timePoint <= t){
			next++;
		}
		AnimationKey from = keys[Math.Max(next - 1, 0)];
		AnimationKey to = (next < keys.Count) ? keys[next] : from;
		float f = 0f;
		if(to != from && to.timePoint > from.timePoint){
			f = ease((t - from.timePoint) / (to.timePoint - from.timePoint), from.mode);
		}

		Vector2i pos = new Vector2i(Mathf.RoundToInt(from.pos.x + (to.pos.x - from.pos.x) * f), Mathf.RoundToInt(from.pos.y + (to.pos.y - from.pos.y) * f));
		// The interpolated pixels are divided by the parent's size, so pos (50, 30) in a 200 by
		// 100 parent gives (0.25, 0.3). Without a parent, or with a zero parent dimension, Pos is
		// set instead.
		if((from.mode & AnimationKey.MODE.MOD_REL_POS) != 0 && target.Parent != null && target.Parent.Size.x != 0 && target.Parent.Size.y != 0){
			Vector2f relPos = new Vector2f((float)pos.x / (float)target.Parent.Size.x, (float)pos.y / (float)target.Parent.Size.y);
			if(target.RelativePos != relPos){
				target.RelativePos = relPos;
			}
		}else if(target.Pos != pos){
			target.Pos = pos;
		}
		// MOD_POS leaves the window's size untouched.
		if((from.mode & AnimationKey.MODE.MOD_POS) == 0){
			Vector2i size = new Vector2i(Mathf.RoundToInt(from.size.x + (to.size.x - from.size.x) * f), Mathf.RoundToInt(from.size.y + (to.size.y - from.size.y) * f));
			if(target.Size != size){
				target.Size = size;
			}
		}
		// Show is not interpolated. It takes the from key's value, so visibility changes exactly
		// when that key's time is reached.
		if(target.Show != from.show){
			target.Show = from.show;
		}
	}
	/// <summary>
	/// Maps the segment fraction f in 0..1 to a blend factor. CONST gives 0, which holds from's
	/// values. The ease in/out flags give 3f²-2f³, so 0.25 gives 0.15625. CUBIC gives 1-(1-f)³, so
	/// 0.5 gives 0.875. Any other mode is linear. CONST is tested first, so it wins over any flag
	/// set together with it.
	/// </summary>
	private static float ease(float f, AnimationKey.MODE mode){
		if((mode & AnimationKey.MODE.CONST) != 0){
			return 0f;
		}
		if((mode & (AnimationKey.MODE.EASE_INOUT | AnimationKey.MODE.EASE_IN_OUT)) != 0){
			return f * f * (3f - 2f * f);
		}
		if((mode & AnimationKey.MODE.CUBIC) != 0){
			float g = 1f - f;
			return 1f - g * g * g;
		}
		return f;
	}
	#endregion
}
}
