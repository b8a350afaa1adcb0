/*
 * Shows a 3D GameObject inside a window by building a perspective camera and a directional light
 * around it. The work happens in HandleOnObjectChange: it places the camera from a camera found in
 * the object or from the object's bounds, parents the object under the camera, and hands the
 * camera to a child camera window. The window draws through a render layer it borrows from
 * cuiLayerManager. It returns that layer when hidden and asks for one again when shown. A static
 * offset, shared by every instance, pushes each camera rig away from the others. Clear flags,
 * background colour and skybox material are stored as strings and enums, and are restored from
 * attribute pairs.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Castle.Units;
using static Castle.Defines;

namespace Castle
{
	public class cuiAnimatedPerspectiveGameObjectWindow : cuiPosableGameObjectWindow, cuiAnchoredWindow, cuiCameraWindowInteface
	{
		/// <summary>
		/// Layer borrowed from cuiLayerManager; null while the window is hidden or before a layer
		/// has been asked for. It is given back in destroyThis and when the window hides.
		/// </summary>
		private cuiWindowLayer perspectiveLayer;
		
		private cuiCameraWindow cameraWindow;
		
		private GameObject currentGameObject;
		/// <summary>
		/// Spacing this instance adds to the static offset; it is derived from the renderer bounds
		/// in HandleOnObjectChange.
		/// </summary>
		private float depth = 0;
		/// <summary>
		/// Running sum of the depth of every live instance, shared by all instances. Each camera
		/// rig is translated by it so that rigs do not overlap.
		/// </summary>
		protected static float offset = 0;
		
		protected Light light;
		protected GameObject lightGO;
		protected Camera camera;
		protected Skybox skybox;
		protected GameObject cameraGO;

		protected cuiWindowAnchor_Unity3DOrtho anchor;
		protected Texture texture;
		
		/// <summary>
		/// Stores the starting object so that HandleOnObjectChange can skip a repeat of it. It then
		/// wires the show, rotation and clear-flag handlers and builds the anchor. Last, it creates
		/// a camera window child that fills this window through RelativeSize 1,1.
		/// </summary>
		protected cuiAnimatedPerspectiveGameObjectWindow (cuiWindow parent, GameObject gameObject, string name = "") : base(parent, gameObject, name)
		{
			currentGameObject = gameObject;
			onWindowShowEvent += handleWindowShow;
			
			OnRotEvent += onRotChange;
			OnClearFlagsChange += handleOnClearFlagsChange;
			
			anchor = new cuiWindowAnchor_Unity3DOrtho(this);
			
			cameraWindow = cuiCameraWindow.makeCameraWindow((cuiWindow)this, "[ReadyOnly]Camera." +Name);
			cameraWindow.RelativeSize = new Vector2f(1,1);
		}
		protected override void destroyThis ()
		{
			// The camera and light GameObjects are only destroyed when their components exist. The
			// layer goes back to the manager, and this instance's depth comes off the shared
			// offset so that later rigs are spaced without it.
			base.destroyThis ();
			if(camera != null){
				GameObject.DestroyImmediate(cameraGO);
			}
			if(light != null){
				GameObject.DestroyImmediate(lightGO);
			}
			if(perspectiveLayer != null){
				cuiLayerManager.DepositCastleLayer(perspectiveLayer);
				perspectiveLayer = null;
			}
			anchor.destroyAnchor();
			Configuration.PERSPECTIVE_WINDOW_INSTANCE_COUNT--;
			offset -= depth;
		}
		
		#region Events
		public event Defines.BasicWindowDelegate OnAlphaBlend;
		public event Defines.BasicWindowDelegate OnClearFlagsChange;
		public event Defines.BasicWindowDelegate onCameraChange;
        public event Defines.OnWindowUpdate OnChangeTexture;
		#endregion
		
		protected int PerspectiveLayer
		{
			get
			{
				// getPerspectiveLayer sets perspectiveLayer either through the manager's callback
				// or through the reserve layer, and the next line reads it.
				if(perspectiveLayer==null)
				{
					getPerspectiveLayer();
				}
				return perspectiveLayer.Layer;
			}
		}

		protected int PerspectiveCullingMask
		{
			get
			{
				if(perspectiveLayer==null)
				{
					getPerspectiveLayer();
				}
				return perspectiveLayer.LayerCullingMask;
			}
		}

		#region Factory
		public static cuiAnimatedPerspectiveGameObjectWindow makeAnimatedGameObjectWindow (cuiWindow parent, string prefabResource, string name = "")
		{
			cuiAnimatedPerspectiveGameObjectWindow win = null;
			GameObject go = null;
			// The object initializer sets PrefabPath after the constructor has run, so the window
			// starts with no GameObject.
			win = new cuiAnimatedPerspectiveGameObjectWindow(parent, go, name){PrefabPath = prefabResource};
			return win;
		}
		
		public static cuiAnimatedPerspectiveGameObjectWindow makeAnimatedGameObjectWindow (cuiWindow parent, GameObject gameObject, string name = "")
		{
			cuiAnimatedPerspectiveGameObjectWindow win = null;
			win = new cuiAnimatedPerspectiveGameObjectWindow(parent, gameObject, name);
			return win;
		}
		#endregion
		
		#region Properties
		/// <summary>
		/// Turns the window's clear flag into the camera's clear flag. Depth also removes any
		/// skybox. Other values are parsed by name into CameraClearFlags, so the two enums must
		/// share member names. A Skybox component is added only when the flag is Skybox and a
		/// material name is set.
		/// </summary>
		private void handleOnClearFlagsChange (cuiWindow sender = null)
		{
			if(camera !=null)
			{
				if ((cuiCameraClearFlags)ClearFlag == cuiCameraClearFlags.Depth) {
					camera.clearFlags = CameraClearFlags.Depth;
					if(skybox!= null)
					{
						UnityEngine.Component.Destroy(skybox);
						skybox = null;
					}
				} else {
					camera.clearFlags = (CameraClearFlags)Enum.Parse (typeof(CameraClearFlags), ClearFlag.ToString ());
					if ((cuiCameraClearFlags)ClearFlag == cuiCameraClearFlags.Skybox && SkyboxMaterial!=string.Empty) {
						skybox =  camera.gameObject.AddComponent<Skybox>();
						skybox.material = caResourcePool.withdraw<Material>(SkyboxMaterial, true, true);
					}
				}
			}
		}
		
		public override bool isBackground (cuiWindow window)
		{
			// The child camera window counts as background, like anything the base class reports.
			return (cameraWindow == window) ||
				base.isBackground (window);
		}
		
		#region Layer
		protected void handleWindowShow (cuiWindow sender, bool show)
		{
			// Showing or hiding switches the camera rig. On hide, the layer goes back to the
			// manager so other windows can use it. On show, applyPerspectiveLayer asks for a layer
			// again through the PerspectiveLayer properties.
			if(cameraGO!=null)
			{
				cameraGO.SetActive(show);
			}
			if(camera !=null)
			{
				camera.enabled = show;
			}
			if (!show) {
				if(perspectiveLayer!=null)
				{
					cuiLayerManager.DepositCastleLayer(perspectiveLayer);
					perspectiveLayer=null;
				}
			}
			else
			{
				applyPerspectiveLayer();
			}
		}
		
		protected void getPerspectiveLayer()
		{
			if(perspectiveLayer==null)
			{
				// The request registers receivePerspectiveLayer as the callback. When the manager
				// turns the request down, the window falls back to the shared reserve layer.
				if(!cuiLayerManager.RequestCastleLayer(receivePerspectiveLayer))
				{
					perspectiveLayer = cuiLayerManager.ReserveGOLayer;
				}
			}
		}
		protected void receivePerspectiveLayer(cuiLayerManager lm, cuiWindowLayer newLayer)
		{
			perspectiveLayer = newLayer;
			applyPerspectiveLayer();
			
		}
		
		protected void applyPerspectiveLayer()
		{
			// Hidden windows leave the camera, light and layer untouched. handleWindowShow calls
			// this again once the window is shown.
			if (WindowShow) {
				if(camera !=null)
				{
					camera.cullingMask = PerspectiveCullingMask;
				}
				if(light!= null)
				{
					light.cullingMask = PerspectiveCullingMask;
				}
				if(cameraGO != null)
				{
					// Moves the camera, the light and the parented object onto the borrowed layer,
					// so that the culling mask set above shows only them.
					SetLayerRecursively(cameraGO,PerspectiveLayer);
				}
			}
		}
		
		#endregion
		
		#region Background
		private string bgColor = "FFFFFF";
		public string BGColor
		{
			get{ return bgColor;}
			set
			{
				bgColor = value;
				// The colour is stored even without a camera, and HandleOnObjectChange applies it
				// when the camera is built.
				if(camera!=null)
				{
					camera.backgroundColor = dtFactory.makeColor(BGColor);
				}
			}
		}
		private string skyboxMaterial = string.Empty;
		
		public string SkyboxMaterial
		{
			get{ return skyboxMaterial;}
			set
			{
				skyboxMaterial = value;
				// Only swaps the material on a skybox that already exists;
				// handleOnClearFlagsChange is what creates one.
				if(skybox!=null && SkyboxMaterial!=string.Empty)
				{
					skybox.material = caResourcePool.withdraw<Material>(SkyboxMaterial,true,true);
				}
			}
		}
		#endregion

		protected override void HandleOnObjectChange (cuiWindow sender, GameObject gameObject)
		{
			// Nothing is done when the displayed object has not changed since the last call.
			if(UnityGameObject == currentGameObject)
			{
				return;
			}
			bool newWindow=false;
			// When the object is cleared, the camera and light are destroyed but their fields are
			// not reset, and the method returns before the layer or the event logic runs.
			if(UnityGameObject == null)
			{
				if(camera!=null)
				{
					GameObject.DestroyImmediate(camera.gameObject);
				}
				if(lightGO !=null)
				{
					GameObject.DestroyImmediate(lightGO);
				}
				currentGameObject = UnityGameObject;
				return;
			} 
			// A full rebuild happens when there is no camera yet or when the sender's object
			// differs from the current one. Otherwise only the background and skybox are
			// refreshed, in the else branch below.
			if(camera == null || gameObject != UnityGameObject)
			{
				newWindow = true;
				if(camera!=null)
				{
					GameObject.DestroyImmediate(camera.gameObject);
				}
				
				cameraGO = cauGameObjectPool.Withdraw("[ReadyOnly]" +UnityGameObject.name+".PerspectiveCamera");
				camera = cameraGO.AddComponent<Camera>();
				
				camera.enabled = true;
				camera.orthographic = false;
				camera.backgroundColor = dtFactory.makeColor(BGColor);
				handleOnClearFlagsChange();
				
				camera.depth=-1f;
				camera.renderingPath = RenderingPath.Forward;
				camera.nearClipPlane = .001f;

				Renderer[] rends = gameObject.GetComponents<Renderer>();
				
				// Removes the old depth from the shared offset, recomputes it, then adds the new
				// one back. Example: a renderer whose bounds max is (1, 2, 0.5), with depth at 0,
				// sets depth to 3 on x. Then y (2) and z (0.5) are not above 3, so depth stays 3.
				offset-=depth;
				for(int i = 0; i < rends.Length; i++)
				{
					if(rends[i].bounds.max.x > depth)
					{
						depth = rends[i].bounds.max.x *3;
					}
					if(rends[i].bounds.max.y > depth)
					{
						depth = rends[i].bounds.max.y *3;
					}
					if(rends[i].bounds.max.z > depth)
					{
						depth = rends[i].bounds.max.z *3;
					}
				}
				offset+=depth;
				
				//Lets see if we can steal a camera
				Camera innerCam = UnityGameObject.GetComponentInChildren<Camera>();
				// If the object has its own camera, this camera copies its placement and
				// projection, and the inner camera is removed. An orthographic inner camera also
				// turns off Turnable.
				if(innerCam!=null)
				{
					camera.transform.position = innerCam.transform.position;
					camera.transform.rotation = innerCam.transform.rotation;
					camera.transform.localScale = Vector3.one;
					camera.fieldOfView = innerCam.fieldOfView;
					if(innerCam.orthographic)
					{
						Turnable = false;
						camera.orthographic = true;
						camera.orthographicSize = innerCam.orthographicSize;
					}
					camera.nearClipPlane = innerCam.nearClipPlane;
					camera.farClipPlane = innerCam.farClipPlane;
					if(innerCam.gameObject == UnityGameObject)
					{
						GameObject.DestroyImmediate(innerCam);
					}
					else
					{
						GameObject.DestroyImmediate(innerCam.gameObject);
					}
				}
				else
				{
					//Check bounds
					bool hasBounds = false;
					Bounds meshBounds = new Bounds(Vector3.zero, Vector3.zero);
					// Without an inner camera, the bounds of the root renderer and every
					// descendant renderer are merged. If none exist, the bounds stay zero-sized at
					// the origin.
					Renderer rootRenderer = UnityGameObject.GetComponent<Renderer>();
					if(rootRenderer != null)
					{
						meshBounds = rootRenderer.bounds;
						hasBounds = true;
					}
					RecursiveCheckBounds(UnityGameObject, ref meshBounds, ref hasBounds);
					
					//Set the position according to the fit of the meshes
					float distance = 0f;
					// The largest bounds axis is fitted into the vertical field of view. Example:
					// size.y = 2 with fov 60 gives 1 / tan(30°) ≈ 1.732, plus 0.001 near plane,
					// times 1.25 padding ≈ 2.166 units back along -z.
					if(meshBounds.size.y >= meshBounds.size.z && meshBounds.size.y >= meshBounds.size.x)
					{
							distance = meshBounds.size.y / 2 / (Mathf.Tan (camera.fieldOfView * .5f * Mathf.Deg2Rad)
							              ) + camera.nearClipPlane;
					}
					else if(meshBounds.size.z >= meshBounds.size.y && meshBounds.size.z >= meshBounds.size.x)
					{
						distance = meshBounds.size.z / 2 / (Mathf.Tan (camera.fieldOfView * .5f * Mathf.Deg2Rad)
								              ) + camera.nearClipPlane;
					}
					else
					{
							distance = meshBounds.size.x / 2 / (Mathf.Tan (camera.fieldOfView * .5f * Mathf.Deg2Rad)
							              ) + camera.nearClipPlane;
					}
					
					//Apply some padding so they do not touch the edges
					distance *=1.25f;
					
					camera.transform.position = new Vector3(UnityGameObject.transform.position.x,
					                                        UnityGameObject.transform.position.y,
					                                        UnityGameObject.transform.position.z-distance);
				}
				
				// Parenting the object under the camera makes the later offset translation and
				// camera moves carry the object with them.
				UnityGameObject.transform.parent = camera.transform;
				base.HandleOnObjectChange(sender, gameObject);
				
				// Removing before adding keeps HandleOnUpdateEvent subscribed at most once across
				// rebuilds.
				OnUpdateEvent -= HandleOnUpdateEvent;
				OnUpdateEvent += HandleOnUpdateEvent;
			}
			else
			{
				camera.backgroundColor = dtFactory.makeColor(BGColor);
				if(SkyboxMaterial !=string.Empty)
				{
					if(camera.GetComponent<Skybox>()!= null)
					{
						camera.gameObject.GetComponent<Skybox>().material = caResourcePool.withdraw<Material>(SkyboxMaterial, true, true);
					}
					else
					{
						camera.gameObject.AddComponent<Skybox>().material = caResourcePool.withdraw<Material>(SkyboxMaterial, true, true);
					}
				}
				else if(camera.GetComponent<Skybox>() != null)
				{
					GameObject.DestroyImmediate(camera.GetComponent<Skybox>());
				}
			}
			
			// The light is rebuilt on the same condition as the camera, or when it is missing. It
			// is parented to the camera and aimed at the object. An inner light, if found, gives
			// its transform, plus its intensity if it is directional, and its GameObject is then
			// destroyed.
			if(light == null || gameObject != UnityGameObject)
			{
				if(lightGO!=null)
				{
					GameObject.DestroyImmediate(lightGO);
				}
				lightGO = cauGameObjectPool.Withdraw("Castle.DirectionalLight");
				lightGO.transform.parent = camera.transform;
				lightGO.transform.LookAt(UnityGameObject.transform.position);
				light = lightGO.AddComponent<Light>();
				light.type = LightType.Directional;
				light.intensity = .5f;
				light.enabled = true;
				
				Light innerlight = UnityGameObject.GetComponentInChildren<Light>();
				if(innerlight != null)
				{
					lightGO.transform.position = innerlight.transform.position;
					lightGO.transform.rotation = innerlight.transform.rotation;
					lightGO.transform.localScale = innerlight.transform.localScale;
					if(innerlight.type == LightType.Directional)
					{
						light.intensity = innerlight.intensity;
					}
					GameObject.DestroyImmediate(innerlight.gameObject);
				}
			}
			
			applyPerspectiveLayer();
			
			currentGameObject = UnityGameObject;
			showGameObject(true);
				
			light.enabled = true;
			camera.enabled = true; 
			if(cameraWindow !=null)
			{
				cameraWindow.Camera = camera;
			}
			// Translate works in the camera's local space. The shared offset is added after every
			// call to this method, not just after a rebuild.
			cameraGO.transform.Translate(new Vector3(offset,offset,offset));
			if(Rot!=0)
			{
				onRotChange(this);
			}
			// onCameraChange fires only after a rebuild, when a new Camera component exists.
			if(newWindow&& onCameraChange!=null)
			{
				onCameraChange(this);
			}
		}
		#endregion

		protected void onRotChange (cuiWindow sender)
		{
			// Rotation is forwarded to the child camera window.
			cameraWindow.Rot = Rot;
		}
		#region CameraRenderTSuff

		void SetLayerRecursively(GameObject go, int layerNumber) {
			// The true argument includes inactive children, so hidden parts of the rig also change
			// layer.
			foreach (Transform trans in go.GetComponentsInChildren<Transform>(true)) {
				trans.gameObject.layer = layerNumber;
			}
		}
		
		/// <summary>
		/// Depth-first walk over all descendants. hasBounds makes sure the first renderer found
		/// replaces the zero-sized starting bounds instead of being merged with the origin.
		/// </summary>
		void RecursiveCheckBounds(GameObject go, ref Bounds bounds, ref bool hasBounds)
		{
			for(int i=0; i < go.transform.childCount; i++)
			{
				Transform child = go.transform.GetChild(i);
				var renderer = child.GetComponent<Renderer>();
				if(renderer != null)
				{
					if(hasBounds)
					{
						bounds.Encapsulate(renderer.bounds);
					}
					else
					{
						bounds = renderer.bounds;
						hasBounds = true;
					}
				}
				RecursiveCheckBounds(child.gameObject, ref bounds, ref hasBounds);
			}
		}
		
		void HandleOnUpdateEvent ()
		{	
			// One-shot handler: it syncs camera.enabled with visibility on the next update, then
			// unsubscribes itself.
			camera.enabled = WindowShow;
			OnUpdateEvent -= HandleOnUpdateEvent;
		}
		#endregion
		
		#region cuiRoadWindowInterface
		public cuiAnchoredWindow Parent
		{
			get { 
				// Null when the parent does not implement cuiAnchoredWindow.
				return (parent as cuiAnchoredWindow);
			}
		}
		
		#endregion
		#region Properites
		private bool enableAlpha = true;
		private float alphaBlend = 1;
		public float AlphaBlend{
			get {return alphaBlend;}
			set {
				// Only a real change fires OnAlphaBlend. A value below 1 also turns on
				// enableAlpha, but a value of 1 or more leaves enableAlpha as it was.
				if(alphaBlend != value)
				{
					alphaBlend = value;
					if(alphaBlend<1)
					{
						enableAlpha = true;
					}
					if(OnAlphaBlend != null)
					{
						OnAlphaBlend(this);
					}
				}
			}
		}
		
		public bool EnableAlpha
		{
			get {return enableAlpha;}
			set {
				if(enableAlpha != value)
				{
					enableAlpha = value;
					if(OnAlphaBlend != null)
					{
						OnAlphaBlend(this);
					}
				}
			}
		}
		
		private cuiCameraClearFlags clearFlags = cuiCameraClearFlags.Depth;
		public cuiCameraClearFlags ClearFlag
		{
			get{ return clearFlags;}
			set
			{
				// Setting the same flag does not raise OnClearFlagsChange, so
				// handleOnClearFlagsChange runs only on real changes.
				if(clearFlags!=value)
				{
					clearFlags = value;
					if(OnClearFlagsChange!=null)
					{
						OnClearFlagsChange(this);
					}
				}
			}
		}

		private float desiredFOV = 60;
		private float desiredAspectRatio = 1.7777778f;
		public object Camera
		{
			get { return camera;}
		}

		public cuiWindowAnchor Anchor {
			get {
				return anchor;
			}
		}

		public cuiWindow getWindow ()
		{
			return this;
		}
		
		public Texture getTexture(){
			return texture;
		}
		
		public bool getFlipHorizontal(){
			return false;
		}
		
		public bool getFlipVertical(){
			return false;
		}
		
		public string TexturePath{
			get{
				return ResourcePath;
			}
			set{
				ResourcePath = value;
			}
		}
		#endregion
		
		public override System.Type getUnityType ()
		{
			return typeof(cuiAnimatedPerspectiveGameObjectWindow);
		}
		
		public override List<cuiAttributePair> getWindowDataAttributes ()
		{
			List<cuiAttributePair> attr = base.getWindowDataAttributes ();
			attr.Add(cuiFactory.makeAttr("AlphaBlend", AlphaBlend.ToString()));
			attr.Add(cuiFactory.makeAttr("EnableAlpha", EnableAlpha.ToString()));
			attr.Add(cuiFactory.makeAttr("ClearFlag", ClearFlag.ToString()));
			// BackgroundColor is written only in SolidColor mode, which matches
			// setWindowDataAttributes inferring SolidColor from a non-white colour.
			if(ClearFlag == cuiCameraClearFlags.SolidColor)
			{
				attr.Add(cuiFactory.makeAttr("BackgroundColor", BGColor));
			}
			attr.Add(cuiFactory.makeAttr("SkyboxMaterial", SkyboxMaterial));
			return attr;
		}
		
		public override void setWindowDataAttributes (List<cuiAttributePair> attributes)
		{
			base.setWindowDataAttributes (attributes);
			cuiAttributePair attr =null;
			bool colorSet = false;
			bool matSet = false;
			// Attributes are applied in list order through the property setters, so each one fires
			// its own events.
			for (int i = 0; i < attributes.Count; i++) {
				attr = attributes[i];
				switch(attr.Key)
				{
				case "AlphaBlend":
					AlphaBlend = float.Parse(attr.Value);
					break;
				case "EnableAlpha":
					EnableAlpha = bool.Parse(attr.Value);
					break;
				case "ClearFlag":
					ClearFlag = (cuiCameraClearFlags)Enum.Parse(typeof(cuiCameraClearFlags), attr.Value);
					break;
				case "BackgroundColor":
					BGColor = attr.value;
					colorSet = attr.Value!="FFFFFF";
					break;
				case "SkyboxMaterial":
					SkyboxMaterial = attr.value;
					matSet = SkyboxMaterial != string.Empty;
					break;
				}
			}
			// Inferred modes are applied after the loop. A non-white colour selects SolidColor,
			// and a non-empty material then overrides it to Skybox, whatever ClearFlag the list
			// held.
			if(colorSet)
			{
				ClearFlag = cuiCameraClearFlags.SolidColor;
			}
			if(matSet)
			{
				ClearFlag = cuiCameraClearFlags.Skybox;
			}
		}

		/// <summary>
		/// These explicit cuiAnchoredWindow members forward to the inherited window members and
		/// events of the same name.
		/// </summary>
		Vector2i cuiAnchoredWindow.getScreenPos ()
		{
			return getScreenPos();
		}

		Castle.Generics.ObservableEvent<cuiWindow, bool> cuiAnchoredWindow.onWindowShowEvent {
			get {
				return onWindowShowEvent;
			}
			set {
				onWindowShowEvent = value;
			}
		}

		string cuiAnchoredWindow.Name {
			get {
				return Name;
			}
		}

		bool cuiAnchoredWindow.Show {
			get {
				return Show;
			}
		}

		bool cuiAnchoredWindow.WindowShow {
			get {
				return WindowShow;
			}
		}

		event BasicWindowDelegate cuiAnchoredWindow.OnParentEvent {
			add {
				OnParentEvent += value;
			}
			remove {
				OnParentEvent -= value;
			}
		}

		event BasicWindowDelegate cuiAnchoredWindow.OnSizeEvent {
			add {
				OnSizeEvent += value;
			}
			remove {
				OnSizeEvent -= value;
			}
		}

		event BasicWindowDelegate cuiAnchoredWindow.OnPosEvent {
			add {
				OnPosEvent += value;
			}
			remove {
				OnPosEvent -= value;
			}
		}

		event BasicWindowDelegate cuiAnchoredWindow.OnScreenPosEvent {
			add {
				OnScreenPosEvent += value;
			}
			remove {
				OnScreenPosEvent -= value;
			}
		}

		event BasicWindowDelegate cuiAnchoredWindow.OnRotEvent {
			add {
				OnRotEvent += value;
			}
			remove {
				OnRotEvent -= value;
			}
		}

		event OnWindowShow cuiAnchoredWindow.OnShowEvent {
			add {
				OnShowEvent += value;
			}
			remove {
				OnShowEvent -= value;
			}
		}

		event BasicWindowDelegate cuiAnchoredWindow.OnWindowOrderChange {
			add {
				OnWindowOrderChange += value;
			}
			remove {
				OnWindowOrderChange -= value;
			}
		}

		event OnWindowUpdate cuiAnchoredWindow.OnUpdateEvent {
			add {
				OnUpdateEvent += value;
			}
			remove {
				OnUpdateEvent -= value;
			}
		}

		event BasicObjectDelegate cuiAnchoredWindow.OnNameEvent {
			add {
				OnNameEvent += value;
			}
			remove {
				OnNameEvent -= value;
			}
		}

		event OnWindowFocus cuiAnchoredWindow.onWindowFocus {
			add {
				onWindowFocus += value;
			}
			remove {
				onWindowFocus -= value;
			}
		}

		event BasicObjectDelegate cuiAnchoredWindow.OnWindowManagerChange {
			add {
				OnWindowManagerChange += value;
			}
			remove {
				OnWindowManagerChange -= value;
			}
		}
	}
}
