// A plain stand-in for Unity's AsyncOperation: isDone turns true when the work behind it ends (coroutines wait on it).
namespace UnityEngine
{
	public class AsyncOperation
	{
		private volatile bool m_IsDone;

		public bool isDone { get { return m_IsDone; } }

		internal void SetDone()
		{
			m_IsDone = true;
		}
	}
}
