namespace Castle.Serialization
{
	/// <summary>
	/// Marks a class that Castle's XML serialization knows: every implementer is passed to the serializers as an extra type.
	/// </summary>
	public interface iSerializable
	{
	}
}
