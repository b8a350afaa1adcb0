/*
 * Pop-up window whose box grows from a small point offset to the right of its target placement and
 * shrinks back again. Two cuiStylerAnimation objects, created by the makePopUp factories, drive
 * it: one moves and resizes the window itself, and the other animates a label found inside its
 * first sub-window. The SetShowEvent and SetHideEvent overloads use reflection to find a named
 * event on another object and attach a one-shot handler to it. That handler runs AnimateShow or
 * AnimateHide, then detaches itself through the matching RemoveShowEvent or RemoveHideEvent
 * overload. A popup must come from makePopUp before any animate method runs, because the
 * constructor leaves both animators null.
 */
namespace Castle
{
    using Castle.Generics;
    using Castle.Units;
    using Castle.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using UnityEngine;

    // Pop-up window that animates in and out in response to events of other objects.
    public class cuiPopUp : cuiWindow_Unity3D
    {
        private eAnimationDir animationDir;
        /// <summary>
        /// animBox animates this window and animText animates the label inside SubWindows[0]. Only
        /// the makePopUp factories assign them, so a popup built through the protected constructor
        /// alone has null animators, and every animate method would throw.
        /// </summary>
        private cuiStylerAnimation animBox, animText;


        // The factory method makePopUp should be used to instantiate a new cuiPopUp.
        protected cuiPopUp(cuiWindow parent, String name)
            : base(parent, name)
        {
        }

        // Optional routine for XML Reader / Writer Support
        // Top-level or standalone widgets must override the register factory method (makes cuiPopup available for serialization/deserialization).
        public static void registerFactoryMethod()
        {
            // The delegate cast picks whichever makePopUp overload matches
            // cuiFactory.MakeWindowType, so the factory can build a popup from its type name.
            cuiFactory.addMakeTypeFunction("cuiPopUp", (cuiFactory.MakeWindowType)makePopUp);
        }

        /// <param name="name">The identifier to assign to this window.</param>
        /// <param name="attributes">OPTIONAL - Attributes / cuiWindow controller specfications to apply to the new window.</param>
        public static cuiPopUp makePopUp(string name = "", List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            // This overload applies the given attributes first, then creates both animators at
            // speed 5. Unlike the resource overload it never sets Show, so the popup keeps
            // whatever visibility the base window and the attributes give it.
            cuiPopUp newPopup = new cuiPopUp(parent, name);

            newPopup.setWindowDataAttributes(attributes);
            newPopup.animBox = new cuiStylerAnimation();
            newPopup.animBox.Speed = 5;
            newPopup.animText = new cuiStylerAnimation();
            newPopup.animText.Speed = 5;

            return newPopup;
        }

        /// <param name="name">The identifier to assign to this window.</param>
        /// <param name="resourcePath">Resource path of the layout to load into the new window.</param>
        public static cuiPopUp makePopUp(string name = "", string resourcePath = "", List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            cuiPopUp newPopup = new cuiPopUp(parent, name);

            cuiLayoutReader_XML layout = new cuiLayoutReader_XML();
            // Loads the XML layout at resourcePath and attaches its top window as a child of the
            // new popup. AnimateShow with text later searches SubWindows[0] for a
            // cuiLabel_Unity3D, so the layout is expected to provide one.
            layout.loadFromResource(resourcePath, null);
            layout.getTopWindow().Parent = newPopup;

            newPopup.animBox = new cuiStylerAnimation();
            newPopup.animBox.Speed = 5;
            newPopup.animText = new cuiStylerAnimation();
            newPopup.animText.Speed = 5;
            // A popup built from a resource starts hidden and stays hidden until something shows
            // it.
            newPopup.Show = false;

            return newPopup;
        }

        /// <summary>
        /// Generic animations
        /// </summary>
        // Show popup window
        public void AnimateShow()
        {
            // Keys are cleared before the new pair is added because the same animBox serves every
            // show and hide call.
            animBox.clearAllKeys();
            animBox.Target = this;
            animBox.Speed = 5;

            // The first key is a 0.01 x 0.01 box offset 0.188 to the right of the current relative
            // position, and the second key is the current position and size. Example: with
            // RelativePos (0.40, 0.20) and RelativeSize (0.30, 0.10), the box starts at (0.588,
            // 0.20) and ends at (0.40, 0.20) with size (0.30, 0.10).
            animBox.addRelativeKey(0, true, new Vector2f(RelativePos.x + .188f, RelativePos.y), new Vector2f(.01f, .01f), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
            animBox.addRelativeKey(1, true, new Vector2f(RelativePos.x, RelativePos.y), new Vector2f(RelativeSize.x, RelativeSize.y), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
            animBox.apply();
            // No text animation here.
        }

        // Show popup window with resized box and animated text
        public void AnimateShow(Vector2f newPos, Vector2f newSize, dtTextInterface text)
        {
            // The new position and size are stored before the keys are built. The keys read
            // RelativePos and RelativeSize, so storing them first makes the end key land on newPos
            // and newSize rather than on the old placement.
            RelativePos = newPos;
            RelativeSize = newSize;

            // Animate box.
            animBox.clearAllKeys();
            animBox.Target = this;
            animBox.Speed = 5;
            animBox.addRelativeKey(0, true, new Vector2f(RelativePos.x + .188f, RelativePos.y), new Vector2f(.01f, .01f), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
            animBox.addRelativeKey(1, true, new Vector2f(RelativePos.x, RelativePos.y), new Vector2f(RelativeSize.x, RelativeSize.y), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
            animBox.apply();

            // Animate text.
            animText.clearAllKeys();
            // This needs at least one sub-window, and SubWindows[0] must contain a
            // cuiLabel_Unity3D; with an empty SubWindows list the index throws.
            animText.Target = SubWindows[0].getWindowByType(typeof(cuiLabel_Unity3D));
            animText.Speed = 5;
            // Both text keys use the same inset rectangle, offset (0.03, 0.07) and size (0.95, 1).
            // Only the boolean argument changes, false on the first key and true on the second, so
            // the label is never moved or resized.
            animText.addRelativeKey(0, false, new Vector2f(.03f, .07f), new Vector2f(.95f, 1), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
            animText.addRelativeKey(1, true, new Vector2f(.03f, .07f), new Vector2f(.95f, 1), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
            animText.apply();

            ((cuiLabel_Unity3D)SubWindows[0].getWindowByType(typeof(cuiLabel_Unity3D))).Text = text;
        }

        // Hide popup window
        public void AnimateHide()
        {
            // Animate box.
            animBox.clearAllKeys();
            animBox.Target = this;
            animBox.Speed = 5;
            // This reverses AnimateShow. It starts from the current position and size with the
            // current Show value, and it ends as the 0.01 x 0.01 box 0.188 to the right, with
            // false on the last key.
            animBox.addRelativeKey(0, Show, new Vector2f(RelativePos.x, RelativePos.y), new Vector2f(RelativeSize.x, RelativeSize.y), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
            animBox.addRelativeKey(1, false, new Vector2f(RelativePos.x + .188f, RelativePos.y), new Vector2f(.01f, .01f), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
            animBox.apply();

            // Hide text.
            animText.Target = SubWindows[0].getWindowByType(typeof(cuiLabel_Unity3D));
            // The label is hidden at once rather than animated while the box shrinks. animText
            // keeps its previous keys but is not applied again here.
            animText.Target.Show = false;
        }

        // Calculate new popup position based on screen size.
        private Vector2f CalcPos(cuiWindow target, Vector2f newSize)
        {
            Vector2i screenSize = WindowManager.Viewport.ScreenSize;    // Size of screen.
            // position is the centre of the target in screen pixels.
            Vector2i position = target.ScreenPos + target.Size / 2;    // Position of target window.
            float distY = 0f, L = 0f, R = 0f, T = 0f;

            distY = target.ScreenPos.y;

            // L, R and T stay 0, so this branch is taken only when target.ScreenPos.y is greater
            // than zero. Otherwise the popup gets (0, 0).
            if (distY > L && distY > R && distY > T)
            {
                // Centres the popup horizontally on the target and offsets it in y by half the
                // target's height, the popup's own height and a fifth of that height as a gap. It
                // then divides by the screen size to get relative coordinates. Example: on a 1000
                // x 800 screen, a target at (400, 300) sized (200, 100) has its centre at (500,
                // 350). With a popup of size (300, 100), posX = (500 - 150) / 1000 = 0.35 and posY
                // = (350 - 50 - 100 - 20) / 800 = 0.225.
                float posX = (position.x - Size.x / 2f) / screenSize.x;
                float posY = (position.y - target.Size.y / 2f - Size.y - Size.y / 5f) / screenSize.y;
                return new Vector2f(posX, posY);
            }
            return new Vector2f(0, 0);
        }
        /// <summary>
        /// 
        /// Calculated Animations
        /// 
        /// </summary>
        /// 
        // Set show pop-up event.
        public void SetShowEvent(cuiWindow target, dtTextInterface text, Vector2f newSize, SimpleMainThreadTimer objWithEvent, string nameOfEvent, Defines.OnWindowUpdate OnWindowUpdate)
        {
            // nameOfEvent must name a public event on the runtime type of objWithEvent. Otherwise
            // GetEvent returns null and AddEventHandler below throws.
            EventInfo thisEvent = objWithEvent.GetType().GetEvent(nameOfEvent);

            // The delegate parameter is overwritten with a closure that captures that same
            // variable. This lets the handler pass itself to RemoveShowEvent after its first run,
            // making the subscription one-shot; the delegate the caller passed in is never
            // invoked.
            OnWindowUpdate = delegate()
            {
                // The position comes from CalcPos at the moment the event fires, so it reflects
                // where the target is then, not where it was when the handler was set.
                AnimateShow(CalcPos(target, newSize), newSize, text);
                RemoveShowEvent(objWithEvent, nameOfEvent, OnWindowUpdate);
            };

            // AddEventHandler requires the delegate type to match the event's handler type, so
            // each event kind gets its own overload with its own delegate type.
            thisEvent.AddEventHandler(objWithEvent, OnWindowUpdate);
        }

        // Set Show / Hide Event Listener.
        public void SetShowEvent(Vector2f relativePos, dtTextInterface text, Vector2f newSize, SimpleMainThreadTimer objWithEvent, string nameOfEvent, Defines.OnWindowUpdate OnWindowUpdate)
        {
            // Same one-shot pattern, but with a fixed relative position instead of one computed
            // from a target window.
            EventInfo thisEvent = objWithEvent.GetType().GetEvent(nameOfEvent);

            OnWindowUpdate = delegate()
            {
                AnimateShow(relativePos, newSize, text);
                RemoveShowEvent(objWithEvent, nameOfEvent, OnWindowUpdate);
            };

            thisEvent.AddEventHandler(objWithEvent, OnWindowUpdate);
        }

        // Remove show pop-up event.
        public void RemoveShowEvent(SimpleMainThreadTimer objWithEvent, string nameOfEvent, Defines.OnWindowUpdate OnWindowUpdate)
        {
            EventInfo thisEvent = objWithEvent.GetType().GetEvent(nameOfEvent);
            // RemoveEventHandler only has an effect when given the very delegate instance that was
            // added. The handlers supply that instance by passing their captured variable.
            thisEvent.RemoveEventHandler(objWithEvent, OnWindowUpdate);
        }


        // Type casted function overloads for onWindowShow animator.
        public void SetShowEvent(Vector2f relativePos, dtTextInterface text, Vector2f newSize, cuiWindow objWithEvent, string nameOfEvent, Defines.OnWindowShow OnTargetShow)
        {
            EventInfo thisEvent = objWithEvent.GetType().GetEvent(nameOfEvent);

            // The sender and bool arguments are ignored, so the first firing of the event shows
            // the popup regardless of their values.
            OnTargetShow = delegate(cuiWindow sender, bool val)
            {
                AnimateShow(relativePos, newSize, text);
                RemoveShowEvent(objWithEvent, nameOfEvent, OnTargetShow);
            };

            thisEvent.AddEventHandler(objWithEvent, OnTargetShow);
        }

        // Remove show handler of onWindowShow event.
        public void RemoveShowEvent(cuiWindow objWithEvent, string nameOfEvent, Defines.OnWindowShow OnTargetShow)
        {
            EventInfo thisEvent = objWithEvent.GetType().GetEvent(nameOfEvent);
            thisEvent.RemoveEventHandler(objWithEvent, OnTargetShow);
        }

        // Type casted function overloads for onButtonEvent animator.
        public void SetShowEvent(Vector2f relativePos, dtTextInterface text, Vector2f newSize, cuiButton objWithEvent, string nameOfEvent, Defines.OnButtonEvent OnButton)
        {
            EventInfo thisEvent = objWithEvent.GetType().GetEvent(nameOfEvent);

            // Whichever button sends the event, the first firing shows the popup and detaches the
            // handler.
            OnButton = delegate(cuiButton sender)
            {
                AnimateShow(relativePos, newSize, text);
                RemoveShowEvent(objWithEvent, nameOfEvent, OnButton);
            };

            thisEvent.AddEventHandler(objWithEvent, OnButton);
        }

        public void RemoveShowEvent(cuiButton objWithEvent, string nameOfEvent, Defines.OnButtonEvent OnButton)
        {
            EventInfo thisEvent = objWithEvent.GetType().GetEvent(nameOfEvent);
            thisEvent.RemoveEventHandler(objWithEvent, OnButton);
        }

        // Type casted function overloads for onRadioButtonEvent animator.
        public void SetShowEvent(Vector2f relativePos, dtTextInterface text, Vector2f newSize, cuiRadioButtonTable objWithEvent, string nameOfEvent, Defines.OnRadioButtonEvent OnButton)
        {
            EventInfo thisEvent = objWithEvent.GetType().GetEvent(nameOfEvent);

            // Group, button and index are ignored, so the first radio event of any kind from this
            // table shows the popup.
            OnButton = delegate(cuiRadioButtonGroupInterface group, cuiRadioButton button, int buttonIndex)
            {
                AnimateShow(relativePos, newSize, text);
                RemoveShowEvent(objWithEvent, nameOfEvent, OnButton);
            };

            thisEvent.AddEventHandler(objWithEvent, OnButton);
        }

        // Remove show handler of cuiRadioButtonTable events.
        // (Unique as radio button events return a group ID).
        public void RemoveShowEvent(cuiRadioButtonTable objWithEvent, string nameOfEvent, Defines.OnRadioButtonEvent OnButton)
        {
            EventInfo thisEvent = objWithEvent.GetType().GetEvent(nameOfEvent);
            thisEvent.RemoveEventHandler(objWithEvent, OnButton);
        }

        // Type casted function overloads for OnWindowUpdate animator.
        // Dependent containers will not have a strict type to call (eg, intUpDownInterface).
        public void SetShowEvent(Vector2f relativePos, dtTextInterface text, Vector2f newSize, object objWithEvent, string nameOfEvent, Defines.OnWindowUpdate OnUpdate)
        {
            // objWithEvent is typed object because the event owner may share no common type with
            // the others. The event is found on the object's runtime type and the same one-shot
            // pattern applies.
            UnityEngine.Debug.Log(objWithEvent);
            EventInfo thisEvent = objWithEvent.GetType().GetEvent(nameOfEvent);

            OnUpdate = delegate()
            {
                AnimateShow(relativePos, newSize, text);
                RemoveShowEvent(objWithEvent, nameOfEvent, OnUpdate);
            };
            thisEvent.AddEventHandler(objWithEvent, OnUpdate);
        }

        // Remove show handler of OnWindowUpdate.
        public void RemoveShowEvent(object objWithEvent, String nameOfEvent, Defines.OnWindowUpdate OnUpdate)
        {
            EventInfo thisEvent = objWithEvent.GetType().GetEvent(nameOfEvent);
            thisEvent.RemoveEventHandler(objWithEvent, OnUpdate);
        }


        // Type casted function overloads for onWindowShow hide animator.
        public void SetHideEvent(cuiWindow objWithEvent, string nameOfEvent, Defines.OnWindowShow OnTargetShow)
        {
            EventInfo thisEvent = objWithEvent.GetType().GetEvent(nameOfEvent);
            UnityEngine.Debug.Log(thisEvent);
            // This is the hide side of the one-shot pattern: the first firing runs AnimateHide and
            // then detaches the handler.
            OnTargetShow = delegate(cuiWindow sender, bool val)
            {
                AnimateHide();
                RemoveHideEvent(objWithEvent, nameOfEvent, OnTargetShow);
            };
            thisEvent.AddEventHandler(objWithEvent, OnTargetShow);
        }

        // Remove hide handler of onWindowShow event.
        public void RemoveHideEvent(cuiWindow objWithEvent, string nameOfEvent, Defines.OnWindowShow OnTargetShow)
        {
            EventInfo thisEvent = objWithEvent.GetType().GetEvent(nameOfEvent);
            thisEvent.RemoveEventHandler(objWithEvent, OnTargetShow);
        }

        // Type casted function overloads for onButtonEvent animator.
        public void SetHideEvent(cuiButton objWithEvent, string nameOfEvent, Defines.OnButtonEvent OnButton)
        {

            EventInfo thisEvent = objWithEvent.GetType().GetEvent(nameOfEvent);
            UnityEngine.Debug.Log(thisEvent);
            // Any button event triggers the hide once; the sender is ignored.
            OnButton = delegate(cuiButton sender)
            {
                AnimateHide();
                RemoveHideEvent(objWithEvent, nameOfEvent, OnButton);
            };
            thisEvent.AddEventHandler(objWithEvent, OnButton);
        }

        public void RemoveHideEvent(cuiButton objWithEvent, string nameOfEvent, Defines.OnButtonEvent OnButton)
        {
            EventInfo thisEvent = objWithEvent.GetType().GetEvent(nameOfEvent);
            thisEvent.RemoveEventHandler(objWithEvent, OnButton);
        }

        // Type casted function overloads for onRadioButtonEvent animator.
        public void SetHideEvent(cuiRadioButtonTable objWithEvent, string nameOfEvent, Defines.OnRadioButtonEvent OnButton)
        {

            EventInfo thisEvent = objWithEvent.GetType().GetEvent(nameOfEvent);
            UnityEngine.Debug.Log(thisEvent);
            OnButton = delegate(cuiRadioButtonGroupInterface group, cuiRadioButton button, int buttonIndex)
            {
                AnimateHide();
                RemoveHideEvent(objWithEvent, nameOfEvent, OnButton);
            }; thisEvent.AddEventHandler(objWithEvent, OnButton);
        }


        // Remove hide handler of cuiRadioButtonTable events.
        // (Unique as radio button events return a group ID).
        public void RemoveHideEvent(cuiRadioButtonTable objWithEvent, string nameOfEvent, Defines.OnRadioButtonEvent OnButton)
        {
            EventInfo thisEvent = objWithEvent.GetType().GetEvent(nameOfEvent);
            thisEvent.RemoveEventHandler(objWithEvent, OnButton);
        }

        // Type casted function overloads for rudimentary BasicWindowDelegates.
        public void SetHideEvent(cuiWindow objWithEvent, string nameOfEvent, Defines.BasicWindowDelegate BasicWindowDelegate)
        {

            EventInfo thisEvent = objWithEvent.GetType().GetEvent(nameOfEvent);
            UnityEngine.Debug.Log(thisEvent);
            // The sender is ignored, so the first firing hides the popup and removes this handler.
            BasicWindowDelegate = delegate(cuiWindow sender)
            {
                AnimateHide();
                RemoveHideEvent(objWithEvent, nameOfEvent, BasicWindowDelegate);
            }; thisEvent.AddEventHandler(objWithEvent, BasicWindowDelegate);
        }


        // Remove hide handler of BasicWindowDelegate.
        public void RemoveHideEvent(cuiWindow objWithEvent, string nameOfEvent, Defines.BasicWindowDelegate BasicWindowDelegate)
        {
            EventInfo thisEvent = objWithEvent.GetType().GetEvent(nameOfEvent);
            thisEvent.RemoveEventHandler(objWithEvent, BasicWindowDelegate);
        }
        /// <summary>
        /// Similar functionality as above.
        /// </summary>
        public void SetHideEvents(cuiRadioButtonTable[] objsWithEvents, string nameOfEvent, Defines.OnRadioButtonEvent OnButton)
        {

            EventInfo[] thisEvent = new EventInfo[objsWithEvents.Length];

            // One shared delegate is attached to every table. The first event from any of them
            // hides the popup and detaches the delegate from all the tables at once; an empty
            // array attaches nothing.
            OnButton = delegate(cuiRadioButtonGroupInterface group, cuiRadioButton button, int buttonIndex)
            {
                AnimateHide();
                RemoveHideEvents(objsWithEvents, nameOfEvent, OnButton);
            };

            for (int i = 0; i < thisEvent.Length; i++)
            {
                // Each table's event is looked up separately, so every table must expose
                // nameOfEvent on its runtime type.
                thisEvent[i] = objsWithEvents[i].GetType().GetEvent(nameOfEvent);
                UnityEngine.Debug.Log(thisEvent[i]);
                thisEvent[i].AddEventHandler(objsWithEvents[i], OnButton);
            }
        }

        public void RemoveHideEvents(cuiRadioButtonTable[] objsWithEvents, string nameOfEvent, Defines.OnRadioButtonEvent OnButton)
        {
            EventInfo[] thisEvent = new EventInfo[objsWithEvents.Length];

            for (int i = 0; i < thisEvent.Length; i++)
            {
                thisEvent[i] = objsWithEvents[i].GetType().GetEvent(nameOfEvent);
                thisEvent[i].RemoveEventHandler(objsWithEvents[i], OnButton);
            }
        }

        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            // Returns a fresh empty list without consulting the base class, so a written-out popup
            // carries no window attributes of its own.
            return new List<cuiAttributePair>();
        }


        private enum eAnimationDir
        {
            up,
            down,
            left,
            right,
            center
        };
    }
}
