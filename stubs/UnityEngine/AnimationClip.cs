// A plain stand-in for Unity's AnimationClip: an animation asset (the placeholder has no curves, length 0).
namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		internal float m_Length;

		public float length { get { return m_Length; } }
	}
}
