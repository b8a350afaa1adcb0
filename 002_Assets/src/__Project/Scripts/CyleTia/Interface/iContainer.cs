namespace CyleTia
{
	/// <summary>
	/// Something that holds contained objects: a container model (chapter, section) holds units (pages),
	/// a widget container (a unit) holds widgets. See <see cref="iContainedObject"/>.
	/// </summary>
	public interface iContainer
	{
	}
}
