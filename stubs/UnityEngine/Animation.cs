// A plain stand-in for Unity's legacy Animation: a list of AnimationStates; Play/CrossFade enable one and stop the rest (no blending); nothing is moved.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour, IEnumerable
	{
		private List<AnimationState> m_States = new List<AnimationState>();
		private bool m_PlayAutomatically = true;

		public bool playAutomatically { get { return m_PlayAutomatically; } set { m_PlayAutomatically = value; } }

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in m_States)
					if (s.name == name)
						return s;
				return null;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_States)
					if (s.enabled)
						return true;
				return false;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState old = this[newName];
			if (old != null)
				m_States.Remove(old);
			m_States.Add(new AnimationState(clip, newName));
		}

		// an instantiated copy gets states of its own, of the same clips (Unity's states are per instance).
		internal void CopyStates()
		{
			List<AnimationState> states = m_States;
			m_States = new List<AnimationState>();
			foreach (AnimationState s in states)
				AddClip(s.clip, s.name);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s != null ? s.clip : null;
		}

		public bool Play(string animation)
		{
			AnimationState target = this[animation];
			if (target == null)
				return false;
			foreach (AnimationState s in m_States)
				if (s != target)
					s.enabled = false;
			if (!target.enabled)
			{
				target.time = 0f;
				target.enabled = true;
			}
			return true;
		}

		public void CrossFade(string animation)
		{
			Play(animation);
		}

		/// <summary>
		/// fadeLength is ignored: this stub switches at once without blending, unlike Unity, which
		/// fades over that many seconds.
		/// </summary>
		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		public void Stop()
		{
			foreach (AnimationState s in m_States)
			{
				s.enabled = false;
				s.time = 0f;
			}
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s == null)
				return;
			s.enabled = false;
			s.time = 0f;
		}

		/// <summary>
		/// Empty in this stub, unlike Unity, which applies the enabled states' current pose at
		/// once.
		/// </summary>
		public void Sample()
		{
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(m_States).GetEnumerator();
		}
	}
}
