/*
 * Guide model contract that lists pages and sections and tracks the current page ID, completion
 * and last serialization time. It adds a preferred aspect ratio, a legend, and navigation to
 * super, previous and next sections. Opening and closing are announced by settable observable
 * events.
 */
using Castle;
using System.Collections;
using System.Collections.Generic;
using CyleTia;
using Castle.Serialization;
using Castle.Generics;

namespace CyleTia.Guide
{
	public interface iGuide : iModuleModel
	{
		bool init();

		/// <summary>
		/// The aspect ratio type is nested in SimpleGuideView, so the model depends on that view
		/// class.
		/// </summary>
		SimpleGuideView.SupportedAspectRatio PreferredAspectRatio
		{
			get;
			set;
		}

		Legend legend
		{
			get;
			set;
		}

		IList<iPage> iPagesAll
		{
			get;
		}
		IList<iPage> iPages
		{
			get;
		}

		IList<iSection> iSections
		{
			get;
		}
		/// <summary>
		/// Lookups return a bool, with the result in the out parameter.
		/// </summary>
		bool tryGetSectionByUID(string uid, out iSection section);
		bool tryGetSuperSection(iSection subSection, out iSection superSection);
		bool tryGetPrevSection(iSection section, out iSection prev);
		bool tryGetNextSection(iSection section, out iSection next);
		bool tryGetPageByUID(string uid, out iPage page);

		bool tryGetPageByReferenceID(string referenceID, out iPage page);

		string CurrentPageID
		{
			get;
			set;
		}

		bool Completed
		{
			get;
			set;
		}

		string LastSerializationDateTime
		{
			get;
			set;
		}

		ObservableEvent<iGuide> OnOpen
		{
			get;
			set;
		}

		ObservableEvent<iGuide> OnClose
		{
			get;
			set;
		}
	}
}
