using UnityEngine;
using System.Xml.Serialization;

using Castle;


namespace CyleTia
{
	/// <summary>
	/// Layout model base.
	/// </summary>
	[XmlTypeAttribute("CyleTia.LayoutModelBase")]
	public class LayoutModelBase:Castle.Layouts.LayoutModelBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CyleTia.LayoutModelBase"/> class.
		/// </summary>
		public LayoutModelBase ():base()
		{
		}

		~LayoutModelBase()
		{
			Dispose();
		}
	}
}
