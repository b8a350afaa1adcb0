// A plain stand-in for Unity's Shader: a named asset; nothing is compiled or drawn.
namespace UnityEngine
{
	public sealed class Shader : Object
	{
	}
}
