using System;
using Castle;
using UnityEngine;

namespace Boot
{
	// The music scene: the MusicManager with the Inspector's fields (its music source, two effect sources, the songs'
	// Resources folder, the menu and HUD effect clips) and the DebugMetricLogger; and the metrics scene: the case scene
	// with the DebugMetricLogger, which writes every metric the case sends to <dataPath>/../Temp/<game>_DEBUG.session.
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
				manager.hudFX[i] = Resources.Load<AudioClip>("Sounds/HUD/" + fx[i]);
			manager.menuFX = new AudioClip[] { Resources.Load<AudioClip>("Sounds/Menu/Menu0"), Resources.Load<AudioClip>("Sounds/Menu/Menu1"), Resources.Load<AudioClip>("Sounds/Menu/Menu2") };
			new GameObject("DebugMetricLogger").AddComponent<DebugMetricLogger>();
			new GameObject("MusicKeys").AddComponent<MusicKeys>();
		}

		// The case scene needs the multi-window manager, which takes the place of the single-window one Scenes.Build added.
		public static cuiWindowManager_Unity Metrics(cuiWindowManager_Unity single, CastleSetup sable)
		{
			GameObject gui = single.gameObject;
			UnityEngine.Object.DestroyImmediate(single);
			cuiWindowManagerMulti_Unity3DOrtho mgr = gui.AddComponent<cuiWindowManagerMulti_Unity3DOrtho>();
			Host.Step();
			CaseScene.Build(mgr, sable);
			new GameObject("DebugMetricLogger").AddComponent<DebugMetricLogger>();
			return mgr;
		}
	}
}
