using System.Collections.Generic;

namespace CyleTia
{
	/// <summary>
	/// What a list selection view shows (title, instruction, items, buttons) and the item the user picked.
	/// </summary>
	public class ListSelectionModel
	{
		private List<ListSelectionItem> itemList = new List<ListSelectionItem>();
		private ListSelectionItem currentItem;

		public string Title = string.Empty;
		public string Instruction = string.Empty;
		public string SubmitButtonText = "Submit";
		public bool ShowBackButton;

		public List<ListSelectionItem> ItemList { get { return itemList; } set { itemList = value; } }

		/// <summary>
		/// The item the user picked, null until one is picked.
		/// </summary>
		public ListSelectionItem CurrentItem { get { return currentItem; } set { currentItem = value; } }
	}
}
