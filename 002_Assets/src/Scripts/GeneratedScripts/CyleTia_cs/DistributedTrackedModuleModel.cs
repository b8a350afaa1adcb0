#pragma warning disable 109
using Castle;
using Castle.Serialization;
using Castle.Utilities;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace CyleTia {
	/// <summary>
	/// A tracked module whose pages are kept in files of their own: the module XML lists a <see cref="PageFileInfo"/>
	/// for each page (file path, where to read it from), the tracks point at them by page UID, and each page is read
	/// from its file when first used. Saving writes the touched pages into the save directory, then the module XML.
	/// </summary>
	public class DistributedTrackedModuleModel
		: TrackedModuleModel {

		private string directoryPath = ".";
		private List<PageFileInfo> pageFiles = new List<PageFileInfo>();

		public DistributedTrackedModuleModel() {
		}

		/// <summary>
		/// The files of the pages of this module.
		/// </summary>
		[XmlArray("PageFiles")]
		[XmlArrayItem("PageFile", typeof(PageFileInfo))]
		public List<PageFileInfo> PageFiles {
			get { return this.pageFiles; }
			set { this.pageFiles = value; }
		}

		/// <summary>
		/// The directory the page file paths are relative to ("." for the resources).
		/// </summary>
		[XmlIgnore]
		public string DirectoryPath {
			get { return this.directoryPath; }
			set {
				this.directoryPath = value;
				for(int i = 0; i < this.pageFiles.Count; i++) {
					this.pageFiles[i].DirectoryPath = value;
				}
			}
		}

		/// <summary>
		/// Finds a page file by the UID of its page (the page is read from its file when first used), else a unit of the containers.
		/// </summary>
		public override bool tryGetUnit(string uid, out iUnitModel unit) {
			PageFileInfo file = this.pageFiles.Find(p => p.UID == uid);
			if(file != null) {
				file.Module = this;
				file.DirectoryPath = this.directoryPath;
				unit = file;
				return true;
			}
			return base.tryGetUnit(uid, out unit);
		}

		/// <summary>
		/// Saves the pages that were used since they were last saved into <paramref name="directoryPath"/>, then the module
		/// itself to <paramref name="pathToModelXML"/> in that directory.
		/// </summary>
		public void serialize<T>(string directoryPath, string pathToModelXML)
			where T : DistributedTrackedModuleModel {
			for(int i = 0; i < this.pageFiles.Count; i++) {
				if(this.pageFiles[i].Touched_Unsaved) {
					this.pageFiles[i].serializePageToDirectory(directoryPath);
				}
			}
			this.DirectoryPath = directoryPath;
			cauSerializer.serializeToFile<T>((T)(object)this, UnityPaths.Join(directoryPath, pathToModelXML));
		}
	}
}
/** @} **/
#pragma warning restore 109
