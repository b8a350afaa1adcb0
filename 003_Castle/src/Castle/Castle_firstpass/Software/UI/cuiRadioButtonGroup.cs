/*
 * Declares a named radio button group with a position, a size and a read-only flag. It returns
 * buttons by int, holds the current selection, and raises an event carrying the group, the button
 * and an int. release frees the group.
 */
using Castle.Generics;
using Castle.Units;

namespace Castle {
    public interface cuiRadioButtonGroupInterface {

        string Name { get; }

        Vector2i Pos { get; set; }

        Vector2i Size { get; set; }

        bool ReadOnly { get; set; }

        ObservableEvent<cuiRadioButtonGroupInterface, cuiRadioButton, int> onButtonEvent {
            get;
            set;
        }

        void release();

        cuiRadioButton getButton(int button);

        cuiRadioButton CurrentSelection {
            get;
            set;
        }
    }
}
