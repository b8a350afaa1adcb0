// NOT Unity's API. The host of the Unity stand-in: it plays the part of Unity's player (the frame loop, the input
// devices, the screen, the paths) for the boot and the tests. Unity code never calls it.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Host
	{
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly List<Event> s_PendingEvents = new List<Event>();
		static readonly List<Event> s_FrameEvents = new List<Event>();
		static readonly List<Event> s_Typed = new List<Event>();
		static GameObject s_MouseOver;
		static readonly List<string> s_ResourceRoots = new List<string>();
		static double s_FixedAccumulator;
		static string s_DataPath;
		static string s_PersistentDataPath;
		static Vector2 s_MouseGUI;
		internal static bool s_QuitRequested;
		// Set by Application.Quit(): the quit happens at the end of the frame.
		internal static bool s_QuitPending;
		// Scenes asked for by Application.LoadLevelAdditive, loaded at the start of the next Step().
		internal static readonly List<string> s_LevelsToLoad = new List<string>();
		// Where each mouse button last went down (GUI coordinates), for GUI.Button.
		internal static readonly Vector2[] s_MouseDownGUI = new Vector2[7];

		static Host()
		{
			FrameStep = 1.0 / 60.0;
			string root = FindRepositoryRoot();
			if (root != null)
			{
				foreach (string part in new string[] { "001_Assets", "002_Assets", "003_Castle" })
					s_ResourceRoots.Add(Path.Combine(root, part));
			}
		}

		// Seconds of unscaled time each Step() advances (default 1/60).
		public static double FrameStep { get; set; }

		// Application.dataPath (default: <repo>/002_Assets/src/Assets, else the current directory).
		public static string DataPath
		{
			get
			{
				if (s_DataPath == null)
				{
					string root = FindRepositoryRoot();
					string assets = root == null ? null : Path.Combine(root, "002_Assets", "src", "Assets");
					s_DataPath = assets != null && Directory.Exists(assets) ? assets : Directory.GetCurrentDirectory();
				}
				return s_DataPath;
			}
			set { s_DataPath = value; }
		}

		// Application.persistentDataPath (default: <temp>/UnityStandIn/persistent, created when first read).
		public static string PersistentDataPath
		{
			get
			{
				if (s_PersistentDataPath == null)
				{
					s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent");
					Directory.CreateDirectory(s_PersistentDataPath);
				}
				return s_PersistentDataPath;
			}
			set { s_PersistentDataPath = value; }
		}

		// Folders searched for folders named "Resources" (default: the three parts of the repository).
		public static List<string> ResourceRoots
		{
			get { return s_ResourceRoots; }
		}

		// The host's part of Application.LoadLevelAdditive: builds the content of the scene of that name (Unity would load
		// the scene file). Called at the start of the Step() after the request; Reset() clears it.
		public static Action<string> LevelLoader { get; set; }

		// The host's part of a prefab that Resources.Load reads (the art is not in the repository: a .prefab file is blank):
		// called with the resource key and the blank GameObject, it adds what the prefab held. Reset() clears it.
		public static Action<string, GameObject> PrefabBuilder { get; set; }

		// An animation clip of that length in seconds (the art's curves are not in the repository), for PrefabBuilder.
		public static AnimationClip NewAnimationClip(float length)
		{
			AnimationClip clip = new AnimationClip();
			clip.m_Length = length;
			return clip;
		}

		// Set when Application.Quit() was called and no script cancelled it.
		public static bool QuitRequested
		{
			get { return s_QuitRequested; }
		}

		public static void SetScreenSize(int width, int height)
		{
			Screen.s_Width = width;
			Screen.s_Height = height;
		}

		public static string[] GetLogLines()
		{
			return Debug.GetLines();
		}

		public static void ClearLog()
		{
			Debug.ClearLines();
		}

		static string FindRepositoryRoot()
		{
			foreach (string start in new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					if (File.Exists(Path.Combine(d.FullName, "Assembly-CSharp.csproj")))
						return d.FullName;
				}
			}
			return null;
		}

		// ---- input (positions in screen pixels, origin top-left, as GUI and Event.mousePosition use) ----

		static Event NewEvent(EventType type)
		{
			Event e = new Event();
			e.type = type;
			e.mousePosition = s_MouseGUI;
			return e;
		}

		public static void MouseMove(float x, float y)
		{
			s_MouseGUI = new Vector2(x, y);
			Input.s_MousePosition = new Vector3(x, Screen.height - y, 0f);
		}

		// The button goes down at the next Step().
		public static void MouseDown(float x, float y, int button = 0)
		{
			MouseMove(x, y);
			Event e = NewEvent(EventType.MouseDown);
			e.button = button;
			s_PendingEvents.Add(e);
		}

		// The button goes up at the next Step().
		public static void MouseUp(float x, float y, int button = 0)
		{
			MouseMove(x, y);
			Event e = NewEvent(EventType.MouseUp);
			e.button = button;
			s_PendingEvents.Add(e);
		}

		// MouseDown, Step, MouseUp, Step: a click that polling code (Input.GetMouseButton) and GUI.Button both see.
		public static void Click(float x, float y)
		{
			MouseDown(x, y, 0);
			Step();
			MouseUp(x, y, 0);
			Step();
		}

		// The key goes down at the next Step() and stays down until KeyUp.
		public static void KeyDown(KeyCode key)
		{
			Event e = NewEvent(EventType.KeyDown);
			e.keyCode = key;
			s_PendingEvents.Add(e);
		}

		public static void KeyUp(KeyCode key)
		{
			Event e = NewEvent(EventType.KeyUp);
			e.keyCode = key;
			s_PendingEvents.Add(e);
		}

		// KeyDown, Step, KeyUp, Step.
		public static void PressKey(KeyCode key)
		{
			KeyDown(key);
			Step();
			KeyUp(key);
			Step();
		}

		// Typed at the next Step(): Input.inputString, and per character a key event and a character event, as Unity sends them;
		// the keys go up again at the Step() after.
		public static void TypeText(string text)
		{
			foreach (char c in text)
			{
				KeyCode key = KeyFor(c);
				Event e;
				if (key != KeyCode.None)
				{
					e = NewEvent(EventType.KeyDown);
					e.keyCode = key;
					e.shift = char.IsUpper(c);
					s_PendingEvents.Add(e);
					s_Typed.Add(e);
				}
				e = NewEvent(EventType.KeyDown);
				e.character = c == '\r' ? '\n' : c;
				e.shift = char.IsUpper(c);
				s_PendingEvents.Add(e);
			}
		}

		static KeyCode KeyFor(char c)
		{
			if (c >= 'a' && c <= 'z')
				return KeyCode.A + (c - 'a');
			if (c >= 'A' && c <= 'Z')
				return KeyCode.A + (c - 'A');
			if (c >= '0' && c <= '9')
				return KeyCode.Alpha0 + (c - '0');
			switch (c)
			{
				case ' ': return KeyCode.Space;
				case '\n': case '\r': return KeyCode.Return;
				case '\b': return KeyCode.Backspace;
				case '\t': return KeyCode.Tab;
			}
			return KeyCode.None;
		}

		static void ApplyInput()
		{
			s_FrameEvents.Clear();
			s_FrameEvents.AddRange(s_PendingEvents);
			s_PendingEvents.Clear();
			foreach (Event e in s_FrameEvents)
			{
				if (e.type == EventType.MouseDown)
				{
					Input.s_Buttons[e.button] = true;
					Input.s_ButtonsDown[e.button] = true;
					s_MouseDownGUI[e.button] = e.mousePosition;
				}
				else if (e.type == EventType.MouseUp)
				{
					Input.s_Buttons[e.button] = false;
					Input.s_ButtonsUp[e.button] = true;
				}
				else if (e.type == EventType.KeyDown)
				{
					if (e.keyCode != KeyCode.None)
					{
						Input.s_Keys.Add(e.keyCode);
						Input.s_KeysDown.Add(e.keyCode);
					}
					if (e.character != '\0')
						Input.s_InputString += e.character;
				}
				else if (e.type == EventType.KeyUp)
					Input.s_Keys.Remove(e.keyCode);
			}
			foreach (Event e in s_FrameEvents)
			{
				if (e.type == EventType.KeyDown && e.keyCode != KeyCode.None && e.character == '\0' && s_Typed.Remove(e))
					KeyUp(e.keyCode);
			}
		}

		// ---- the frame loop ----

		public static void RunFrames(int frames)
		{
			for (int i = 0; i < frames; i++)
				Step();
		}

		// One frame, in Unity's order: Start, FixedUpdate (as often as the scaled time allows), Update, coroutines,
		// LateUpdate, OnGUI (once per input event, then Layout and Repaint), end-of-frame coroutines, Destroy, a quit asked for.
		public static void Step()
		{
			FlushDestroyQueue();
			Time.s_FrameCount++;
			double delta = FrameStep * Time.timeScale;
			Time.s_DeltaTime = (float)delta;
			Time.s_Time += delta;
			ApplyInput();
			LoadLevels();

			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Destroyed && mb.m_OnEnableCalled && !mb.m_Started)
				{
					mb.m_Started = true;
					mb.SendMessageInternal("Start");
				}
			}

			s_FixedAccumulator += delta;
			double fixedStep = Time.fixedDeltaTime;
			while (fixedStep > 0 && s_FixedAccumulator + 1e-9 >= fixedStep)
			{
				s_FixedAccumulator -= fixedStep;
				Time.s_FixedTime += fixedStep;
				Time.s_InFixedStep = true;
				SendToRunning("FixedUpdate");
				Time.s_InFixedStep = false;
			}

			SendMouseMessages();
			SendToRunning("Update");
			RunCoroutines(false);
			SendToRunning("LateUpdate");

			foreach (Event e in s_FrameEvents)
				RunOnGUI(e);
			RunOnGUI(NewEvent(EventType.Layout));
			RunOnGUI(NewEvent(EventType.Repaint));
			Event.s_Current = null;

			RunCoroutines(true);
			FlushDestroyQueue();
			Input.EndFrame();
			s_FrameEvents.Clear();
			if (s_QuitPending)
			{
				s_QuitPending = false;
				Application.Quitting();
			}
		}

		static void LoadLevels()
		{
			string[] levels = s_LevelsToLoad.ToArray();
			s_LevelsToLoad.Clear();
			foreach (string level in levels)
			{
				if (LevelLoader != null)
					LevelLoader(level);
			}
		}

		// OnMouseOver each frame to the scripts of the nearest collider under the mouse (seen through Camera.main),
		// OnMouseExit when the mouse leaves it, as Unity sends them.
		static void SendMouseMessages()
		{
			GameObject hit = null;
			Camera cam = Camera.main;
			if (cam != null)
			{
				Ray ray = cam.ScreenPointToRay(Input.mousePosition);
				float nearest = float.MaxValue;
				foreach (Collider c in Object.FindObjectsOfType<Collider>())
				{
					RaycastHit info;
					if (c.gameObject.activeInHierarchy && c.Raycast(ray, out info, float.MaxValue) && info.distance < nearest)
					{
						nearest = info.distance;
						hit = c.gameObject;
					}
				}
			}
			if (s_MouseOver != null && s_MouseOver != hit)
				SendToObject(s_MouseOver, "OnMouseExit");
			s_MouseOver = hit;
			if (hit != null)
				SendToObject(hit, "OnMouseOver");
		}

		static void SendToObject(GameObject go, string message)
		{
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
			{
				if (!mb.m_Destroyed && mb.m_OnEnableCalled && mb.m_Started)
					mb.SendMessageInternal(message);
			}
		}

		static void SendToRunning(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Destroyed && mb.m_OnEnableCalled && mb.m_Started)
					mb.SendMessageInternal(message);
			}
		}

		static void RunOnGUI(Event e)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Destroyed || !mb.m_OnEnableCalled || !mb.m_Started || MonoBehaviour.FindMessage(mb.GetType(), "OnGUI") == null)
					continue;
				Event.s_Current = e;
				GUI.BeginOnGUI();
				mb.SendMessageInternal("OnGUI");
			}
		}

		// Sends a message to every script on an active GameObject (OnApplicationQuit).
		internal static void SendToAll(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Destroyed && mb.m_Awoken && mb.m_GameObject.activeInHierarchy)
					mb.SendMessageInternal(message);
			}
		}

		internal static void AddCoroutine(Coroutine c)
		{
			s_Coroutines.Add(c);
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done)
					continue;
				if (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.activeInHierarchy)
					c.m_Done = true;
				else if (endOfFrame ? c.WaitsForEndOfFrame : c.IsReady())
					c.Advance();
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		// ---- objects: registration, activation messages, destruction ----

		internal static void Register(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
				s_Behaviours.Add(mb);
		}

		// Awake the first time the GameObject is active, then OnEnable/OnDisable as active and enabled change.
		internal static void UpdateActivation(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.m_Destroyed || mb.m_GameObject.m_IsAsset)
				return;
			if (!mb.m_Awoken && mb.m_GameObject.activeInHierarchy)
			{
				mb.m_Awoken = true;
				mb.SendMessageInternal("Awake");
			}
			bool run = mb.m_Awoken && !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.activeInHierarchy;
			if (run && !mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = true;
				mb.SendMessageInternal("OnEnable");
			}
			else if (!run && mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = false;
				mb.SendMessageInternal("OnDisable");
			}
		}

		internal static void UpdateActivationRecursive(GameObject go)
		{
			if (go.m_IsAsset || go.m_Destroyed)
				return;
			foreach (Component c in go.m_Components.ToArray())
				UpdateActivation(c);
			foreach (Transform child in go.transform.m_Children.ToArray())
				UpdateActivationRecursive(child.m_GameObject);
		}

		internal static void QueueDestroy(Object obj)
		{
			if (!s_DestroyQueue.Contains(obj))
				s_DestroyQueue.Add(obj);
		}

		static void FlushDestroyQueue()
		{
			while (s_DestroyQueue.Count > 0)
			{
				Object[] queued = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (Object obj in queued)
				{
					if (!obj.m_Destroyed)
						DestroyNow(obj);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Component c = obj as Component;
			if (c is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
				return;
			}
			if (c != null)
			{
				DestroyComponent(c);
				c.m_GameObject.m_Components.Remove(c);
				return;
			}
			obj.m_Destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.m_OnEnableCalled)
				{
					mb.m_OnEnableCalled = false;
					mb.SendMessageInternal("OnDisable");
				}
				if (mb.m_Awoken)
					mb.SendMessageInternal("OnDestroy");
				s_Behaviours.Remove(mb);
			}
			c.m_Destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.m_Destroyed)
				return;
			foreach (Component c in go.m_Components.ToArray())
				DestroyComponent(c);
			foreach (Transform child in go.transform.m_Children.ToArray())
				DestroyGameObject(child.m_GameObject);
			Transform parent = go.transform.m_Parent;
			if ((object)parent != null)
				parent.m_Children.Remove(go.transform);
			GameObject.RemoveFromScene(go);
			go.m_Destroyed = true;
		}

		// Destroys every object (OnDisable/OnDestroy run), and clears time, input, log, quit flag and the stand-in's state.
		public static void Reset()
		{
			foreach (GameObject go in GameObject.SceneObjects())
			{
				if ((object)go.transform.m_Parent == null)
					DestroyGameObject(go);
			}
			FlushDestroyQueue();
			GameObject.ClearScene();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_DestroyQueue.Clear();
			s_PendingEvents.Clear();
			s_Typed.Clear();
			s_LevelsToLoad.Clear();
			LevelLoader = null;
			PrefabBuilder = null;
			s_MouseOver = null;
			s_FrameEvents.Clear();
			s_FixedAccumulator = 0;
			s_MouseGUI = new Vector2(0f, 0f);
			s_QuitRequested = false;
			s_QuitPending = false;
			Event.s_Current = null;
			Time.Reset();
			Input.Reset();
			Application.Reset();
			GUI.Reset();
			GUIUtility.Reset();
			Resources.Reset();
			PlayerPrefs.Reset();
			Random.Reset();
			Screen.s_Width = 1024;
			Screen.s_Height = 768;
			Screen.fullScreen = false;
			Screen.lockCursor = false;
			Cursor.visible = true;
			Debug.ClearLines();
		}
	}
}
