/*
 * Declares a contract whose implementers expose an iEntries list of iPage items through a getter.
 */
using Castle;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CyleTia.References
{
	public interface iReference
	{
		IList<iPage> iEntries {get;}
	}
}
