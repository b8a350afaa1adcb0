namespace CyleTia
{
	/// <summary>
	/// A container whose layout holds the layouts of the objects it contains (a container model for its units and widgets).
	/// See <see cref="iLayoutContainedObject"/>.
	/// </summary>
	public interface iLayoutContainer
	{
	}
}
