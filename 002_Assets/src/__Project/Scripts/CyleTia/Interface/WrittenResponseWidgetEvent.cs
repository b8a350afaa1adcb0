namespace CyleTia
{
	/// <summary>
	/// An event of a written response widget (text changed, submitted).
	/// </summary>
	public delegate void WrittenResponseWidgetEvent(iWrittenResponseWidget sender);
}
