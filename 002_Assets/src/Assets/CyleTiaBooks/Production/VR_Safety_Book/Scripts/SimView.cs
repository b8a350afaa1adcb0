/*
 * SimpleSimView loads its window tree from an XML layout and exposes it through the PageView_Base
 * overrides. It also holds a Sim object and a UID string that callers set. Dispose destroys the
 * layout's root window.
 */
using System;
using dtTools.Input;
using Castle;
using Castle.Generics;
using CyleTia;
using CyleTia.Guide;
using static Castle.Defines;
using Castle.Units;
using CyleTia.uQuery;
using CyleTia.Configuration;
using dtTools.Parsing;
using UnityEngine;


namespace CyleTia.Sim
{
	/// <summary>
	/// Simple sim view.
	/// </summary>
	public class SimpleSimView : PageView_Base, IDisposable, SimView
	{
		private Castle.cuiWindow topWindow;
		/// <summary>
		/// Nothing in this class assigns contentArea or pageBackgroundWindow, so ContentArea and
		/// BackgroundColor return null unless a subclass sets them.
		/// </summary>
		protected cuiWindow contentArea;
		protected cuiColorWindow pageBackgroundWindow;
		private Sim sim;
		protected string uid;

		public SimpleSimView() : base()
		{
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			// This path is relative, unlike the PeriodicTableView layout path, which is built from
			// Application.dataPath.
			reader.loadFromResource("BookEditor/Resources/Layouts/SimpleSimView.xml");

			topWindow = reader.getTopWindow();
		}

		public override cuiWindow TopWindow
		{
			get{ return topWindow; }

		}
		public override cuiWindow ContentArea
		{
			get { return contentArea;}
		}
		protected override cuiColorWindow BackgroundColor
		{
            get { return pageBackgroundWindow;}
        }

		public Sim Sim {
			get{ return sim; }
			set{ sim = value; }
		}

		public string UID 
		{
			get { return uid; }
			set { uid = value; }
		}

		protected override void handlePageChange(iPage currentPage)
		{
			Debug.Log("handlePageChange");
			// A null page is only logged.
			if(currentPage != null)
			{
				// The as-cast gives null when the page's container is not a Guide Section.
				CyleTia.Guide.Section section = currentPage.Container as CyleTia.Guide.Section;

				if (section.Subsection) {}
			}
		}

		#region Destructor
		public virtual void Dispose()
		{
			TopWindow.destroy();
		}
		#endregion
	}
}
