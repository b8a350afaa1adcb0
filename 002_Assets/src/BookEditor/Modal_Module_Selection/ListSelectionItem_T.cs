namespace CyleTia
{
	/// <summary>
	/// A list selection choice that carries the object it stands for.
	/// </summary>
	public class ListSelectionItem<T> : ListSelectionItem
	{
		public T Data;

		public ListSelectionItem(string name, string uid, string description, T data) : base(name, uid, description)
		{
			Data = data;
		}
	}
}
