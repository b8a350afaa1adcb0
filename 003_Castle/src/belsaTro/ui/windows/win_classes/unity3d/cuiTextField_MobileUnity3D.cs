/*
 * Mobile text field that does not draw its own cursor and does not take key events. A button-0
 * release inside the field opens the virtual keyboard with the current value, but only if the
 * field is editable and already focused. When the keyboard closes, its text becomes the field's
 * value and the close handler removes itself.
 */
using System;
using UnityEngine;
using Castle.Units;

namespace Castle
{
    /// <summary>
    /// represents a [window to screen abstraction]
    /// Provides a Window that can be used on the screen.
    /// </summary>
    public class cuiTextField_MobileUnity3D : cuiTextField_Unity3D
    {

        protected cuiTextField_MobileUnity3D(cuiWindow parent, string name)
            : base(parent, name)
        {
            // Unlike the mobile text area, no constructor sets VirtualKeyboardMultiLine, so the
            // inherited setting is passed to the keyboard unchanged.
            drawCursor = false;
        }

        protected cuiTextField_MobileUnity3D(cuiWindow parent, string val, string name)
            : base(parent, val, name)
        {
            drawCursor = false;
        }
        protected cuiTextField_MobileUnity3D(cuiWindow parent, dtTextInterface text, string name)
            : base(parent, text, name)
        {
            drawCursor = false;
        }

        public static cuiTextField_MobileUnity3D makeTextField_MobileUnity3D(cuiWindow parent, string name = "")
        {
            cuiTextField_MobileUnity3D win = new cuiTextField_MobileUnity3D(parent, name);
            return win;
        }

        public static cuiTextField_MobileUnity3D makeTextField_MobileUnity3D(cuiWindow parent, string val, string name)
        {
            cuiTextField_MobileUnity3D win = new cuiTextField_MobileUnity3D(parent, val, name);
            return win;
        }

        public static cuiTextField_MobileUnity3D makeTextField_MobileUnity3D(cuiWindow parent, dtTextInterface text, string name)
        {
            cuiTextField_MobileUnity3D win = new cuiTextField_MobileUnity3D(parent, text, name);
            return win;
        }



        public override int getRequiredHeight()
        {
            return anchor.getRequiredHeight();
        }
        public override int getRequiredWidth()
        {
            return anchor.getRequiredWidth();
        }

        protected override void receiveMouseInput(cuiMouseEvent mouseEvent)
        {
            // The base handling runs first, so a release that gives the field focus there can open
            // the keyboard on the same click.
            base.receiveMouseInput(mouseEvent);

            if(!readOnly)
            if (Focused && mouseEvent.isButton(0, cuiMouseEvent.MouseState.RELEASE) && containsScreenPos(mouseEvent.Pos))
            {
                Boolean paswordMode = false;

                // Password mode is passed on so the keyboard can treat the value as a password.
                if(mode == TextFieldMode.Password)
                {
                    paswordMode = true;
                }

                cuiVirtualKeyboard.show(true, this, VirtualKeyboardType, Value, this.contextWindow, VirtualKeyboardMultiLine, ShowInput,paswordMode);
                // Removing before adding keeps at most one subscription, however many times the
                // field is clicked.
                cuiVirtualKeyboard.onKeyboardCloseEvent -= OnKeyboardClose;
                cuiVirtualKeyboard.onKeyboardCloseEvent += OnKeyboardClose;
            }
        }
        /// <summary>
        /// Key events are ignored; text arrives only when the keyboard closes.
        /// </summary>
        protected override void receiveKeyInput(cuiKeyEvent keyEvent)
        {
        }

        void OnKeyboardClose(){
            // Overwrites the whole value with the keyboard's text, then unsubscribes so a later
            // keyboard does not write into this field.
            this.Value = cuiVirtualKeyboard.Text;
            cuiVirtualKeyboard.onKeyboardCloseEvent -= OnKeyboardClose;
        }

        protected override int returnStringIndex(Vector2i pt)
        {
            return anchor.returnStringIndex(pt);
        }
    }
}
