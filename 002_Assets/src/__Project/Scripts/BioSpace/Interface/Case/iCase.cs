/*
 * Case model contract built on iModuleModel, covering initialisation, page and section lists, and
 * lookups. It holds saved state such as the current page ID, completion, sync tutorial flags and
 * the last serialization time. Guide and glossary state is mirrored by settable observable events,
 * and the glossary ones are raised through the distribute_ methods.
 */
using Castle;
using Castle.Generics;
using Castle.Serialization;
using CyleTia;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CyleTia.Case
{
	public interface iCase : iModuleModel
	{
		#region from iModel

		bool init();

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
		/// Each lookup returns a bool, with the found item in its out parameter.
		/// </summary>
		bool tryGetSectionByUID (string uid, out iSection section);
		bool tryGetPageByUID (string uid, out iPage page);
		bool tryGetPrevPage (iPage page, out iPage prev);
		bool tryGetNextPage (iPage page, out iPage next);

		bool tryGetPageByReferenceID(string referenceID, out iPage page);

		bool tryReorderPageInSection(string pageUID, int newIndex);

        bool tryGetPageRefByPageValue(iPage pageValue, out iPage pageRef);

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

		bool ShowSyncTutorial
		{
			get;
			set;
		}

		bool HasShownSyncTutorial
		{
			get;
			set;
		}

		/// <summary>
		/// Held as a string, so its format is set by whatever writes it.
		/// </summary>
		string LastSerializationDateTime
		{
			get;
			set;
		}

		bool GuideOpen
		{
			get;
			set;
		}

		bool GuideLockOpen
		{
			get;
			set;
		}

		bool GuideButtonEnabled
		{
			get;
			set;
		}
		ObservableEvent<iCase> onGuideOpen
		{
			get;
			set;
		}

		ObservableEvent<iCase> onGuideClose
		{
			get;
			set;
		}

		ObservableEvent<iCase> onGuideButtonEnabled
		{
			get;
			set;
		}

		ObservableEvent<iCase> onGlossaryOpen
		{
			get;
			set;
		}

		ObservableEvent<iCase> onGlossaryClose
		{
			get;
			set;
		}

		void distribute_onGlossaryOpen();

		void distribute_onGlossaryClose();
		#endregion
	}
}
