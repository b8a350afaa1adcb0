/*
 * Holds a serialized list of widgets and offers a query by exact type and a shared end step.
 * Subclasses must supply start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using Castle;

namespace CyleTia
{
	public abstract class WidgetContainerBase : iWidgetContainer
	{
		
        [XmlArray("Widgets")]
        [XmlArrayItem("Widget",typeof(Widget))]
        public List<Widget> widgets = new List<Widget>();

		[XmlIgnore]
		public IList<Widget> iwidgets{get{return widgets;}}

        List<Widget> tempWidgets;
        
		[XmlIgnore]
		public List<Widget> Widgets {get{return widgets;}set{widgets=value;}}

		public List<T> GetAllWidgetsOfType<T>() where T : Widget
        {
			// Only exact type matches are kept: a subclass of T is left out. The scratch field
			// tempWidgets is overwritten on every call.
			tempWidgets = widgets.FindAll(delegate (Widget w) {
				return w.GetType() == typeof(T);
			});

			List<T> ret = new List<T>();
			for (int i=0; i < tempWidgets.Count; ++i )
			{
				ret.Add((T)(tempWidgets[i]));
			}

			return ret;
        }


		public abstract void start (cuiWindow parent);
        
        /// <summary>
        /// Top windows of each WidgetWithViews are detached from their parent before that widget's
        /// end runs. Widgets end in list order.
        /// </summary>
        public virtual void end()
        {
                
                for(int i=0; i<this.Widgets.Count;i++)
                {
                    // Cleanup workaround for now
                    if (widgets[i] is WidgetWithViews)
                        foreach (cuiWindow w in (widgets[i] as WidgetWithViews).TopWindows)
                            w.Parent = null;

                    widgets[i].end();
                   
                }
        }
	}

}
