/*
 * Shows a Unity GameObject inside a window, either one the caller hands over or one instantiated
 * from a prefab resource path. Setting PrefabPath stores the path, and the applyResourcePath
 * override loads and instantiates the prefab, hides its renderers and passes the copy to
 * setGameObject. setGameObject applies the cached position, rotation and scale, raises
 * OnObjectChange, and returns an outgoing object to cauGameObjectPool when this window created it.
 * The constructor subscribes updateMeshManager to object and window-manager changes, so each new
 * object gets a fresh MeshWindowManager. Alignment, Z compression and the prefab transform are
 * also saved to and restored from string window-data attributes.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Globalization;

using Castle.Calcifer;
using Castle.Attributes;
using Castle.Generics;
using Castle.Serialization;
using Castle.Utilities;
using Castle.Utilities.Expressions;
using Castle.Utilities.Mathematics;
using Castle.Units;

namespace Castle {
	public class cuiGameObjectWindow : cuiGraphicControl {

		#region Variables
        /// <summary>
        /// Filled from the instantiated prefab in applyResourcePath; showGameObject fills it from
        /// the current object if it is still null.
        /// </summary>
        protected Renderer[] renderers;

        protected GameObject unityGameObject = null;
        /// <summary>
        /// True only for objects created by applyResourcePath; it gates pool release in
        /// setGameObject and destroyThis, so objects supplied through UnityGameObject are never
        /// destroyed here.
        /// </summary>
        protected bool selfInstantiatedObject = false;

        // controls on/off of prefab related position and rotation features
        private bool enablePrefabTransform = false;
        protected Vector3 prefabRotation = new Vector3(0f, 0f, 0f);
        /// <summary>
        /// Zero scale means no prefab transform has been cached yet (see applyResourcePath);
        /// setGameObject writes this scale to every new object.
        /// </summary>
        protected Vector3 prefabScale = new Vector3(0f, 0f, 0f);
        protected Vector3 prefabPos = new Vector3(0, 0, 0);

        MeshWindowManager meshManager = null;
		#endregion
		#region Constructor/Destructor
		protected cuiGameObjectWindow(cuiWindow parent, GameObject gameObject, string name) 
				: base(parent, name) {

			// Subscribed before setGameObject, so the constructor's initial object already raises
			// OnObjectChange and gets a mesh manager.
			OnObjectChange += updateMeshManager;
			OnWindowManagerChange += updateMeshManager;
			setGameObject(gameObject);

		}

		public static cuiGameObjectWindow makeGameObjectWindow(cuiWindow parent, string prefabResource, string name = "") {
			GameObject gameObject = null;
			// Starts with no object; setting PrefabPath afterwards triggers loading of the prefab.
			cuiGameObjectWindow win = cuiGameObjectWindow.makeGameObjectWindow(parent, gameObject, name);
			win.PrefabPath = prefabResource;
			return win;
		}

        public static cuiGameObjectWindow makeGameObjectWindow(cuiWindow parent, GameObject gameObject, string name = "") {
            cuiGameObjectWindow win = null;

            // win stays null when the implementation setting matches neither case.
            if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY) {
                win = cuiGameObjectWindow_Unity.makeGameObjectWindow_Unity(parent, gameObject, name);
            } else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D) {
                win = cuiGameObjectWindow_Unity3D.makeGameObjectWindow_Unity3D(parent, gameObject, name);
            }
            return win;
        }
		protected override void destroyThis() {
			base.destroyThis();

            // Caller-supplied objects stay alive after this window is destroyed.
            if (selfInstantiatedObject && unityGameObject != null) {
                cauGameObjectPool.DestroyThis(unityGameObject);
            }
		}
		#endregion

        protected override void applyResourcePath(string path) {
            // An empty ResourcePath clears the object instead of loading one; the path argument is
            // only used in the log messages.
            if (ResourcePath != string.Empty) {
                try {
                    GameObject prefab = (GameObject)Resources.Load<GameObject>(UnityPaths.getResourcePathFrom(ResourcePath));
                    if (prefab != null) {
                        GameObject newObj = (GameObject)UnityEngine.Object.Instantiate(prefab);

                        // maintain prefab renderers
                        renderers = newObj.GetComponentsInChildren<Renderer>();
                        for (int i = 0; i < renderers.Length; ++i) {
                            // Hidden so the new copy isn't drawn until showGameObject enables the
                            // renderers again.
                            renderers[i].enabled = false;
                        }

                        // grab any cached prefab transform
                        if (prefabScale == Vector3.zero) {
                            // Only the first load copies the prefab's own rotation and scale;
                            // position is set to (0.5, -0.5, 0) instead. Later loads reuse the
                            // cached values.
                            prefabPos = new Vector3(0.5f, -0.5f, 0);
                            prefabRotation = newObj.transform.eulerAngles;
                            prefabScale = newObj.transform.localScale;
                        }
                        // The flag is set after setGameObject, so during that call it still
                        // describes the outgoing object and decides whether that object goes back
                        // to the pool.
                        setGameObject(newObj);
                        selfInstantiatedObject = true;
                    } else {
                        Debug.LogError("cuiGameObjectWindow could not instantiate prefab at path: " + path);
                    }
                } catch (System.Exception e) {
                    Debug.LogError("Exception - cuiGameObjectWindow.applyResourcePath - cuiGameObjectWindow could not instantiate prefab at path: " + path + "\n\n" + " message: " + e.Message);
                }
			} else {
				// Same order as above: the previous object is released if this window created it,
				// and only then is the flag reset.
				setGameObject(null);
                selfInstantiatedObject = false;
			}
		}

		#region Unity: GameObject
		public GameObject UnityGameObject {
			get {
				return unityGameObject;
			}
			set {
				// The flag still describes the outgoing object while setGameObject runs; the
				// assigned object is then marked as caller-owned.
				setGameObject(value);
				selfInstantiatedObject = false;
			}
		}

        #endregion
		#region Castle: Prefab
		public string PrefabPath {
			get {
				return ResourcePath;
			}
			set {
				ResourcePath = value;
			}
		}
		public bool EnablePrefabTransform {
			get {
				return enablePrefabTransform;
			}
			set {
				enablePrefabTransform = value;
				// Enabling applies the stored transform at once; disabling leaves the object's
				// current transform as it is.
				if(enablePrefabTransform) {
					applyPrefabTransform();
				}
			}
		}
		public void applyPrefabTransform() {
			if(enablePrefabTransform && UnityGameObject != null) {
				UnityGameObject.transform.localPosition = prefabPos;
				UnityGameObject.transform.eulerAngles = prefabRotation;
				UnityGameObject.transform.localScale = prefabScale;
			}
		}
		public Vector3 PrefabRotation {
			get {
				return prefabRotation;
			}
			set {
				prefabRotation = value;
				// While disabled, the value is only stored; the next setGameObject still applies
				// it, because that method ignores enablePrefabTransform.
				if(EnablePrefabTransform && UnityGameObject != null) {
					UnityGameObject.transform.eulerAngles = prefabRotation;
				}
			}
		}
		public Vector3 PrefabScale {
			get {
				return prefabScale;
			}
			set {
				prefabScale = value;
				if(EnablePrefabTransform && UnityGameObject != null) {
					UnityGameObject.transform.localScale = prefabScale;
				}
			}
		}
		public Vector3 PrefabPos {
			get {
				return prefabPos;
			}
			set {
				prefabPos = value;
				if(EnablePrefabTransform && UnityGameObject != null) {
					UnityGameObject.transform.localPosition = prefabPos;
				}
			}
		}
		#endregion

		/// <summary>
		/// Event handler form; it ignores the sender and rebuilds for the current object.
		/// </summary>
		protected void updateMeshManager(cuiManagedObject sender) {
			updateMeshManager(this, UnityGameObject);
		}
		protected virtual void updateMeshManager(cuiWindow win, GameObject gameObject) {
			// The old manager is disposed first, so at most one exists; a null object leaves none.
			if(meshManager != null) {
				meshManager.Dispose();
				meshManager = null;
			}

			if(gameObject != null) {
				// if no camera is available then meshManager will use the main camera
				Camera camera = null;
				if(WindowManager != null) {
					camera = WindowManager.camera;
				}
				
				
				meshManager = new MeshWindowManager(this, camera, gameObject);
			}
		}

		protected void setGameObject(GameObject newGameObject) {
            // Assigning the same object does nothing and raises no event.
            if (unityGameObject != newGameObject) {
                GameObject oldGameObject = unityGameObject;
                unityGameObject = newGameObject;

                if (newGameObject != null) {
                    // maintain any transformations
                    unityGameObject.transform.localPosition = prefabPos;
                    unityGameObject.transform.eulerAngles = prefabRotation;
                    unityGameObject.transform.localScale = prefabScale;
                }
                // fire event
                if (OnObjectChange != null) {
                    OnObjectChange(this, newGameObject);
                }
                // The old object is released only after listeners have been told about the new
                // one.
                if (selfInstantiatedObject && oldGameObject != null) {
                    cauGameObjectPool.DestroyThis(oldGameObject);
                }
            }
		}
		protected void showGameObject(bool show) {
            // Needs a current object when renderers is still null, because the renderers are read
            // from unityGameObject.
            if (renderers == null)
                renderers = unityGameObject.GetComponentsInChildren<Renderer>();
			// this could be done more efficiently if we could just set the draw flag for the entire 3D world
			for(int i = 0; i < renderers.Length; ++i) {
				renderers[i].enabled = show;
			}
		}
        public event Defines.GameObjectWindowDelegate OnObjectChange;
		#region Alignment
		// for positioning/rotating the objects being drawn on the planar window
		protected Defines.AlignmentHorizontal alignHorz = Defines.AlignmentHorizontal.CENTER;
		protected Defines.AlignmentVertical alignVert = Defines.AlignmentVertical.MIDDLE;

		public Defines.AlignmentHorizontal AlignHorz {
			get {
				return alignHorz;
			}
			set {
				// Raised only on a real change, and always passes both axes.
				if(value != alignHorz) {
					alignHorz = value;
					if(OnAlignmentChange != null) {
						OnAlignmentChange(alignHorz, alignVert);
					}
				}
			}
		}
		public Defines.AlignmentVertical AlignVert {
			get {
				return alignVert;
			}
			set {
				if(value != alignVert) {
					alignVert = value;
					if(OnAlignmentChange != null) {
						OnAlignmentChange(alignHorz, alignVert);
					}
				}
			}
		}
		
		public event Defines.AlignmentDelegate OnAlignmentChange;
#endregion
		#region Z - Compression
		protected bool compressZAxis = true;
		
		public bool CompressZAxis {
			get {
				return compressZAxis;
			}
			set {
				if(compressZAxis != value) {
					compressZAxis = value;
					if(OnCompressZChange != null) {
						OnCompressZChange(this);
					}
				}
			}
		}

		public event Defines.BasicWindowDelegate OnCompressZChange;
        #endregion
		#region Overrides
		public override bool isBackground(cuiWindow window) {
			bool returnValue = base.isBackground(window);
			// Any cuiMeshWindow counts as background, whatever the base class decides.
			if(window is cuiMeshWindow) {
				returnValue = true;
			}
			return returnValue;
		}
		#endregion

		#region Serialization
		#region Overrides



		public override List<cuiAttributePair> getWindowDataAttributes () {
			List<cuiAttributePair> atts =  base.getWindowDataAttributes();
            
			atts.Add(cuiFactory.makeAlignHorizontalAttr(AlignHorz.ToString()));
			atts.Add(cuiFactory.makeAlignVerticalAttr(AlignVert.ToString()));
			
			atts.Add(new cuiAttributePair("CompressZ", CompressZAxis.ToString()));
			
			atts.Add(new cuiAttributePair("EnablePrefabTransform", EnablePrefabTransform.ToString()));
			// Invariant culture keeps the decimal point a dot, so it can't clash with the comma
			// separator; (0.5, -0.5, 0) becomes "0.5,-0.5,0".
			atts.Add(new cuiAttributePair("PrefabPos", PrefabPos.x.ToString(CultureInfo.InvariantCulture) + "," + PrefabPos.y.ToString(CultureInfo.InvariantCulture) + "," + PrefabPos.z.ToString(CultureInfo.InvariantCulture)));
			atts.Add(new cuiAttributePair("PrefabRotation", PrefabRotation.x.ToString(CultureInfo.InvariantCulture) + "," + PrefabRotation.y.ToString(CultureInfo.InvariantCulture) + "," + PrefabRotation.z.ToString(CultureInfo.InvariantCulture)));
			atts.Add(new cuiAttributePair("PrefabScale", PrefabScale.x.ToString(CultureInfo.InvariantCulture) + "," + PrefabScale.y.ToString(CultureInfo.InvariantCulture) + "," + PrefabScale.z.ToString(CultureInfo.InvariantCulture)));
			return atts;
		}
		public override void setWindowDataAttributes(List<cuiAttributePair> attributes) {
			base.setWindowDataAttributes(attributes);
			
			cuiAttributePair att = null;
			for(int i = 0; i < attributes.Count; ++i) {
				att = attributes[i];
				string value = att.value;

				// Attributes are applied in list order and unknown keys are ignored; Enum.Parse
				// ignores case, while bool.Parse throws on text other than true or false.
				switch(att.Key) {
					
				case "PrefabPath":
					// Goes through ResourcePath, so the prefab loads as soon as this attribute is
					// read; getWindowDataAttributes here does not write this key.
					PrefabPath = value;
					break;
				case "AlignHorz":
					AlignHorz = (Defines.AlignmentHorizontal)Enum.Parse(typeof(Defines.AlignmentHorizontal), value, true);
					break;
				case "AlignVert":
					AlignVert = (Defines.AlignmentVertical)Enum.Parse (typeof(Defines.AlignmentVertical), value, true);
					break;
				case "CompressZ":
					CompressZAxis = bool.Parse(value);
					break;
				case "PrefabPos":
					PrefabPos = cuiFactory.parseUnityVector3(value);
					break;
				case "PrefabRotation":
					PrefabRotation = cuiFactory.parseUnityVector3(value);
					break;
				case "PrefabScale":
					PrefabScale = cuiFactory.parseUnityVector3(value);
					break;
				case "EnablePrefabTransform":
					// Enabling after the Prefab* keys pushes all three stored values to the object
					// at once.
					EnablePrefabTransform = bool.Parse(value);
					break;
				}
			}
		}
		#endregion
		#endregion

	}
}
