namespace CyleTia
{
	/// <summary>
	/// A drag-and-drop widget (graded by its own submit button).
	/// </summary>
	public interface iDragNDropWidget : IWidget
	{
	}
}
