/*
 * Plays repeating seizure episodes. After a random delay it starts a camera shake, a colour
 * animation and a seizure sound, ends them after another random span, and schedules the next
 * episode, for as long as seizures are enabled. StartSeizure and RestartSeizure enable the cycle
 * with a new start delay, and StopSeizure ends it at once.
 */
using System;
using UnityEngine;

[Serializable]
public class SeizureController : MonoBehaviour
{
    public Animation neuronCameraAnim;

    public Animation everythingAnim;

    public NeuronAllHilight allHilight;

    public soundManager BrainSoundManager;

    /// <summary>
    /// Setting this to true starts the cycle on the next Update, which clears it again.
    /// </summary>
    public bool TriggerSeizure;

    private float seizurestarttime;

    private float seizureendtime;

    private bool seizuring;

    private bool seizuresEnabled;

    private bool restartSeizureOnce;

    public virtual void Start()
	{
		this.StartSeizure();
	}

	public virtual void Update()
	{
		if (this.TriggerSeizure)
		{
			this.TriggerSeizure = false;
			this.StartSeizure();
		}
		// Each episode lasts between 1.01 and 5.01 s.
		if (this.seizuresEnabled && !(Time.time <= this.seizurestarttime) && !this.seizuring)
		{
			this.BrainSoundManager.Seizure("Start Seizure");
			this.neuronCameraAnim.CrossFade("SeizureShake", (float)1);
			this.everythingAnim.Play("SeizureColor");
			this.seizuring = true;
			this.seizureendtime = Time.time + UnityEngine.Random.Range(1.01f, 5.01f);
		}
		if (this.seizuresEnabled && !(Time.time <= this.seizureendtime) && this.seizuring)
		{
			this.BrainSoundManager.Seizure("Stop Seizure");
			this.neuronCameraAnim.CrossFade("CameraSway");
			this.everythingAnim.Stop("SeizureColor");
			this.allHilight.resetNeuronColors();
			this.seizuring = false;
			// The next episode starts 1.01 to 3.01 s after this one ends.
			this.seizurestarttime = Time.time + UnityEngine.Random.Range(1.01f, 3.01f);
		}
		// If the cycle is disabled during an episode, the episode ends the same way.
		if (!this.seizuresEnabled && this.seizuring)
		{
			this.BrainSoundManager.Seizure("Stop Seizure");
			this.neuronCameraAnim.CrossFade("CameraSway");
			this.everythingAnim.Stop("SeizureColor");
			this.allHilight.resetNeuronColors();
			this.seizuring = false;
			this.seizurestarttime = Time.time + UnityEngine.Random.Range(1.01f, 3.01f);
		}
	}

	public virtual void RestartSeizure()
	{
		this.seizuresEnabled = true;
		this.seizurestarttime = Time.time + UnityEngine.Random.Range((float)0, 2.01f);
	}

	public virtual void StartSeizure()
	{
		Debug.Log("SeizureController.startSeizure");
		// An episode already running continues; its end branch then overwrites this start time.
		this.seizurestarttime = Time.time + UnityEngine.Random.Range(1.01f, 3.01f);
		this.seizuresEnabled = true;
	}

	public virtual void StopSeizure()
	{
		this.BrainSoundManager.Seizure("Stop Seizure");
		this.neuronCameraAnim.CrossFade("CameraSway");
		this.everythingAnim.Stop("SeizureColor");
		this.allHilight.resetNeuronColors();
		this.seizuring = false;
		this.seizuresEnabled = false;
	}
}
