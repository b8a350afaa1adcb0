/*
 * Guide is an XML-serialized guide made of an ordered list of sections, exposed through the iGuide
 * interface. Assigning Sections replaces the list and rebuilds the base container, so the sections
 * are registered as its children. Page lookups read iPages, which casts the base Units to iPage
 * and returns a new read-only copy on every read. Section navigation matches sections by UID,
 * using list order for previous, next and parent. Lookups by UID call init() first, while the
 * other searches do not.
 */
using Castle;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System;
using UnityEngine;
using System.Xml.Serialization;
using Castle.Serialization;
namespace CyleTia.Guide 
{
	using Castle.Generics;
	using Castle.Localization;
	using Castle.Serialization;

	public class Guide : ModuleModel, iGuide
	{
		private Legend _legend = null;
		private bool _Completed = false;
		private SimpleGuideView.SupportedAspectRatio _PreferredAspectRatio = SimpleGuideView.SupportedAspectRatio.FullScreen;
		/// <summary>
		/// Backing list for Sections. The base container is kept in step with it only through the
		/// Sections setter.
		/// </summary>
		private List<Section> sections = new List<Section>();
		private string _CurrentPageID = string.Empty;
		private ObservableEvent<iGuide> _OnOpen = new ObservableEvent<iGuide>();
		private ObservableEvent<iGuide> _OnClose = new ObservableEvent<iGuide>();
		public Guide () {}

		public SimpleGuideView.SupportedAspectRatio PreferredAspectRatio {
			get {
				return _PreferredAspectRatio;
			}
			set {
				_PreferredAspectRatio = value;
			}
		}

		[XmlElement ("Legend")]
		public Legend legend {
			get {
				return _legend;
			}
			set {
				_legend = value;
			}
		}
		#region iGuide implementation
		
		[XmlIgnore]
		public IList<iPage> iPages {
			get {
				// Each read builds a new read-only list. Cast throws InvalidCastException if any
				// unit is not an iPage.
				return new List<iPage>(Units.Cast<iPage>()).AsReadOnly();
			}
		}
		
		[XmlIgnore]
		public IList<iPage> iPagesAll {
			// Returns exactly the same content as iPages.
			get { return iPages; }
		}

		[XmlArray ("Sections"), XmlArrayItem ("Section", typeof(Section))]
		public List<Section> Sections {
			get {
				return sections;
			}
			set {
				sections  = value;
				// Clearing first keeps children from an earlier list out of the base container
				// before each new section is added.
				clear();
				foreach(Section i in sections){
					add(i);
				}
			}
		}
		
		[XmlIgnore]
		public IList<iSection> iSections {
			get {
				return new List<iSection>(Sections.Cast<iSection>()).AsReadOnly();
			}
		}
		
		[XmlIgnore]
		public override IList<ContainerModel> Containers {
			get {
				// Hands the sections to the base as generic containers, again as a fresh read-only
				// copy.
				return new List<ContainerModel>(sections.Cast<ContainerModel>()).AsReadOnly();
			}
		}
		
		public bool tryGetSectionByUID(string uid, out iSection section){
			init();
			section = null;
			// Any exception raised during the scan is swallowed and reported as false.
			try
			{
				iSection src = null;
				for(int i = 0; i < Sections.Count; i++)
				{
					src = Sections[i];
					if(src.UID == uid) {
						section = src;
						return true;
					}
				}
			}
			catch(Exception){}
			return false;
		}
		
		public bool tryGetSuperSection(iSection subSection, out iSection superSection){
			superSection = null;
			
			// A top-level section has no parent, so this returns false at once. A null subSection
			// throws here.
			if(!subSection.Subsection)
				return false;
			
			bool found = false;
			// Scans backwards: after the subsection is found, the first non-subsection met is its
			// parent. For [A, B(sub), C(sub)] and C: index 2 matches, B is skipped, and A is
			// returned.
			for(int i = Sections.Count-1; i >= 0; --i)
			{
				if(!found && Sections[i].UID == subSection.UID) {
					found = true;
					continue;
				}
				else if(!Sections[i].Subsection && found) {
					superSection = Sections[i];
					return true;
				}
				
			}
			
			return false;
		}
		


		/// <summary>
		/// Gets the prev section.
		/// </summary>
		/// <param name="section">Section.</param>
		/// <param name="prev">Prev.</param>
		public bool tryGetPrevSection (iSection section, out iSection prev)
		{
			prev = null;
			for (int i = 0; i < Sections.Count; i++) {
				if(Sections[i].UID == section.UID)
				{
					// The first section has no previous one. A UID that is not found also returns
					// false.
					if(i>0)
					{
						prev = Sections[i-1];
						return true;
					}
					else
						return false;
				}
			}
			return false;
		}
		
		public bool tryGetNextSection(iSection section, out iSection next) {
			next = null;
			for (int i = 0; i < Sections.Count; i++) {
				if(Sections[i].UID == section.UID)
				{
					// The last section has no next one.
					if(Sections.Count>i+1)
					{
						next = Sections[i+1];
						return true;
					}
					else
						return false;
				}
			}
			return false;
		}
		
		public bool tryGetPageByUID(string uid, out iPage page){
			init();
			page = null;
			try
			{
				iPage src = null;
				for(int i = 0; i < iPages.Count; i++)
				{
					src = iPages[i];
					if(src.UID == uid) {
						page = src;
						return true; 
					}
				}
			}
			catch(Exception){}
			return false;
		}
		
		public bool tryGetPageByReferenceID(string referenceID, out iPage page)
		{
			// Unlike tryGetPageByUID, this search does not call init() first.
			page = null;
			try
			{
				foreach(iPage src in iPages){
					if(src.ReferenceID == referenceID) {
						page = src;
						return true; 
					}
				}
			}
			catch(Exception){}
			return false;
		}
		
		/// <summary>
		/// Public and not XmlIgnore, so it is written to XML together with Completed.
		/// </summary>
		public string CurrentPageID {
			get {
				return _CurrentPageID;
			}
			set {
				_CurrentPageID = value;
			}
		}
		
		public bool Completed {
			get {
				return _Completed;
			}
			set {
				_Completed = value;
			}
		}
		
		[XmlIgnore]
		public ObservableEvent<iGuide> OnOpen {
			get {
				return _OnOpen;
			}
			set {
				_OnOpen = value;
			}
		}
		
		[XmlIgnore]
		public ObservableEvent<iGuide> OnClose {
			get {
				return _OnClose;
			}
			set {
				_OnClose = value;
			}
		}
		#endregion
	}
}
