using UnityEngine;

namespace Boot
{
	// Not part of the program: the keys the music scene offers in place of the game that called MusicManager (nothing in
	// the repository does). M menu music, E the case playlist, F a page-click effect, L/K start/stop a looping effect,
	// UpArrow/DownArrow music volume +/-0.25, X mute, Q quit (Application.Quit, which saves PlayerPrefs as Unity does at
	// quit); each key logs the music state and each effect source's clip, playing or stopped.
	public class MusicKeys : MonoBehaviour
	{
		bool muted;

		void Update()
		{
			if (Input.GetKeyDown(KeyCode.M))
				MusicManager.playMenuMusic();
			else if (Input.GetKeyDown(KeyCode.E))
				MusicManager.startExplorePlaylist();
			else if (Input.GetKeyDown(KeyCode.F))
				MusicManager.playHUDFX(MusicManager.HUDFX.pageClick);
			else if (Input.GetKeyDown(KeyCode.L))
				MusicManager.playContinuousFX(MusicManager.HUDFX.autoPilot);
			else if (Input.GetKeyDown(KeyCode.K))
				MusicManager.stopContinuousFX(MusicManager.HUDFX.autoPilot);
			else if (Input.GetKeyDown(KeyCode.UpArrow))
				MusicManager.setMusicVolume(MusicManager.getMusicVolume() + 0.25f);
			else if (Input.GetKeyDown(KeyCode.DownArrow))
				MusicManager.setMusicVolume(MusicManager.getMusicVolume() - 0.25f);
			else if (Input.GetKeyDown(KeyCode.X))
				MusicManager.Mute(muted = !muted);
			else if (Input.GetKeyDown(KeyCode.Q))
				Application.Quit();
			else
				return;
			AudioSource music = GameObject.Find("MusicSource").GetComponent<AudioSource>();
			AudioSource[] fx = GameObject.Find("MusicManager").GetComponent<MusicManager>().fxSource;
			Debug.Log("music: " + (music.clip != null ? music.clip.name : "none") + (music.isPlaying ? " playing" : " stopped")
				+ " volume " + music.volume + (music.mute ? " muted" : "") + ", effects volume " + MusicManager.getFXVolume() + " ("
				+ string.Join(", ", System.Array.ConvertAll(fx, s => s.name + " " + (s.clip != null ? s.clip.name : "none") + (s.isPlaying ? " playing" : " stopped"))) + ")"
				+ ", saved " + MusicManager.GetMusicPrefs() + "/" + MusicManager.GetEffectsPrefs());
		}
	}
}
