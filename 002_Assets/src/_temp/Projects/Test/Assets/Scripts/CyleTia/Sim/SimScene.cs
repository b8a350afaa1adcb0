using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Castle;
using Castle.Generics;
using Castle.Serialization;
using Castle.Utilities;

namespace CyleTia.Sim
{
	/// <summary>
	/// A Unity scene that a sim shows: OpenSim loads it (additively) and waits for its top GameObject, named as
	/// the scene; states (camera, animation) are loaded by name, alone or as a list played one after the other;
	/// play/pause/stop drive the SimAnimationController on the top GameObject.
	/// </summary>
	[XmlType("CyleTia.Sim.SimScene")]
	public class SimScene : iSerializable
	{
		// the Unity scene, and the name of its top GameObject
		public string SceneName = string.Empty;

		// name of the GameObject of the scene's camera (empty: the first camera of the scene)
		public string CameraName = string.Empty;

		[XmlArray("SimStates")]
		[XmlArrayItem("SimState", typeof(SimState))]
		public List<SimState> SimStates = new List<SimState>();

		[XmlIgnore]
		public ObservableEvent<SimScene, SimState> OnStateLoad = new ObservableEvent<SimScene, SimState>();

		[XmlIgnore]
		public ObservableEvent onAnimationLoopDelegate = new ObservableEvent();

		[XmlIgnore]
		public ObservableEvent onFinishPlayingAllStates = new ObservableEvent();

		[XmlIgnore]
		public ObservableEvent<Castle.AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> OnAnimationStateChange = new ObservableEvent<Castle.AnimationController, string, cuiAnimatedTexturedWindow.AnimationState>();

		public event Castle.Generics.Delegate OnSimLoaded;

		bool isLoaded = false;
		bool opening = false;
		bool show = true;
		bool stopping = false;
		GameObject topGameObject;
		GameObject cameraGameObject;
		SimAnimationController animationController;
		SimState currentState;
		List<string> stateList;
		int stateListIndex;

		public SimScene()
		{
		}

		[XmlIgnore]
		public bool IsLoaded { get { return isLoaded; } }

		[XmlIgnore]
		public GameObject TopGameObject { get { return topGameObject; } }

		[XmlIgnore]
		public GameObject CameraGameObject { get { return cameraGameObject; } }

		[XmlIgnore]
		public SimAnimationController AnimationController { get { return animationController; } }

		[XmlIgnore]
		public SimState CurrentState { get { return currentState; } }

		/// <summary>
		/// Shows or hides the whole scene (kept until the scene has loaded).
		/// </summary>
		[XmlIgnore]
		public bool Show
		{
			get { return show; }
			set
			{
				show = value;
				if (topGameObject != null)
					topGameObject.SetActive(show);
			}
		}

		[XmlIgnore]
		public float Progress
		{
			get { return animationController != null ? animationController.Progress : 0f; }
		}

		[XmlIgnore]
		public cuiAnimatedTexturedWindow.AnimationState State
		{
			get { return animationController != null ? animationController.State : cuiAnimatedTexturedWindow.AnimationState.STOPPED; }
		}

		/// <summary>
		/// Loads the scene if its top GameObject is not there yet; IsLoaded and OnSimLoaded tell when it is.
		/// </summary>
		public void OpenSim()
		{
			if (isLoaded || opening)
				return;

			GameObject top = GameObject.Find(SceneName);
			if (top != null)
			{
				sceneLoaded(top);
				return;
			}

			opening = true;
			Application.LoadLevelAdditive(SceneName);
			CoroutineManager.get().startCoroutine(waitForScene);
		}

		IEnumerator waitForScene(CoroutineAgentInterface sender, object param = null)
		{
			GameObject top = null;
			while ((top = GameObject.Find(SceneName)) == null)
				yield return null;
			sceneLoaded(top);
		}

		void sceneLoaded(GameObject top)
		{
			opening = false;
			isLoaded = true;
			topGameObject = top;
			topGameObject.SetActive(show);
			cameraGameObject = findCamera(CameraName);

			animationController = topGameObject.GetComponentInChildren<SimAnimationController>();
			if (animationController != null)
			{
				animationController.onAnimationLoopDelegate.onFire += relayLoop;
				animationController.OnAnimationStateChange += relayStateChange;
			}

			if (currentState != null)
				applyState(currentState);

			if (OnSimLoaded != null)
				OnSimLoaded();
		}

		/// <summary>
		/// Finds a GameObject of the scene by name (a "/" path is taken from the top GameObject).
		/// </summary>
		public GameObject findGameObjectInSimScene(string name)
		{
			if (topGameObject == null || string.IsNullOrEmpty(name))
				return null;
			if (topGameObject.name == name)
				return topGameObject;
			if (name.Contains("/"))
				return findPath(topGameObject.transform, name.Split('/'), 0);
			return findByName(topGameObject.transform, name);
		}

		GameObject findByName(Transform parent, string name)
		{
			for (int i = 0; i < parent.childCount; i++)
			{
				Transform child = parent.GetChild(i);
				if (child.name == name)
					return child.gameObject;
				GameObject found = findByName(child, name);
				if (found != null)
					return found;
			}
			return null;
		}

		GameObject findPath(Transform parent, string[] names, int index)
		{
			for (int i = 0; i < parent.childCount; i++)
			{
				Transform child = parent.GetChild(i);
				if (child.name != names[index])
					continue;
				if (index == names.Length - 1)
					return child.gameObject;
				GameObject found = findPath(child, names, index + 1);
				if (found != null)
					return found;
			}
			return null;
		}

		GameObject findCamera(string cameraName)
		{
			if (!string.IsNullOrEmpty(cameraName))
				return findGameObjectInSimScene(cameraName);
			Camera camera = topGameObject.GetComponentInChildren<Camera>();
			return camera != null ? camera.gameObject : null;
		}

		/// <summary>
		/// Loads the state of that name.
		/// </summary>
		public void Load(string stateName)
		{
			stateList = null;
			loadByName(stateName);
		}

		/// <summary>
		/// Loads the states of the list one after the other, from the first; each next one when the animation
		/// of the one before has played to its end.
		/// </summary>
		public void Load(List<string> stateNames)
		{
			Load(stateNames, null);
		}

		/// <summary>
		/// As Load(stateNames), starting from the state named current (null: from the first).
		/// </summary>
		public void Load(List<string> stateNames, string current)
		{
			if (stateNames == null || stateNames.Count == 0)
				return;
			stateList = new List<string>(stateNames);
			stateListIndex = string.IsNullOrEmpty(current) ? 0 : stateList.IndexOf(current);
			if (stateListIndex < 0)
				stateListIndex = 0;
			loadByName(stateList[stateListIndex]);
		}

		public void Load(SimState state)
		{
			stateList = null;
			loadState(state);
		}

		void loadByName(string stateName)
		{
			SimState state = SimStates.Find(s => s.Name == stateName);
			if (state == null)
			{
				Debug.LogError("SimScene [" + SceneName + "] has no SimState: " + stateName);
				return;
			}
			loadState(state);
		}

		void loadState(SimState state)
		{
			currentState = state;
			if (isLoaded)
				applyState(state);
		}

		void applyState(SimState state)
		{
			if (!string.IsNullOrEmpty(state.CameraName))
				cameraGameObject = findCamera(state.CameraName);
			else
				cameraGameObject = findCamera(CameraName);

			if (animationController != null && animationController.playOnStart)
				animationController.play(state.AnimationName);

			OnStateLoad.fire(this, state);
		}

		public void play(string animation)
		{
			if (animationController == null)
				return;
			if (string.IsNullOrEmpty(animation) && currentState != null)
				animation = currentState.AnimationName;
			animationController.play(animation);
		}

		public void pause(string animation)
		{
			if (animationController != null)
				animationController.pause(animation);
		}

		public void stop(string animation)
		{
			if (animationController == null)
				return;
			stopping = true;
			animationController.stop(animation);
			stopping = false;
		}

		void relayLoop(ObservableEventBase sender)
		{
			onAnimationLoopDelegate.fire();
		}

		void relayStateChange(Castle.AnimationController sender, string animationName, cuiAnimatedTexturedWindow.AnimationState state)
		{
			OnAnimationStateChange.fire(sender, animationName, state);

			// the animation of a listed state played to its end: on to the next state
			if (state == cuiAnimatedTexturedWindow.AnimationState.STOPPED && !stopping && stateList != null)
			{
				stateListIndex++;
				if (stateListIndex < stateList.Count)
				{
					loadByName(stateList[stateListIndex]);
					if (!animationController.playOnStart)
						play(string.Empty);
				}
				else
				{
					stateList = null;
					onFinishPlayingAllStates.fire();
				}
			}
		}
	}
}
