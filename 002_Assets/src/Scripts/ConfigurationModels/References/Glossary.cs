/*
 * Glossary reference whose entries are the tracked module's pages.
 */
using System.Collections;
using Castle;
using CyleTia;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

namespace CyleTia.References 
{
	using Castle.Layouts;
	
	[XmlType("CyleTia.References.Glossary")]
	public class Glossary : TrackedModuleModel, iReference
	{
		
		public Glossary ()
		{/*Empty*/}
		
		/// <summary>
		/// Excluded from XML because it only returns base.iPages and adds no data of its own to
		/// save.
		/// </summary>
		[XmlIgnore]
		public IList<iPage> iEntries {
			get {
				return base.iPages;
			}
		}
		
	}
} 
