using Castle;
using CyleTia;
using UnityEngine;

namespace Boot
{
	// The sim player's scene: as the case-study player's (CaseScene), with the Inspector's RunType SimModule. After
	// the login and the track selection CyviNia opens the project's sim module through its SimController: the sim
	// view, the brain scene loaded into it and its first state shown through the sim's camera window.
	public static class SimModuleScene
	{
		public static CyviNia Build(cuiWindowManagerMulti_Unity3DOrtho mgr, CastleSetup sable)
		{
			CyviNia cyvinia = new GameObject("CyviNia").AddComponent<CyviNia>();
			cyvinia.mgr = mgr;
			cyvinia.sable = sable;
			cyvinia.RunType = CyleTia.Module.PlayerType.SimModule;
			cyvinia.runAuth = true;
			cyvinia.runAsBuild = true;
			return cyvinia;
		}
	}
}
