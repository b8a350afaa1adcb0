/*
 * Makes this object's transform follow another transform every frame, starting either immediately
 * or after a delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CyleTia;
using CyleTia.Sim;

public class TransformCopier : MonoBehaviour 
{
    protected Transform From;

    public void copyAfterDelay(Transform copyFrom, float delaySec = 0.0f)
    {
        From = copyFrom;
        if (delaySec > 0)
        {
            // Disabling the component stops Update from running, so copying begins only when the
            // coroutine re-enables it.
            enabled = false;
            StartCoroutine(startAfterDelay(delaySec));
        }
        else
        {
            enabled = true;
            // Calling Update directly copies the transform in this same frame instead of waiting
            // for the next one.
            Update();
        }
    }

    IEnumerator startAfterDelay(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        enabled = true;
        Update();
    }

	void Update()
	{
		if(From != null)
		{
			this.transform.position = From.position;
			this.transform.rotation = From.rotation;
			// localScale is copied as a local value, so world sizes match only when both parents
			// are scaled alike.
			this.transform.localScale = From.localScale;
		}
	}

}
