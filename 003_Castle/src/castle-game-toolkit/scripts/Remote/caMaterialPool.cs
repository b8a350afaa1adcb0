using System;
using System.Collections.Generic;
using UnityEngine;

using Castle.Net;

namespace Castle {
	
	/**		caMaterialPool
	 *  
	 *  Materials are used to describe an object's rendering properties.  They are 
	 *  expecially important in Castle Game Toolkit (CGT) because they are used to
	 *  instatiate cuiWindows.  Materials have a base Shader, and Textures.  In the
	 *  many cases Textures are common for a Material and caMaterialPool provides
	 *  tools to cache commonly used Shader, Texture combinations to Materials.
	 *  
	 *  There are three main functions for the caMaterialPool.  load and wrap which
	 *  act to load a new material or wrap caResourcePools materials which have 
	 *  already been loaded, respectively.  Also there are there are methods to 
	 *  deposit, or deallocate, materials when a material is no longer needed.
	 * 
	 *  caMaterialPool also has methods (loadBlank, loadBlankWithAlpha, loadMask, loadFontShader)
	 *  which return Materials which are used by core classes within CGT.
	 *  defaultFont also returns the cuiWindow's default Font.
	 */
	public class caMaterialPool {

		// debug 
		// caMaterialPool variable used to test the proper shader has been loaded.
		private static bool debug = false;

		// caMaterialPool keeps track of the last loadFont.
		// See wrapFont (Below) for usage.
		private static UnityEngine.Font _font = null;

		/**		Static Materials.
		 *
		 * Some Materials are consistently in use by the cuiWindowManager; these materials are
		 * pulled directly by the manager, to skip the intermediate steps of checking 
		 * the cache.
		 */
		private static Dictionary<UnityEngine.Texture, UnityEngine.Material> textureDictionary = new Dictionary<UnityEngine.Texture, UnityEngine.Material>();
		/// <summary>
		/// caMaterialPool internal accounting variable, see material 
		/// wrap 
		/// getSharedMaterial
		/// for more information.
		/// </summary>
		private static Dictionary<string, List<materialPoolObj>> sharedMaterialsDict = new Dictionary<string, List<materialPoolObj>>();
		private static Dictionary<UnityEngine.Shader, Stack<UnityEngine.Material>> materialPool = new Dictionary<UnityEngine.Shader, Stack<UnityEngine.Material>>();
		
		// standard blank texture
		private static Material blankMaterial =  Resources.Load( "CastleResources/Materials/NonTransparentTexturedWindowMaterial" ) as Material;
		/// <summary>
		/// These loads run when the class is first used, which must happen on Unity's main thread.
		/// If an asset is missing, the field stays null and the methods that read its shader or
		/// renderQueue throw.
		/// </summary>
		private static Material blankAlphaMaterial = Resources.Load( "CastleResources/Materials/AlphaTexturedWindowMaterial" ) as Material;
		private static Material maskMaterial = Resources.Load( "CastleResources/Materials/MaskMaterial" ) as Material;
		private static Material fontMaterial = Resources.Load( "CastleResources/Materials/TextWindowMaterial" ) as Material;
			
		// The below variable stores the default font ( initially nothing is loaded which contains a 'undefined' keyword )
		// As of caGameToolkit Version 1.3, the Default Fonts have been updated to Arial ( Macs provide Arial by default )
		// If a Mac can't use arial there will be a crash. This can happen if Fonts haven't been properly loaded into
		// a project, or if Fonts are not properly loaded into a project.
		private static dtFontInterface _defaultFont = null;
		
		/// <summary>
		/// Pairs a cached material with the texture name it was made for. Lookups compare that
		/// stored name, not the material's current texture.
		/// </summary>
		protected class materialPoolObj {
			public Material material; 
			public string textureName;
			public materialPoolObj(Material m, string texName){
				material = m;
				textureName = texName;
			}
		}

		public static Material load( string textureName ) {
			
            // Only the empty string is rejected here; any other name goes to the pool and then to
            // the provider.
            if (textureName == string.Empty) { return null; }
			
            Texture tex = caResourcePool.withdraw<Texture>(textureName);
            if( tex == null ) {
                tex = caResourceProvider.getResource(textureName) as Texture;
            }
            Material mat = null;
            if (tex != null) {
                // Textures loaded by name always use the alpha-enabled factory.
                mat = wrap(tex, true);
			}
			
            return mat;
        }
		
		public static Material wrap( UnityEngine.Texture texture, bool alphaEnabled = false) {
			if (texture != null) {
				Material mat = null;
				if (alphaEnabled == true) {
					mat = getSharedMaterial(texture, blankAlphaMaterial, blankAlphaMaterial.renderQueue); 
				} else {
					mat = getSharedMaterial(texture, blankMaterial, blankMaterial.renderQueue); }
				
				if (mat == null) {
					if (alphaEnabled == true) {
						mat = new UnityEngine.Material(blankAlphaMaterial); 
					} else {
						mat = getMaterialLike(blankMaterial); }
					
					mat.mainTexture = texture;
				}
				return mat;
			} // else
			// A null texture gets the shared blank material itself, not a copy, so any change to
			// it reaches every user.
			return blankMaterial; }

		// when provided with a material (MUST BE A FACTORY LIKE MATERIAL WITH NO TEXTURES) and 
		// a texture, a material will be returned that is styled like the provided factory material
		// but which has the provided texture.  
		public static Material getSharedMaterial(UnityEngine.Texture texture, UnityEngine.Material mat, int renderQueue = -1) {
			// The outer key is the shader name, so every factory material on one shader shares one
			// list and the factory name tells them apart.
			if (sharedMaterialsDict.ContainsKey( mat.shader.name ) == true) {
				// hunt down the right shader and ..
				for (int i = 0; i < sharedMaterialsDict[mat.shader.name].Count; ++i) {
					
					// Entries are matched on the factory material's name and on the texture name
					// stored at creation, not on the material's current texture. A destroyed
					// cached material compares equal to null under Unity's overloaded equality, so
					// it is skipped but stays in the list.
					if (sharedMaterialsDict[mat.shader.name][i].material != null &&
					    sharedMaterialsDict[mat.shader.name][i].material.name == mat.name &&
					    sharedMaterialsDict[mat.shader.name][i].textureName == texture.name) {
						
						// This runs before the render queue test, so a cached entry whose texture
						// was cleared gets it back even when that entry is not the one returned.
						if (sharedMaterialsDict[mat.shader.name][i].material.mainTexture == null) {
							sharedMaterialsDict[mat.shader.name][i].material.mainTexture = texture; }
						
						// ... if the material has the right texture and render queue, then return that
						if (sharedMaterialsDict[mat.shader.name][i].material.renderQueue == renderQueue) {
							return sharedMaterialsDict[mat.shader.name][i].material; } } }
				
				// no such material exists with the right render queue return a new material
				Material retMat = new UnityEngine.Material( mat );
				retMat.mainTexture = texture;
				retMat.mainTexture.name = texture.name;
				// A queue of -1 is stored as is; Unity reads -1 as "use the shader's queue".
				retMat.renderQueue = renderQueue;
				sharedMaterialsDict[mat.shader.name].Add( new materialPoolObj(retMat, retMat.mainTexture.name) );
				return retMat; 
			} else {
				// hunt down the right shader and ... 
				Material retMat = new UnityEngine.Material( mat );
				retMat.mainTexture = texture;
				retMat.mainTexture.name = texture.name;
				retMat.renderQueue = renderQueue;
				
				sharedMaterialsDict.Add(mat.shader.name, new List<materialPoolObj>());
				sharedMaterialsDict[mat.shader.name].Add( new materialPoolObj( retMat, retMat.mainTexture.name ) );
				
				return retMat; } } 
		
		// get a Material which is 'LIKE' this Material
		protected static Material getMaterialLike(UnityEngine.Material mat) {
			// Keyed by the Shader instance, so a pooled material is reused only for that exact
			// shader object.
			if (materialPool.ContainsKey(mat.shader) && materialPool[mat.shader].Count > 0 ) {
				return materialPool[mat.shader].Pop(); }
			return new UnityEngine.Material(mat); } 
		
		// deposit a no longer needed material into inventory.
		public static void deposit(Material material) {
			if (material == null) { return; }
			// if the shader for that material is unknown, set up a stack for it
			if (material.shader != null && materialPool.ContainsKey(material.shader) == false) { materialPool[material.shader] = new Stack<Material>(); } }
		
		// CASTLE GAME TOOLKIT MATERIALS

		public static Material loadFont(string fontName, int renderQueue = -1) {	
            if (fontName == string.Empty) { return null; }
			
			Font font = (Font)caResourcePool.withdraw(fontName, typeof(UnityEngine.Font) );
			if (font == null) {
				font = caResourceProvider.getResource(fontName) as Font; }
			return wrapFont(font, renderQueue); }
		
		public static Material wrapFont(UnityEngine.Font font, int renderQueue) {
			Material mat = null;
			if (font != null) {
				debug = true;
				
				// This is the only write to _font; it holds the most recent font passed in.
				_font = font;
				// getSharedMaterial matches on texture name, so this rename makes the font name
				// the cache key. It changes the texture owned by the font asset itself.
				font.material.mainTexture.name = font.name;
				// -1 means "use the text material's own queue", so both branches give that queue
				// in that case.
				if (renderQueue != -1) {	mat = getSharedMaterial(font.material.mainTexture, fontMaterial, renderQueue); }
				else {                     mat = getSharedMaterial(font.material.mainTexture, fontMaterial, fontMaterial.renderQueue); }
                
				// remove debug flag b/c we are done with it
				debug = false; 
			} // end if
			
			return mat; 
		}
		public static void depositFont(Material material) {
			debug = true;
			deposit(material);
			debug = false;
		}

		/// <summary>
		/// These return the shared static instances; copy them before changing any property.
		/// </summary>
		public static Material loadBlank() {
			return blankMaterial;
		}
		public static Material loadBlankWithAlpha() {
			return blankAlphaMaterial;
		}
		public static Material loadMask() {
			return maskMaterial;
		}
		
		public static Shader loadFontShader() {
			return fontMaterial.shader;
		}
		
		public static dtFontInterface defaultFont() {
			// Built on the first request and kept for every later call.
			if (_defaultFont == null) { _defaultFont = dtFont.makeFont( dtManager.getDTManager( ), "DefaultFont", "CastleResources/Fonts/Arial", "white", 16, "normal", "upper", "left" ); }
			return _defaultFont; }
	}
	
	/**
	 * singleton.  An interface into the resource bank. 
	 * 
	 */
	public class caResourcePool {
		protected class caResourceReference<T> where T: UnityEngine.Object {
			public readonly bool Unloadable;
			public readonly string ResourcePath;
			public readonly T Resource;
			protected int refCount = 0;
			
			public caResourceReference() { Resource = null; }
			public caResourceReference(string resourcePath, T resource, bool unloadable) {
				ResourcePath = resourcePath;
				Resource = resource;
				// A constructed reference starts at 1, counting the caller it is created for; the
				// parameterless constructor leaves it at 0.
				refCount = 1;
				Unloadable = unloadable; }
			
			public int RefCount { get { return refCount; } }
			public void alloc() { ++refCount; }
			public void dealloc() { --refCount; }
		}
		
		// our secondary pool which allows us to dynamically unload resources at runtime.
		private static Dictionary<UnityEngine.Object, caResourceReference<UnityEngine.Object>> pool = new Dictionary<UnityEngine.Object, caResourceReference<UnityEngine.Object>>();
		private static Dictionary<string, caResourceReference<UnityEngine.Object>> index = new Dictionary<string, caResourceReference<UnityEngine.Object>>();
		
		/**
		 * load something from disk
		 */
		protected static T loadResource<T>(string resourceName) where T : UnityEngine.Object {
			return UnityEngine.Resources.Load<T>(resourceName); }
		protected static UnityEngine.Object loadResource(string resourceName, System.Type type = null) {
			if (type == null) { type = typeof(UnityEngine.Object); }
			// withdraw has already converted the path before calling this, so getResourcePathFrom
			// must return the same result for a path it has already converted.
			return UnityEngine.Resources.Load(Castle.Utilities.UnityPaths.getResourcePathFrom(resourceName), type); }

		public static void contribute(string resourcePath, UnityEngine.Object obj, bool parseUnityResourcePath = true, bool unloadable = true) {
			if (parseUnityResourcePath == true) { resourcePath = Castle.Utilities.UnityPaths.getResourcePathFrom(resourcePath); }
			
			caResourceReference<UnityEngine.Object> reference = null;
			// An object already in the pool only gains a reference; the index keeps its first path
			// and this path is not recorded.
			if (pool.ContainsKey(obj) == true) {
				reference = pool[obj];
				reference.alloc( ); }
			else {
				reference = new caResourceReference<UnityEngine.Object>(resourcePath, obj, unloadable);
				pool[reference.Resource] = reference;
				index[resourcePath] = reference; } }
		
		/**
		 * withdraw - loads and allocates a resource
		 * 
		 * @param resourcePath a UnityPath which defines a reference path to a Resource
		 * 		@see UnityPath for details
		 */
		public static UnityEngine.Object withdraw(string resourcePath, System.Type type = null) {
			resourcePath = Castle.Utilities.UnityPaths.getResourcePathFrom(resourcePath);
			caResourceReference<UnityEngine.Object> reference = null;
			if (index.ContainsKey(resourcePath) == true) {
				// if it's already loaded increment the reference counter
				reference = index[resourcePath];
				reference.alloc( ); } // this line right here increment the reference counter
			else {
				// otherwise load it
				reference = new caResourceReference<UnityEngine.Object>(resourcePath, loadResource(resourcePath, type), true); 
				// and set up the reference counters.
				if (reference.Resource != null) {
					// Only a successful load is recorded, so a missing resource is looked for on
					// disk again at every call.
					pool[reference.Resource] = reference;
					index[resourcePath] = reference; } }
			if (reference != null ) {
				return reference.Resource; } 
			else {
				return null; } }
		// loads a resource through a template function
		public static T withdraw<T>(string orig_resourcePath, bool sendEvent = true, bool parseUnityResourcePath = true ) where T: UnityEngine.Object {
			// convert to a reference string if requested 
			string resourcePath = orig_resourcePath;
			if (parseUnityResourcePath == true) { resourcePath = Castle.Utilities.UnityPaths.getResourcePathFrom(orig_resourcePath); }
			
			// create a container
			caResourceReference<UnityEngine.Object> reference = null;
			if (index.ContainsKey(resourcePath) == true) {
				// if the reference exists already we only grab it and increment 
				// it's reference counter.
				reference = index[resourcePath];
				// The count is raised before the type check below, so a caller that gets null
				// because of a type mismatch still holds a reference.
				reference.alloc( ); } // this line right here increment the reference counter
			else {
				// otherwise we will load the resource from disk, increment the reference
				// and store it for future reference
				reference = new caResourceReference<UnityEngine.Object>(resourcePath, loadResource<T>(resourcePath), true); 
				// and set up the reference counters.
				if (reference.Resource != null) {
					pool[reference.Resource] = reference;
					index[resourcePath] = reference; }
				else {
					// last chance - try and find the resource with a direct index - if that doesn't work, 
					// append .ext to it, and try again.
					reference = new caResourceReference<UnityEngine.Object>(orig_resourcePath, UnityEngine.Resources.Load<T>(orig_resourcePath) , true);
					if (reference == null && orig_resourcePath.EndsWith(".ext") == false) { 
						return withdraw<T>( orig_resourcePath + ".ext" ); }
					
					if (reference.Resource != null) {
						pool[reference.Resource] = reference;
						index[orig_resourcePath] = reference; } } }

			// a lot of sanity checking debug code.
			if (reference != null) {
				// if it's null send an error
				if (reference.Resource == null && sendEvent == true) {
					Debug.LogError("caResources.withdraw could not find file: " + orig_resourcePath +
					               " or modified path at: " + resourcePath ); }
				
				// A type mismatch is only logged; the as-cast below then yields null.
				if (reference.Resource != null && reference.Resource is T == false) {
					Debug.LogError("caResources.withdraw could cast Resource Type: " + reference.Resource.GetType( ) + " to Type " + typeof(T).ToString( ) ); }
				
				
				return reference.Resource as T; }
			else { 
				// send an error
				if (sendEvent == true) { 
					Debug.LogError("caResources.withdraw could not find file: " + orig_resourcePath +
					               " or modified path at: " + resourcePath ); }
				return null; } }
		// deposit back a resource of the templated banked type
		public static int deposit<T>(ref T resource) where T: UnityEngine.Object 
		{
			// sanity check
			if (resource == null) { return 0; }
			
			// create a container
			caResourceReference<UnityEngine.Object> reference = null;
			// find the refrence container and return it
			if (pool.TryGetValue(resource, out reference) == true) {
				// The count has no lower bound, and unloadUnused releases only entries at exactly
				// zero.
				reference.dealloc();
				// Clears the caller's variable through ref so the released resource is not used
				// again through it.
				resource = null;
				return reference.RefCount; } 
			else {
				return 0; }
		}
		
		// gets the reference count number based on the resource path
		public static int getRefCount(string resourcePath) {
			resourcePath = Castle.Utilities.UnityPaths.getResourcePathFrom(resourcePath);
			// locate the reference and then return the number if it exists
			caResourceReference<UnityEngine.Object> reference = null;
			if (index.TryGetValue(resourcePath, out reference) == true) {
				return reference.RefCount;
			} else {
				return 0; } }
		
		// same as above, but uses the resource to find the path value
		public static int getRefCount(UnityEngine.Object obj) {
			if (pool.ContainsKey(obj) == true) {
				return pool[obj].RefCount; } 
			return 0; }
		
		// artificially inflate the number of references on a
		// resource ref. count
		public static bool alloc(UnityEngine.Object obj) {
			if (pool.ContainsKey(obj) == true) {
				pool[obj].alloc( );
				return true; }
			return false; }
		
		/// <summary>
		/// A resource the pool does not track reports false, not unused.
		/// </summary>
		public static bool isUnused(UnityEngine.Object resource) {
			caResourceReference<UnityEngine.Object> reference = null;
			if (pool.TryGetValue(resource, out reference) == true) { 
				return reference.RefCount == 0; } 
			return false; }
		
		public static void unloadUnused() {
			// build up a vector of keys to kill from the dictionary
			List<string> killKeys = new List<string>();
			List<UnityEngine.Object> killObjs = new List<UnityEngine.Object>();
			// Values are copied and removals left to the later loops because changing a Dictionary
			// while enumerating it throws.
			List<caResourceReference<UnityEngine.Object>> refList = new List<caResourceReference<UnityEngine.Object>>(pool.Values);
			for (int i = 0; i < refList.Count; ++i) {	
				// Entries contributed with unloadable false stay loaded even when nothing
				// references them.
				if (refList[i].RefCount == 0 && refList[i].Unloadable) {
					killKeys.Add(refList[i].ResourcePath);
					killObjs.Add(refList[i].Resource);
					Resources.UnloadAsset(refList[i].Resource); } }
			
			// then go through the vector and kill the keys
			for (int i = 0; i < killKeys.Count; ++i) {
				index.Remove(killKeys[i]); }			
			// and go through the other vector and remove the objects from the pool.
			for (int i = 0; i < killObjs.Count; ++i) {
				pool.Remove(killObjs[i]); }
		}
		
		public static string ToString() {
			string str = string.Empty;
			foreach (var pkvp in pool.Values) {
				str += string.Format(" {0} ref.count= {1}\n", pkvp.ResourcePath, pkvp.RefCount); }
			return str;
		}
		
		public static string UnusedListToString(){
			string str = string.Empty;
			foreach (var pkvp in pool.Values) {
				if (pkvp.RefCount == 0) {
					str += string.Format(" {0} ref.count= {1}\n", pkvp.ResourcePath, pkvp.RefCount); } }
			return str; }
	}
}
