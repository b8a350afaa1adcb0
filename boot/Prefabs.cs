using UnityEngine;

namespace Boot
{
	// The prefabs that the art held (not in the repository: the .prefab files are blank). Resources.Load hands each prefab it
	// reads to Host.PrefabBuilder, which the boot sets to Build: it adds to the blank GameObject what the prefab held.
	public static class Prefabs
	{
		public static void Build(string key, GameObject prefab)
		{
			// the stage of the case's Players pages (KeyFrameDemo, StepsDemo, ClipsDemo): an Animation with the clips they name
			if (key == "Prefabs/Players/Stage")
			{
				Animation animation = prefab.AddComponent<Animation>();
				animation.AddClip(Host.NewAnimationClip(2f), "Spin");
				animation.AddClip(Host.NewAnimationClip(1f), "Wobble");
			}
		}
	}
}
