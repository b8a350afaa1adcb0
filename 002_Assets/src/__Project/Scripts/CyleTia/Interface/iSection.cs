/*
 * Section contract: a named, globally identified and serializable section that holds its pages,
 * title, TOC and entry colours, access level, and subsection and lock flags.
 */
using System.Collections.Generic;
using Castle;

namespace CyleTia
{
	public interface iSection : iNamed, iGloballyUniqueID, Castle.Serialization.iSerializable
	{
		bool Subsection
		{
			get;
			set;
		}

		bool locked
		{
			get;
			set;
		}
		string TOC_Color
		{
			get;
		}
		string Entry_Color
		{
			get;
		}
		AccessLevelRight AccessLevel
		{
			get;
		}
		IList<iPage> iPages
		{
			get;
		}
		string Title
		{
			get;
		}
	}
}
