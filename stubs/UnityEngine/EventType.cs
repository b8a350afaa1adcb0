// A plain stand-in for Unity's EventType: Unity's values, with the old lowercase names the code uses.
namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		KeyDown = 4,
		KeyUp = 5,
		Repaint = 7,
		Layout = 8,
		Used = 12,
		mouseDown = 0,
		mouseUp = 1,
		keyDown = 4
	}
}
