/*
 * Declares a controller that animates a target window's show and hide and can end.
 */
using Castle;

namespace Castle {
    public interface WindowShowAnimationController {
        void AnimateShow();
        void AnimateHide();

        cuiWindow Target { get; set; }
        void end();
    }
}
