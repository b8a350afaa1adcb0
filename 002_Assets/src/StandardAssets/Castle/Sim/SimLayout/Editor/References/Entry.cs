/*
 * Defines a reference entry as a Page serialized under a fixed XML type name; both constructors
 * pass their arguments straight to Page.
 */
using Castle;
using WelreRia;
using System.Xml.Serialization;
using UnityEngine;

namespace CyleTia.References
{
    [XmlTypeAttribute("CyleTia.References.Entry")]
    public class Entry : Page
    {
    	public Entry() : base()
        {
        }
		public Entry(string name, string defaultLayout, string defaultMainText, string defaultEtcText) : base(name, defaultLayout, defaultMainText, defaultEtcText)
		{
		}
		
		/// <summary>
		/// start is overridden with an empty body.
		/// </summary>
		public override void start()
        {
        }
    }
}
