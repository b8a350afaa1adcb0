using Castle;
using CyleTia;
using UnityEngine;

namespace Boot
{
	// The case-study player's scene: after the window manager (the multi-window one) and CastleSetup, the app root
	// CyviNia with the Inspector's values of a case-study build. Its Start only registers it; it counts its start down
	// over 30 frames in Update (splash, connection, login, menu bar), then opens the login view. The sim player's scene
	// is the same with RunType SimModule: after the login and the track CyviNia opens the project's sim module through
	// its SimController (the sim view, the brain scene loaded into it, its first state through the sim's camera window).
	public static class CaseScene
	{
		public static CyviNia Build(cuiWindowManagerMulti_Unity3DOrtho mgr, CastleSetup sable, CyleTia.Module.PlayerType runType = CyleTia.Module.PlayerType.CaseModule)
		{
			CyviNia cyvinia = new GameObject("CyviNia").AddComponent<CyviNia>();
			cyvinia.mgr = mgr;
			cyvinia.sable = sable;
			cyvinia.RunType = runType;
			cyvinia.runAuth = true;
			cyvinia.runAsBuild = true;
			return cyvinia;
		}
	}
}
