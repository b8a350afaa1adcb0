/*
 * Plays background music and sound effects through one component instance that Start stores in a
 * static field, so the static methods work only after Start has run. Start loads every AudioClip
 * under musicResourcePath into a name-keyed table, seeds the explore queue and applies saved
 * volumes, defaulting to 0.75. playSong starts a clip and sets a flag; Update waits for the music
 * source to stop, then calls songEnded, which takes the next name from the active queue, replays a
 * looped song, or stops. Effects go to the first idle source in fxSource, with clips chosen by
 * HUDFX value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MusicManager : MonoBehaviour 
{
	//Singleton
    protected static MusicManager musicManager = null;

    //Generic 
    private static bool reset = false;
    /// <summary>
    /// nextAudio is the name songEnded plays next, repeat replays it, and playlist makes songEnded
    /// rotate songQueue instead.
    /// </summary>
    private static string nextAudio = null;
    private static bool repeat = false;
    private static bool playlist = false;

    //For holding audio clips we plan on using
    protected static Dictionary<string, AudioClip> songs = null;

    //For holding our queue of songs
    protected static Queue<string> songQueue = new Queue<string>();
    /// <summary>
    /// songQueue points at one of these two queues, chosen by startExplorePlaylist or
    /// startPlayPlaylist.
    /// </summary>
    protected static Queue<string> songQueueExplore = new Queue<string>();
    protected static Queue<string> songQueuePlay = new Queue<string>();

    public string musicResourcePath = string.Empty;

    //Sound effects
    public AudioClip[] menuFX;
    public AudioClip[] hudFX;

    //Audio Sources
    public AudioSource musicSource;
    public AudioSource[] fxSource;

    /// <summary>
    /// Each value indexes hudFX, so the clips in that array must follow this order.
    /// </summary>
    public enum HUDFX
    {
        TransporterAddOrganic,
        TrasporterRemove,
        sectionClick,
        BindATP,
        OrganicMotion1,
        OrganicMotion2,
        OrganicMotion3,
        pageClick,
        radioClick,
        glossaryClick,
        takeMeasurement,
        autoPilot,
        submitAnswer,
        Error,
        Swipe,
        toxinTesting,
        SomethingGood,
        toxinTestComplete,
    }
    // Use this for initialization
    void Start()
    {
        //set the singleton
        musicManager = this;

        songs = new Dictionary<string, AudioClip>();

        Object[] audioClips = Resources.LoadAll(musicResourcePath, typeof(AudioClip));

        foreach (AudioClip audio in audioClips)
        {
            // Dictionary.Add throws if two loaded clips share a name.
            songs.Add(audio.name, audio);
        }

        //Set parameters for the music loop
        reset = false;
        nextAudio = null;

        songQueueExplore.Enqueue("CaseMusic");

        //Load prefs or set default volume to max
        if (PlayerPrefs.HasKey("MusicVolume"))
        {
            //music
            float musicVal = PlayerPrefs.GetFloat("MusicVolume");
            setMusicVolume(musicVal);
        }
        else
        {
            setMusicVolume(.75f);
            PlayerPrefs.SetFloat("MusicVolume", .75f);
        }

        //fx
        if (PlayerPrefs.HasKey("FXVolume"))
        {
            float fxVal = PlayerPrefs.GetFloat("FXVolume");
            setFXVolume(fxVal);
        }
        else
        {
            setFXVolume(.75f);
            PlayerPrefs.SetFloat("FXVolume", .75f);
        }
    }

    void Update()
    {
        // Clearing reset before songEnded makes it run once per finished clip.
        if (reset && !musicSource.isPlaying)
        {
            reset = false;
            songEnded();
        }
    }

    private void songEnded()
    {
        //If we're using a playlist
        if (playlist == true)
        {
            //Cue next song in queue
            nextAudio = songQueue.Dequeue();

            //Stick it on the end for another time through
            songQueue.Enqueue(nextAudio);
        }
        else if (repeat == false)
        {
            //Stop any remaining audio
            nextAudio = null;
        }

        //Play next audio
        if (nextAudio != null)
        {
            playSong(nextAudio, false, repeat);
        }
    }

    public static void changePitch(float mPitch)
    {
        // Values up to 1 map from 0..1 onto 0.5..1; Lerp clamps, so 0.5 gives 0.75 and anything
        // below 0 gives 0.5. Larger values are used unchanged.
        if (mPitch <= 1.0f)
        {
            mPitch = Mathf.Lerp(0.5f, 1.0f, mPitch);
        }
        if (musicManager != null)
        {
            if (musicManager.musicSource != null)
            {
                musicManager.musicSource.pitch = mPitch;
            }
            if (musicManager.fxSource != null)
            {
                foreach (AudioSource audio in musicManager.fxSource)
                {
                    audio.pitch = mPitch;
                }
            }
        }
    }

    public static void setMusicVolume(float volume)
    {
        setMusicVolume(volume, true);
    }

    public static float getMusicVolume()
    {
        return musicManager.musicSource.volume;
    }

    public static float getFXVolume()
    {
        // setFXVolume gives all effect sources one volume, so the first stands for all of them;
        // fxSource must not be empty.
        return musicManager.fxSource[0].volume;
    }

    public static void setMusicVolume(float volume, bool save)
    {
        // The source gets the clamped value, but the saved preference is the value as passed.
        musicManager.musicSource.volume = Mathf.Clamp01(volume);
        if (save)
        {
            PlayerPrefs.SetFloat("MusicVolume", volume);
        }
    }

    public static void setFXVolume(float volume)
    {
        setFXVolume(volume, true);
    }



    public static void setFXVolume(float volume, bool save)
    {
        float val = Mathf.Clamp01(volume);

        foreach (AudioSource audio in musicManager.fxSource)
        {
            audio.volume = val;
        }
        if (save)
        {
            PlayerPrefs.SetFloat("FXVolume", val);
        }
    }

    public static void playContinuousFX(HUDFX fx)
    {
        //Find the first available audio source that isn't already playing
        foreach (AudioSource audio in musicManager.fxSource)
        {
            // If every source is busy, the effect is not played.
            if (!audio.isPlaying)
            {
                audio.loop = true;
                audio.clip = musicManager.hudFX[(int)fx];
                audio.Play();
                break;
            }
        }
    }

    public static void stopContinuousFX(HUDFX fx)
    {
        foreach (AudioSource audio in musicManager.fxSource)
        {
            // Stops only the first playing source found with this clip.
            if (audio.isPlaying && audio.clip == musicManager.hudFX[(int)fx])
            {
                audio.Stop();
                break;
            }
        }
    }

    //Play a song
    public static void playSong(string FileName, bool waitForCurrentAudioToFinish = false, bool loop = false)
    {

        // Looping turns off playlist mode and stores the name so songEnded replays it.
        if (loop)
        {
            repeat = true;
            playlist = false;
            nextAudio = FileName;
        }

        // When waiting, nothing starts here; only nextAudio is set for songEnded.
        if (waitForCurrentAudioToFinish && musicManager.musicSource.isPlaying)
        {
            nextAudio = FileName;
        }
        else
        {
            musicManager.musicSource.Stop();
            //Set the requested objects audio clip to the requested audio and stop it
            if (songs.ContainsKey(FileName))
                musicManager.musicSource.clip = songs[FileName];

            ////Play the audio requested, it's stopped so we don't have to worry about overlap
            musicManager.musicSource.Play();

            // Lets Update call songEnded once this clip stops.
            reset = true;
        }
    }
    public static void startExplorePlaylist()
    {
        // Doesn't restart if this queue is already the running playlist.
        if (!playlist || songQueue != songQueueExplore)
        {
            songQueue = songQueueExplore;
            startPlaylist();
        }
    }

    public static void startPlayPlaylist()
    {
        if (!playlist || songQueue != songQueuePlay)
        {
            songQueue = songQueuePlay;
            startPlaylist();
        }
    }

    private static void startPlaylist()
    {
        playlist = true;
        repeat = false;
        // Rotates the queue so the head plays now and moves to the back; nextAudio is then cleared
        // because songEnded takes later songs from the queue.
        nextAudio = songQueue.Dequeue();
        songQueue.Enqueue(nextAudio);
        playSong(nextAudio);
        nextAudio = null;
    }

    public static void playMenuMusic()
    {
        resetPitch();

        if (musicManager.musicSource.clip == songs["AmbientMenuSong"] && musicManager.musicSource.isPlaying)
        {
            return;
        }

        playSong("AmbientMenuSong", false, true);
        repeat=true;
    }

    public static void PlayMenuSoundFX()
    {
        // Random.Range with ints excludes the upper bound, so it picks index 0 to 2, and menuFX
        // needs at least three clips.
        musicManager.fxSource[0].PlayOneShot(musicManager.menuFX[Random.Range(0, 3)]);
    }

    //Play a click	
    public static void playClick()
    {
    }

    public static void playHUDFX(HUDFX fx)
    {
        foreach (AudioSource audio in musicManager.fxSource)
        {
            //If we find one that's not being used
            if (!audio.isPlaying)
            {
                //Play some FX
                audio.loop = false;
                audio.PlayOneShot(musicManager.hudFX[(int)fx]);
                break;
            }
        }
    }

    //Reset our pitch modulation
    public static void resetPitch()
    {
        musicManager.musicSource.pitch = 1.0f;
        foreach (AudioSource audio in musicManager.fxSource)
        {
            audio.pitch = 1.0f;
        }
    }

    public static float GetMusicPrefs()
    {
        // PlayerPrefs.GetFloat returns 0 for a missing key; Start writes both keys when they are
        // absent.
        return PlayerPrefs.GetFloat("MusicVolume");
    }
    public static float GetEffectsPrefs()
    {
        return PlayerPrefs.GetFloat("FXVolume");
    }

    public static void Mute(bool mute)
    {
        Debug.Log("muting: " + mute);
        // Mutes only the music source; MuteFX handles the effect sources.
        musicManager.musicSource.mute = mute;
    }

    public static void MuteFX(bool mute)
    {
        Debug.Log("muting FX: " + mute);
        foreach (AudioSource audio in musicManager.fxSource)
        {
            audio.mute = mute;
        }
    }
}
