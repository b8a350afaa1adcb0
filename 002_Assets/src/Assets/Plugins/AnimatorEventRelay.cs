/*
 * Re-raises OnAnimationEvent whenever RelayAnimationEvent is invoked, and does nothing when there
 * are no subscribers.
 */
using UnityEngine;

public class AnimatorEventRelay : MonoBehaviour {
	
	public delegate void relayAnimationEvent(); 
	public event relayAnimationEvent OnAnimationEvent;
	
	void RelayAnimationEvent()
	{
		if (OnAnimationEvent != null)
			OnAnimationEvent();
	}
}
