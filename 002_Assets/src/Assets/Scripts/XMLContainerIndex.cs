namespace CyleTia
{
	/// <summary>
	/// How many XML levels above a contained object its container is written
	/// (a widget: Unit/Widgets/Widget, so its unit is 2 levels up).
	/// </summary>
	public enum XMLContainerIndex
	{
		UnitModel = 2
	}
}
