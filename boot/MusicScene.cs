using System;
using UnityEngine;

namespace Boot
{
	// The music scene: the MusicManager with the Inspector's fields (its music source, two effect sources, the songs'
	// Resources folder, the menu and HUD effect clips) and the DebugMetricLogger, which writes every metric sent while
	// it is in the scene to <dataPath>/../Temp/<game>_DEBUG.session (the metrics scene adds it to the case scene).
	public static class MusicScene
	{
		public static void Build()
		{
			GameObject music = new GameObject("MusicManager");
			MusicManager manager = music.AddComponent<MusicManager>();
			manager.musicResourcePath = "Music";
			manager.musicSource = new GameObject("MusicSource").AddComponent<AudioSource>();
			manager.fxSource = new AudioSource[] { new GameObject("FXSource0").AddComponent<AudioSource>(), new GameObject("FXSource1").AddComponent<AudioSource>() };
			string[] fx = Enum.GetNames(typeof(MusicManager.HUDFX));
			manager.hudFX = new AudioClip[fx.Length];
			for (int i = 0; i < fx.Length; i++)
				manager.hudFX[i] = AudioClip.Create(fx[i], 22050, 1, 44100, false);	// blank half-second clips: the art is not in the repository
			manager.menuFX = new AudioClip[] { AudioClip.Create("Menu0", 22050, 1, 44100, false), AudioClip.Create("Menu1", 22050, 1, 44100, false), AudioClip.Create("Menu2", 22050, 1, 44100, false) };
			new GameObject("DebugMetricLogger").AddComponent<DebugMetricLogger>();
			new GameObject("MusicKeys").AddComponent<MusicKeys>();
		}
	}
}
