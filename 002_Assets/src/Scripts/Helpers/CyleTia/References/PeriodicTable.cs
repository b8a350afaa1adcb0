/*
 * Periodic-table reference model whose sections and entries are held in typed lists and mirrored
 * into the base Reference and Section lists. Each typed setter replaces both lists and re-adds
 * every item through the base class's clear and add. init registers, for each entry of the first
 * section only, a link text keyed "PeriodicLink." plus the entry's ReferenceID.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using Castle.Utilities;

namespace CyleTia.References {
	[System.Xml.Serialization.XmlTypeAttribute("CyleTia.References.PeriodicTable")]
  	public class PeriodicTableModel : Reference {
  		
		List<PeriodicSection> pSections = new List<PeriodicSection>();
		
		[XmlArrayAttribute("PeriodicSections")]
  		[XmlArrayItemAttribute("Section", typeof(PeriodicSection))]
  		public  List<PeriodicSection> PeriodicSections
		{
	       	get { return pSections; }
			set
			{
				Debug.Log("Sections");
				pSections = value;
	       		// Both lists are replaced, so the typed and base views stay in step.
	       		sections = value.Cast<Section>().ToList();
				clear();
				foreach(PeriodicSection section in pSections){
					add(section);
				}
			}
		}
		
		override public List<Section> Sections
		{
			// Returns a new list on each read, so adding to the returned list does not change the
			// model.
			get {return PeriodicSections.Cast<Section>().ToList<Section>();}
			set
			{
				Debug.Log("Sections");
	       		// Every item must be a PeriodicSection, or the cast throws.
	       		PeriodicSections = value.Cast<PeriodicSection>().ToList();
			}
		}

		// Default constructor is required for serialization.
		public PeriodicTableModel() {
		}
		
		override public bool init()
		{
			if(!base.init()){
			
				Castle.dtManager manager = new Castle.dtManager();
				manager.linkManager(Castle.dtManager.getDTManager());
				
				if(sections != null && sections.Count > 0){
						for(int j = 0; j < sections[0].Entries.Count; j++){
							manager.addText(Castle.dtText.makeText("PeriodicLink." + sections[0].Entries[j].ReferenceID, "<color val=\"#ff9600\"><a val=\"" + "periodicTable://" + sections[0].Entries[j].ReferenceID + "\">" + sections[0].Entries[j].Name + "</a></color>"));
						}
					// Returns false after registering; true if the base was already initialised or
					// there are no sections.
					return false;
				}
			}
			return true;
		}
		

	}
			
	[System.Xml.Serialization.XmlTypeAttribute("CyleTia.References.PeriodicSection")]
  	public class PeriodicSection : Section
	{
		List<PeriodicEntry> _pEntries = new List<PeriodicEntry>();

     	// Default constructor is required for serialization.
		public PeriodicSection() {
		}
		
		[XmlArrayAttribute("PeriodicEntries")]
  		[XmlArrayItemAttribute("Entry", typeof(PeriodicEntry))]
  		public  List<PeriodicEntry> PeriodicEntries
		{
	       	get { return _pEntries; }
			set
			{
				_pEntries = value;
	       		_entries = value.Cast<Entry>().ToList();
				clear();
				foreach(PeriodicEntry entry in _pEntries){
					add(entry);
				}
			}
		}
		
		override public List<Entry> Entries
		{
			// A copy as well, like Sections above; the setter requires every item to be a
			// PeriodicEntry.
			get {return PeriodicEntries.Cast<Entry>().ToList<Entry>();}
			set
			{
	       		PeriodicEntries = value.Cast<PeriodicEntry>().ToList();
			}
		}
	}
	
	[System.Xml.Serialization.XmlTypeAttribute("CyleTia.References.PeriodicEntry")]
  	public class PeriodicEntry : Entry
	{
		public PeriodicEntry() : base(){
		}
		
		public PeriodicEntry(string name, string defaultLayout, string defaultMainText, string defaultEtcText) : base(name, defaultLayout, defaultMainText, defaultEtcText){
		}
		
		public override void start ()
		{
		}
		
	}
}
