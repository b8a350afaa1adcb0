// A plain stand-in for Unity's Light: keeps its values; nothing is lit.
namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
		private LightType m_Type = LightType.Point;
		private float m_Intensity = 1f;
		private int m_CullingMask = -1;

		public LightType type { get { return m_Type; } set { m_Type = value; } }
		public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
	}
}
