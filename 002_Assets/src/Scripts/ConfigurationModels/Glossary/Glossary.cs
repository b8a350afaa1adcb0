/*
 * Two glossary types share the same member set. CyleTia.Glossary.Glossary is an empty subclass
 * that exists only to carry its own XML name. The deprecated base registers a linked text for each
 * entry of the first section when init runs. Its page lookup goes through the inherited unit
 * search.
 */
using CyleTia;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using Castle.Serialization;
using CyleTia.Deprecated.References;
namespace CyleTia.Glossary 
{
	[XmlType("CyleTia.Glossary.Glossary")]
	public class Glossary : CyleTia.Deprecated.References.Glossary
	{
		public Glossary ()
		{
		}
	}
}
namespace CyleTia.Deprecated.References
{
	using Castle;
    /// \WARNING
    /// This model is deprecated.
	[XmlType ("CyleTia.Deprecated.References.Glossary")] // was "CyleTia.References.Glossary", the name of the glossary in use: two types of one XML name break every serializer
	public class Glossary : CyleTia.References.Reference, CyleTia.References.iReference
	{
		public Glossary ()
		{
		}

		#region iModuleModel implementation
		public override bool init ()
		{
			if(!base.init())
			{
				Castle.dtManager glossaryLinks = new Castle.dtManager();
				glossaryLinks.linkManager(Castle.dtManager.getDTManager());
				if(sections != null && sections.Count>0)
				{
					for (int i = 0; i < sections[0].Entries.Count; i++) {
						glossaryLinks.addText(Castle.dtText.makeText("GlossaryLink."+(sections[0].Entries[i].ReferenceID), "<color val=\"#ff9600\"><a val=\"glossary://"+(sections[0].Entries[i].ReferenceID)+"\">"+sections[0].Entries[i].Name+"</a></color>"));
					}
					// Returns false after registering texts. Every other path returns true.
					return false;
				}
			}
			return true;
		}
		
		#endregion
		#region iReference implementation
		[XmlArray ("Sections"), XmlArrayItem ("Section", typeof(CyleTia.References.Section))]
		public override List<CyleTia.References.Section> Sections {
			get {
				return sections;
			}
			set {
				sections = value;
				clear ();
				foreach (CyleTia.References.Section i in sections) {
					add (i);
				}
			}
		}

		public bool tryGetPageByUID (string uid, out iPage page)
		{
			init ();
			page = null;
			iUnitModel unit = null;
			// Returns true only when a unit is found and it is also an iPage.
			bool tryResult = tryGetUnit (uid, out unit);
			if (tryResult) {
				page = unit as iPage;
			}
			return page != null;
		}
		#endregion
	}
}
