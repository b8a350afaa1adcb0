using System.Collections.Generic;

namespace CyleTia.Sim
{
	/// <summary>
	/// Knows the sims of the project (each registers on init) and the sim views (widgets) that show one now,
	/// and hides the scenes of the sims that no view shows after a page change.
	/// </summary>
	public static class SimManager
	{
		public static List<Sim> Sims = new List<Sim>();

		static List<SimView> simViews = new List<SimView>();

		/// <summary>
		/// The sim of that name, or null. context: who asks (a module or a widget).
		/// </summary>
		public static Sim getSimByName(string name, object context)
		{
			return Sims.Find(s => s.Name == name);
		}

		public static void registerSimWidget(SimView view)
		{
			if (!simViews.Contains(view))
				simViews.Add(view);
		}

		public static void deregisterSimWidget(SimView view)
		{
			simViews.Remove(view);
		}

		public static void hideUnneededSim()
		{
			for (int i = 0; i < Sims.Count; i++)
			{
				Sim sim = Sims[i];
				bool needed = simViews.Exists(v => v.Sim == sim)
					|| (SimController.simView != null && SimController.simView.Sim == sim);
				if (needed)
					continue;
				for (int j = 0; j < sim.SimScenes.Count; j++)
				{
					if (sim.SimScenes[j].Show)
						sim.SimScenes[j].Show = false;
				}
			}
		}
	}
}
