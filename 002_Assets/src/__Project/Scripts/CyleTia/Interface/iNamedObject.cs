namespace CyleTia
{
	/// <summary>
	/// A model object that carries a name.
	/// </summary>
	public interface iNamedObject
	{
		string Name { get; set; }
	}
}
