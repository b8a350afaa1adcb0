using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Castle {

	/// <summary>
    /// Singleton class to consolidate updating font UV's when the texture atlas is recreated.
	/// </summary>
    public class CharacterMeshFontManager {
		
		/// <summary>
		/// The fonts to API callbacks that get invoked.
		/// </summary>
		private Dictionary<Font, List<Font.FontTextureRebuildCallback>> publishList = new Dictionary<Font, List<Font.FontTextureRebuildCallback>>();
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Castle.CharacterMeshFontManager"/> class.
		/// Subscribes to Unity's font texture rebuilt delegate.
		/// </summary>
        protected CharacterMeshFontManager() {
            // The instance registers itself here so get() can return it straight after
            // construction. Each instance created also subscribes once to Font.textureRebuilt.
            inst = this;
			Font.textureRebuilt += distribute;
		}

		/// <summary>
		/// Gets an instance to this singleton class.
		/// </summary>
		/// <value>An instance to this singleton.</value>
        protected static CharacterMeshFontManager inst = null;
        /// <summary>
        /// Creates the single instance lazily on first use; the constructor stores it in inst.
        /// </summary>
        protected static CharacterMeshFontManager get() { if (inst == null) new CharacterMeshFontManager(); return inst; }

		
		/// <summary>
		/// Invoke all registered callbacks.
		/// </summary>
        public static void InvokeAll() {
            get().invokeAll();
        }

        public void invokeAll() {
            List<List<Font.FontTextureRebuildCallback>> temp = new List<List<Font.FontTextureRebuildCallback>>();

			// Runs every callback of every registered font, whichever font was rebuilt.
			temp = publishList.Values.ToList();
			for (int i = 0; i < temp.Count; i++) {
				for (int j = 0; j < temp[i].Count; j++) {
					temp[i][j]();
                }
            }
		}
		
		/// <summary>
		/// Subscribe to texture rebuilt event (add a callback method to be invoked).
		/// </summary>
		/// <param name="font">Font.</param>
		/// <param name="publishTo">Publish to.</param>
        public static void addDelegate(Font font, Font.FontTextureRebuildCallback publishTo) {
            // A null font is ignored, and a callback already listed for this font is not added
            // twice.
            if (font != null) {
                if (!get().publishList.ContainsKey(font)) {
                    get().publishList.Add(font, new List<Font.FontTextureRebuildCallback>());
                }

				if (!get().publishList[font].Contains(publishTo)) {
                    get().publishList[font].Add(publishTo);
				}
            }
        }
		
		/// <summary>
		/// Unsubscribe the specified callback.
		/// </summary>
		/// <param name="cb">Callback to be removed.</param>
        public static void subDelegate(Font.FontTextureRebuildCallback cb) {
            try {
                // Removes the callback from every font's list. A list left empty stays in the
                // dictionary.
                List<List<Font.FontTextureRebuildCallback>> temp = new List<List<Font.FontTextureRebuildCallback>>(CharacterMeshFontManager.get().publishList.Values);
                for (int i = 0; i < temp.Count; i++) {
                    temp[i].RemoveAll(font_cb => font_cb == cb);
				}
            } catch (Exception) {
			}
		}

		/// <summary>
		/// Unsubscribe the specified callback from the specified font.
		/// </summary>
		/// <param name="font">Font.</param>
		/// <param name="cb">Callback to be removed.</param>
        public static void subDelegate(Font font, Font.FontTextureRebuildCallback cb) {
            // Any exception, such as for a font that was never registered, is swallowed.
            try {
                get().publishList[font].Remove(cb);
            } catch (Exception) {
			}
		}
		
		/// <summary>
		/// Distribute an event to the registered callbacks.
		/// </summary>
		/// <param name="font">Font.</param>
		protected void distribute(Font font) {
			// Unity raises this for each rebuilt font, and only that font's callbacks run. Each
			// call is wrapped so one failure is logged without stopping the rest.
			if (publishList.ContainsKey(font)) {
				for (int i = 0; i < publishList[font].Count; i++) {
					try {
						publishList[font][i]();
					} catch (Exception e) {
						Debug.LogError("Cannot send updateFontText event: " + e.Message + " " + e.StackTrace);
                    }
				}
            }
        }
	}
}
