/*
 * Glossary reference controller: it passes the glossary model, window manager and anchor tag
 * prefix to ReferenceController and loads a dynamic font description when constructed. Each load
 * creates a new SimpleGlossaryView, and close logs the last viewed entry ID before the base close
 * runs.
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
				public class GlossaryController_v1 : ReferenceController
				{

						public GlossaryController_v1 (Glossary glossary, cuiWindowManagerMulti_Unity3DOrtho mgr, string anchorTagPrefix)
								: base (glossary, mgr, anchorTagPrefix)
						{
								dtManager.loadSourceFromResource ("Fonts/Glossary_DynamicFont.xml");

						}

						public override void load ()
						{
								referenceView = new SimpleGlossaryView ();
                
                

								base.load ();
						}

						public override void close ()
						{

								UnityEngine.Debug.LogWarning ("GlossaryController.close " + referenceView.LastEntryReferenceID);

								base.close ();
						}
				}
		}
}
