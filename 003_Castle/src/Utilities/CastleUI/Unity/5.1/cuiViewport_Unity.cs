/*
 * Before drawing, scales the GUI matrix by screenSize over resolution on each axis, so GUI
 * coordinates given in resolution units fill the screen.
 */
using UnityEngine;

namespace Castle
{
	public class cuiViewport_Unity : cuiViewport
	{
		public cuiViewport_Unity()
		{
		}

		public override void preDraw()
		{
			Vector3 offset = new Vector3(0, 0, 0);
			Quaternion rot = Quaternion.identity;
			Vector3 scaling = new Vector3((float)screenSize.x / (float)resolution.x,
										 (float)screenSize.y / (float)resolution.y,
										 1);
			GUI.matrix = Matrix4x4.TRS(offset, rot, scaling);
		}
	}
}
