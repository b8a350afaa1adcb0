/*
 * Holds a GeneratedLayout model handed in through its constructor; nothing else reads it.
 */
using UnityEngine;

//using CyleTia.Defines;
using CyleTia.Generics;
using CyleTia.Models;
using CyleTia.Views;

namespace CyleTia
{
	public class GeneratedLayoutController
	{
		private GeneratedLayout model;
		
		public GeneratedLayoutController( GeneratedLayout gl )
		{
			model = gl;
		}
	}
}
