/*
 * Periodic table variant of ReferenceController: it passes the model, window manager and anchor
 * prefix straight to the base. Each load creates a new PeriodicTableView before the base load
 * runs, and close logs the last viewed entry ID before the base close.
 */
using Castle;
using Castle.Units;
using static Castle.Defines;
using Castle.Utilities;
using Castle.Layouts;
using Castle.ActionStep;

namespace CyleTia
{
		namespace References
		{
				public class PeriodicTableController : ReferenceController
				{

						public PeriodicTableController (PeriodicTableModel glossary, cuiWindowManagerMulti_Unity3DOrtho mgr, string anchorTagPrefix)
								: base (glossary, mgr, anchorTagPrefix)
						{
						}

						public override void load ()
						{
								referenceView = new PeriodicTableView ();
                
                

								base.load ();
						}

						public override void close ()
						{

								UnityEngine.Debug.LogWarning ("PeriodicTable.close " + referenceView.LastEntryReferenceID);

								base.close ();
						}
				}
		}
}
