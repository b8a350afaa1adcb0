/*
 * Page contract: a unit model started under a parent cuiWindow and later ended, with default
 * layout and text, progress-bar visibility, completion, lock, reference ID and owning section. It
 * raises a serialize request and exposes a block condition for showing the next page. An
 * observable event reports changes to progress-bar visibility.
 */
using System;
using Castle;
using Castle.Generics;

namespace CyleTia
{
	public interface iPage : iUnitModel, PathUtilityFindable, ILayoutBackgroundColor
	{
		event DtSerialize OnRequestSerialize;

		void start(Castle.cuiWindow parent);
		void end();

		string DefaultLayout { get; }
		string DefaultMainText { get; }
		string DefaultEtcText { get; }

		bool ShowInProgressBar { get; set; }

		new bool Equals(System.Object obj);
		bool isSamePage(iPage p);

		bool subWindow { get; set; }

		bool showBackground { get; set; }

		bool isCompleted { get; set; }

		bool locked { get; set; }

		string ReferenceID { get; set; }

		iSection Section { get; }

		Page.PageLayoutDestroy DestroyPreference { get; set; }

		ObservableEvent<BlockCondition, BlockConditionMessage> BlockCondition_ShowNext { get; set; }

		ObservableEvent<iPage, bool> OnShowInProgressBarChange { get; set; }
	}
}
