/*
 * Shows a 3D game object in a window and lets the user spin it like a turntable by dragging with
 * the left mouse button, with momentum after release and a double-click that restores the rotation
 * captured when the object was assigned. The object arrives through the base class,
 * HandleOnObjectChange records its euler angles, and receiveMouseInput tracks press, drag and
 * release before passing the event on to the base. The flag properties are saved and loaded as
 * named attribute pairs. A Unity3D subclass adds an orthographic anchor and forwards its interface
 * members to inherited ones.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Castle.Units;
using Castle.Generics;

namespace Castle
{
    public class cuiPosableGameObjectWindow : cuiAnimatedGameObjectWindow
    {
        /// <summary>
        /// Euler angles recorded when a non-null object is assigned; a double-click inside the
        /// window writes them back.
        /// </summary>
        private Vector3 origRotation;

        /// <summary>
        /// Last unused left press inside the window, kept so the next press can be tested as a
        /// double-click; cleared by any used event or any event outside the window.
        /// </summary>
        private cuiMouseEvent lastMouseEvent;
        /// <summary>
        /// Screen position of the last press or drag step; each drag step measures its movement
        /// from here.
        /// </summary>
        private Vector2i lastDrag;
        /// <summary>
        /// True from a left press inside the window until the left release, so dragging continues
        /// even when the pointer leaves the window.
        /// </summary>
        private bool startDrag;

        /// <summary>
        /// Spin carried on after release, in degrees per received mouse event; x turns about the
        /// parent's up axis and y about its right axis.
        /// </summary>
        private Vector2f velocity = Vector2f.zero;

        private bool turnable;
        private bool scalable;

        /// <summary>
        /// Horizontal turning is rotation about the parent's up axis driven by x movement; setting
        /// this skips it for both dragging and momentum.
        /// </summary>
        private bool ignoreHorizontalTurn;
        /// <summary>
        /// Vertical turning is rotation about the parent's right axis driven by y movement; setting
        /// this skips it.
        /// </summary>
        private bool ignoreVerticalTurn;

        // event called when window turntable turned
        public ObservableEvent<cuiWindow> TurntableRotationChange = new ObservableEvent<cuiWindow>();

        /// <summary>
        /// Turnable starts false here; the static factories switch it on.
        /// </summary>
        protected cuiPosableGameObjectWindow(cuiWindow parent, GameObject gameObject, string name = "")
            : base(parent, gameObject, name)
        {


        }

        public bool Turnable
        {
            get { return turnable; }
            set { turnable = value; }
        }

        public bool Scalable
        {
            get { return scalable; }
            set { scalable = value; }
        }

        public bool IgnoreHorizontalTurn
        {
            get { return ignoreHorizontalTurn; }
            set { ignoreHorizontalTurn = value; }
        }

        public bool IgnoreVerticalTurn
        {
            get { return ignoreVerticalTurn; }
            set { ignoreVerticalTurn = value; }
        }

        #region base overrides
        /// <summary>
        /// Builds the window through the animated perspective factory and then enables turning.
        /// </summary>
        public static cuiPosableGameObjectWindow makePosableGameObjectWindow(cuiWindow parent, string prefabResource, string name = "")
        {
            cuiPosableGameObjectWindow newObject = null;

            newObject = cuiAnimatedPerspectiveGameObjectWindow.makeAnimatedGameObjectWindow(parent, prefabResource, name);
            newObject.turnable = true;

            return newObject;
        }

        public static cuiPosableGameObjectWindow makePosableGameObjectWindow(cuiWindow parent, GameObject gameObject, string name = "")
        {
            cuiPosableGameObjectWindow newObject = null;

            newObject = cuiAnimatedPerspectiveGameObjectWindow.makeAnimatedGameObjectWindow(parent, gameObject, name);
            newObject.turnable = true;

            return newObject;
        }

        /// <summary>
        /// The rotation is captured before the base handles the change; a null object leaves the
        /// previous origRotation in place.
        /// </summary>
        protected override void HandleOnObjectChange(cuiWindow sender, GameObject gameObject)
        {
            if (gameObject != null)
            {
                origRotation = gameObject.transform.eulerAngles;
            }
            base.HandleOnObjectChange(sender, gameObject);
        }
        #endregion
   
        #region get/set window attributes
        /// <summary>
        /// Appends the four flags after the base attributes, using the same keys that
        /// setWindowDataAttributes matches.
        /// </summary>
        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> pairs = base.getWindowDataAttributes();

            pairs.Add(cuiFactory.makeTurnableAttr(Turnable));
            pairs.Add(cuiFactory.makeScalableAttr(Scalable));
            pairs.Add(cuiFactory.makeAttr("IgnoreHorizontalTurn", IgnoreHorizontalTurn));
            pairs.Add(cuiFactory.makeAttr("IgnoreVerticalTurn", IgnoreVerticalTurn));

            return pairs;
        }

        /// <summary>
        /// Base attributes are applied first; then every pair is scanned, unknown keys are ignored
        /// and a repeated key ends with its last value.
        /// </summary>
        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            base.setWindowDataAttributes(attributes);

            cuiAttributePair pair = null;
            for (int i = 0; i < attributes.Count; i++)
            {
                pair = attributes[i];

                switch (pair.Key)
                {
                    case "Turnable": Turnable = cuiFactory.parseBool(pair.Value); break;
                    case "Scalable": Scalable = cuiFactory.parseBool(pair.Value); break;
                    case "IgnoreHorizontalTurn": IgnoreHorizontalTurn = cuiFactory.parseBool(pair.value); break;
                    case "IgnoreVerticalTurn": IgnoreVerticalTurn = cuiFactory.parseBool(pair.value); break;
                }
            }
        }
        #endregion

        #region input interception

        protected override void receiveMouseInput(cuiMouseEvent mouseEvent)
        {
            // Without a game object there is nothing to rotate, so the event goes straight to the
            // base.
            if (UnityGameObject == null)
            {
                base.receiveMouseInput(mouseEvent);
                return;


            }

            if (Turnable)
            {
                // Only an unused event inside the window can start or continue double-click
                // detection.
                if ((!mouseEvent.Used) && (containsScreenPos(mouseEvent.Pos)))
                {
                    // A double-click resets the rotation and returns at once, so this event is
                    // neither marked used nor passed to the base, and no momentum is applied on
                    // it.
                    if ((lastMouseEvent != null) && (mouseEvent.isDoubleClick(MouseButton.Left, lastMouseEvent)))
                    {
                        UnityGameObject.transform.eulerAngles = origRotation;
                        return;
                    }

                    if (mouseEvent.isButton(MouseButton.Left, cuiMouseEvent.MouseState.PRESS))
                    {
                        lastMouseEvent = mouseEvent;
                    }
                }
                else
                {
                    // Clearing here means both clicks of a double-click must land inside the
                    // window with no used event between them.
                    lastMouseEvent = null;
                }


                if (!mouseEvent.Used)
                {

                    if ((containsScreenPos(mouseEvent.Pos)) || (startDrag))
                    {
                        if ((startDrag) && (mouseEvent.isButton(MouseButton.Left, cuiMouseEvent.MouseState.DOWN)))
                        {
                            // Movement is measured as previous position minus current, scaled so a
                            // drag across the full window size is one full turn. Example: Size.x
                            // 200 and diff.x 50 turns 50/200*360 = 90 degrees about the parent's
                            // up axis. Rotation needs the object's transform to have a parent.
                            Vector2i diff = lastDrag - mouseEvent.Pos;
                            
                            if (!IgnoreVerticalTurn)
                                UnityGameObject.transform.RotateAround(UnityGameObject.transform.position, UnityGameObject.transform.parent.right, (((float)diff.y) / ((float)Size.y) * 360));
                            if (!IgnoreHorizontalTurn)
                                UnityGameObject.transform.RotateAround(UnityGameObject.transform.position, UnityGameObject.transform.parent.up, (((float)diff.x) / ((float)Size.x) * 360));

                            // Advancing the reference point makes each step rotate only by
                            // movement since the previous event.
                            lastDrag = mouseEvent.Pos;
                        }

                        // A press restarts dragging, stops any momentum and fires
                        // TurntableRotationChange once per press rather than per rotation step.
                        if (mouseEvent.isButton(MouseButton.Left, cuiMouseEvent.MouseState.PRESS))
                        {
                            lastDrag = mouseEvent.Pos;
                            velocity = Vector2f.zero;
                            startDrag = true;

                            if (TurntableRotationChange != null)
                            {
                                TurntableRotationChange.fire(this);
                            }
                        }

                        if ((startDrag) && (mouseEvent.isButton(MouseButton.Left, cuiMouseEvent.MouseState.RELEASE)))
                        {
                            // Velocity is the pixel gap between the last drag position and the
                            // release position, used directly as degrees. Example: a gap of (10,0)
                            // turns 10 degrees about up on the next event, then 9, then 8.1.
                            velocity = (Vector2f)(lastDrag - mouseEvent.Pos);
                            startDrag = false;
                        }

                        // Every unused event inside the window, or any event while dragging, is
                        // marked used, whether or not it changed the rotation.
                        mouseEvent.use();
                    }
                }

                // Momentum advances once per received mouse event, not per frame, and shrinks to
                // 90 percent each time.
                if (velocity != Vector2f.zero)
                {
                    if (!IgnoreVerticalTurn)
                        UnityGameObject.transform.RotateAround(UnityGameObject.transform.position, UnityGameObject.transform.parent.right, velocity.y);
                    if (!IgnoreHorizontalTurn)
                        UnityGameObject.transform.RotateAround(UnityGameObject.transform.position, UnityGameObject.transform.parent.up, velocity.x);

                    velocity *= .9f;
                }
            }


            // Apart from the double-click reset, every event reaches the base after the turntable
            // handling.
            base.receiveMouseInput(mouseEvent);
        }

        /// <summary>
        /// Touch input gets no turntable handling and goes straight to the base.
        /// </summary>
        protected override void receiveTouchInput(cuiTouchEvent touchEvent)
        {

            base.receiveTouchInput(touchEvent);
        }
        #endregion
    }
    // ******************************************************************************

    public class cuiPosableGameObjectWindow_Unity3D : cuiPosableGameObjectWindow, cuiAnchoredGameObjectWindow, cuiAnchoredWindow
    {
        /// <summary>
        /// Created in the constructor with this window, so it exists for the window's whole life.
        /// </summary>
        protected cuiGameObjectWindowAnchor_Unity3DOrtho anchor;


        protected cuiPosableGameObjectWindow_Unity3D(cuiWindow parent, GameObject gameObject, string name = "")
            : base(parent, gameObject, name)
        {
            anchor = new cuiGameObjectWindowAnchor_Unity3DOrtho(this); 
        }


        /// <summary>
        /// Creates the window with no game object and only stores the prefab path on it.
        /// </summary>
        public static cuiPosableGameObjectWindow_Unity3D makePosableGameObjectWindow_Unity3D(cuiWindow parent, string prefabResource, string name = "")
        {
            GameObject gameObject = null;
            cuiPosableGameObjectWindow_Unity3D newPosableGameObjectWindow = makePosableGameObjectWindow_Unity3D(parent, gameObject, name);
            newPosableGameObjectWindow.PrefabPath = prefabResource;

            return newPosableGameObjectWindow;
        }

        public static cuiPosableGameObjectWindow_Unity3D makePosableGameObjectWindow_Unity3D(cuiWindow parent, GameObject gameObject, string name = "")
        {
            cuiPosableGameObjectWindow_Unity3D newPosableGameObjectWindow;

            newPosableGameObjectWindow = new cuiPosableGameObjectWindow_Unity3D(parent, gameObject, name);

            return newPosableGameObjectWindow;
        }

        #region AUTOGENERATED CODE -----------------------------------------------------------
        public cuiWindowAnchor Anchor
        { get { return anchor; } }

        public cuiWindow getWindow()
        { return this; }

        /// <summary>
        /// Reports the base posable type, not this subclass.
        /// </summary>
        public override Type getUnityType()
        { return typeof(cuiPosableGameObjectWindow); }

		/// <summary>
		/// Returns the parent only when it implements cuiAnchoredWindow, otherwise null.
		/// </summary>
		public cuiAnchoredWindow Parent
		{
			get
			{
				if ((this.parent is cuiAnchoredWindow))
				{
					return (cuiAnchoredWindow)this.parent;
				}
				else
				{
					return null;
				}
			}
		}

		#region explicit cuiAnchoredGameObjectWindow implementation
		/// <summary>
		/// These explicit members forward to the inherited members, so code using the anchor
		/// interfaces reads and changes the same state as the window itself.
		/// </summary>
		GameObject cuiAnchoredGameObjectWindow.UnityGameObject
		{
			get { return base.UnityGameObject; }
			set { base.UnityGameObject = value; }
		}

		Defines.AlignmentHorizontal cuiAnchoredGameObjectWindow.AlignHorz
		{
			get { return base.AlignHorz; }
			set { base.AlignHorz = value; }
		}

		Defines.AlignmentVertical cuiAnchoredGameObjectWindow.AlignVert
		{
			get { return base.AlignVert; }
			set { base.AlignVert = value; }
		}

		bool cuiAnchoredGameObjectWindow.CompressZAxis
		{
			get { return base.CompressZAxis; }
			set { base.CompressZAxis = value; }
		}

		bool cuiAnchoredGameObjectWindow.EnablePrefabTransform
		{
			get { return base.EnablePrefabTransform; }
			set { base.EnablePrefabTransform = value; }
		}

		event Defines.GameObjectWindowDelegate cuiAnchoredGameObjectWindow.OnObjectChange
		{
			add { base.OnObjectChange += value; }
			remove { base.OnObjectChange -= value; }
		}

		event Defines.AlignmentDelegate cuiAnchoredGameObjectWindow.OnAlignmentChange
		{
			add { base.OnAlignmentChange += value; }
			remove { base.OnAlignmentChange -= value; }
		}

		event Defines.BasicWindowDelegate cuiAnchoredGameObjectWindow.OnCompressZChange
		{
			add { base.OnCompressZChange += value; }
			remove { base.OnCompressZChange -= value; }
		}
		#endregion

		#region explicit cuiAnchoredWindow implementation
		Vector2i cuiAnchoredWindow.getScreenPos()
		{
			return this.getScreenPos();
		}

		/// <summary>
		/// Exposes the inherited observable so the interface can read or replace it.
		/// </summary>
		ObservableEvent<cuiWindow, bool> cuiAnchoredWindow.onWindowShowEvent
		{
			get { return onWindowShowEvent; }
			set { onWindowShowEvent = value; }
		}

		string cuiAnchoredWindow.Name
		{ get { return Name; } }

		bool cuiAnchoredWindow.Show
		{ get { return Show; } }

		bool cuiAnchoredWindow.WindowShow
		{ get { return WindowShow; } }

		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnParentEvent
		{
			add { base.OnParentEvent += value; }
			remove { base.OnParentEvent -= value; }
		}

		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnSizeEvent
		{
			add { base.OnSizeEvent += value; }
			remove { base.OnSizeEvent -= value; }
		}

		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnPosEvent
		{
			add { base.OnPosEvent += value; }
			remove { base.OnPosEvent -= value; }
		}

		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnScreenPosEvent
		{
			add { base.OnScreenPosEvent += value; }
			remove { base.OnScreenPosEvent -= value; }
		}

		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnRotEvent
		{
			add { base.OnRotEvent += value; }
			remove { base.OnRotEvent -= value; }
		}

		event Defines.OnWindowShow cuiAnchoredWindow.OnShowEvent
		{
			add { base.OnShowEvent += value; }
			remove { base.OnShowEvent -= value; }
		}

		event Defines.BasicWindowDelegate cuiAnchoredWindow.OnWindowOrderChange
		{
			add { base.OnWindowOrderChange += value; }
			remove { base.OnWindowOrderChange -= value; }
		}

		event Defines.OnWindowUpdate cuiAnchoredWindow.OnUpdateEvent
		{
			add { base.OnUpdateEvent += value; }
			remove { base.OnUpdateEvent -= value; }
		}

		event Defines.BasicObjectDelegate cuiAnchoredWindow.OnNameEvent
		{
			add { base.OnNameEvent += value; }
			remove { base.OnNameEvent -= value; }
		}

		event Defines.OnWindowFocus cuiAnchoredWindow.onWindowFocus
		{
			add { base.onWindowFocus += value; }
			remove { base.onWindowFocus -= value; }
		}

		event Defines.BasicObjectDelegate cuiAnchoredWindow.OnWindowManagerChange
		{
			add { base.OnWindowManagerChange += value; }
			remove { base.OnWindowManagerChange -= value; }
		}
		#endregion
		#endregion
	}
}
