/*
 * Extends IWidget with parameterless Show and Hide methods that popup widgets implement.
 */
namespace CyleTia.Widgets
{
	public interface iPopupWidget : IWidget
	{
		void Show ();
		void Hide();
	}
}
