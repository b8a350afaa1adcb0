#pragma warning disable 109
using Castle;
using Castle.Serialization;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace CyleTia {
	/// <summary>
	/// The model of one module of a project (a book, case, guide, glossary...): named containers (chapters, sections)
	/// that hold the units (pages), plus the module's data items.
	/// The XML serializer fills the lists without calling their setters, so <see cref="init"/> (and, for units it
	/// has not reached yet, <see cref="tryGetUnit"/>) links every container and unit back to this module and
	/// initialises the units.
	/// </summary>
	public abstract class ModuleModel
		: iModuleModel
		, iSerializableInitialize {
		private string name = string.Empty;
		protected string uid = string.Empty;
		private string lastSerializationDateTime = string.Empty;
		private List<ModuleData> data = new List<ModuleData>();
		private List<ContainerModel> addedContainers = new List<ContainerModel>();

		public ModuleModel() {
			isInitialized = false;
			generateGUID();
		}

		[XmlIgnore]
		public bool isInitialized {
			get;
			private set;
		}

		#region iNamed implementation.
		[XmlAttribute]
		public string Name {
			get { return this.name; }
			set { this.name = value; }
		}
		#endregion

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
		/// Stamped by the serializer each time the module is saved.
		/// </summary>
		public string LastSerializationDateTime {
			get { return this.lastSerializationDateTime; }
			set { this.lastSerializationDateTime = value; }
		}

		/// <summary>
		/// The data items of this module ("data://" paths).
		/// </summary>
		[XmlArray("ModuleData")]
		[XmlArrayItem("Data", typeof(ModuleData))]
		public List<ModuleData> Data {
			get { return this.data; }
			set { this.data = value; }
		}

		/// <summary>
		/// The containers (chapters, sections) of this module.
		/// </summary>
		[XmlIgnore]
		public virtual IList<ContainerModel> Containers {
			get { return new List<ContainerModel>().AsReadOnly(); }
		}

		/// <summary>
		/// All units (pages) of all containers, in order.
		/// </summary>
		[XmlIgnore]
		public virtual IList<iUnitModel> Units {
			get {
				List<iUnitModel> units = new List<iUnitModel>();
				IList<ContainerModel> containers = this.Containers;
				for(int i = 0; i < containers.Count; i++) {
					units.AddRange(containers[i].Units);
				}
				return units.AsReadOnly();
			}
		}

		/// <summary>
		/// Links the containers and units to this module and initialises the units.
		/// </summary>
		/// <returns><c>true</c> if the model was already initialised (nothing done), <c>false</c> otherwise.</returns>
		public virtual bool init() {
			if(this.isInitialized) {
				return true;
			}
			this.isInitialized = true;
			IList<ContainerModel> containers = this.Containers;
			for(int i = 0; i < containers.Count; i++) {
				this.link(containers[i], true);
			}
			return false;
		}

		/// <summary>
		/// Forgets the containers added with <see cref="add"/> (called by the list setters before adding the new list).
		/// </summary>
		public void clear() {
			for(int i = 0; i < this.addedContainers.Count; i++) {
				if(this.addedContainers[i].Module == this) {
					this.addedContainers[i].Module = null;
				}
			}
			this.addedContainers.Clear();
		}

		/// <summary>
		/// Adds a container to this module: the container and its units get linked to this module.
		/// </summary>
		public void add(ContainerModel container) {
			if(container == null) {
				return;
			}
			this.addedContainers.Add(container);
			this.link(container, false);
		}

		/// <summary>
		/// Finds a unit (page) of this module by its UID; links and initialises it if <see cref="init"/> has not reached it yet.
		/// </summary>
		public virtual bool tryGetUnit(string uid, out iUnitModel unit) {
			IList<ContainerModel> containers = this.Containers;
			for(int i = 0; i < containers.Count; i++) {
				IList<iUnitModel> units = containers[i].Units;
				for(int j = 0; j < units.Count; j++) {
					if(units[j] != null && units[j].UID == uid) {
						unit = units[j];
						if(containers[i].Module != this) {
							containers[i].Module = this;
						}
						this.linkUnit(unit, containers[i], true);
						return true;
					}
				}
			}
			unit = null;
			return false;
		}

		public ModuleData getModuleDataByUID(string uid) {
			return this.data.Find(d => d != null && d.UID == uid);
		}

		public ModuleData getModuleDataByName(string name) {
			return this.data.Find(d => d != null && d.Name == name);
		}

		public virtual void Dispose() {
			IList<iUnitModel> units = this.Units;
			for(int i = 0; i < units.Count; i++) {
				if(units[i] != null) {
					units[i].Dispose();
				}
			}
		}

		private void link(ContainerModel container, bool initUnits) {
			if(container == null) {
				return;
			}
			container.Module = this;
			IList<iUnitModel> units = container.Units;
			for(int i = 0; i < units.Count; i++) {
				this.linkUnit(units[i], container, initUnits);
			}
		}

		private void linkUnit(iUnitModel unit, ContainerModel container, bool initUnit) {
			if(unit == null) {
				return;
			}
			if(unit.Container != container) {
				unit.Container = container;
			}
			if(unit.Module != this) {
				unit.Module = this;
			}
			UnitModel model = unit as UnitModel;
			if(initUnit && model != null && !model.isInitialized) {
				model.init();
			}
		}
	}
}
/** @} **/
#pragma warning restore 109
