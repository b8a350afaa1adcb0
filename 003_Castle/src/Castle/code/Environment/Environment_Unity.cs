#if UnityUI

using System;
using UnityEngine;

namespace Castle.Environment
{
	public class Environment_Unity : Environment
	{
		public Environment_Unity(Int32 w, Int32 h) : base(w, h)
		{
		}

		public override Boolean isEditor()
		{
			return false;
		}

		public override Boolean isStandaloneWin()
		{
			return false;
		}

		public override Boolean isMono()
		{
			return true;
		}
		
		public override String getPlayspaceRoot()
		{
			return "scenes";
		}

		public override String getScriptConfigRoot()
		{
			return "scripts";
		}
	}
}

#endif
