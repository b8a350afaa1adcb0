/*
 * A container model whose units are Page objects serialized under a Pages element. Setting Pages
 * rebuilds the container by clearing it and adding each page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;

namespace CyleTia {
	[XmlType("CyleTia.PageContainer")]
	public class PageContainer:ContainerModel {
		
		private List<Page> pages = new List<Page>();
		
		public PageContainer () {
		}

		[XmlArrayItem("Page", typeof(Page))]
		[XmlArray("Pages")]
		public List<Page> Pages {
			get {
				return pages;
			}
			set {
				pages = value;
				// Deserialization assigns the list through this setter, so every page gets
				// registered through add.
				clear();
				foreach(Page p in pages){
					add(p);
				}
			}
		}
		
		[XmlIgnore()]
		public override IList<iUnitModel> Units {
			get {
				// ToList makes a copy, so the returned read-only list does not follow later
				// changes to pages.
				return pages.Cast<iUnitModel>().ToList().AsReadOnly();
			}
		}
		
	}
	
}
