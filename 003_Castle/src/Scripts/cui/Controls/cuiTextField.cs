namespace Castle {
	using Castle.Generics;
	using Castle.Units;
	using UnityEngine;

	/// <summary>
	/// This control provides methods and structure required to create an input field
	/// for text.
	/// This control is dynamic in that the text that you set is editable by that same
	/// input field.
	/// To create an editable control that displays text, create a class that extends cuiTextControl
	/// and implements and overrides any methods that are required for the control to 
	/// initialize them self and to create extend the editability of the control.
	/// </summary>
	public class cuiTextField : cuiTextControlDynamic {
		public enum TextFieldMode {
			Normal, // normal text mode
			Password, // text is masked with asterisks
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Castle.cuiTextField"/> class.
		/// Should not be called, and instead call one of the derived classes, like
		/// cuiTextField(), or cuiLabel().
		/// </summary>
		protected cuiTextField(cuiWindow parent, string name): base(parent, name) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Castle.cuiTextField"/> class.
		/// Constructor that accepts a string initializer value. If this constructor is
		/// used, you will have to convert the string to a dtText, or if you already
		/// have one, call the other constructor.
		/// </summary>
		protected cuiTextField(cuiWindow parent, string val, string name): base(parent, val, name) {}

		/// <summary>
		/// Constructor that accepts a dtText initializer value.
		/// </summary>
		protected cuiTextField(cuiWindow parent, dtTextInterface text, string name): base(parent, text, name) {}

		//
		// STATIC
		//

		/// <summary>
		/// Makes the text field.
		/// </summary>
		/// <returns>The text field.</returns>
		public static cuiTextField makeTextField(cuiWindow parent) {
			return makeTextField(parent, string.Empty, string.Empty);
		}

		/// <summary>
		/// Makes the text field.
		/// </summary>
		/// <param name="val">Value.</param>
		/// <param name="name">Name.</param>
		public static cuiTextField makeTextField(cuiWindow parent, string val, string name = "") {
			cuiTextField ret = null;

			if (Defines.UseCastleImpl == default(Defines.CastleImplementation)) {
				ret = cuiTextField_Unity.makeTextField_Unity(parent, val, name);
			} else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D) {
				ret = cuiTextField_MobileUnity3D.makeTextField_MobileUnity3D(parent, val, name);
			}

			return ret;
		}

		/// <summary>
		/// Makes the text field.
		/// </summary>
		/// <param name="text">Text.</param>
		/// <param name="name">Name.</param>
		public static cuiTextField makeTextField(cuiWindow parent, dtTextInterface text, string name = "") {
			cuiTextField ret = null;
			
			if (Defines.UseCastleImpl == default(Defines.CastleImplementation)) {
				ret = cuiTextField_Unity.makeTextField_Unity(parent, text, name);
			} else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D) {
				ret = cuiTextField_MobileUnity3D.makeTextField_MobileUnity3D(parent, text, name);
			}


			return ret;
		}
	}
}
