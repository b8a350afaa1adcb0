using System.Collections.Generic;

using UnityEngine;

namespace Castle
{
	/// <summary>
	/// Sits on a camera's GameObject and keeps the camera windows that show that camera.
	/// Start() is also called by the windows right after AddComponent, so it only initialises once.
	/// </summary>
	public class cuiCameraWindowManager : MonoBehaviour
	{
		private List<cuiCameraWindow_Unity> cameraWindows;

		public void Start()
		{
			if (cameraWindows == null)
			{
				cameraWindows = new List<cuiCameraWindow_Unity>();
			}
		}

		public void AddCameraWindow(cuiCameraWindow_Unity window)
		{
			if (!cameraWindows.Contains(window))
			{
				cameraWindows.Add(window);
			}
		}

		public void RemoveCameraWindow(cuiCameraWindow_Unity window)
		{
			cameraWindows.Remove(window);
		}
	}
}
