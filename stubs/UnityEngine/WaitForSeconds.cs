// A plain stand-in for Unity's WaitForSeconds: keeps its seconds (scaled time) for the coroutine runner.
namespace UnityEngine
{
	public sealed class WaitForSeconds
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}
}
