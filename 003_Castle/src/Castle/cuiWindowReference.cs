namespace Castle {
	/// <summary>
	/// the window that a layout's "cuiWindowReference" type builds: a plain container in the place of a
	/// referenced layout (the reference itself is resolved into data by cuiWindowReferenceType).
	/// </summary>
	public class cuiWindowReference : cuiWindow_Unity3D {

		protected cuiWindowReference(cuiWindow parent, string name)
		: base(parent, name) {
		}

		public static cuiWindowReference makeWindowReference(cuiWindow parent, string name = "") {
			cuiWindowReference window = new cuiWindowReference(parent, name);
			return window;
		}
	}
}
