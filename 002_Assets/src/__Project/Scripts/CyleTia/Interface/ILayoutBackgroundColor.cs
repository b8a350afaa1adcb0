namespace CyleTia
{
	/// <summary>
	/// A layout with a background colour (a colour resource string, e.g. "#FFF9EB").
	/// </summary>
	public interface ILayoutBackgroundColor
	{
		string BackgroundColor { get; set; }
	}
}
