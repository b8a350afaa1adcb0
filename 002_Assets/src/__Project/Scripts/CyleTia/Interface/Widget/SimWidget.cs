/*
 * Sim widget contract that joins animation, templating, widget views and SimView. It adds a
 * read-only sim name, state name, list of state names, a behind-base-page flag, and start and end
 * calls.
 */
using Castle;
using System.Collections.Generic;
using CyleTia.Sim;

namespace CyleTia.Widgets
{
    public interface iSimWidget : AnimationController, TemplatableLayout, WidgetWithViews, SimView
    {
        string SimName
	    {
		    get;
	    }
	
	    bool ShowBehindBasePage
	    {
		    get;
	    }

        string StateName
        {
            get;
        }

        List<string> StateNames
        {
            get;
        }

        /// <summary>
        /// Plain Sim in this namespace would name the CyleTia.Sim namespace, hence the full type
        /// name.
        /// </summary>
        CyleTia.Sim.Sim Sim
        {
            get;
            set;
        }

	    void start();
	    void end();
    }
}
