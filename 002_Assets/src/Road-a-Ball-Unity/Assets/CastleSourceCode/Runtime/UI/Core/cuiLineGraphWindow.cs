/*
 * Abstract UI window that plots an observed list of 2D points as a line. It holds the ranges,
 * color, width and vertex count that a platform subclass reads when it builds the line mesh.
 * Adding, removing or changing a point, or giving any of the range, color, width or vertex-count
 * setters a new value, calls the abstract createLine, so the mesh is rebuilt eagerly. The first
 * build waits for the window's first update event. Attribute lists let the factory save and
 * restore every setting by name.
 */
using UnityEngine;
using System.Collections.Generic;
using Castle.Generics;

namespace Castle
{
    public abstract class cuiLineGraphWindow : cuiWindow
    {
        #region Public Members
        /// <summary>
        /// Fired only when the Points setter swaps in a different list; edits inside the current
        /// list trigger a rebuild instead.
        /// </summary>
        public ObservableEvent<cuiLineGraphWindow, EventArgs> OnPointsChange = new ObservableEvent<cuiLineGraphWindow, EventArgs>();
        public class EventArgs : System.EventArgs
        {
            public EventArgs()
            {
            }

        }
        protected cuiLineGraphWindow(cuiWindow parent, string name)
            : base(parent, name)
        {
            // The two default points run from (0,0) to (1,1) and form a diagonal line. They are
            // added before the handlers are attached, so construction does not call createLine.
            points.Add(new Castle.Units.Vector2f(0, 0));
            points.Add(new Castle.Units.Vector2f(1, 1));
            points.Added += onUpdatePoints;
            points.Removed += onUpdatePoints;
            points.Changed += onUpdatePoint;
            // Deferring the first build to an update keeps createLine from running while a
            // subclass constructor is still setting up its mesh objects.
            OnUpdateEvent += init;
        }

        public static void registerFactoryMethod()
        {
            // Maps the type name used in window data to the factory method below, so windows of
            // this type can be created from attribute lists.
            cuiFactory.addMakeTypeFunction("cuiLineGraphWindow", makeLineGraph_Factory);
        }

        protected static cuiWindow makeLineGraph_Factory(string name, List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            cuiLineGraphWindow graph = makeLineGraph(parent, name);
            graph.setWindowDataAttributes(attributes);

            return graph;
        }

        public static cuiLineGraphWindow makeLineGraph(cuiWindow parent, string name = "")
        {
            cuiLineGraphWindow window = null;

            // Only the Unity3D implementation is handled; any other setting returns null.
            if (Defines.UseCastleImpl == Defines.CastleImplementation.Unity3D)
                window = cuiLineGraphWindow_Unity3D.makeLineGraph_Unity3D(parent, name);

            return window;
        }

        private void init()
        {
            // Unsubscribes itself first, so the build runs on the first update only.
            OnUpdateEvent -= init;
            createLine();
        }

        public ObservedList<Castle.Units.Vector2f> Points
        {
            get
            {
                return points;
            }
            set
            {
                // Handlers move from the old list to the new one, so edits to a detached list no
                // longer rebuild this graph. The new list is not drawn until something calls
                // createLine.
                if (points != value)
                {
                    if (points != null)
                    {
                        points.Added -= onUpdatePoints;
                        points.Removed -= onUpdatePoints;
                        points.Changed -= onUpdatePoint;
                    }

                    points = value;

                    if (points != null)
                    {

                        points.Added += onUpdatePoints;
                        points.Removed += onUpdatePoints;
                        points.Changed += onUpdatePoint;
                    }
                    OnPointsChange.fire(this, new EventArgs());
                }

            }
        }

        public Castle.Units.Vector2f RangeX
        {
            get
            {
                return rangeX;
            }
            set
            {
                // Each of these setters rebuilds only when the value actually changes, so
                // assigning the same value again costs nothing.
                if (rangeX != value)
                {
                    rangeX = value;
                    createLine();
                }
            }

        }

        public Castle.Units.Vector2f RangeY
        {
            get
            {
                return rangeY;
            }
            set
            {
                if (rangeY != value)
                {
                    rangeY = value;
                    createLine();
                }
            }

        }

        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                if (color != value)
                {
                    color = value;
                    createLine();
                }
            }
        }

        public float LineWidth
        {
            get
            {
                return lineWidth;
            }
            set
            {
                if (lineWidth != value)
                {
                    lineWidth = value;
                    createLine();
                }
            }
        }
        public int LineVerts
        {
            get
            {
                return lineVerts;
            }
            set
            {
                if (lineVerts != value)
                {
                    lineVerts = value;
                    createLine();
                }
            }
        }
        #endregion

        #region Public Methods

        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> attrs = base.getWindowDataAttributes();
            attrs.Add(cuiFactory.makeAttr("Color", dtFactory.parseHexFromColor(Color)));
            // Writes one Point attribute per point, in list order, and setWindowDataAttributes
            // gathers them back into a list.
            for (int i = 0; i < Points.Count; i++)
                attrs.Add(cuiFactory.makeAttr("Point", Points[i]));
            
            attrs.Add(cuiFactory.makeAttr("RangeX", RangeX));
            attrs.Add(cuiFactory.makeAttr("RangeY", RangeY));
            attrs.Add(cuiFactory.makeAttr("LineWidth", LineWidth));
            attrs.Add(cuiFactory.makeAttr("LineVerts", LineVerts));
            return attrs;
        }

        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            base.setWindowDataAttributes(attributes);

            cuiAttributePair attr = null;
            List<Castle.Units.Vector2f> pts = new List<Castle.Units.Vector2f>();
            for (int i = 0; i < attributes.Count; i++)
            {
                attr = attributes[i];
                switch (attr.attr)
                {
                    case "Color":
                        // Fields are written directly rather than through the properties, so
                        // parsing a long attribute list triggers no rebuild until the single
                        // createLine at the end.
                        color = dtFactory.makeColor(attr.Value);
                        break;
                    case "Point":
                        pts.Add(cuiFactory.parseVector2f(attr.Value));
                        break;
                    case "RangeX":
                        rangeX = cuiFactory.parseVector2f(attr.Value);
                        break;
                    case "RangeY":
                        rangeY = cuiFactory.parseVector2f(attr.Value);
                        break;
                    case "LineWidth":
                        // float.Parse and int.Parse throw on text that is not a number, which
                        // leaves the graph partly updated and not rebuilt.
                        lineWidth = float.Parse(attr.Value);
                        break;
                    case "LineVerts":
                        lineVerts = int.Parse(attr.Value);
                        break;
                    default:
                        break;
                }
            }
            // Existing points are replaced only when at least one Point attribute was present;
            // otherwise the current list is kept.
            if (pts.Count > 0)
            {
                points.Clear();
                points.AddRange(pts);
            }

            createLine();
        }

        public override System.Type getUnityType()
        {
            return typeof(cuiLineGraphWindow);
        }

        public abstract void createLine();
        #endregion

        #region Private Fields
        private ObservedList<Castle.Units.Vector2f> points = new ObservedList<Castle.Units.Vector2f>();
        /// <summary>
        /// Both ranges default to 0..1, matching the default points, so the default line spans the
        /// whole normalized area.
        /// </summary>
        private Castle.Units.Vector2f rangeX = new Castle.Units.Vector2f(0.0f, 1.0f);
        private Castle.Units.Vector2f rangeY = new Castle.Units.Vector2f(0.0f, 1.0f);
        private Color color = Color.black;
        private float lineWidth = 0.1f;
        private int lineVerts = 100;
        #endregion
        #region Private Methods
        private void onUpdatePoints(Units.Vector2f sender)
        {
            createLine();
        }
        private void onUpdatePoint(int index)
        {
            createLine();
        }
        #endregion
    }
}
