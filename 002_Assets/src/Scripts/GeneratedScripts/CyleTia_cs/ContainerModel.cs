#pragma warning disable 109
using Castle;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace CyleTia {
	/// <summary>
	/// A container of units (pages) inside a module: a book chapter, a case or guide section, a reference section.
	/// Subclasses give their own page list through <see cref="Units"/>.
	/// </summary>
	public class ContainerModel
		: iContainer
		, iLayoutContainer
		, iNamed
		, iGloballyUniqueID {

		/// <summary>
		/// How many XML levels above a contained object this container is written
		/// (a widget: Widget, Widgets, Page, Pages, then the container).
		/// </summary>
		public enum XMLParent {
			Template = 4
		}

		private string name = string.Empty;
		protected string uid = string.Empty;
		private string _TOC_Color = String.Empty;
		private string _Entry_Color = String.Empty;
		private AccessLevelRight _AccessLevel = AccessLevelRight.VISIBLE;
		private bool _Subsection = false;
		private bool _locked = false;
		private ModuleModel module;
		private List<iUnitModel> addedUnits = new List<iUnitModel>();

		public ContainerModel() {
			generateGUID();
		}

		#region iNamed implementation.
		[XmlAttribute]
		public string Name {
			get { return this.name; }
			set { this.name = value; }
		}
		#endregion

		/// <summary>
		/// The title shown for this container (its name).
		/// </summary>
		[XmlIgnore]
		public string title {
			get { return this.Name; }
			set { this.Name = value; }
		}

		#region iGloballyUniqueID implementation.
		[XmlAttribute]
		public string UID {
			get { return this.uid; }
			set { this.uid = value; }
		}
		public void generateGUID() {
			this.UID = Guid.NewGuid().ToString();
		}
		#endregion

		/// <summary>
		/// Colour suffix of the progress bar / TOC button of this container.
		/// </summary>
		[XmlAttribute]
		public string TOC_Color {
			get { return _TOC_Color; }
			set { _TOC_Color = value; }
		}

		/// <summary>
		/// Colour suffix of the progress bar buttons of the entries (pages) of this container.
		/// </summary>
		[XmlAttribute]
		public string Entry_Color {
			get { return _Entry_Color; }
			set { _Entry_Color = value; }
		}

		public AccessLevelRight AccessLevel {
			get { return _AccessLevel; }
			set { _AccessLevel = value; }
		}

		public bool Subsection {
			get { return _Subsection; }
			set { _Subsection = value; }
		}

		public bool locked {
			get { return _locked; }
			set { _locked = value; }
		}

		[XmlIgnore]
		public ModuleModel Module {
			get { return this.module; }
			set { this.module = value; }
		}

		/// <summary>
		/// The units (pages) of this container.
		/// </summary>
		[XmlIgnore]
		public virtual IList<iUnitModel> Units {
			get { return new List<iUnitModel>().AsReadOnly(); }
		}

		/// <summary>
		/// Forgets the units added with <see cref="add"/> (called by the list setters before adding the new list).
		/// </summary>
		public void clear() {
			for(int i = 0; i < this.addedUnits.Count; i++) {
				if(this.addedUnits[i].Container == this) {
					this.addedUnits[i].Container = null;
				}
			}
			this.addedUnits.Clear();
		}

		/// <summary>
		/// Adds a unit to this container: the unit gets linked to this container and its module.
		/// </summary>
		public void add(iUnitModel unit) {
			if(unit == null) {
				return;
			}
			this.addedUnits.Add(unit);
			unit.Container = this;
			if(this.module != null) {
				unit.Module = this.module;
			}
		}
	}
}
/** @} **/
#pragma warning restore 109
