namespace CyleTia
{
	/// <summary>
	/// Marks an object that sits in a list member of a widget or page and that <see cref="PathUtility"/> paths
	/// reach by the member name and its index ("...#event://Member#index").
	/// </summary>
	public interface MemberItem_PathUtilityFindable
	{
	}
}
