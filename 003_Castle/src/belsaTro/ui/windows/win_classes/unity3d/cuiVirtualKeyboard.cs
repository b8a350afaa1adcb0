using System;
using UnityEngine;

namespace Castle
{
    /// <summary>
    /// The keyboard that text fields and text areas of the UNITY3D implementation take their text from.
    /// On the desktop it is the keyboard itself: while open it collects the key input that the window manager
    /// of the sender receives (typed characters, backspace) into Text and into the sender's value at once, and closes on Return.
    /// Closing fires onKeyboardCloseEvent; the listeners read Text.
    /// </summary>
    public static class cuiVirtualKeyboard
    {
        // the keyboard layouts of Unity's TouchScreenKeyboardType
        public enum KeyboardType
        {
            Default,
            ASCIICapable,
            NumbersAndPunctuation,
            URL,
            NumberPad,
            PhonePad,
            NamePhonePad,
            EmailAddress
        }

        public static event Action onKeyboardCloseEvent;

        private static string text = string.Empty;
        private static cuiWindowManager keyboardInput = null;
        private static cuiTextControl field = null;

        public static string Text
        {
            get { return text; }
        }

        public static void show(bool open, cuiWindow sender, KeyboardType type, string value, cuiWindow contextWindow, bool multiLine, bool showInput, bool password)
        {
            if (keyboardInput != null)
            {
                close();
            }

            if (open && sender != null)
            {
                text = value;
                field = sender as cuiTextControl;
                keyboardInput = sender.WindowManager;
                if (keyboardInput == null)
                {
                    keyboardInput = cuiWindowManager_Unity.get();
                }
                if (keyboardInput != null)
                {
                    keyboardInput.OnKeyEvent += receiveKeyInput;
                }
            }
        }

        private static void receiveKeyInput(cuiKeyEvent keyEvent)
        {
            string before = text = field != null ? field.Value : text;
            if (keyEvent.isKey(Defines.Keycode.ENTER, cuiKeyEvent.KeyState.PRESS))
            {
                close();
            }
            else if (keyEvent.isKey(Defines.Keycode.BACKSPACE, cuiKeyEvent.KeyState.PRESS))
            {
                if (text.Length > 0)
                {
                    text = text.Remove(text.Length - 1, 1);
                }
            }
            else if (keyEvent.ToString() != null)
            {
                string typed = keyEvent.ToString();
                for (int i = 0; i < typed.Length; i++)
                {
                    if (typed[i] >= 32) // control characters ('\b', '\n', '\r') come as key states
                    {
                        text += typed[i];
                    }
                }
            }
            if (field != null && text != before)
            {
                field.Value = text;
            }
        }

        private static void close()
        {
            keyboardInput.OnKeyEvent -= receiveKeyInput;
            keyboardInput = null;
            field = null;
            if (onKeyboardCloseEvent != null)
            {
                onKeyboardCloseEvent();
            }
        }
    }
}
