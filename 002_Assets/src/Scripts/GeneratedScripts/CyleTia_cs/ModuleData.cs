#pragma warning disable 109
using Castle;
using Castle.Serialization;
using System;
using System.Xml.Serialization;
namespace CyleTia {
	/// <summary>
	/// A piece of data a module keeps for its pages and widgets (answers, results), found by "data://UID" or "data://Name".
	/// Subclasses are written with their xsi:type inside the module's ModuleData list.
	/// </summary>
	[XmlType("CyleTia.ModuleData")]
	public abstract class ModuleData
		: iNamed
		, iGloballyUniqueID
		, iSerializable {
		private string name = string.Empty;
		protected string uid = string.Empty;

		/// <summary>
		/// Every new instance gets a fresh GUID. On XML load, XmlSerializer runs this constructor
		/// first and then sets UID from the attribute, so the stored UID replaces the generated
		/// one.
		/// </summary>
		public ModuleData() {
			generateGUID();
		}
		public ModuleData(string name) {
			generateGUID();
			this.name = name;
		}

		[XmlAttribute]
		public string Name {
			get { return this.name; }
			set { this.name = value; }
		}

		[XmlAttribute]
		public string UID {
			get { return this.uid; }
			set { this.uid = value; }
		}

		public void generateGUID() {
			this.UID = Guid.NewGuid().ToString();
		}
	}
}
/** @} **/
#pragma warning restore 109
