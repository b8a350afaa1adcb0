/*
 * Holds the play state (STOP, PLAY, PAUSE) and the treatment phase shared with the active
 * treatment, which registers itself as treatmentController. play from STOP enters SALINE_VIDEO,
 * and the next Update in PLAY moves on to UPDATE_VALUES; stop and reset both end in END_STATE. It
 * also pauses the game through Time.timeScale, animates a shrinking video rectangle, cycles an
 * alert timer and picks the name of the control button.
 */
using System;
using UnityEngine;

[Serializable]
public class treatmentShared : MonoBehaviour
{
    public soundManager BrainSoundManager;

    public PLAY_STATE playState = PLAY_STATE.STOP;

    public TREATMENT_STATE treatmentState = TREATMENT_STATE.NULL;

    public Texture2D[] alertSeries;

    private bool alertOn;

    private float alertTimer;

    private object hud;

    private float nativeResW = 1035f;

    private float nativeResH = 690f;

    public GameObject Player;

    public GUISkin skin;

    public MonoBehaviour treatmentController;

    public GameObject everything;

    public bool showSalineShrinkVideo;

    public bool increaseSalineVideoAlpha;

    public float salineVideoAlpha;

    private bool replayEnabled;

    public bool shrinkVideo;

    private int shrinkX;

    private int shrinkY;

    private int shrinkResX;

    private int shrinkResY;

    private int shrinkXdelta;

    private int shrinkYdelta;

    private int shrinkResXdelta;

    private int shrinkResYdelta;

    private int shrinkStartX = 268;

    private int shrinkStartY = 79;

    private int shrinkStartResX = 500;

    private int shrinkStartResY = 383;

    private int shrinkGoalX = 885;

    private int shrinkGoalY = 157;

    private int shrinkGoalResX = 150;

    private int shrinkGoalResY = 308;

    /// <summary>
    /// Stays 1 until Start runs, so shrink deltas match the real step rate only after Start.
    /// </summary>
    private float numFixedUpdatesPerSecond = 1f;

    public float elapsedTimeWindowYOffset;

    public float treatElapsed;

    private int moveButtonX = 78;

    private bool controlButtonEnabled = true;

    private string adminButtonStr = "treatButton_play";

    public virtual void enableControlButton(bool on)
	{
		this.controlButtonEnabled = on;
	}

	public virtual void Start()
	{
		this.numFixedUpdatesPerSecond = 1f / Time.fixedDeltaTime;
		this.hud = this.Player.GetComponent("HUD");
		this.playState = PLAY_STATE.STOP;
		this.treatmentState = TREATMENT_STATE.NULL;
	}

	public virtual void play()
	{
		// Only a stopped run restarts the clock and the video phase; resuming from PAUSE keeps the
		// current phase.
		if (this.playState == PLAY_STATE.STOP)
		{
			this.treatElapsed = 0f;
			this.gotoSalineVideo();
		}
		// Resumes the seizure sound that pause stopped, if the seizure animation is still running.
		if (this.everything.GetComponent<Animation>().isPlaying)
		{
			this.BrainSoundManager.Seizure("Start Seizure");
		}
		this.calculateShrink();
		Time.timeScale = 1f;
		this.playState = PLAY_STATE.PLAY;
	}

	public virtual void pause()
	{
		this.playState = PLAY_STATE.PAUSE;
		// A time scale of 0 halts FixedUpdate and Time.time, freezing the treatment clocks.
		Time.timeScale = 0f;
		this.BrainSoundManager.Seizure("Stop Seizure");
	}

	public virtual void stop()
	{
		this.playState = PLAY_STATE.STOP;
		this.showSalineShrinkVideo = false;
		this.gotoEndState();
	}

	public virtual void reset()
	{
		// Ends in END_STATE rather than NULL because stop runs last; callers that need INIT must
		// call gotoInit afterwards.
		this.treatElapsed = 0f;
		this.treatmentState = TREATMENT_STATE.NULL;
		this.stop();
	}

	public virtual PLAY_STATE getPlayState()
	{
		return this.playState;
	}

	public virtual TREATMENT_STATE getTreatmentState()
	{
		return this.treatmentState;
	}

	public virtual void shrinkVideoEnable(bool on)
	{
		this.shrinkVideo = on;
	}

	public virtual void Update()
	{
		if (this.playState == PLAY_STATE.PLAY)
		{
			// The video phase lasts a single frame in PLAY: the first Update moves it on.
			if (this.treatmentState == TREATMENT_STATE.SALINE_VIDEO)
			{
				Debug.Log("gotoUpdate");
				this.gotoUpdateValues();
			}
			// Each frame moves the rectangle toward its goal until it reaches it; the last step
			// can pass the goal by less than one delta.
			if (this.showSalineShrinkVideo)
			{
				if (this.shrinkX < this.shrinkGoalX)
				{
					this.shrinkX += this.shrinkXdelta;
				}
				if (this.shrinkY < this.shrinkGoalY)
				{
					this.shrinkY += this.shrinkYdelta;
				}
				if (this.shrinkResX > this.shrinkGoalResX)
				{
					this.shrinkResX += this.shrinkResXdelta;
				}
				if (this.shrinkResY > this.shrinkGoalResY)
				{
					this.shrinkResY += this.shrinkResYdelta;
				}
			}
		}
	}

	public virtual void gotoInit()
	{
		this.treatmentState = TREATMENT_STATE.INIT;
	}

	public virtual void gotoSalineVideo()
	{
		this.increaseSalineVideoAlpha = true;
		this.treatElapsed = 0f;
		Debug.Log("BroadcastMessage(PlayContinuous, Start Clock");
		this.treatmentState = TREATMENT_STATE.SALINE_VIDEO;
	}

	public virtual void gotoUpdateValues()
	{
		this.salineVideoAlpha = 0f;
		this.increaseSalineVideoAlpha = false;
		if (this.shrinkVideo)
		{
			this.showSalineShrinkVideo = true;
		}
		this.treatmentState = TREATMENT_STATE.UPDATE_VALUES;
	}

	public virtual void gotoEndState()
	{
		this.treatmentState = TREATMENT_STATE.END_STATE;
	}

	public virtual void showButtonAlert(bool on)
	{
		// Only an off-to-on change restarts the timer, so repeated calls with true do not restart
		// the animation.
		if (on && !this.alertOn)
		{
			this.alertTimer = 0f;
		}
		this.alertOn = on;
	}

	public virtual void calculateShrink()
	{
		// Each delta is a distance divided by steps per second times a duration (1, 0.5 or 0.6 s),
		// truncated toward zero. At 50 steps per second, X gives 617 / 50 → 12, Y 78 / 25 → 3,
		// width -350 / 30 → -11 and height -75 / 30 → -2.
		this.shrinkXdelta = (int)((float)(this.shrinkGoalX - this.shrinkStartX) / (this.numFixedUpdatesPerSecond * 1f));
		this.shrinkYdelta = (int)((float)(this.shrinkGoalY - this.shrinkStartY) / (this.numFixedUpdatesPerSecond * 0.5f));
		this.shrinkResXdelta = (int)((float)(this.shrinkGoalResX - this.shrinkStartResX) / (this.numFixedUpdatesPerSecond * 0.6f));
		this.shrinkResYdelta = (int)((float)(this.shrinkGoalResY - this.shrinkStartResY) / (this.numFixedUpdatesPerSecond * 0.6f));
	}

	public virtual void OnGUI()
	{
	}

	public virtual void drawAlert()
	{
		if (this.alertOn)
		{
			// Frame index: the series runs once every 3 seconds, so with 6 textures a timer of 1.5
			// s gives index 3. Reaching the end restarts the timer, and with no textures the timer
			// resets on every call.
			float num = this.alertTimer / 3f * (float)this.alertSeries.Length;
			if (!(num < (float)this.alertSeries.Length))
			{
				this.alertTimer = 0f;
			}
			this.alertTimer += Time.deltaTime;
		}
	}

	public virtual void enableReplay(bool on)
	{
		this.replayEnabled = on;
	}

	public virtual string getControlButtonByState()
	{
		// PLAY shows the pause button; STOP shows replay when it is enabled. PAUSE, or STOP
		// without replay, shows the admin button name, which defaults to treatButton_play.
		return (this.playState != PLAY_STATE.PLAY) ? ((this.playState != PLAY_STATE.STOP) ? this.adminButtonStr : ((!this.replayEnabled) ? this.adminButtonStr : "treatButton_replay")) : "treatButton_pause";
	}

	public virtual void setAdminButton(string name)
	{
		this.adminButtonStr = name;
	}
}
