/*
 * Declares a layout with a read-only view and a writable view: three paths, a top window, two text
 * source managers, a loaded flag, and load, unload and destroy operations.
 */
using System;

using Castle;

namespace Castle.Layouts {

    public interface LayoutModelReadonly : IDisposable, iGloballyUniqueID {
        string 				LayoutPath { get; }
        string 				MainTextPath { get; }
        string 				EtcTextPath { get; }
        cuiWindow 			TopWindow { get; }
        dtSourceManager 	MainTextManager { get; }
        dtSourceManager 	EtcTextManager { get; }
        bool 				IsLoaded { get; }
        void 				loadTextSource();
        void 				unloadTextSource();
        void 				destroyTopWindow();
    }

    public interface LayoutModel : IDisposable, iGloballyUniqueID, LayoutModelReadonly {
        /// <summary>
        /// The new modifier hides the read-only getters with get/set versions of the same three
        /// paths.
        /// </summary>
        new string 			LayoutPath { get; set; }
        new string 			MainTextPath { get; set; }
        new string 			EtcTextPath { get; set; }
    }
}
