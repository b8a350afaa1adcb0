// A plain stand-in for Unity's AudioSource: keeps its values; playing lasts the clip's length (Time.time, scaled by pitch)
// unless it loops; Pause holds the clip's time and Play goes on from it, Stop rewinds; a one-shot plays for its clip's
// length beside the clip (isPlaying is true meanwhile). Nothing is heard.
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		private bool m_Playing;
		private bool m_Paused;
		private float m_Time;	// the clip's time at m_Stamp
		private float m_Stamp;
		private float m_OneShotEnd;	// Time.time at the end of the last one-shot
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
					return Time.time < m_OneShotEnd;
				if (loop)
					return true;
				return ClipTime() < clip.length || Time.time < m_OneShotEnd;
			}
		}

		// the clip's position: held while paused, 0 when stopped or at its end
		public float time
		{
			get { return m_Paused ? m_Time : m_Playing && clip != null && clip.length > 0f && (loop || ClipTime() < clip.length) ? ClipTime() % clip.length : 0f; }
		}

		private float ClipTime()
		{
			return m_Time + (Time.time - m_Stamp) * (m_Pitch > 0f ? m_Pitch : 1f);
		}

		public void Play()
		{
			if (!m_Paused)
				m_Time = 0f;
			m_Stamp = Time.time;
			m_Playing = true;
			m_Paused = false;
		}

		public void Pause()
		{
			if (!isPlaying)	// a clip that ended is stopped
				return;
			m_Time = ClipTime();
			m_Playing = false;
			m_Paused = true;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip != null)
				m_OneShotEnd = System.Math.Max(m_OneShotEnd, Time.time + clip.length / (m_Pitch > 0f ? m_Pitch : 1f));
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			PlayOneShot(clip);
		}
	}
}
