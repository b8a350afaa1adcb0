/*
 * Entry derives from Page and adds no members of its own.
 */
using Castle.Layouts;
using System.Xml.Serialization;

namespace CyleTia.Book {
	public class Entry : Page {
		public Entry() {
		}
	}
}
