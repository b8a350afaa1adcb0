namespace CyleTia
{
	/// <summary>
	/// An event of a written response widget that carries the answer text (answer checks).
	/// </summary>
	public delegate void WrittenResponseWidgetQuestionEvent(iWrittenResponseWidget sender, string answer);
}
