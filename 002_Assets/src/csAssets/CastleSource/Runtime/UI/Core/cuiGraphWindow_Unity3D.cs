/*
 * Unity-side graph window that ties the platform-neutral graph window to an orthographic
 * game-object anchor. After the base class fills or sets its line, the resulting game object is
 * published through UnityGameObject. That setter raises OnObjectChange only when the object
 * actually differs. The alignment and Z-compression setters also raise their events only on a real
 * change. Destruction tears down the base window first and the anchor after it.
 */
using UnityEngine;

namespace Castle
{
    public class cuiGraphWindow_Unity3D : cuiGraphWindow, cuiAnchoredGameObjectWindow
    {
        protected cuiGameObjectWindowAnchor_Unity3DOrtho anchor;

        /////////////////////////////////////////////////
        // Alignment Properties
        private Defines.AlignmentHorizontal alignHorz = Defines.AlignmentHorizontal.Center;
        private Defines.AlignmentVertical alignVert = Defines.AlignmentVertical.Center;
        private bool enablePrefabTransform = false;
        private bool compressZAxis = false;
        private GameObject unityGameObject;

        /////////////////////////////////////////////////
        // Events
        public event Defines.GameObjectWindowDelegate OnObjectChange;
        public event Defines.AlignmentDelegate OnAlignmentChange;
        public event Defines.BasicWindowDelegate OnCompressZChange;

        //////////////////////////////////////////////////
        // Overridden Methods

        protected cuiGraphWindow_Unity3D(cuiWindow parent, string name) : base(parent, name)
        {
            // The anchor receives this window at construction, so it exists for the window's whole
            // life and is released in destroyThis.
            anchor = new cuiGameObjectWindowAnchor_Unity3DOrtho(this);
        }

        ////////////////////////////////////////////////////
        // Static Constructor

        public static cuiGraphWindow_Unity3D makeGraphWindow_Unity3D(cuiWindow parent, string name)
        {
            return new cuiGraphWindow_Unity3D(parent, name);
        }

        //////////////////////////////////////////////////
        // cuiGameObjectWindow Members
        public cuiAnchoredWindow Parent
        {
            get
            {
                // Returns the parent only when it can be anchored to; any other parent, or no
                // parent, yields null.
                if (parent is cuiAnchoredWindow)
                    return (cuiAnchoredWindow)parent;
                else
                    return null;
            }
        }

        public override void FillLine()
        {
            base.FillLine();

            // Republishing goLine after every fill lets OnObjectChange listeners follow a replaced
            // line object; if the same object is kept, no event fires.
            UnityGameObject = goLine;
        }

        public override void SetLine()
        {
            base.SetLine();
            UnityGameObject = goLine;
        }

        public GameObject UnityGameObject
        {
            get
            {
                return unityGameObject;
            }
            set
            {
                if (this.unityGameObject != value)
                {
                    unityGameObject = value;
                    if (OnObjectChange != null)
                        OnObjectChange(this, unityGameObject);
                }
            }
        }
        public Defines.AlignmentHorizontal AlignHorz
        {
            get
            {
                return alignHorz;
            }
            set
            {
                if (alignHorz != value)
                {
                    alignHorz = value;
                    // Listeners always receive both axes, so a change to either one also carries
                    // the other's current value.
                    if (OnAlignmentChange != null)
                        OnAlignmentChange(alignHorz, alignVert);
                }
            }
        }
        public Defines.AlignmentVertical AlignVert
        {
            get
            {
                return alignVert;
            }
            set
            {
                if (alignVert != value)
                {
                    alignVert = value;
                    if (OnAlignmentChange != null)
                        OnAlignmentChange(alignHorz, alignVert);
                }
            }
        }
        public bool CompressZAxis
        {
            get
            {
                return compressZAxis;
            }
            set
            {
                if (compressZAxis != value)
                {
                    compressZAxis = value;
                    // Only this setter signals its change; EnablePrefabTransform below stores its
                    // value without raising any event.
                    if (OnCompressZChange != null)
                        OnCompressZChange(this);
                }
            }
        }

        public bool EnablePrefabTransform
        {
            get
            {
                return enablePrefabTransform;
            }
            set
            {
                enablePrefabTransform = value;
            }
        }

        public cuiWindowAnchor Anchor
        {
            get
            {
                return anchor;
            }
        }

        public cuiWindow getWindow()
        {
            return this;
        }

        public override System.Type getUnityType()
        {
            // Reports the base graph type rather than this Unity subclass.
            return typeof(cuiGraphWindow);
        }

        protected override void destroyThis()
        {
            base.destroyThis();
            anchor.destroyAnchor();
        }
    }
}
