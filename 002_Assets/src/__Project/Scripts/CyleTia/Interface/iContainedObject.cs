using System;

namespace CyleTia
{
	/// <summary>
	/// An object that sits in an <see cref="iContainer"/> (a widget in its unit).
	/// </summary>
	public interface iContainedObject
	{
		iContainer Container { get; set; }

		/// <summary>The type of container this object can be added to.</summary>
		Type ContainerType { get; }

		/// <summary>How many XML levels above this object its container is written.</summary>
		int ContainerXMLParent { get; }
	}
}
