namespace CyleTia
{
	/// <summary>
	/// How many XML levels above a widget the container that holds its layout is written
	/// (Container/Units/Unit/Widgets/Widget: the container model is 4 levels up).
	/// </summary>
	public enum LayoutContainerParentEnum
	{
		GameModel = 4
	}
}
