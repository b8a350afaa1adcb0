/*
 * A text control whose window does not grow to fit its text: each constructor sets
 * ExtendWindowToFitText to NONE after the base constructor runs. The static makeTextArea overloads
 * choose a platform-specific subclass by Defines.UseCastleImpl. They build it from either a plain
 * string or a dtTextInterface, and return null for any other implementation setting.
 */
using Castle;
using Castle.Units;
using Castle.Generics;
using System;

namespace Castle
{
	public class cuiTextArea : cuiTextControlDynamic
	{
		protected cuiTextArea(cuiWindow parent, string name) : base(parent, name)
		{
			ExtendWindowToFitText = Defines.WindowDimension.NONE;
		}
		protected cuiTextArea(cuiWindow parent, string val, string name) : base(parent, val, name)
		{
			ExtendWindowToFitText = Defines.WindowDimension.NONE;
		}
		protected cuiTextArea(cuiWindow parent, dtTextInterface text, string name) : base(parent, text, name)
		{
			ExtendWindowToFitText = Defines.WindowDimension.NONE;
		}
		public static cuiTextArea makeTextArea(cuiWindow parent)
		{
			// Passes empty strings for both the value and the name.
			return makeTextArea(parent, String.Empty, String.Empty);
		}
		public static cuiTextArea makeTextArea(cuiWindow parent, string val, string name = "")
		{
			cuiTextArea window = null;
			// CASTLE3D maps to cuiTextArea_Unity, and UNITY3D maps to cuiTextArea_MobileUnity3D.
			if(Defines.UseCastleImpl == Defines.CastleImplementation.CASTLE3D)
			{
			
				window = cuiTextArea_Unity.makeTextArea_Unity(parent, val, name);
			}
			else if(Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
			{
				
				window = cuiTextArea_MobileUnity3D.makeTextArea_MoblieUnity3D(parent, val, name);
			}
			return window;
		}
		
		public static cuiTextArea makeTextArea(cuiWindow parent, dtTextInterface text, string name = "")
		{
			cuiTextArea window = null;
			if(Defines.UseCastleImpl == Defines.CastleImplementation.CASTLE3D)
			{
				
				window = cuiTextArea_Unity.makeTextArea_Unity(parent, text, name);
			}
			else if(Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
			{
				
				window = cuiTextArea_MobileUnity3D.makeTextArea_MoblieUnity3D(parent, text, name);
			}
			return window;
		}
	}
}
