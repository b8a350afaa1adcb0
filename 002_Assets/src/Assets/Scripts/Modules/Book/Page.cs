/*
 * Models a page whose container is a Chapter and works out its position from that chapter's page
 * list and from that book's page list. Both positions are -1 whenever the chapter or the book is
 * missing.
 */
using System;
using System.Xml.Serialization;
using Castle;
using UnityEngine;

namespace CyleTia.Book 
{
	public class Page : UnitModel
	{
		public string PageColor = string.Empty;
		public string PageNumberColor = string.Empty;

		[XmlIgnore]
		public Chapter Chapter
		{
			get
			{
				// A null Container yields null, while a container of another type makes the cast
				// throw InvalidCastException.
				return (Chapter)(Container);
			}
		}

		[XmlIgnore]
		public int PageIndex
		{
			get
			{
				if (this.Chapter != null)
				{
					return this.Chapter.Pages.IndexOf(this);
				} 
				else 
				{
					return -1;
				} 
			}
		}

		[XmlIgnore]
		public int PageNumber {
			get {
                // This only logs when the chapter has no book, and the result is still -1 in that
                // case.
                if (this.Chapter != null && this.Chapter.Book == null)
                {
                    Debug.Log("found book");
                }
				if (this.Book != null) {
					// The number is zero-based, so the first page in the book's list gives 0.
					return this.Book.Pages.IndexOf(this);
				} else {
					return -1;
				}
			}
		}

		public Book Book
		{
			get
			{
                if (this.Chapter != null && this.Chapter.Book == null)
                {
                    Debug.Log("get book");
                }
				if (this.Chapter != null)
				{
					return this.Chapter.Book;
				}
				else
				{
					return null;
				}
			}
		}

        [XmlIgnore]
        public override Type ContainerType
        {
            get
            {
                return typeof(Chapter);
            }
        }
        
        [XmlIgnore]
        public override int ContainerXMLParent
        {
            get
            {
                return 2;
            }
        }
	}
}
