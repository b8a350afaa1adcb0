namespace CyleTia
{
	/// <summary>
	/// One choice of a list selection: the name shown on its button, an id and a description.
	/// </summary>
	public class ListSelectionItem
	{
		public string Name = string.Empty;
		public string UID = string.Empty;
		public string Description = string.Empty;

		public ListSelectionItem(string name, string uid, string description)
		{
			Name = name;
			UID = uid;
			Description = description;
		}
	}
}
