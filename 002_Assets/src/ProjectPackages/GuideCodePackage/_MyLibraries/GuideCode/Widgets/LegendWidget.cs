/*
 * Holds XML-serializable legend state, made up of a list of per-filter changes plus a segment
 * number. A widget carries one such state and applies it to the current guide view on start.
 */
using System.Collections.Generic;
using CyleTia.Guide;
using CyleTia.Widgets;
using Castle;
using Castle.Units;
using System.Xml.Serialization;
using CyleTia.ParameterValues;
using Castle.Layouts;

namespace CyleTia.Widgets
{
	[XmlTypeAttribute("CyleTia.Widgets.LegendFilterState")]
	public class LegendFilterState
	{
		/// <summary>
		/// Parameterless constructor required by XmlSerializer when deserializing.
		/// </summary>
		public LegendFilterState()
		{}
		public LegendFilterState(string filterName, LegendFilterChange change)
		{
			this.filterName = filterName;
			this.change = change;
		}
		[XmlElementAttribute("filterName")]
		public string filterName = string.Empty;
		[XmlElementAttribute("change")]
		public LegendFilterChange change;
	}
	[XmlTypeAttribute("CyleTia.Widgets.LegendState")]
	public class LegendState
	{
		public LegendState()
		{}
		[XmlArrayAttribute("legendFilterStates"),XmlArrayItemAttribute("legendFilterState")]
		public List<LegendFilterState> legendFilterStates = new List<LegendFilterState>();
		
		[XmlElementAttribute("segment")]
		public int segment;
	}
}

namespace CyleTia.Widgets
{
	/// <summary>
	/// Legend widget
	/// </summary>
	[XmlTypeAttribute("CyleTia.Widgets.LegendWidget")]
	public class LegendWidget : Widget
	{
		/// <summary>
		/// Used to change the state of the legend during start
		/// </summary>
		[XmlElementAttribute("legendState")]
		public LegendState legendState = new LegendState();
		
		/// <summary>
		/// Constructor
		/// </summary>
		public LegendWidget()
		{
			
		}
		
		/// <summary>
		/// Start
		/// </summary>
		public override void start()
		{
			base.start();
			// Exact type comparison, so a subclass of GuideWithLegendView does not match and gets
			// no state; a null guideView would throw on GetType.
			if(GuideController.guideView.GetType() == typeof(GuideWithLegendView))
			{
				GuideWithLegendView gv = GuideController.guideView as GuideWithLegendView;
				gv.SetLegendState(legendState);
			}
		}
	}
}
