/*
 * Sim view contract for a disposable view bound to a Sim, with a settable UID and a top window.
 */
using System;
using System.Xml.Serialization;

using Castle;

namespace CyleTia.Sim
{
    public delegate void SimViewDelegate(Object view, EventArgs args);

	public interface SimView : IDisposable
    {
	    Sim Sim
	    {
	        get;
            set;
	    }
		
		string UID
		{
			get;
			set;
		}

	    /// <summary>
	    /// The window is left out of XML serialization.
	    /// </summary>
	    [XmlIgnore]
		cuiWindow TopWindow
		{
			get;
		}
    }
}
