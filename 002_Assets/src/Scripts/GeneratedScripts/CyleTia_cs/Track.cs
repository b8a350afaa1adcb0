#pragma warning disable 109
using Castle;
using Castle.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
namespace CyleTia {
	/// <summary>
	/// Defines the structure of a track.  It consists of an array of <see cref="TrackSection"/>.
	/// </summary>
	public class Track
		: iNamed
		, IDisposable
		, iGloballyUniqueID
		, iNamedObject
		, iSerializable
		{
		private ModuleModel module;
		private bool _Completed;
		private string name = string.Empty;
		[XmlArray("Sections")]
		[XmlArrayItem("Section")]
		public List<TrackSection> Sections = new List<TrackSection>();

		private List<iPage> pages = new List<iPage>();

		protected string uid = string.Empty;
		private string _CurrentPageID = string.Empty;
		public Track() {
			// Every new track gets a fresh UID. When read from XML, the UID attribute then
			// replaces it through the setter.
			generateGUID();
		}
		public void init() {
			// The cache is cleared first so that repeated calls do not add each section's pages
			// twice.
			pages.Clear();
			for(int i=0; i<Sections.Count; i++) {
				Sections[i].Module = this.Module;
				Sections[i].init();
				pages.AddRange(Sections[i].iPages);
			}
		}
		#region iNamed implementation.
		[XmlAttribute("Name")]
		public string Name {
			get { return this.name; }
			set { this.name = value; }
		}
		#endregion

		#region iSectionContainer implementation.
		[XmlIgnore]
		public IList<iSection> iSections {
			get {
				// Each call builds a new read-only copy, so later changes to Sections do not show
				// in a list already returned.
				return Sections.Cast<iSection>().ToList().AsReadOnly();
			}
		}
		#endregion

		#region iPageContainer implementation.
		[XmlIgnore]
		public IList<iPage> iPages {
			get {
				// This is a read-only view over the cache itself, so it shows later rebuilds.
				return pages.AsReadOnly();
			}
		}
		#endregion

		#region iGloballyUniqueID implementation.
		[XmlAttribute]
		public string UID {
			get { return this.uid; }
			set { this.uid = value; }
		}
		#endregion

		#region iGloballyUniqueID specific methods.
		public void generateGUID() {
			this.UID = Guid.NewGuid().ToString();
		}
		#endregion

		#region iDisposable implementation.
		public virtual void Dispose() {
		}
		#endregion

		[XmlIgnore]
		public virtual ModuleModel Module {
			get {
				return module;
			}
			set {
				this.module = value;
			}
		}

		public bool tryGetSectionByUID(string uid, out iSection section) {
			// This rebuilds the page cache and reassigns Module on every section before the
			// search, so calling a lookup has those side effects too.
			init();
			section = null;
			try {
				foreach(TrackSection s in Sections) {
					if(s.UID == uid) {
						section = s;
						return true;
					}
				}
			}
			catch(Exception) {
			}
			return false;
		}

		public bool tryGetSuperSection(iSection subSection, out iSection superSection) {
			superSection = null;
			// The walk runs from the end toward the start. Once the subsection is passed, the
			// first non-subsection met is the nearest one before it, which counts as its super
			// section.
			if(!subSection.Subsection) { return false; }
			bool foundSub = false;
			for(int i = Sections.Count - 1; i >= 0; i--) {
				if(!foundSub && Sections[i].UID == subSection.UID) { foundSub = true; }
				else if(foundSub && !Sections[i].Subsection) {
					superSection = Sections[i];
					return true;
				}
			}
			return false;
		}

		public bool tryGetPrevSection(iSection section, out iSection prev) {
			prev = null;
			for(int i = 0; i < Sections.Count; i++) {
				// Sections are matched by UID, not by reference. The first section has no previous
				// one, and an unknown section also gives false.
				if(Sections[i].UID == section.UID) {
					if(i > 0) {
						prev = Sections[i - 1];
						return true;
					}
					else {
						return false;
					}
				}
			}
			return false;
		}

		public bool tryGetNextSection(iSection section, out iSection next) {
			next = null;
			for(int i = 0; i < Sections.Count; i++) {
				if(Sections[i].UID == section.UID) {
					if(Sections.Count > i + 1) {
						next = Sections[i + 1];
						return true;
					}
					else {
						return false;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Tries to get the page reference by a String ID value.
		/// </summary>
		/// <returns><c>true</c> if a page containing the specified page contents was found, <c>false</c> otherwise.</returns>
		/// <param name="referenceID">Reference ID.</param>
		/// <param name="page">(out) if the page is found, this is set to the iPage object.</param>
		public bool tryGetPageByReferenceID(string referenceID, out iPage page) {
			String temp = String.Empty;
			for(int i = 0; i < pages.Count; i++) {
				// This little blurb was added for debugging.  It's nice to see the values of the reference ids
				//	in a list in the watch, rather than have to proceed through each index value.
				if(pages[i].ReferenceID != String.Empty) {
					temp += pages[i].ReferenceID + "\n";
				}
			}
			// Reads the page cache, which is filled only by init or RefreshPageList. Before either
			// has run, this finds nothing and returns false.
			page = pages.Find(p => p.ReferenceID == referenceID);
			return(page != null);
		}

		/// <summary>
		/// Tries to get a page by its <code>UID</code> value.
		/// </summary>
		/// <returns><c>true</c> if a page containing the specified page contents was found, <c>false</c> otherwise.</returns>
		/// <param name="uid">Uid.</param>
		/// <param name="page">(out) if the page is found, this is set to the iPage object.</param>
		public bool tryGetPageByUID(string uid, out iPage page) {
			page = pages.Find(p => p.UID == uid);
			return(page != null);
		}

		/// <summary>
		/// Tries to get a PageRef object by a Page value.
		/// </summary>
		/// <returns><c>true</c> if a page containing the specified page contents was found, <c>false</c> otherwise.</returns>
		/// <param name="val">Value.</param>
		/// <param name="reference">(out) if the page reference is found, this is set to the iPage object.</param>
		public bool tryGetPageRefByPageValue(iPage val, out PageRef reference) {
			reference = null;
			TrackSection s = null;
			for(int i = 0; i < Sections.Count; i++) {
				s = Sections[i];
				for(int j = 0; j < s.PageRefs.Count; j++) {
					// The break leaves only the inner loop. If pages in several sections match,
					// the reference from the last such section is returned.
					if(s.PageRefs[j].Page == val) {
						reference = s.PageRefs[j];
						break;
					}
				}
			}
			return reference != null;
		}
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
		public void RefreshPageList() {
			pages.Clear();
			for(int i = 0; i < Sections.Count; i++) {
				pages.AddRange(Sections[i].iPages);
			}
		}
	}
}
/** @} **/
#pragma warning restore 109
