/*
 * Attaches a scene GameObject, supplied by an anchored game-object window, to this anchor's window
 * geometry in an orthographic 3D view. It keeps the object's scale, alignment offset, visibility
 * and render queue in step with the window. Setting Target moves the event subscriptions from the
 * old window to the new one and then calls onObjectChange, which reparents the object under
 * windowGeometry, collects the renderers it controls, and requests size and alignment updates.
 * Alignment and Z-compression events only raise a flag or send an update request, and update()
 * applies the pending alignment offset. The renderers array is shared state read by updateSize,
 * setAnchorActive and refreshRenderQueue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Castle.Units;

namespace Castle
{
	public class cuiGameObjectWindowAnchor_Unity3DOrtho : cuiWindowAnchor_Unity3DOrtho
	{
		/// <summary>
		/// Same object as the base anchor's target, kept with its game-object window type so its
		/// events and properties can be used; in this class it is assigned only through the Target
		/// setter, which keeps event subscriptions paired.
		/// </summary>
		protected cuiAnchoredGameObjectWindow target;
		
		protected GameObject currentGameObject = null;
		/// <summary>
		/// Renderers under currentGameObject that this anchor shows, hides and orders; renderers
		/// belonging to nested mesh windows and mesh buttons are left out of this array.
		/// </summary>
		protected Renderer[] renderers = null;
		protected Renderer currentGameObjectRenderer = null;

		/// <summary>
		/// Pending flag: when true, the next update() recomputes the object's local offset from the
		/// alignment; it starts true so the first update positions the object.
		/// </summary>
		private bool runAlignmentChange = true;

		public cuiGameObjectWindowAnchor_Unity3DOrtho (cuiAnchoredGameObjectWindow target) : base(target)
		{
			// Goes through the Target setter so events are subscribed and the target's current
			// game object is attached at once.
			this.Target = target;
		}

		protected void onObjectChange(cuiWindow sender, GameObject gameObject)
		{
			// Reporting the same object again does nothing, so reparenting and renderer collection
			// happen only on an actual change.
			if(this.currentGameObject == gameObject)
				return;

			if(this.currentGameObject != null)
			{
				// The previous object is detached only while it is still parented to this anchor's
				// geometry; it then moves to the scene root.
				if(this.currentGameObject.transform.parent == this.windowGeometry.transform)
				{
					this.currentGameObject.transform.parent = null;
				}
			}
			this.currentGameObject = gameObject;
			if(this.currentGameObject != null)
			{
				// Renderer on the root object; GetComponentsInChildren also returns components on
				// the root itself, so it normally appears in renderers too.
				this.currentGameObjectRenderer = this.currentGameObject.GetComponent<Renderer>();
				this.renderers = this.currentGameObject.GetComponentsInChildren<Renderer>();
				List<Renderer> _renderers = new List<Renderer>(renderers);

				if(target.Name == "Segment 0")
					Debug.Log ("Before search renderers.length: " + renderers.Length + ", _renderers.length: " + _renderers.Count);

				// Renderers owned by nested mesh windows are taken out of the list so that this
				// anchor's visibility and render-queue changes do not touch them.
				cuiMeshWindow_UnityMono[] checkMeshWindow = this.currentGameObject.GetComponentsInChildren<cuiMeshWindow_UnityMono>();
				for(int i = 0; i < checkMeshWindow.Length; i++)
				{
					if(_renderers.Contains(checkMeshWindow[i].WindowMesh))
					{
						_renderers.Remove(checkMeshWindow[i].WindowMesh);
					}
				}

				cuiMeshWindowParent_UnityMono[] checkMeshParent = this.currentGameObject.GetComponentsInChildren<cuiMeshWindowParent_UnityMono>();
				for(int i = 0; i < checkMeshParent.Length; i++)
				{
					for(int j = 0; j < checkMeshParent[i].MeshWindows.Length; j++)
					{
						if(_renderers.Contains(checkMeshParent[i].MeshWindows[j].WindowMesh))
						{
							_renderers.Remove(checkMeshParent[i].MeshWindows[j].WindowMesh);
						}
					}
				}

				cuiMeshButton_UnityMono[] checkMeshButtons = this.currentGameObject.GetComponentsInChildren<cuiMeshButton_UnityMono>();
				cuiMeshButton_UnityMono[] checkMeshRadioButtons = this.currentGameObject.GetComponentsInChildren<cuiMeshRadioButton_UnityMono>();
				// Radio-button results are appended so one loop covers both; e.g. 3 buttons and 2
				// radio buttons give an array of 5, with the radio buttons copied to indexes 3 and
				// 4.
				Array.Resize(ref checkMeshButtons, checkMeshButtons.Length + checkMeshRadioButtons.Length);
				Array.Copy(checkMeshRadioButtons, 0, checkMeshButtons, checkMeshButtons.Length - checkMeshRadioButtons.Length, checkMeshRadioButtons.Length);
				for(int i = 0; i < checkMeshButtons.Length; i++)
				{
					if(checkMeshButtons[i].WindowMesh != null)
						if(_renderers.Contains(checkMeshButtons[i].WindowMesh))
						{
							_renderers.Remove(checkMeshButtons[i].WindowMesh);
						}

					if(checkMeshButtons[i].HoverMesh != null)
						if(_renderers.Contains(checkMeshButtons[i].HoverMesh))
						{
							_renderers.Remove(checkMeshButtons[i].HoverMesh);
						}

					if(checkMeshButtons[i].FocusedMesh != null)
						if(_renderers.Contains(checkMeshButtons[i].FocusedMesh))
						{
							_renderers.Remove(checkMeshButtons[i].FocusedMesh);
						}
					if(checkMeshButtons[i].DepressedMesh != null)
						if(_renderers.Contains(checkMeshButtons[i].DepressedMesh))
						{
							_renderers.Remove(checkMeshButtons[i].DepressedMesh);
						}
					if(checkMeshButtons[i].DisabledMesh != null)
						if(_renderers.Contains(checkMeshButtons[i].DisabledMesh))
						{
							_renderers.Remove(checkMeshButtons[i].DisabledMesh);
						}

					// Secondary meshes are arrays; removeIfContains skips a null array and null
					// entries.
					this.removeIfContains(_renderers, checkMeshButtons[i].WindowMesh_Secondary);
					this.removeIfContains(_renderers, checkMeshButtons[i].HoverMesh_Secondary);
					this.removeIfContains(_renderers, checkMeshButtons[i].FocusedMesh_Secondary);
					this.removeIfContains(_renderers, checkMeshButtons[i].DepressedMesh_Secondary);
					this.removeIfContains(_renderers, checkMeshButtons[i].DisabledMesh_Secondary);

				}

				this.renderers = _renderers.ToArray();

				// Records the local scale of the object and every descendant before reparenting
				// (rotation and position flags are false). Reparenting keeps the world transform
				// and so rewrites the root's local scale; sync() below writes the recorded scales
				// back.
				SyncTransform childrenSyncer = new SyncTransform(currentGameObject.transform, true, false, false);
				this.currentGameObject.transform.parent = windowGeometry.transform;
				// Matches the new object's renderers to the anchor's own renderer visibility.
				this.setAnchorActive(this.renderer.enabled);
				this.applyWindowManagerCameraLayer();
				this.updateSize();
				
				// Only raises runAlignmentChange and requests an update; the offset itself is
				// applied in update().
				this.onAlignmentChange(target.AlignHorz, target.AlignVert);
				childrenSyncer.sync();
			}
		}

		/// <summary>
		/// Removes each non-null entry of removeRenderers from searchRenderers; List.Remove drops
		/// only the first match.
		/// </summary>
		protected void removeIfContains(List<Renderer> searchRenderers, Renderer[] removeRenderers)
		{
			if(removeRenderers != null)
			{
				for(int i = 0; i < removeRenderers.Length; i++)
				{
					if(removeRenderers[i] != null && searchRenderers.Contains(removeRenderers[i]))
					{
						searchRenderers.Remove(removeRenderers[i]);
					}
				}
			}
		}

		protected override void refreshRenderQueue ()
		{
			// Render queues are written only outside play mode, as 3000 plus the window order;
			// e.g. window order 5 gives queue 3005.
			if(!Application.isPlaying && renderers != null && renderers.Length > 0)
			{
				for(int i = 0; i < renderers.Length; i++)
				{
					setRenderQueue(renderers[i].gameObject, 3000 + this.Target.getWindow().WindowOrder);
				}
			}
		}

		protected override void _destroyAnchor ()
		{
			base._destroyAnchor ();
			// Only the reference is dropped; the object's parent is left as it is.
			currentGameObject = null;
		}

		protected void onAlignmentChange(Defines.AlignmentHorizontal horz, Defines.AlignmentVertical vert)
		{
			this.runAlignmentChange = true;
			this.sendUpdateRequest();
		}
		
		protected void onCompressZChange(cuiWindow sender)
		{
			// Only the target's own event leads to an update request.
			if(sender == this.Target)
			{
				this.sendUpdateRequest();
			}
		}

		/// <summary>
		/// Scales windowGeometry so its unit square covers the window: x is the 3D width between
		/// PointTo3D of the window's corners, y is window height over viewport height, and z equals
		/// y unless Z compression applies. E.g. a window height of 200 in a 1000-pixel viewport
		/// gives sy = sz = 0.2.
		/// </summary>
		protected override void updateSize ()
		{
			if( this.target != null && target.WindowManager != null)
			{
				cuiViewport viewport = this.target.WindowManager.getViewport();
				
				Vector2f xmin_ymin = this.PointTo3D(new Vector2f(0.0f, 0.0f));
				Vector2f xmax_ymax = this.PointTo3D(new Vector2f(this.target.Size));

				float sx = xmax_ymax.x - xmin_ymin.x;
				float sy = (float)this.target.Size.y / (float)viewport.ViewportRegion.Size.y;
				float sz = sy;
				if(Target.CompressZAxis && this.currentGameObject != null && this.currentGameObjectRenderer != null)
				{
					// Starts from the root renderer's bounds and merges every other collected
					// renderer, giving one world-space box for the object.
					Bounds cumulativeGOBounds = currentGameObjectRenderer.bounds;
					if(renderers != null)
					{
						foreach(Renderer r in renderers)
						{
							if(currentGameObjectRenderer != r)
								cumulativeGOBounds.Encapsulate(r.bounds);
						}
					}

					// If the box's max z lies further than one depth increment, z is scaled down
					// to fit; e.g. increment 10 and max z of 40 give sz = 0.25. Otherwise sz stays
					// equal to sy.
					float absMaxZ = Mathf.Abs(cumulativeGOBounds.max.z);
					if(absMaxZ > target.WindowManager.CastleDepthIncrement)
					{
						sz = target.WindowManager.CastleDepthIncrement / absMaxZ;
					}
				}
				
				if(this.windowGeometry != null)
					this.windowGeometry.transform.localScale = new Vector3(sx, sy, sz);
			}
		}
		
		public override void update()
		{
			base.update();

			// The flag is cleared even when no object is attached; onObjectChange raises it again
			// when an object arrives.
			if(this.runAlignmentChange)
			{
				this.runAlignmentChange = false;
				if(this.currentGameObject != null)
				{
					// LEFT/CENTER/RIGHT map x to 0, 0.5 and 1, and TOP/MIDDLE/BOTTOM map y to 0,
					// -0.5 and -1, in windowGeometry's local units; e.g. CENTER with MIDDLE gives
					// (0.5, -0.5, 0).
					Vector3 newOffset = new Vector3(0.0f, 0.0f, 0.0f);
					if(target.AlignHorz == Defines.AlignmentHorizontal.LEFT)
					{
						newOffset.x = 0.0f;
					}
					if(target.AlignHorz == Defines.AlignmentHorizontal.CENTER)
					{
						newOffset.x = 0.5f;
					}
					if(target.AlignHorz == Defines.AlignmentHorizontal.RIGHT)
					{
						newOffset.x = 1.0f;
					}
					if(target.AlignVert == Defines.AlignmentVertical.TOP)
					{
						newOffset.y = 0.0f;
					}
					if(target.AlignVert == Defines.AlignmentVertical.MIDDLE)
					{
						newOffset.y = -0.5f;
					}
					if(target.AlignVert == Defines.AlignmentVertical.BOTTOM)
					{
						newOffset.y = -1.0f;
					}
					this.currentGameObject.transform.localPosition = newOffset;
					// Self-assignment re-runs the EnablePrefabTransform setter after the object
					// has been moved.
					this.target.EnablePrefabTransform = this.target.EnablePrefabTransform;
				}
			}
			
		}
		
		protected void rotate(float x, float y, float z)
		{
		}
		
		protected void scale(float x, float y, float z)
		{
		}
		
		protected void setIdentityPose()
		{
		}

		/// <summary>
		/// Shows or hides the root renderer and every non-null collected renderer, then the
		/// anchor's own state through the base.
		/// </summary>
		protected override void setAnchorActive(bool enabled)
		{
			if(this.currentGameObject != null)
			{
				if(this.currentGameObjectRenderer != null)
				{
					this.currentGameObjectRenderer.enabled = enabled;
				}
				if(this.renderers != null)
				{
					for(int i = 0; i < this.renderers.Length; i++)
					{
						if(this.renderers[i] != null)
						{
							this.renderers[i].enabled = enabled;
						}
					}
				}
			}
			base.setAnchorActive(enabled);
		}

		/// <summary>
		/// Active only when an object with a root renderer is attached, that renderer is enabled
		/// and the base anchor is active; an object without a renderer on its root reports
		/// inactive.
		/// </summary>
		protected override bool isAnchorActive()
		{
			if(this.currentGameObject != null && this.currentGameObjectRenderer != null)
			{
				return this.currentGameObjectRenderer.enabled && base.isAnchorActive();
			}
			return false;
		}
		
		
		/// <summary>
		/// Setter unsubscribes from the previous window, stores the new one here and in the base,
		/// subscribes, takes the parent window's anchor as this anchor's parent, then attaches the
		/// new window's game object.
		/// </summary>
		public cuiAnchoredGameObjectWindow Target
		{
			get
			{
				return this.target;
			}
			set
			{
				if(this.target != null)
				{
					// A new delegate wrapping the same instance and method compares equal, so this
					// removes the earlier subscription.
					this.target.OnObjectChange -= new Defines.GameObjectWindowDelegate(this.onObjectChange);
					this.target.OnAlignmentChange -= new Defines.AlignmentDelegate(this.onAlignmentChange);
					this.target.OnCompressZChange -= new Defines.BasicWindowDelegate(this.onCompressZChange);
				}
				this.target = value;
				base.Target = value;
				if(this.target != null)
				{
					this.target.OnObjectChange += new Defines.GameObjectWindowDelegate(this.onObjectChange);
					this.target.OnAlignmentChange += new Defines.AlignmentDelegate(this.onAlignmentChange);
					this.target.OnCompressZChange += new Defines.BasicWindowDelegate(this.onCompressZChange);
					if(this.target.Parent != null)
					{
						this.Parent = this.target.Parent.Anchor;
					}
				}
				onObjectChange(target.getWindow(), target.UnityGameObject);
			}
		}


		/// <summary>
		/// Records only the direct children of a transform, each as a recursive SyncTransform, not
		/// the transform itself, and restores them on sync().
		/// </summary>
		private class SyncTransformChildren
		{
			protected Transform mine;
			
			protected bool syncScale;
			protected bool syncOri;
			protected bool syncPosition;
			
			protected List<SyncTransform> children = new List<SyncTransform>();
			
			public SyncTransformChildren(Transform transform, bool syncScale, bool syncOri, bool syncPosition)
			{
				this.mine = transform;
				this.syncOri = syncOri;
				this.syncPosition = syncPosition;
				this.syncScale = syncScale;
				this.preserve();
			}
			
			public void preserve()
			{
				this.children.Clear();
				for(int i = 0; i < mine.childCount; i++ )
				{
					this.children.Add(new SyncTransform(mine.GetChild(i), this.syncScale, this.syncOri, this.syncPosition));
				}
			}
			
			public void sync()
			{
				foreach(SyncTransform _t in this.children)
				{
					_t.sync();
				}
			}
		}
		
		/// <summary>
		/// Snapshot of a transform's local scale, rotation and/or position, chosen by the flags,
		/// plus the same for its whole subtree. sync() writes the recorded values back top-down,
		/// and the child list is fixed at preserve() time, so children added later are not
		/// restored.
		/// </summary>
		private class SyncTransform
		{
			protected Transform mine;
			
			protected Vector3 scale;
			protected Quaternion ori;
			protected Vector3 pos;
			
			protected bool syncScale;
			protected bool syncOri;
			protected bool syncPosition;
			
			protected List<SyncTransform> children = new List<SyncTransform>();
			
			public SyncTransform(Transform transform, bool syncScale, bool syncOri, bool syncPosition)
			{
				this.mine = transform;
				this.syncOri = syncOri;
				this.syncPosition = syncPosition;
				this.syncScale = syncScale;
				// The snapshot is taken at construction, so create the object before the changes
				// that are to be undone.
				this.preserve();
			}
			
			public void preserve()
			{
				if(this.syncScale)
				{
					this.scale = mine.localScale;
				}
				if(this.syncOri)
				{
					this.ori = mine.localRotation;
				}
				if(this.syncPosition)
				{
					this.pos = mine.localPosition;
				}
				
				this.children.Clear();
				for(int i = 0; i < mine.childCount; i++ )
				{
					this.children.Add(new SyncTransform(mine.GetChild(i), this.syncScale, this.syncOri, this.syncPosition));
				}
			}
			
			public void sync()
			{
				if(this.syncOri)
				{
					mine.localRotation = this.ori;
				}
				if(this.syncScale)
				{
					mine.localScale = this.scale;
				}
				if(this.syncPosition)
				{
					mine.localPosition = this.pos;
				}
				
				foreach(SyncTransform _t in this.children)
				{
					_t.sync();
				}
			}
		}
		
	}
	
}
