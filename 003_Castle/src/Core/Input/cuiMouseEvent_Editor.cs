using System.Collections.Generic;
using System.Xml.Serialization;
using Castle.Serialization;
using Castle.Units;
using UnityEngine;

namespace Castle 
{
	/*
	 * Description: DOES NOT TAKE INTO ACCOUNT WEB-BASED MOUSE ISSUESz
	 * 
	 * cuiMouseEvent with the Editor extend of raw mouse positioning (does take into account 
	 * outside of the scope window errors). Disables certain activities of the extended parent for
	 * ripper-style toolsets.
	 */
	public class cuiMouseEvent_Editor : cuiMouseEvent
	{
		public cuiMouseEvent_Editor() : base()
		{
		}
		/*
		 * Helper ctor
		 */
		public cuiMouseEvent_Editor(cuiMouseEvent copy) : base(copy)
		{
			//the cuiMouseEvent ctor has assigned both posValue and rawPosValue the same thing. Since "copy" is not a cuiMouseEvent_Editor type, it does not
			//have an understanding of what a "rawPosValue" is to start, so we just define our rawPosValue to be posValue, which by default will have been closed to 
			//the GUI Group sized canvas.
			rawPosValue = new Vector2i(posValue);
		}
		public cuiMouseEvent_Editor(List<MouseState> buttons, Vector2i pos) : base (buttons, pos)
		{
			rawPosValue = pos;
		}
		
		public cuiMouseEvent_Editor(List<MouseState> buttons, Vector2i pos, Vector2i rawPos) : base (buttons, pos)
		{
			rawPosValue = rawPos;
		}
		
		protected Vector2i rawPosValue = new Vector2i(0, 0);
		[XmlIgnore]
		public Vector2i RawPos {
			get {return rawPosValue;}
			set {rawPosValue = value;}
		}
	}
}
