/*
 * Draws a textured window as a unit quad mesh on the anchor's geometry object, taking its texture,
 * flip flags and alpha from a cuiAnchoredTexturedWindow target. Setting Target subscribes to the
 * target's texture-change and alpha-blend events, so a texture change wraps the new texture in a
 * pooled material and then resets the quad's UVs for the flip flags. Materials come from
 * caMaterialPool and are deposited back when replaced or when the anchor is destroyed. The static
 * vertex, triangle and UV arrays are built once and reused for each mesh.
 */
using UnityEngine;

namespace Castle{
	public class cuiTexturedWindowAnchor_Unity3DOrtho : cuiWindowAnchor_Unity3DOrtho
	{
		private MeshFilter meshFilter;
		private Mesh mesh;
		
		private Material currentMaterial;
		
		protected cuiAnchoredTexturedWindow dc = null;

		private static int[] triangles;
		private static Vector3[] normals;
		private static Vector2[] uv;
		
		Texture currentTexture = null;
		
		public cuiTexturedWindowAnchor_Unity3DOrtho(cuiAnchoredTexturedWindow target,bool useMobile=false)
			:base(target)
		{ 
			mesh = new Mesh();
			// The mesh is attached through a MeshFilter on windowGeometry; setTextureFlip later
			// reaches it again through that component.
			meshFilter = (MeshFilter) windowGeometry.AddComponent(typeof(MeshFilter));
			meshFilter.sharedMesh = mesh;
			simplePlane(mesh);
			this.Target = target;
			
			if(!useMobile)
			{
				Material m;
				
				// Outside play mode a new material is copied from the pool's blank material and
				// given the target texture directly, instead of a wrapped pooled one.
				if ( !Application.isPlaying)
				{
					if(target.EnableAlpha)
						m = new Material(caMaterialPool.loadBlankWithAlpha());
					else m = new Material(caMaterialPool.loadBlank());
					m.color = UnityEngine.Color.clear;
					m.mainTexture = target.getTexture();
				}
				else
				{
					m = caMaterialPool.wrap(Target.getTexture(),Target.EnableAlpha);
				}
				renderer.material= m;
			} // end: if not mobile
			
			// The quad stays hidden until setTexture shows it with a non-null texture on a shown
			// window.
			renderer.enabled = false;
		} // end: constructor TexturedWindow
		
		private static Vector3[] verts = null;
		# region TARGET SETUP
		public cuiAnchoredTexturedWindow Target 
		{
			get {return dc;}
			set {
				// Unsubscribing from the previous target first stops an old window from still
				// driving this anchor after reassignment.
				if(dc != null)
				{
					dc.OnChangeTexture -= onChangeTexture;
					dc.OnAlphaBlend -= onAlphaBlend;
				} // end: if was alreadt assigned
				dc = value;
				base.Target = dc;
				if(dc != null)
				{
					dc.OnChangeTexture += onChangeTexture;
					dc.OnAlphaBlend += onAlphaBlend;
					
					if(dc.Parent != null)
					{
						this.Parent = dc.Parent.Anchor;
					} // end: if valid parent
				} // end: if valid content
			} // end: set
		} // end: Target
		
		protected override void onWindowManagerChange(cuiManagedObject sender)
		{
			if(WindowManager != null){
				WindowManager.OnFontSizeScaleFactorChange -= changeFontScale;
			}
			base.onWindowManagerChange(sender);
			// Runs after the base call has switched managers, so the handler is attached to the
			// new manager, not the old one.
			if(WindowManager != null){
				WindowManager.OnFontSizeScaleFactorChange += changeFontScale;
			}
		} // end: onWindpoMangerChange
		protected void changeFontScale(object sender)
		{
		} // end: changeFontScale
		
		// REQUIRES: mesh
		// MODIFIES: 
		// EFFECTS: Constructs a unit simple plane 
		public static void simplePlane(Mesh mesh)
		{
			mesh.Clear();
			if(verts == null)
			{
				// The corners span a unit square running right and downward from the origin:
				// (0,0), (0,-1), (1,0), (1,-1).
				verts = new Vector3[4]{	new Vector3(0,0,0), 
					new Vector3(0,-1,0), 
					new Vector3(1,0,0), 
					new Vector3(1,-1,0)
				};
			}
			if(triangles == null)
			{
				// The two triangles 2,1,0 and 1,2,3 share the diagonal between vertices 1 and 2.
				triangles = new int[6]{2, 1, 0, 1, 2, 3};
			}
			if(normals == null){
				normals = new Vector3[4]{
					new Vector3(0,0,1),
					new Vector3(0,0,1),
					new Vector3(0,0,1),
					new Vector3(0,0,1)
				};
			}
			if(uv == null)
			{
				
				// UV (0,1) lands on the top-left vertex (0,0,0), so the texture appears upright;
				// the flip tables below permute these four pairs.
				uv = new Vector2[]{
					new Vector2(0, 1),
					new Vector2(0, 0),
					new Vector2(1, 1),
					new Vector2(1, 0)
					
				};
			}
			mesh.vertices = verts;
			mesh.uv = uv;
			mesh.triangles = triangles;
			mesh.normals = verts;
		} // end: simplePlane
		# endregion
		
		# region OVERRIDE RESOURCES
		
		protected override void _destroyAnchor()
		{
			if(mesh != null)
				mesh.Clear();
			// The pooled material goes back to caMaterialPool so it is not held after the anchor
			// is gone.
			if(currentMaterial!= null)
			{
				caMaterialPool.deposit(currentMaterial);
				currentMaterial= null;
			}
			base._destroyAnchor();
		} // end: _destroyAnchor
		
		protected override void setAnchorActive(bool enabled)
		{
			if(windowGeometry != null)
			{
				// Even when activated, the quad is drawn only once a texture has been set.
				renderer.enabled = enabled && currentTexture != null;
			} // end: if valid geometry
		} // end: setAnchorEnable
		# endregion

		public void setTexture(UnityEngine.Texture texture)
		{            
			// The old material is deposited before wrapping the new texture, so each anchor holds
			// at most one pooled material.
			if(currentMaterial!= null)
			{
				caMaterialPool.deposit(currentMaterial);
				currentMaterial= null;
			}
			
			currentTexture = texture;
			// An alpha material is requested when AlphaBlend is below 1 or alpha is enabled; for
			// example, AlphaBlend 0.5 gives an alpha material whose _Color alpha is 0.5.
			currentMaterial = caMaterialPool.wrap(currentTexture, dc.AlphaBlend < 1 || dc.EnableAlpha);
			currentMaterial.color = UnityEngine.Color.white;
			
			if(dc.AlphaBlend <1)
			{
				currentMaterial.SetColor("_Color", new UnityEngine.Color(1,1,1, dc.AlphaBlend));
			}
			renderer.sharedMaterial = currentMaterial;
			renderer.enabled = Target.WindowShow && texture != null;

			if(!Application.isPlaying)
				currentTexture = texture;

		} // end: setTexture
		
		static Vector2[] uvH = null;
		static Vector2[] uvHV = null;
		static Vector2[] uvV = null;
		/// <summary>
		/// Horizontal swaps u between 0 and 1 and vertical swaps v; with both set, both swap, so
		/// the top-left vertex gets (1,0) instead of (0,1).
		/// </summary>
		public void setTextureFlip(bool horizontal, bool vertical)
		{
			
			MeshFilter mf = windowGeometry.GetComponent<MeshFilter>();
			Mesh m = mf.sharedMesh;
			
			if(horizontal && vertical)
			{
				if(uvHV == null)
				{
					uvHV = new Vector2[]{
						new Vector2(1, 0),
						new Vector2(1, 1),
						new Vector2(0, 0),
						new Vector2(0, 1)
						
					};
				}
				m.uv = uvHV;
			} // end: if flipped horizontal vertical
			else if(horizontal)
			{
				if(uvH == null)
				{
					uvH = new Vector2[]{
						new Vector2(1, 1),
						new Vector2(1, 0),
						new Vector2(0, 1),
						new Vector2(0, 0),
						
					};
				}
				m.uv = uvH;
			} // end: if flipped horizontal
			else if(vertical)
			{
				if(uvV == null)
				{
					uvV = new Vector2[]{
						new Vector2(0, 0),
						new Vector2(0, 1),
						new Vector2(1, 0),
						new Vector2(1, 1),
						
					};
				}
				m.uv = uvV;
			} // end: if flipped vertical
			else
			{
				m.uv = uv;
			}// end: not flipped
		} // end: setTextureFlip
		// REQUIRES: nothing
		// MODIFIES: any containing texture
		// EFFECTS: on OnChangeTexture in the target, update the drawn texture from the cleinte
		protected virtual void onChangeTexture()
		{
			// The texture is set before the flip so the UVs apply to the newly wrapped material.
			setTexture(dc.getTexture());
			setTextureFlip(dc.getFlipHorizontal(), dc.getFlipVertical());
		} // change texture
		
		protected virtual void onAlphaBlend(cuiWindow window)
		{
			if(currentMaterial != null && renderer.materials != null && renderer.materials.Length > 0)
			{
				// The anchor adopts the renderer's material, so the new alpha is set on the
				// material actually drawn.
				if(currentMaterial != renderer.material)
					currentMaterial = renderer.material;
				currentMaterial.SetColor("_Color", new UnityEngine.Color(1,1,1, dc.AlphaBlend));
			}
		}
		
	}// texturedWindowAnchor
} // end: Castle
