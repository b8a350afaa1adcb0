using System;
using System.Xml.Serialization;
using Castle;
using Castle.Serialization;

namespace CyleTia.Sim
{
	/// <summary>
	/// The user interface of a sim over one of its scenes: a layout (its top window a camera window that the
	/// sim controller gives the scene's camera) shown once its scene is set and started.
	/// </summary>
	[XmlType("CyleTia.Sim.SimUX")]
	public class SimUX : iSerializable, IDisposable
	{
		[XmlAttribute]
		public string UID = Guid.NewGuid().ToString();

		// the scene this interface shows (set by the sim controller once the scene is loaded)
		[XmlIgnore]
		public SimScene scene;

		LayoutModelBase layout = new LayoutModelBase();

		public SimUX()
		{
		}

		public string LayoutPath
		{
			get { return layout.LayoutPath; }
			set { layout.LayoutPath = value; }
		}

		public string MainTextPath
		{
			get { return layout.MainTextPath; }
			set { layout.MainTextPath = value; }
		}

		public string EtcTextPath
		{
			get { return layout.EtcTextPath; }
			set { layout.EtcTextPath = value; }
		}

		[XmlIgnore]
		public cuiWindow TopWindow
		{
			get { return layout.TopWindow; }
		}

		/// <summary>
		/// Shows the interface and its scene.
		/// </summary>
		public void start()
		{
			if (TopWindow != null)
				TopWindow.Show = true;
			if (scene != null)
				scene.Show = true;
		}

		public void Dispose()
		{
			layout.Dispose();
		}
	}
}
