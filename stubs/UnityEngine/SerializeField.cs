// A plain stand-in for Unity's SerializeField attribute (marks a private field for the Inspector; nothing reads it here).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
