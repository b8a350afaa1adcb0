/*
 * Declares a contract for controllers that are handed a Widget to start.
 */
namespace CyleTia.Widgets
{
    public interface iWidgetController
    {
        void start(Widget widget);
    }
}
