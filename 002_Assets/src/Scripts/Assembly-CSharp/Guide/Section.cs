/*
 * A guide section is a container of pages. Assigning Pages replaces the list and re-adds each page
 * to the base container. Units and iPages return fresh read-only copies of the pages. The iSection
 * colour and access members forward to same-named properties that are not defined in this class.
 */
using Castle.Serialization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;
using Castle;
namespace CyleTia.Guide 
{
	using Castle.Layouts;
	using Castle.Localization;

	[XmlType ("CyleTia.Guide.Section")]
	public class Section : ContainerModel, iSection
	{
		private bool _Subsection = false;
		private List<CyleTia.Page> pages = new List<CyleTia.Page>();
		/// <summary>
		/// A new or deserialized section starts locked unless its data sets otherwise.
		/// </summary>
		private bool _locked = true;
		
		public Section () {}


		/// <summary>
		/// Each "Page" element is deserialized as the guide Page subtype.
		/// </summary>
		[XmlArray ("Pages"), XmlArrayItem ("Page", typeof(Page))]
		public List<CyleTia.Page> Pages {
			get {
				return pages;
			}
			set {
				pages  = value;
				clear();
				// The loop variable is the guide Page subtype, so a plain CyleTia.Page in the list
				// throws InvalidCastException.
				foreach(Page page in pages){
					add(page);
				}
			}
		}

		#region iGuide implementation
		
		[XmlIgnore]
		public IList<iPage> iPages {
			get {
				return new List<iPage>(Pages.Cast<iPage>()).AsReadOnly();
			}
		}
		
		public string Title {
			// The title is simply the container's Name.
			get { return Name; }
		}
		
		public bool Subsection {
			get {
				return _Subsection;
			}
			set {
				_Subsection = value;
			}
		}
		public bool locked
		{
			get
			{
				return _locked;
			}
			set
			{
				_locked = value;
			}
		}
		#endregion
		
		[XmlIgnore]
		public override IList<iUnitModel> Units {
			get {
				return new List<iUnitModel>(pages.Cast<iUnitModel>()).AsReadOnly();
			}
		}
		
		#region iSection implementation
		
		string iSection.TOC_Color {
			get {
				return this.TOC_Color;
			}
		}
		
		string iSection.Entry_Color {
			get {
				return this.Entry_Color;
			}
		}
		
		AccessLevelRight iSection.AccessLevel {
			get {
				return this.AccessLevel;
			}
		}
		#endregion
	}
}
