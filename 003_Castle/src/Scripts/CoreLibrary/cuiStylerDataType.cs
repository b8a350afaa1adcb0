using System.Collections.Generic;

namespace Castle
{
	/// <summary>
	/// How a styler is represented in a layout (wdt-styler): its type, name and attributes.
	/// </summary>
	public class cuiStylerDataType {
		public string type;
		public string name;
		public List<cuiAttributePair> attributes = new List<cuiAttributePair>();

		public cuiStylerDataType() {
		}
	}
}
