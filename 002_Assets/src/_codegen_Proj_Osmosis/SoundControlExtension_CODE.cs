/*
 * Connects a MonoBehaviour's sound toggles to the shared Castle sound manager and mirrors SFX
 * settings into a separate soundManager. Start copies the current SFX volume and mute state across
 * and subscribes to later volume and mute changes, forwarding those whose type is "SFX". The
 * toggle methods flip a local mute flag, write it to both managers and raise OnUpdate so listeners
 * can refresh.
 */
using System.Xml.Serialization;
using Castle;
using UnityEngine;
using static Castle.Defines;
using Castle.Serialization;
using Castle.Utilities;
using CyleTia.ProjectEditor;

public class SoundControlExtension : MonoBehaviour
{

public soundManager _neuronSoundManager;

protected casSoundManager sMgr;

public delegate void OnSoundControlUpdate(SoundControlExtension sender);
public event OnSoundControlUpdate OnUpdate;

/// <summary>
/// Local mirrors read by isSoundMute and isMusicMute; muteSFX is seeded from the shared manager in
/// Start, while muteMusic starts false.
/// </summary>
private bool muteMusic = false;
private bool muteSFX = false;


void Start ()
{
	sMgr = casSoundManager_Unity.getSoundManager();

	sMgr.OnTypeMuteChange += SMgr_OnTypeChange;
	sMgr.OnTypeVolumeChange += SMgr_OnTypeChange;

	_neuronSoundManager.volumeSFX(sMgr.getTypeVolume("SFX"));
	muteSFX = sMgr.getTypeMute("SFX");
	_neuronSoundManager.muteSFX(muteSFX);
}


/// <summary>
/// Serves both subscriptions, so the type check tells volume changes apart from mute changes;
/// changes whose type is not "SFX" are only logged.
/// </summary>
void SMgr_OnTypeChange (casSoundManager sender, SoundManagerEventArgs args)
{

	if(args is SoundManagerEventArgs_VolumeChange)
	{
		SoundManagerEventArgs_VolumeChange volumeChange = (SoundManagerEventArgs_VolumeChange)args;
		if(volumeChange.SoundType == "SFX")
			_neuronSoundManager.volumeSFX(volumeChange.Volume);
			
		Debug.Log("SMgr_OnTypeChange: " + volumeChange.SoundType + " " + volumeChange.Volume); 
	}

	if(args is SoundManagerEventArgs_MuteChange)
	{
		SoundManagerEventArgs_MuteChange muteChange = (SoundManagerEventArgs_MuteChange)args;
		if(muteChange.SoundType == "SFX")
			_neuronSoundManager.muteSFX(muteChange.mute);
		
		Debug.Log("SMgr_OnTypeChange: " + muteChange.SoundType + " " + muteChange.mute); 
	}
}


/// <summary>
/// Each call flips the state, so two calls return it to where it was; OnUpdate is raised after both
/// managers are set.
/// </summary>
public void toggleSound()
{
	muteSFX = !muteSFX;
	sMgr.muteType("sfx",muteSFX);
	
	if(_neuronSoundManager != null)
	{
		_neuronSoundManager.muteSFX(muteSFX);
	}

	if ( OnUpdate != null )
		OnUpdate(this);
}

public void toggleMusic()
{
	muteMusic = !muteMusic;
	sMgr.muteType("music",muteMusic);

	if(_neuronSoundManager != null)
	{
		_neuronSoundManager.muteMusic(muteMusic);
	}
	if ( OnUpdate != null )
		OnUpdate(this);
}

public bool isSoundMute() {
	return muteSFX;
}

public bool isMusicMute() {
	return muteMusic;
}

}
