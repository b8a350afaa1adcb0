// A plain stand-in for Unity's Transform: parent/children and local position, rotation, scale composed into world values.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps local position, rotation and scale per node and rebuilds the world values by walking
	/// up m_Parent on every read. Setting parent keeps the world pose and then calls
	/// Host.UpdateActivationRecursive.
	/// </summary>
	public class Transform : Component
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		internal Transform()
		{
		}

		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				if ((object)m_Parent == (object)value)
					return;
				// Unity keeps the world position, rotation and scale when the parent changes.
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				Vector3 worldScale = lossyScale;
				if ((object)m_Parent != null)
					m_Parent.m_Children.Remove(this);
				m_Parent = value;
				if ((object)value != null)
					value.m_Children.Add(this);
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = (object)m_Parent == null ? Vector3.one : m_Parent.lossyScale;
				m_LocalScale = new Vector3(Div(worldScale.x, parentScale.x), Div(worldScale.y, parentScale.y), Div(worldScale.z, parentScale.z));
				Host.UpdateActivationRecursive(m_GameObject);
			}
		}

		static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		public Transform GetChild(int index)
		{
			return m_Children[index];
		}

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		/// <summary>
		/// Multiplies scales per axis up the chain and ignores parent rotations. Under a rotated
		/// parent with non-uniform scale this can differ from Unity, which derives lossyScale from
		/// the world matrix.
		/// </summary>
		public Vector3 lossyScale
		{
			get
			{
				if ((object)m_Parent == null)
					return m_LocalScale;
				Vector3 p = m_Parent.lossyScale;
				return new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
			}
		}

		public Vector3 position
		{
			get
			{
				if ((object)m_Parent == null)
					return m_LocalPosition;
				Vector3 s = m_Parent.lossyScale;
				Vector3 scaled = new Vector3(s.x * m_LocalPosition.x, s.y * m_LocalPosition.y, s.z * m_LocalPosition.z);
				return m_Parent.position + m_Parent.rotation * scaled;
			}
			set
			{
				if ((object)m_Parent == null)
				{
					m_LocalPosition = value;
					return;
				}
				Vector3 s = m_Parent.lossyScale;
				Vector3 local = Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position);
				m_LocalPosition = new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
			}
		}

		public Quaternion rotation
		{
			get
			{
				if ((object)m_Parent == null)
					return m_LocalRotation;
				return m_Parent.rotation * m_LocalRotation;
			}
			set
			{
				if ((object)m_Parent == null)
					m_LocalRotation = value;
				else
					m_LocalRotation = Quaternion.Inverse(m_Parent.rotation) * value;
			}
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public void Translate(Vector3 translation)
		{
			position = position + rotation * translation;
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 forward = worldPosition - position;
			if (forward.magnitude > 0f)
				rotation = Quaternion.LookRotation(forward, Vector3.up);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}
}
