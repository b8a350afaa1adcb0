using System.Collections.Generic;
using Castle;

namespace CyleTia
{
	/// <summary>
	/// A model that can build its own layout (window data and dynamic texts) from its settings.
	/// </summary>
	public interface GeneratedLayout
	{
		/// <summary>Builds the layout from the current settings.</summary>
		bool Generate(out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText);

		/// <summary>Builds the layout from scratch, dropping what was generated before.</summary>
		bool CleanGenerate(out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText);
	}
}
