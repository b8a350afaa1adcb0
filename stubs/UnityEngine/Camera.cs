// A plain stand-in for Unity's Camera: keeps its values and does the real perspective/orthographic projection from its transform; nothing is rendered.
using System;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
		private float m_FieldOfView = 60f;
		private float m_NearClipPlane = 0.3f;
		private float m_FarClipPlane = 1000f;
		private float m_OrthographicSize = 5f;
		private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
		private int m_CullingMask = -1;
		private RenderingPath m_RenderingPath = RenderingPath.UsePlayerSettings;

		// Unity: the first enabled camera tagged MainCamera; the stand-in has no tags, so the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera[] cameras = allCameras;
				return cameras.Length > 0 ? cameras[0] : null;
			}
		}

		public static Camera[] allCameras
		{
			get
			{
				Camera[] found = FindObjectsOfType<Camera>();
				return Array.FindAll(found, c => c.enabled);
			}
		}

		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
		public float depth { get; set; }
		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
		public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
		public bool orthographic { get; set; }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public RenderingPath renderingPath { get { return m_RenderingPath; } set { m_RenderingPath = value; } }
		public RenderTexture targetTexture { get; set; }

		// normalized viewport rect on the screen (or target texture).
		public Rect rect { get { return m_Rect; } set { m_Rect = value; } }

		private float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		private float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		public Rect pixelRect
		{
			get { return new Rect(m_Rect.x * TargetWidth, m_Rect.y * TargetHeight, m_Rect.width * TargetWidth, m_Rect.height * TargetHeight); }
			set
			{
				float w = TargetWidth, h = TargetHeight;
				m_Rect = new Rect(w > 0f ? value.x / w : 0f, h > 0f ? value.y / h : 0f, w > 0f ? value.width / w : 0f, h > 0f ? value.height / h : 0f);
			}
		}

		public int pixelWidth { get { return (int)Math.Round(m_Rect.width * TargetWidth); } }
		public int pixelHeight { get { return (int)Math.Round(m_Rect.height * TargetHeight); } }

		/// <summary>
		/// Private here and always the pixel width over the pixel height (1 when the height is 0);
		/// Unity's Camera.aspect is public and can be set.
		/// </summary>
		private float aspect
		{
			get
			{
				int h = pixelHeight;
				return h > 0 ? (float)pixelWidth / h : 1f;
			}
		}

		public void Render()
		{
		}

		// x, y in 0..1 over the camera's rect; z the distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 v = Quaternion.Inverse(t.rotation) * (position - t.position);
			float halfHeight, halfWidth;
			if (orthographic)
			{
				halfHeight = m_OrthographicSize;
				halfWidth = halfHeight * aspect;
				return new Vector3(0.5f + 0.5f * v.x / halfWidth, 0.5f + 0.5f * v.y / halfHeight, v.z);
			}
			float tan = (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
			halfHeight = v.z * tan;
			halfWidth = halfHeight * aspect;
			if (halfHeight == 0f)
				return new Vector3(0.5f, 0.5f, v.z);
			return new Vector3(0.5f + 0.5f * v.x / halfWidth, 0.5f + 0.5f * v.y / halfHeight, v.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect p = pixelRect;
			return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
		}

		// the ray starts on the near clip plane.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Transform t = transform;
			Rect p = pixelRect;
			float vx = p.width != 0f ? (position.x - p.x) / p.width : 0.5f;
			float vy = p.height != 0f ? (position.y - p.y) / p.height : 0.5f;
			Quaternion rotation = t.rotation;
			if (orthographic)
			{
				float halfHeight = m_OrthographicSize;
				float halfWidth = halfHeight * aspect;
				Vector3 local = new Vector3((vx * 2f - 1f) * halfWidth, (vy * 2f - 1f) * halfHeight, m_NearClipPlane);
				return new Ray(t.position + rotation * local, rotation * Vector3.forward);
			}
			float tan = (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 near = new Vector3((vx * 2f - 1f) * tan * aspect * m_NearClipPlane, (vy * 2f - 1f) * tan * m_NearClipPlane, m_NearClipPlane);
			return new Ray(t.position + rotation * near, rotation * near);
		}
	}
}
