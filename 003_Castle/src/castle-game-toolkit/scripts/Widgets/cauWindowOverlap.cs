/*
 * Keeps a set of windows and, whenever one moves or resizes while active, checks every pair once
 * and raises onWindowOverlap for pairs that are both shown and overlapping.
 */
using System.Collections.Generic;

namespace Castle {
	public class cauWindowOverlap {
		public delegate void WindowOverlapEvent(cuiWindow a, cuiWindow b);
		public event WindowOverlapEvent onWindowOverlap;
		
		private bool on = true;
		public bool Active {
			get { return on; }
			set {
				if (on != value) {
					on = value;
					// Turning back on retests at once, catching changes made while off.
					if (on) { test( ); } }
			}
		}
		
		private List<cuiWindow> list = new List<cuiWindow>();
		
		public void addWindow( cuiWindow window ) {
			if(list.Contains(window) == false){
				list.Add( window );
				window.OnPosEvent += new Defines.BasicWindowDelegate( onChange );
				window.OnSizeEvent += new Defines.BasicWindowDelegate( onChange );
			}
			test(); }
		
		public void test( ) {
			if (onWindowOverlap != null) {
				for (int i = 0; i < list.Count; ++i) {
					cuiWindow root = list[i];
					// Starting j at i + 1 reports each pair once, earlier-added window first.
					for (int j = i + 1; j < list.Count; ++j) {
						cuiWindow other = list[j];
						if ((root.WindowShow && other.WindowShow) &&
						    root.isWindowOverlap(other)) {
							onWindowOverlap(root, other);
						}
					}
				}
			}
		}
		
		protected void onChange(cuiWindow sender) {
			if (on) { test(); }
		}
	}
}
