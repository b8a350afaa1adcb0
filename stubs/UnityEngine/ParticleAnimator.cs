// A plain stand-in for Unity's legacy ParticleAnimator: keeps its five animation colours.
namespace UnityEngine
{
	public sealed class ParticleAnimator : Component
	{
		private Color[] m_ColorAnimation = new Color[] { Color.white, Color.white, Color.white, Color.white, Color.white };

		public Color[] colorAnimation
		{
			get { return (Color[])m_ColorAnimation.Clone(); }
			set { m_ColorAnimation = value; }
		}
	}
}
