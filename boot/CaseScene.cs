using Castle;
using CyleTia;
using UnityEngine;

namespace Boot
{
	// The case-study player's scene: after the window manager (the multi-window one) and CastleSetup, the app root
	// CyviNia with the Inspector's values of a case-study build. Its Start only registers it; it counts its start down
	// over 30 frames in Update (splash, connection, login, menu bar), then opens the login view.
	public static class CaseScene
	{
		public static CyviNia Build(cuiWindowManagerMulti_Unity3DOrtho mgr, CastleSetup sable)
		{
			CyviNia cyvinia = new GameObject("CyviNia").AddComponent<CyviNia>();
			cyvinia.mgr = mgr;
			cyvinia.sable = sable;
			cyvinia.RunType = CyleTia.Module.PlayerType.CaseModule;
			cyvinia.runAuth = true;
			cyvinia.runAsBuild = true;
			return cyvinia;
		}
	}
}
