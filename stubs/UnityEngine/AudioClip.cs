// A plain stand-in for Unity's AudioClip: a sound asset (the placeholder has no samples, length 0).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		internal float m_Length;

		public float length { get { return m_Length; } }
	}
}
