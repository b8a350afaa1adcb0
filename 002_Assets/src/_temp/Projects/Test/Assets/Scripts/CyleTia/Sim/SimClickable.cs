using UnityEngine;
using Castle.Generics;

namespace CyleTia
{
	/// <summary>
	/// Makes a GameObject of a sim scene clickable: a click sends its message (a link such as
	/// "glossary://Sodium" or a page message) to whoever listens to OnSimActionEvent ("simclickable://" paths).
	/// </summary>
	public class SimClickable : MonoBehaviour
	{
		public static ObservableEvent<string> OnSimActionEvent = new ObservableEvent<string>();

		public string Message = string.Empty;

		void OnMouseUpAsButton()
		{
			OnSimActionEvent.fire(Message);
		}
	}
}
