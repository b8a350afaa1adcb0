namespace Castle
{
	/// <summary>
	/// mouse button numbers as cuiMouseEvent counts them (Unity's Input.GetMouseButton numbers).
	/// </summary>
	public static class MouseButton
	{
		public const int Left = 0;
	}
}
