// A plain stand-in for Unity's AnimationState: time runs with Time.time while enabled (scaled by speed); Once/Default stop at the end, ClampForever holds, Loop goes on.
namespace UnityEngine
{
	public sealed class AnimationState
	{
		private string m_Name;
		private AnimationClip m_Clip;
		private bool m_Enabled;
		private float m_Time;
		private float m_Stamp;
		private float m_Speed = 1f;

		internal AnimationState(AnimationClip clip, string name)
		{
			m_Clip = clip;
			m_Name = name;
		}

		public string name { get { return m_Name; } }
		public AnimationClip clip { get { return m_Clip; } }
		public float length { get { return m_Clip != null ? m_Clip.length : 0f; } }
		public WrapMode wrapMode { get; set; }

		public float speed
		{
			get { return m_Speed; }
			set { Advance(); m_Speed = value; }
		}

		public float time
		{
			get { Advance(); return m_Time; }
			set { Advance(); m_Time = value; }
		}

		public bool enabled
		{
			get { Advance(); return m_Enabled; }
			set { Advance(); m_Enabled = value; }
		}

		// brings time up to Time.time.
		private void Advance()
		{
			float now = Time.time;
			if (m_Enabled)
			{
				m_Time += (now - m_Stamp) * m_Speed;
				float len = length;
				if (wrapMode == WrapMode.ClampForever)
				{
					if (m_Time > len)
						m_Time = len;
					if (m_Time < 0f)
						m_Time = 0f;
				}
				else if (wrapMode != WrapMode.Loop && wrapMode != WrapMode.PingPong && (m_Time >= len || m_Time < 0f))
				{
					m_Enabled = false;
					m_Time = 0f;
				}
			}
			m_Stamp = now;
		}
	}
}
