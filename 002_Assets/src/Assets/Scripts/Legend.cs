/*
 * Holds a legend's XML-serialized settings: Page elements for its mini, full and pull-out forms, a
 * segment count, and a list of filter names.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace CyleTia
{
	/// <summary>
	/// Legend.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("CyleTia.Legend")]
	public class Legend:ContainerModel
	{

		[XmlElement("miniLegend",typeof(Page))]
		public Page miniLegend;
		[XmlElement("fullLegend",typeof(Page))]
		public Page fullLegend;
		[XmlElement("pullOutLegend",typeof(Page))]
		public Page pullOutLegend;
				
		[XmlElement("numSegments")]
		public int numSegments;
		/// <summary>
		/// The list starts empty, so if the filterNames element is missing, loading leaves an empty
		/// list rather than null.
		/// </summary>
		[XmlArray("filterNames")]
		[XmlArrayItem("filterName")]
		public List<string> filterNames = new List<string>();

		/// <summary>
		/// Initializes a new instance of the <see cref="CyleTia.Legend"/> class.
		/// </summary>
		public Legend ()
		{
		}
		

	}
}
