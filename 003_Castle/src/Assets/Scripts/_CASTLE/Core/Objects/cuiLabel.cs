/*
 * Creates text labels by picking, from the Defines.UseCastleImpl setting, a Unity 2D or Unity 3D
 * label subclass and handing construction to its factory. The constructors are protected, so those
 * subclass factories are the only way to build one. Every makeLabel overload returns null when the
 * setting is neither UNITY2D nor UNITY3D.
 */
using Castle.Units;
using UnityEngine;

namespace Castle
{
	public class cuiLabel : cuiTextControl
	{
		/**** START STATICS ****/
		public static cuiLabel makeLabel(cuiWindow parent)
		{
			cuiLabel o = null;
			
			if( Defines.UseCastleImpl == Defines.CastleImplementation.UNITY2D ) {
				// The text-less overload passes string.Empty as the initial text and gives no
				// name.
				o = cuiLabel_Unity.makeLabel_Unity(parent, string.Empty);
			}
			else if( Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D ) {
				o = cuiLabel_Unity3D.makeLabel_Unity3D(parent, string.Empty);
			}
			
			return o;
		}
		
		public static cuiLabel makeLabel(cuiWindow parent, string val, string name = "")
		{
			cuiLabel o = null;
			
			if( Defines.UseCastleImpl == Defines.CastleImplementation.UNITY2D ) {
				o = cuiLabel_Unity.makeLabel_Unity(parent, val, name);
			}
			else if( Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D ) {
				o = cuiLabel_Unity3D.makeLabel_Unity3D(parent, val, name);
			}
			return o;
		}
		
		/// <summary>
		/// Same dispatch as the string overload, but the label's text comes from a dtTextInterface.
		/// </summary>
		public static cuiLabel makeLabel(cuiWindow parent, dtTextInterface val, string name = "")
		{
			cuiLabel o = null;
			
			if( Defines.UseCastleImpl == Defines.CastleImplementation.UNITY2D ) {
				o = cuiLabel_Unity.makeLabel_Unity(parent, val, name);
			}
			else if( Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D ) {
				o = cuiLabel_Unity3D.makeLabel_Unity3D(parent, val, name);
			}
			
			return o;
		}
		/**** END STATICS ****/
		
		/*
		 * No public constructors. Created by makeLabel. 
		 */
		protected cuiLabel(cuiWindow parent, string name) : base(parent, name)
		{
		}
		
		protected cuiLabel(cuiWindow parent, string val, string name) : base(parent, val, name)
		{
		}
		
		protected cuiLabel(cuiWindow parent, dtTextInterface text, string name) : base(parent, text, name)
		{
		}
	}
}
