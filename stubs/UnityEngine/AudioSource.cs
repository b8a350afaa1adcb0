// A plain stand-in for Unity's AudioSource: keeps its values; playing lasts the clip's length (Time.time) unless it loops. Nothing is heard.
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		private bool m_Playing;
		private float m_StartTime;
		private float m_Pitch = 1f;
		private float m_Volume = 1f;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = value; } }

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || clip == null)
					return false;
				if (loop)
					return true;
				float speed = m_Pitch > 0f ? m_Pitch : 1f;
				return (Time.time - m_StartTime) * speed < clip.length;
			}
		}

		public void Play()
		{
			m_Playing = true;
			m_StartTime = Time.time;
		}

		public void Pause()
		{
			m_Playing = false;
		}

		public void Stop()
		{
			m_Playing = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}
	}
}
