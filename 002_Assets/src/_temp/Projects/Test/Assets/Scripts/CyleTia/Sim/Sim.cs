using System.Collections.Generic;
using System.Xml.Serialization;

namespace CyleTia.Sim
{
	/// <summary>
	/// A sim module: the Unity scenes it shows and the user interfaces (SimUX) laid over them.
	/// Once deserialized and initialised it is known to the SimManager, where pages find it by name.
	/// </summary>
	[XmlType("CyleTia.Sim.Sim")]
	public class Sim : ModuleModel
	{
		[XmlArray("SimScenes")]
		[XmlArrayItem("SimScene", typeof(SimScene))]
		public List<SimScene> SimScenes = new List<SimScene>();

		[XmlArray("SimUXs")]
		[XmlArrayItem("SimUX", typeof(SimUX))]
		public List<SimUX> SimUXs = new List<SimUX>();

		// the sim and the user interface that were shown last (kept with the saved module)
		[Castle.Serialization.Attribute("EditorHide")]
		public string CurrentSimID = string.Empty;

		[Castle.Serialization.Attribute("EditorHide")]
		public string CurrentSimUX = string.Empty;

		public Sim()
		{
		}

		public override bool init()
		{
			bool wasInitialized = base.init();
			if (!wasInitialized && !SimManager.Sims.Contains(this))
				SimManager.Sims.Add(this);
			return wasInitialized;
		}

		public bool tryGetSimUXByUID(string uid, out SimUX simUX)
		{
			simUX = SimUXs.Find(ux => ux.UID == uid);
			return simUX != null;
		}

		public override void Dispose()
		{
			base.Dispose();
			for (int i = 0; i < SimUXs.Count; i++)
				SimUXs[i].Dispose();
			SimManager.Sims.Remove(this);
		}
	}
}
