namespace CyleTia.Sim
{
	/// <summary>
	/// Marks a component of a sim scene whose public members make up the state of the scene
	/// (the members that a saved sim state holds).
	/// </summary>
	public interface iSimState
	{
	}
}
