/*
 * Holds what a quit needs: the save request manager and the disposable controllers collected for
 * disposal.
 */
using UnityEngine;
using System.Collections.Generic;

using Castle.Templating;
using Castle.Templating.Guide;
using CyleTia;
using Castle.Utilities;

namespace CyleTia {

	public class QuitModel {	

		public SaveRequestManager SaveRequestManager;
		public List<System.IDisposable> Controllers = new List<System.IDisposable>();
		public QuitModel () {
		}
	}
}
