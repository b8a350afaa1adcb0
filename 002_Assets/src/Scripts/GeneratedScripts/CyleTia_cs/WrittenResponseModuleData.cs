/*
 * Stores a written response as a list of revisions plus the current text. Both constructors
 * subscribe OnAddItem to the revision list's Added event, so each revision added to that list
 * becomes the current text. CurrentText can also be set directly.
 */
#pragma warning disable 109
using Castle;
using Castle.Serialization;
using System;
using System.Xml.Serialization;
using Castle.Generics;
//using Attribute = Castle.Serialization.Attribute;
namespace CyleTia {
	[XmlType("CyleTia.WrittenResponseModuleData")] // Prevents run-time errors related to serialization when renaming this class.
	public abstract class WrittenResponseModuleData : ModuleData {
		private String currentText;
		private ObservedList<string> revisions = new ObservedList<string>();

		public WrittenResponseModuleData(){
			if(this.revisions.Count > 0){ currentText = this.revisions[revisions.Count - 1]; }
			this.revisions.Added += new Action<string>(OnAddItem);
		}

		public WrittenResponseModuleData(string name) : base(name){
			if(this.revisions.Count > 0){ currentText = this.revisions[revisions.Count - 1]; }
			this.revisions.Added += new Action<string>(OnAddItem);
		}

		[XmlArrayItem("Revision")]
		[XmlArray("Revisions")]
		[Attribute("EditorHide")]
		public ObservedList<string> Revisions{
			get{ return this.revisions; }
			set{
				this.revisions = value;
			}
		}

		[Attribute("EditorHide")]
		public string CurrentText{
			get{ return this.currentText; }
			set{
				this.currentText = value;
			}
		}

		/// <summary>
		/// The added string replaces currentText, so the latest addition wins. For example, adding
		/// "a" and then "b" leaves "b".
		/// </summary>
		private void OnAddItem(string item){
			currentText = item;
		}
	}
}
/** @} **/
#pragma warning restore 109
