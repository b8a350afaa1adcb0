/*
 * Mobile text area that does not draw its own cursor and does not take key events; text is entered
 * through the virtual keyboard. A button-0 release inside the area of an editable field opens the
 * keyboard with the current value. When the keyboard closes, its text becomes the field's value
 * and the close handler unsubscribes itself.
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
    public class cuiTextArea_MobileUnity3D : cuiTextArea_Unity3D
    {

        protected cuiTextArea_MobileUnity3D(cuiWindow parent, string name)
            : base(parent, name)
        {
            drawCursor = false;
            // The keyboard is requested in multi-line mode, which receiveMouseInput passes to
            // cuiVirtualKeyboard.show.
            VirtualKeyboardMultiLine = true;
        }

        protected cuiTextArea_MobileUnity3D(cuiWindow parent, string val, string name)
            : base(parent, val, name)
        {
            drawCursor = false;
            VirtualKeyboardMultiLine = true;
        }
        protected cuiTextArea_MobileUnity3D(cuiWindow parent, dtTextInterface text, string name)
            : base(parent, text, name)
        {
            drawCursor = false;
            VirtualKeyboardMultiLine = true;
        }

        public static cuiTextArea_MobileUnity3D makeTextArea_MoblieUnity3D(cuiWindow parent, string name = "")
        {
            cuiTextArea_MobileUnity3D win = new cuiTextArea_MobileUnity3D(parent, name);
            return win;
        }

        public static cuiTextArea_MobileUnity3D makeTextArea_MoblieUnity3D(cuiWindow parent, string val, string name)
        {
            cuiTextArea_MobileUnity3D win = new cuiTextArea_MobileUnity3D(parent, val, name);
            return win;
        }

        public static cuiTextArea_MobileUnity3D makeTextArea_MoblieUnity3D(cuiWindow parent, dtTextInterface text, string name)
        {
            cuiTextArea_MobileUnity3D win = new cuiTextArea_MobileUnity3D(parent, text, name);
            return win;
        }



        public override int getRequiredHeight()
        {
            // Size requirements come from the text mesh anchor.
            return anchor.getRequiredHeight();
        }
        public override int getRequiredWidth()
        {
            return anchor.getRequiredWidth();
        }

        protected override void receiveMouseInput(cuiMouseEvent mouseEvent)
        {
            // The base handling runs first; the keyboard is then opened only for editable areas,
            // and unlike the mobile text field this does not require focus.
            base.receiveMouseInput(mouseEvent);

            if(!readOnly)
            if (mouseEvent.isButton(0, cuiMouseEvent.MouseState.RELEASE) && containsScreenPos(mouseEvent.Pos))
            {
                Debug.Log("mouse event open keyboard");

                Boolean passwordMode = false;
                // Password mode is passed on so the keyboard can treat the value as a password.
                if(mode == cuiTextField.TextFieldMode.Password)
                { passwordMode = true; }

                cuiVirtualKeyboard.show(true, this, VirtualKeyboardType, Value, this.contextWindow, VirtualKeyboardMultiLine, this.ShowInput, passwordMode);
                // Removing before adding keeps at most one subscription, however many times the
                // area is clicked.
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
            Debug.Log("closing keyboard");
            // Overwrites the whole value with the keyboard's text, then unsubscribes so a later
            // keyboard does not write into this area.
            this.Value = cuiVirtualKeyboard.Text;
            cuiVirtualKeyboard.onKeyboardCloseEvent -= OnKeyboardClose;
        }

        protected override int returnStringIndex(Vector2i pt)
        {
            return anchor.returnStringIndex(pt);
        }
    }
}
