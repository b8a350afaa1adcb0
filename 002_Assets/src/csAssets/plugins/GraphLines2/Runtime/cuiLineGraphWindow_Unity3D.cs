/*
 * Unity3D line graph window that owns a pooled game object with a vertex-color material and a mesh
 * filter. On each createLine it normalizes the points into the 0..1 square, builds a fresh Line
 * mesh colored by a single-color LineColorer, and swaps that mesh into the filter. Alignment, Z
 * compression and prefab transform are fixed values whose setters ignore input, so the graph
 * always reports left and bottom alignment. Failures in construction, rebuilding and destruction
 * are logged and swallowed rather than thrown.
 */
using UnityEngine;


namespace Castle
{
    public class cuiLineGraphWindow_Unity3D : cuiLineGraphWindow, cuiAnchoredGameObjectWindow
    {
        private cuiGameObjectWindowAnchor_Unity3DOrtho anchor = null;
        private MeshFilter meshFilter = null;
        private Line line;
        private GameObject unityGameObject;
        protected cuiLineGraphWindow_Unity3D(cuiWindow parent, string name) : base(parent, name)
        {
            try
            {

                // The base constructor has already run by this point but deferred the first
                // createLine to the first update, so the mesh filter created here exists before
                // any line is built.
                unityGameObject = cauGameObjectPool.Withdraw(Name);
                Material m = caResourcePool.withdraw<Material>("Lines2/Resources/Materials/VertexColor_TwoSided", true, true);
                MeshRenderer renderer = unityGameObject.AddComponent<MeshRenderer>();
                renderer.material = m;

                // If anything above throws, the exception is only logged and meshFilter or anchor
                // may stay null; createLine checks meshFilter before using it.
                if (unityGameObject != null)
                    meshFilter = unityGameObject.AddComponent<MeshFilter>();

                anchor = new cuiGameObjectWindowAnchor_Unity3DOrtho(this);
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }

        /////////////////////////////////////////////////
        // Events
        public event Defines.GameObjectWindowDelegate OnObjectChange;
        public event Defines.AlignmentDelegate OnAlignmentChange;
        public event Defines.BasicWindowDelegate OnCompressZChange;

        ////////////////////////////////////////////////////
        // Static Constructor

        public static cuiLineGraphWindow_Unity3D makeLineGraph_Unity3D(cuiWindow parent, string name = "")
        {
            cuiLineGraphWindow_Unity3D window = null;

            // Returns null when the active implementation is not Unity3D.
            if (Defines.UseCastleImpl == Defines.CastleImplementation.Unity3D)
                window = new cuiLineGraphWindow_Unity3D(parent, name);


            return window;
        }

        protected override void destroyThis()
        {
            base.destroyThis();

            try
            {
                // Each reference is cleared after it is released, so a repeated destroy skips work
                // already done.
                if (anchor != null)
                {
                    anchor.destroyAnchor();
                    anchor = null;
                }
                if (unityGameObject != null)
                {
                    GameObject.Destroy(unityGameObject);
                    unityGameObject = null;
                    meshFilter = null;
                }
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }

        //////////////////////////////////////////////////
        // cuiGameObjectWindow Members
        public GameObject UnityGameObject
        {
            get
            {
                return unityGameObject;
            }
            // These setters accept and discard any value, so the window's object, alignment and
            // flags cannot be changed from outside.
            set
            {

            }
        }
        public Defines.AlignmentHorizontal AlignHorz
        {
            get
            {
                return Defines.AlignmentHorizontal.Left;
            }
            set
            {

            }
        }
        public Defines.AlignmentVertical AlignVert
        {
            get
            {
                return Defines.AlignmentVertical.Bottom;
            }
            set
            {

            }
        }
        public bool CompressZAxis
        {
            get
            {
                return false;
            }
            set
            {

            }
        }

        public bool EnablePrefabTransform
        {
            get
            {
                return false;
            }
            set
            {

            }
        }

        public cuiAnchoredWindow Parent
        {
            get
            {
                if (parent is cuiAnchoredWindow)
                    return (cuiAnchoredWindow)parent;
                else
                    return null;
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

        public override void createLine()
        {
            // A line needs at least two points; with fewer, only an error is logged and the mesh
            // filter keeps its previous mesh.
            if (Points.Count >= 2)
            {
                try
                {
                    Vector3[] v = new Vector3[Points.Count];
                    for (int i = 0; i < Points.Count; i++)
                    {
                        // Each point is mapped into 0..1 by its axis range. With RangeX (0,10), x
                        // = 5 becomes 0.5 and x = 15 becomes 1.5, so points outside the range are
                        // not clipped.
                        float x = (Points[i].x - RangeX.min) / (RangeX.max - RangeX.min);
                        float y = (Points[i].y - RangeY.min) / (RangeY.max - RangeY.min);
                        v[i] = new Vector3(x, y, 0);
                    }
                    Debug.Log(string.Format("Points.Count:{3} LineVerts: {0} Color: {1}, LineWidth: {2} ", LineVerts, Color.ToString(), LineWidth, Points.Count));
                    // A new Line and a new colorer are built on every call, and they replace the
                    // previous line reference.
                    line = Line.makeLine(v, LineWidth, LineColorer.makeLineColorer(Color));
                    if (meshFilter != null)
                        meshFilter.mesh = line.mesh;

                    // Listeners are told only after the new mesh is in place, and they receive the
                    // same game object as before.
                    if (OnObjectChange != null)
                        OnObjectChange(this, UnityGameObject);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
            else
                Debug.LogError("cuiLineGraph.createLine - cannot create line mesh from less than 2 points");

        }
    }
}
