using System.Xml.Serialization;
using Castle.Serialization;

namespace CyleTia.Sim
{
	/// <summary>
	/// A named state of a sim scene: the animation the scene plays in it and the camera that shows it.
	/// </summary>
	[XmlType("CyleTia.Sim.SimState")]
	public class SimState : iSerializable
	{
		[XmlAttribute]
		public string Name = string.Empty;

		// clip of the scene's animation played in this state (empty: the scene's default animation)
		public string AnimationName = string.Empty;

		// name of the camera GameObject in the scene that shows this state (empty: the scene's camera)
		public string CameraName = string.Empty;

		public SimState()
		{
		}
	}
}
