using System;

namespace CyleTia
{
	/// <summary>
	/// An object whose layout is shown inside the layout of an <see cref="iLayoutContainer"/>.
	/// </summary>
	public interface iLayoutContainedObject
	{
		iLayoutContainer LayoutContainer { get; set; }

		/// <summary>How many XML levels above this object its layout container is written.</summary>
		int LayoutContainerXMLParent { get; }

		/// <summary>The type of layout container this object can be shown in.</summary>
		Type LayoutContainerType { get; }
	}
}
