namespace CyleTia
{
	/// <summary>
	/// Asks the owner to save (serialize) the state of a page.
	/// </summary>
	public delegate void DtSerialize();
}
