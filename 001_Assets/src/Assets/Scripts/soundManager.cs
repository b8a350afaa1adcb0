/*
 * Plays the simulation's sound effects and loops through Unity AudioSources: one-shot interface
 * sounds on this object's own source, a shared continuous player for the calculate, clock and zoom
 * loops, a seizure loop, three water sources for osmosis and three heartbeat sources. muteSFX and
 * volumeSFX push mute and volume settings out to every referenced source. The stored mute flag is
 * applied again in OnEnable and when a seizure starts. Callers pick a sound by passing a string to
 * PlaySoundShot, ChangeBGMusic, PlayContinuous or Seizure, and a value with no matching case does
 * nothing.
 */
using UnityEngine;

[System.Serializable]
public class soundManager : MonoBehaviour {
	public GameObject soundObject;
	public GameObject continuousPlayer;
	public GameObject seizureObj;//seizure sound loop
	/// <summary>
	/// muteSFX and volumeSFX also update these sources, and they expect each element to be assigned
	/// and to carry an AudioSource.
	/// </summary>
	public GameObject[] signalEmitters;
	public GameObject waterObj1, waterObj2, waterObj3;
	public GameObject heartbeat1, heartbeat2, heartbeat3;
	public GameObject MenuMusicObj;//MenuMusic game object to play.

  //Menu sound effects.
	public AudioClip MenuMusic;
        /// <summary>
        /// Each clip has a Vol field, and most also have a Pitch field. One-shot clips pass Vol to
        /// PlayOneShot as a scale on the source's own volume, while looping clips copy Vol and
        /// Pitch onto their source before playing.
        /// </summary>
        public float MenuMusicVol=1.0f;
        public float MenuMusicPitch=1.0f;
        public AudioClip panelOpen;
        public float panelOpenVol=1.0f;
        public float panelOpenPitch=1.0f;
        public AudioClip panelClose;
        public float panelCloseVol=1.0f;
        public float panelClosePitch=1.0f;
        public AudioClip selectTool;
        public float selectToolVol=1.0f;
        public float selectToolPitch=1.0f;
        public AudioClip rollOver;
        public float rollOverVol=1.0f;
        public float rollOverPitch=1.0f;
        public AudioClip click;
        public float clickVol=1.0f;
        public float clickPitch=1.0f;
        public AudioClip radioButton;
        public float radioButtonVol=1.0f;
        public float radioButtonPitch=1.0f;
        public AudioClip turnPage;
        public float turnPageVol=1.0f;
        public float turnPagePitch=1.0f;
        public AudioClip medRef;
        public float medRefVol=1.0f;
        public float medRefPitch=1.0f;
        public AudioClip alert;
        public float alertVol=1.0f;
        public float alertPitch=1.0f;
       	public AudioClip measureBlood;
          public float measureBloodVol=1.0f;
          public float measureBloodPitch=1.0f;
       	public AudioClip measureNeuron;
          public float measureNeuronVol=1.0f;
          public float measureNeuronPitch=1.0f;
       	public AudioClip measureMatrix;
          public float measureMatrixVol=1.0f;
          public float measureMatrixPitch=1.0f;
       	public AudioClip calculate;
          public float calculateVol=1.0f;
          public float calculatePitch=1.0f;
       	public AudioClip treatClock;
          public float treatClockVol=1.0f;
          public float treatClockPitch=1.0f;
       	public AudioClip seizure;
          public float seizureVol=1.0f;
          public float seizurePitch=1.0f;
       	public AudioClip squish;
          /// <summary>
          /// Squish has no pitch field because PlaySoundShot picks a random pitch for it each time.
          /// </summary>
          public float squishVol=1.0f;
       	public AudioClip zoom;
          public float zoomVol=1.0f;
          public float zoomPitch=1.0f;
	
	public bool startingup;//supress squish while starting up. 
	
	/// <summary>
	/// The only stored mute state for effects; OnEnable and Seizure copy it back onto sources, so
	/// it outlasts disabling the component.
	/// </summary>
	private bool _muteSFX=false;
	/// <summary>
	/// Only stored and reported through isMuteMusic; no source in this class reads it.
	/// </summary>
	private bool _muteMusic=false;
	
	/// <summary>
	/// Assigning the seizure clip here lets Seizure("Start Seizure") call Play without setting a
	/// clip; seizureObj must be assigned for this to run.
	/// </summary>
	public virtual void Start () {
		findSignalEmitters();
		
		//assign clip to seizure loop.
		seizureObj.GetComponent<AudioSource>().clip = seizure;
	}
	
	/// <summary>
	/// Applies the stored mute flag again each time the component is enabled, so sources changed
	/// while it was off match the setting. Unlike muteSFX, it expects every named object to be
	/// assigned, and it leaves signalEmitters alone.
	/// </summary>
	public virtual void OnEnable() {
		if(GetComponent<AudioSource>() != null){
			GetComponent<AudioSource>().mute = _muteSFX;
		} 
		
		continuousPlayer.GetComponent<AudioSource>().mute = _muteSFX;
		seizureObj.GetComponent<AudioSource>().mute = _muteSFX;
		
		waterObj1.GetComponent<AudioSource>().mute = _muteSFX;
		waterObj2.GetComponent<AudioSource>().mute = _muteSFX;
		waterObj3.GetComponent<AudioSource>().mute = _muteSFX;
		
		heartbeat1.GetComponent<AudioSource>().mute = _muteSFX;
		heartbeat2.GetComponent<AudioSource>().mute = _muteSFX;
		heartbeat3.GetComponent<AudioSource>().mute = _muteSFX;
	}
		
	/// <summary>
	/// Calls findSignalEmitters each frame so the emitter list can be refreshed before a mute or
	/// volume change walks it.
	/// </summary>
	public virtual void Update () {
		findSignalEmitters();
	}
			
	/// <summary>
	/// Does nothing in this class, but because it is virtual, an override runs once from Start and
	/// then every frame from Update.
	/// </summary>
	public virtual void findSignalEmitters(){
	}
	
	/// <summary>
	/// Stores the flag first so that OnEnable and Seizure reuse it. It then mutes or unmutes this
	/// object's source, each assigned named source and every signal emitter, and skips named
	/// objects left unassigned.
	/// </summary>
	public virtual void muteSFX(bool muteOn){
		_muteSFX = muteOn;

		//mute this sound
		if(GetComponent<AudioSource>() != null){
			GetComponent<AudioSource>().mute = _muteSFX;
		} 
		
		//mute other sound objects
		if(continuousPlayer !=null)
			continuousPlayer.GetComponent<AudioSource>().mute = _muteSFX;
		if(seizureObj !=null)
			seizureObj.GetComponent<AudioSource>().mute=_muteSFX;
		if(waterObj1 !=null)
			waterObj1.GetComponent<AudioSource>().mute = _muteSFX;
		if(waterObj2 !=null)
			waterObj2.GetComponent<AudioSource>().mute = _muteSFX;
		if(waterObj3 !=null)
			waterObj3.GetComponent<AudioSource>().mute = _muteSFX;
		
		if(heartbeat1 !=null)
			heartbeat1.GetComponent<AudioSource>().mute = _muteSFX;
		if(heartbeat2 !=null)
			heartbeat2.GetComponent<AudioSource>().mute = _muteSFX;
		if(heartbeat3 !=null)
			heartbeat3.GetComponent<AudioSource>().mute= _muteSFX;
		
		foreach(GameObject g in signalEmitters){
			if(g==null)Debug.Log("Cannot find signalEmitters "+signalEmitters.Length);
			if(g.GetComponent<AudioSource>()==null)Debug.Log("Cannot find signalEmitters.audio");
			g.GetComponent<AudioSource>().mute = _muteSFX;
		}
	}
	
	/// <summary>
	/// Sets one volume on the same sources that muteSFX reaches. Only seizureVol keeps the value;
	/// the per-clip Vol fields are unchanged, so a one-shot plays at its clip Vol times this
	/// volume, e.g. 0.5 × 0.8 = 0.4.
	/// </summary>
	public virtual void volumeSFX(float volume){
		if(GetComponent<AudioSource>() != null){
			GetComponent<AudioSource>().volume = volume;
		} 
		
		// Kept so that a later "Start Seizure" uses this volume and not the inspector value.
		seizureVol = volume;
		if(continuousPlayer !=null)
			continuousPlayer.GetComponent<AudioSource>().volume = volume;
		if(seizureObj !=null)
			seizureObj.GetComponent<AudioSource>().volume=volume;
		if(waterObj1 !=null)
			waterObj1.GetComponent<AudioSource>().volume = volume;
		if(waterObj2 !=null)
			waterObj2.GetComponent<AudioSource>().volume = volume;
		if(waterObj3 !=null)
			waterObj3.GetComponent<AudioSource>().volume = volume;
		
		if(heartbeat1 !=null)
			heartbeat1.GetComponent<AudioSource>().volume = volume;
		if(heartbeat2 !=null)
			heartbeat2.GetComponent<AudioSource>().volume = volume;
		if(heartbeat3 !=null)
			heartbeat3.GetComponent<AudioSource>().volume= volume;
		
		foreach(GameObject g in signalEmitters){
			if(g==null)Debug.Log("Cannot find signalEmitters "+signalEmitters.Length);
			if(g.GetComponent<AudioSource>()==null)Debug.Log("Cannot find signalEmitters.audio");
			g.GetComponent<AudioSource>().volume = volume;
		}
	}
	
	public virtual void muteMusic(bool muteOn){
		_muteMusic = muteOn;
	}
	
	public virtual bool isMuteSFX(){
		return _muteSFX;
	}
	
	public virtual bool isMuteMusic(){
		return _muteMusic;
	}
	
	
	/// <summary>
	/// Each case sets the pitch of the shared source before its one-shot, because pitch belongs to
	/// the source, and the next sound sets it again to its own value. Matching compares the passed
	/// object with each string constant, so a non-string or unknown name plays nothing.
	/// </summary>
	public virtual void PlaySoundShot(System.Object sound){
		switch(sound){
			case "Open Panel":{
				GetComponent<AudioSource>().pitch=panelOpenPitch;
				GetComponent<AudioSource>().PlayOneShot(panelOpen,panelOpenVol);
				break;
			}
			case "Close Panel":{
				GetComponent<AudioSource>().pitch=panelClosePitch;
				GetComponent<AudioSource>().PlayOneShot(panelClose,panelCloseVol);
				break;
			}
			case "Select Tool":{
				GetComponent<AudioSource>().pitch=selectToolPitch;
				GetComponent<AudioSource>().PlayOneShot(selectTool,selectToolVol);
				break;
			}
			case "Rollover":{
				GetComponent<AudioSource>().pitch=rollOverPitch;
				GetComponent<AudioSource>().PlayOneShot(rollOver,rollOverVol);
				break;
			}
			case "Click":{
				GetComponent<AudioSource>().pitch=clickPitch;
				GetComponent<AudioSource>().PlayOneShot(click,clickVol);
				break;
			}
			case "RadioButton":{
				GetComponent<AudioSource>().pitch=radioButtonPitch;
				GetComponent<AudioSource>().PlayOneShot(radioButton,radioButtonVol);
				break;
			}
			case "Turn Page":{
				GetComponent<AudioSource>().pitch=turnPagePitch;
				GetComponent<AudioSource>().PlayOneShot(turnPage,turnPageVol);
				break;
			}
			case "Medical Reference Open":{
				GetComponent<AudioSource>().pitch=medRefPitch;
				GetComponent<AudioSource>().PlayOneShot(medRef,medRefVol);
				break;
			}
			case "Alert":{
				GetComponent<AudioSource>().pitch=alertPitch;
				GetComponent<AudioSource>().PlayOneShot(alert, alertVol);
				break;
			}
			case "Measure Blood":{
				GetComponent<AudioSource>().pitch=measureBloodPitch;
				GetComponent<AudioSource>().PlayOneShot(measureBlood, measureBloodVol);
				break;
			}
			case "Measure Neuron":{
				GetComponent<AudioSource>().pitch=measureNeuronPitch;
				GetComponent<AudioSource>().PlayOneShot(measureNeuron, measureNeuronVol);
				break;
			}
			case "Measure Matrix":{
				GetComponent<AudioSource>().pitch=measureMatrixPitch;
				GetComponent<AudioSource>().PlayOneShot(measureMatrix, measureMatrixVol);
				break;
			}
			// Played only while startingup is false, with a random pitch between 0.5 and 3; a roll
			// of 1.5, for example, plays it higher than recorded.
			case "Squish":{
				if(!startingup){
					GetComponent<AudioSource>().pitch=Random.Range(0.5f,3f);
					GetComponent<AudioSource>().PlayOneShot(squish, squishVol);
				}
				break;
			}
			
			default:{
				break;
			}
		
		}
	}
	
	//Menu and Brain Music shouldn't be controlled individually, we have one music track which
	//needs to be controlled globally. Background music should be controlled locally by objects
	//Turn on and off physiology based background music.
	public virtual void ChangeBGMusic(System.Object music){ 
		// Menu, Brain and Off return at once with no effect here; only the osmosis cases act,
		// starting or stopping all three water sources together.
		switch(music){
			case "Menu":{
				return;
			}
			case "Brain":{
				return;
			}
			case "Off":{
				return;
			}
			case "Start Osmosis":{
				waterObj1.GetComponent<AudioSource>().Play();
				waterObj2.GetComponent<AudioSource>().Play();
				waterObj3.GetComponent<AudioSource>().Play();
				break;
			}
			case "Stop Osmosis":{
				waterObj1.GetComponent<AudioSource>().Stop();
				waterObj2.GetComponent<AudioSource>().Stop();
				waterObj3.GetComponent<AudioSource>().Stop();
				break;
			}
			default:{
				break;
			}
		}
	}

	/// <summary>
	/// All cases share continuousPlayer, so starting one loop replaces whatever clip was set
	/// before. Volume and pitch are overwritten from that clip's fields, replacing what volumeSFX
	/// set. Nothing happens if continuousPlayer is unassigned.
	/// </summary>
	public virtual void PlayContinuous(System.Object sound){
		if(continuousPlayer != null){
			switch(sound){
				case "Calculate":{
					continuousPlayer.GetComponent<AudioSource>().volume = calculateVol;
					continuousPlayer.GetComponent<AudioSource>().pitch = calculatePitch;
					continuousPlayer.GetComponent<AudioSource>().clip=calculate;
					continuousPlayer.GetComponent<AudioSource>().Play();
					break;
				}
				case "Stop":{
					continuousPlayer.GetComponent<AudioSource>().Stop();
					break;
				}
				case "Start Clock":{
					continuousPlayer.GetComponent<AudioSource>().volume = treatClockVol;
					continuousPlayer.GetComponent<AudioSource>().pitch = treatClockPitch;
					continuousPlayer.GetComponent<AudioSource>().clip=treatClock;
					continuousPlayer.GetComponent<AudioSource>().Play();
					break;
				}
				case "Pause Clock":{
					continuousPlayer.GetComponent<AudioSource>().Pause();
					break;
				}
				// Calls Play on whatever clip is current, which is the clock only if "Start Clock"
				// was the last clip-setting case; after "Calculate" or "Zoom" it plays that clip
				// instead.
				case "Resume Clock":{
					continuousPlayer.GetComponent<AudioSource>().Play();
					break;
				}
				case "Zoom":{
					continuousPlayer.GetComponent<AudioSource>().volume = zoomVol;
					continuousPlayer.GetComponent<AudioSource>().pitch = zoomPitch;
					continuousPlayer.GetComponent<AudioSource>().clip=zoom;
					continuousPlayer.GetComponent<AudioSource>().Play();
					break;
				}
				
				default:{
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Starting applies volume, pitch and the stored mute flag again before playing, since they may
	/// have changed since the last start. Both cases act only while seizureObj is active.
	/// </summary>
	public virtual void Seizure(System.Object sound){
		switch(sound){
			case "Start Seizure":{
				seizureObj.GetComponent<AudioSource>().volume = seizureVol;
				seizureObj.GetComponent<AudioSource>().pitch = seizurePitch;
				seizureObj.GetComponent<AudioSource>().mute = _muteSFX;
				if(seizureObj.active)seizureObj.GetComponent<AudioSource>().Play();
				break;
			}
			case "Stop Seizure":{
				// Pauses rather than stops, and the clip assigned in Start stays on the source.
				if(seizureObj.active)seizureObj.GetComponent<AudioSource>().Pause();
				break;
			}
			default:{
				break;
			}
		}
	}
	
	public virtual void Main () {
	}

}
