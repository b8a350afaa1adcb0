/*
 * Base for UI objects, carrying a list of string tags.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using Castle.Units;
using Castle.Serialization;
using Castle.Generics;

using UnityEngine;

namespace Castle
{
	public class cuiObject
	{
		protected List<string> tags = new List<string> ();
		
		protected cuiObject(){}
		
		/// <summary>
		/// Not written to XML; the getter returns the live list for in-place edits.
		/// </summary>
		[XmlIgnore]
		public List<string> Tags
		{
			get{return tags;}
		}
	}
}
