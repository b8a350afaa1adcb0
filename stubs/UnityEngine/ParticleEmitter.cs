// A plain stand-in for Unity's legacy ParticleEmitter: keeps its values and counts the particles it emits; nothing is drawn.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		private bool m_Emit = true;
		private int m_ParticleCount;

		public bool emit { get { return m_Emit; } set { m_Emit = value; } }
		public float minEmission { get; set; }
		public float maxEmission { get; set; }

		public void Emit(int count)
		{
			if (count > 0)
				m_ParticleCount += count;
		}

		// emits (minEmission + maxEmission) / 2 particles a second while emit is on.
		public void Simulate(float deltaTime)
		{
			if (m_Emit && deltaTime > 0f)
				m_ParticleCount += (int)((minEmission + maxEmission) * 0.5f * deltaTime);
		}
	}
}
