/*
 * Declares a contract for widgets that handle a release event sent from a cuiButton.
 */
using Castle;

namespace CyleTia.Widgets
{
    public interface ISubmitableWidget
    {
        void HandleonReleaseDelegate(cuiButton sender);
    }
}
