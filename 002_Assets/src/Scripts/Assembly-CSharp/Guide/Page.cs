/*
 * A guide page that reports Section as its container type. Its fixed XmlType keeps its XML name
 * apart from the base CyleTia.Page.
 */
using Castle;
using CyleTia;
using System;
using UnityEngine;
using System.Xml.Serialization;
using Castle.Serialization;
namespace CyleTia.Guide 
{
	[XmlType ("CyleTia.Guide.Page")]
	public class Page : CyleTia.Page
	{	
		public Page () {}
		
		public Page (string name, string defaultLayout, string defaultMainText, string defaultEtcText) : base (name, defaultLayout, defaultMainText, defaultEtcText) {}

		[XmlIgnore]
		public override Type ContainerType {
			get { return typeof(Section); } 
		}
	}
}
