namespace CyleTia
{
	/// <summary>
	/// Marks an object that <see cref="PathUtility"/> paths can point at (e.g. "page://uid").
	/// </summary>
	public interface PathUtilityFindable
	{
	}
}
