#pragma warning disable 109
using Castle;
using Castle.Layouts;
using Castle.ModelView;
using Castle.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

namespace CyleTia {
	public class TrackedModuleModel
		: ModuleModel
		, iNamed
		, IDisposable
		, iTrackable
		, iNamedObject
		{

		protected PageContainer allPages = new PageContainer();
		private List<Track> tracks = new List<Track>();

		private Track _CurrentTrack;
		private string _CurrentTrackID = String.Empty;

		private List<ContainerModel> containers = new List<ContainerModel>();

		#region iTrackable implementation.
		public TrackedModuleModel() {
		}
		
		public override bool init() {
			if(base.init()) {
				return true;
			}
			this.containers.Add(AllPages);
			if(this._CurrentTrackID == String.Empty && this.Tracks.Count > 0) {
				this._CurrentTrackID = this.Tracks[0].UID;
			}
			for(int i = 0; i < Tracks.Count; i++) {
				Tracks[i].Module = this;
				Tracks[i].init();
			}
			return false;
		}
		public string CurrentTrackID {
			get { return _CurrentTrackID; }
			set { _CurrentTrackID = value; }
		}
		[XmlIgnore]
		public string CurrentTrackName {
			get {
				return(CurrentTrack != null)
					? CurrentTrack.Name
					: "No Current Track";
			}
		}
		public virtual PageContainer AllPages {
			get { return this.allPages; }
			set {
				this.allPages = value;
				clear();
				this.add(value);
				this.containers.Clear();
				if(value != null){ this.containers.Add(value); }
			}
		}

		[XmlArrayItem("Track")]
		[XmlArray("Tracks")]
		public List<Track> Tracks {
			get { return this.tracks; }
			set { this.tracks = value; }
		}

		public Track CurrentTrack {
			get {
				this.init();
				if(this._CurrentTrack == null || this._CurrentTrack.UID != this.CurrentTrackID) {
					this._CurrentTrack = this.Tracks.Find(track => track.UID == this.CurrentTrackID);
				}
				if(this._CurrentTrack == null) {
					if(Tracks.Count > 0) {
						this._CurrentTrack = this.Tracks[0];
					}
					else {
						this._CurrentTrack = new Track();
					}
				}
				return this._CurrentTrack;
			}
		}
		#endregion
		[XmlIgnore]
		public override IList<ContainerModel> Containers {
			get { return containers; }
		}

		#region iSectioned implementation.
		[XmlIgnore]
		public IList<iSection> iSections {
			get {
				if(CurrentTrack != null) {
					return CurrentTrack.iSections;
				}
				return new List<iSection>();
			}
		}
		#endregion

		#region iPaged implementation.
		[XmlIgnore]
		public IList<iPage> iPages {
			get {
				if(CurrentTrack != null) {
					return CurrentTrack.iPages;
				}
				return new List<iPage>();
			}
		}
		[XmlIgnore]
		public IList<iPage> iPagesAll {
			get {
				List<iPage> temp = new List<iPage>();
				for(int i = 0; i < this.tracks.Count; i++) {
					temp.AddRange(tracks[i].iPages);
				}
				return temp.AsReadOnly();
			}
		}
		#endregion

		#region iSectionContainer implementation.
		public bool tryGetSectionByUID(string uid, out iSection section) {
			return CurrentTrack.tryGetSectionByUID(uid, out section);
		}
		public bool tryGetSuperSection(iSection subSection, out iSection superSection) {
			return CurrentTrack.tryGetSuperSection(subSection, out superSection);
		}
		public bool tryGetPrevSection(iSection section, out iSection prev) {
			return CurrentTrack.tryGetPrevSection(section, out prev);
		}

		public bool tryGetNextSection(iSection section, out iSection next) {
			return CurrentTrack.tryGetNextSection(section, out next);
		}
		#endregion

		#region iPageContainer implementation.
		public bool tryGetPrevPage(iPage page, out iPage prev) {
			int index = CurrentTrack.iPages.IndexOf(page);
			prev = (index > 0) ? CurrentTrack.iPages[index - 1] : null;
			return prev != null;
		}

		public bool tryGetNextPage(iPage page, out iPage next) {
			int index = CurrentTrack.iPages.IndexOf(page);
			next = (index + 1 < CurrentTrack.iPages.Count) ? CurrentTrack.iPages[index + 1] : null;
			return next != null;
		}

		/// <summary>
		/// Tries to get the page reference by a String ID value.
		/// </summary>
		/// <returns><c>true</c> if a page containing the specified page contents was found, <c>false</c> otherwise.</returns>
		/// <param name="referenceID">Reference ID.</param>
		/// <param name="page">(out) if the page is found, this is set to the iPage object.</param>
		public bool tryGetPageByReferenceID(string referenceID, out iPage page) {
			this.init();
			page = null;
			if(CurrentTrack.tryGetPageByReferenceID(referenceID, out page)){
				// Page ref found in the CurrentTrack.PageRef list; no additional work is necessary (page was set in the tryGetPageByReferenceID() call above).
			}else{
				iPage p = this.AllPages.Pages.Find(a => a.ReferenceID == referenceID);
				PageRef pr;
				if(p != null && CurrentTrack.tryGetPageRefByPageValue(p, out pr)) {
					page = pr;
				}
			}
			return (page != null);
		}

		public bool tryGetPageRefByPageValue(iPage pageValue, out iPage pageRef) {
			PageRef p = null;
			if(CurrentTrack.tryGetPageRefByPageValue(pageValue, out p)){
				pageRef = p;
				return true;
			}else{
				pageRef = null;
				return false;
			}
		}

		/// <summary>
		/// Tries to get a page by its <code>UID</code> value.
		/// </summary>
		/// <returns><c>true</c> if a page containing the specified page contents was found, <c>false</c> otherwise.</returns>
		/// <param name="uid">Uid.</param>
		/// <param name="page">(out) if the page is found, this is set to the iPage object.</param>
		public bool tryGetPageByUID(string uid, out iPage page) {
			this.init();
			page = null;
			// Attempt to get page from track before pulling from the large allpages optimization
			if (page == null && CurrentTrack.tryGetPageByUID(uid, out page))
			{
				// just let page and good be
			}else{
				iPage pageByUID = this.AllPages.Pages.Find(p => p.UID == uid);
				if(pageByUID != null) {
					PageRef pr;
					if(CurrentTrack.tryGetPageRefByPageValue(pageByUID, out pr)) {
						page = pr;
					}
				} else {
					UnityEngine.Debug.LogError(String.Format("TrackedModuleModel.tryGetPageByUID uid[{0}] pageRef not found.", uid));
				}
			}
			return page != null;
		}
		#endregion

		[XmlIgnore]
		public virtual String CurrentPageID {
			get {
				return CurrentTrack.CurrentPageID;
			}
			set {
				CurrentTrack.CurrentPageID = value;
			}
		}
		[XmlIgnore]
		public bool Completed {
			get {
				if(CurrentTrack != null) {
					return CurrentTrack.Completed;
				}
				return false;
			}
			set {
				CurrentTrack.Completed = value;
			}
		}
	}
}
/** @} **/
#pragma warning restore 109
