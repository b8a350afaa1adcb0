/*
 * Stores a book as a module of chapters and finds pages by chapter and page index, by flat page
 * index, or by UID. The Chapters setter keeps the chapter list and the base module's contents in
 * step. Pages and Containers build a new list on every read, so lookups see the current contents
 * but copy them each time.
 */
#pragma warning disable 109
using Castle.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
namespace CyleTia.Book {
	public class Book
		: ModuleModel {

		private List<Chapter> chapters = new List<Chapter>();
		public List<String> Authors;
		public string Publisher = string.Empty;
		public string DefaultPageColor = "0xfff9eb";
		public string DefaultPageNumberColor = "0x000000";
		public Book() {
		}
		
		public List<Chapter> Chapters { 
			get { return chapters; }
			// Replacing the list clears the base module and re-adds each chapter in order. The
			// value must not be null, because the loop walks it.
			set { 
				chapters = value;
				this.clear();
				foreach(Chapter c in chapters){
					this.add(c);
				}
			}	
		}
		#region iSectionContainerImplementation
		[XmlIgnore]
		public override IList<ContainerModel> Containers {
			get { return chapters.Cast<ContainerModel>().ToList().AsReadOnly(); }
		}
		#endregion
		[XmlIgnore]
		public List<Page> Pages {
			get { return this.Units.Cast<Page>().ToList(); }
		}
		/// <summary>
		/// Any exception, such as an out-of-range chapter index, becomes a false result with page
		/// set to null.
		/// </summary>
		public bool tryGetPage(int chapterIndex, int pageIndex, out Page page) {
			try {
				return Chapters[chapterIndex].tryGetPage(pageIndex, out page);
			} catch(System.Exception) {
				page = null;
				return false;
			}
		}
		public bool tryGetPage(string uid, out Page page) {
			page = null;
			foreach(Page p in Pages) {
				if(p.UID == uid) {
					page = p;
					return true;
				}			
			}
			return false;
		}
		/// <summary>
		/// pageNumber is a zero-based index into Pages, so 0 is the first unit. An out-of-range
		/// number is caught and gives false.
		/// </summary>
		public bool tryGetPage(int pageNumber, out Page page) {
			try {
				page = Pages[pageNumber];
				return true;
			} catch(Exception) {
				page = null;
				return false;
			}
		}
		public bool tryGetPageByUID(string uid, out Page page){
			page = null;
			try{
				foreach(Page p in this.Pages){
					if(p.UID == uid){
						page = p;
						return true;
					}
				}
			}catch(Exception){
			}
			return false;
		}
	}
}
/** @} **/
#pragma warning restore 109
