// A plain stand-in for the MobileMovieTexture plug-in (MMT, a Theora video player): it decodes nothing, so Duration, Width and Height stay 0.
// As the plug-in does with a movie it cannot open, a movie of Duration 0 never plays: Play() leaves IsPlaying false and onFinished never fires.
// With a Duration above 0, PlayPosition would advance by Time.deltaTime * PlaySpeed each Update and onFinished fire at each end (looping while LoopCount != 0).
using UnityEngine;

namespace MMT
{
	public class MobileMovieTexture : MonoBehaviour
	{
		public delegate void OnFinished(MobileMovieTexture sender);
		public event OnFinished onFinished;

		Material[] m_movieMaterials;
		string m_path = string.Empty;
		bool m_playAutomatically = true;
		int m_loopCount = -1;
		float m_playSpeed = 1.0f;
		double m_playPosition;
		double m_duration = 0; // nothing is decoded
		bool m_playing;
		bool m_pause;
		bool m_seekKeyFrame;

		public Material[] MovieMaterial
		{
			get { return m_movieMaterials; }
			set { m_movieMaterials = value; }
		}

		public string Path
		{
			get { return m_path; }
			set { m_path = value; }
		}

		public bool PlayAutomatically
		{
			get { return m_playAutomatically; }
			set { m_playAutomatically = value; }
		}

		// -1 loops for ever
		public int LoopCount
		{
			get { return m_loopCount; }
			set { m_loopCount = value; }
		}

		public float PlaySpeed
		{
			get { return m_playSpeed; }
			set { m_playSpeed = value; }
		}

		public double PlayPosition
		{
			get { return m_playPosition; }
			set { m_playPosition = value; }
		}

		public bool SeekKeyFrame
		{
			get { return m_seekKeyFrame; }
			set { m_seekKeyFrame = value; }
		}

		public bool Pause
		{
			get { return m_pause; }
			set { m_pause = value; }
		}

		public double Duration
		{
			get { return m_duration; }
		}

		public int Width
		{
			get { return 0; }
		}

		public int Height
		{
			get { return 0; }
		}

		public bool IsPlaying
		{
			get { return m_playing; }
		}

		public void Start()
		{
			if (m_playAutomatically)
				Play();
		}

		public void Play()
		{
			m_playPosition = 0;
			m_playing = m_duration > 0;
		}

		public void Stop()
		{
			m_playing = false;
			m_playPosition = 0;
		}

		void Update()
		{
			if (!m_playing || m_pause)
				return;
			m_playPosition += Time.deltaTime * m_playSpeed;
			if (m_playPosition < m_duration)
				return;
			if (m_loopCount != 0)
			{
				if (m_loopCount > 0)
					m_loopCount--;
				m_playPosition = 0;
			}
			else
			{
				m_playPosition = m_duration;
				m_playing = false;
			}
			if (onFinished != null)
				onFinished(this);
		}
	}
}
