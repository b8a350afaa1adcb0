using System;
using Castle;

namespace CyleTia
{
	/// <summary>
	/// The model of a module of a project (book, case, guide, glossary...).
	/// </summary>
	public interface iModuleModel : iNamed, iGloballyUniqueID, IDisposable
	{
		/// <summary>Links and starts the content after loading. Returns true if the model was already initialised.</summary>
		bool init();

		string LastSerializationDateTime { get; set; }
	}
}
