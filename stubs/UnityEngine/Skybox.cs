// A plain stand-in for Unity's Skybox: keeps its material; nothing is drawn.
namespace UnityEngine
{
	public sealed class Skybox : Behaviour
	{
		public Material material { get; set; }
	}
}
