/*
 * Guide_v3 is a serialized guide built on DistributedTrackedModuleModel. It adds a Legend, a
 * preferred aspect ratio and open/close events. The legend and the aspect ratio are written to
 * XML, and the events are not. Every other iGuide member is implemented explicitly and forwards to
 * the base member of the same name. Section and page data therefore live entirely in the base
 * class.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using CyleTia.Guide;
using Castle.Serialization;
using System.Collections;
using Castle.Generics;
using Castle.Localization;
using Castle.Layouts;
using UnityEngine;
using Castle;


namespace CyleTia.Guide
{
	/// <summary>
	/// Fixes the XML element name, so renaming the class does not change saved data.
	/// </summary>
	[XmlType("CyleTia.Guide.Guide_v3")]
	public class Guide_v3 : DistributedTrackedModuleModel, iGuide
	{
		private Legend _legend = null;
		private SimpleGuideView.SupportedAspectRatio _PreferredAspectRatio = SimpleGuideView.SupportedAspectRatio.FullScreen;
		private ObservableEvent<iGuide> _OnOpen = new ObservableEvent<iGuide>();
		private ObservableEvent<iGuide> _OnClose = new ObservableEvent<iGuide>();
		public Guide_v3 () {}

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
		
		#region iGuide implementation
		
		bool iGuide.tryGetSectionByUID (string uid, out iSection section)
		{
			// An explicit interface member cannot be called by its simple name. This call
			// therefore binds to the inherited method and does not recurse.
			return tryGetSectionByUID(uid, out section);
		}
		
		bool iGuide.tryGetSuperSection (iSection subSection, out iSection superSection)
		{
			return tryGetSuperSection(subSection, out superSection);
		}
		
		bool iGuide.tryGetPrevSection (iSection section, out iSection prev)
		{
			return tryGetPrevSection(section, out prev);
		}
		
		bool iGuide.tryGetNextSection (iSection section, out iSection next)
		{
			return tryGetNextSection(section, out next);
		}
		
		bool iGuide.tryGetPageByUID (string uid, out iPage page)
		{
			return tryGetPageByUID(uid, out page);
		}
		
		bool iGuide.tryGetPageByReferenceID (string referenceID, out iPage page)
		{
			return tryGetPageByReferenceID(referenceID, out page);
		}
		
		/// <summary>
		/// iPagesAll and iPages forward separately, so the base may give them different contents.
		/// </summary>
		IList<iPage> iGuide.iPagesAll {
			get {
				return iPagesAll;
			}
		}
		
		IList<iPage> iGuide.iPages {
			get {
				return iPages;
			}
		}
		
		IList<iSection> iGuide.iSections {
			get {
				return iSections;
			}
		}
		
		/// <summary>
		/// Both get and set pass straight through to the inherited Completed.
		/// </summary>
		bool iGuide.Completed {
			get {
				return Completed;
			}
			set {
				Completed = value;
			}
		}
		
		#endregion
	}
}
