/*
 * Extends the player widget contract with read-only play and replay buttons.
 */
using Castle;

namespace CyleTia.Widgets
{
    public interface iPlayReplayWidget_v1 : iPlayerWidget_v1
    {
        cuiButton PlayButton
        {
            get;
        }

        cuiButton ReplayButton
        {
            get;
        }
    }
}
