/*
 * Named section of a track that holds an ordered list of page references. Its constructor gives it
 * a full GUID string as UID, which XML deserialization can then overwrite through the UID setter.
 * Set Module before calling init, because init copies this section's Module and the section itself
 * into each PageRef before running that PageRef's init. Name and Title read the same field.
 */
#pragma warning disable 109
using Castle;
using Castle.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
namespace CyleTia {
	public class TrackSection
		: iNamed
		, IDisposable
          , iSection
		, iGloballyUniqueID
		, iNamedObject
		, iSerializable
		{
		private AccessLevelRight _AccessLevel;
		private bool _Subsection;
		private ModuleModel module;
		private string name = string.Empty;
		private string _TOC_Color = String.Empty;
		private string _Entry_Color = String.Empty;
		/// <summary>
		/// Serialized as a PageRefs element with one PageRef item per entry, in list order.
		/// </summary>
		[XmlArrayItem("PageRef")]
		[XmlArray("PageRefs")]
		public List<PageRef> PageRefs = new List<PageRef>();
		/// <summary>
		/// Starts true, so a new section is locked until the locked property is set to false.
		/// </summary>
		private bool _locked = true;
		protected string uid = string.Empty;
		public TrackSection() {
			generateGUID();
		}
          public AccessLevelRight AccessLevel {
          	get {
          		return _AccessLevel;
          	}
          	set {
          		_AccessLevel = value;
          	}
          }
		/// <summary>
		/// Calling init again reassigns the same Module and section and runs each PageRef's init
		/// again.
		/// </summary>
		public void init() {
			for(int i=0; i<PageRefs.Count; i++) {
				PageRefs[i].Module = this.Module;
				PageRefs[i].Section = this;
				PageRefs[i].init();
			}
		}

		#region iNamed implementation.
		[XmlAttribute("Name")]
		public string Name {
			get { return this.name; }
			set { this.name = value; }
		}

		public string Title {
			get { return this.name; }
		}
		[XmlAttribute]
		public string TOC_Color { get { return _TOC_Color; } set { _TOC_Color = value; } }

		[XmlAttribute]
		public string Entry_Color { get { return _Entry_Color; } set { _Entry_Color = value; } }
		#endregion

		[XmlIgnore]
		public IList<iPage> iPages {
			get {
				return PageRefs.Cast<iPage>().ToList().AsReadOnly();
			}
		}
		public bool Subsection { get { return _Subsection; } set { _Subsection = value; } }
		public bool locked { get { return _locked; } set { _locked = value; } }
		#region iGloballyUniqueID implementation.
		[XmlAttribute]
		public string UID {
			get { return this.uid; }
			set { this.uid = value; }
		}
		#endregion

		#region iGloballyUniqueID specific methods.
		/// <summary>
		/// Uses the full 36-character GUID form, unlike UnitModel, which keeps only the first 8
		/// characters.
		/// </summary>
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
	}
}
/** @} **/
#pragma warning restore 109
