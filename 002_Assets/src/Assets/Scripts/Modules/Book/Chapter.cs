/*
 * Models a chapter of a book as a container whose units are its pages. The owning module is stored
 * in the inherited Module property and read back as a Book. Assigning Pages rebuilds the container
 * through the inherited clear and add.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Castle;
using Castle.UI;
using Castle.Serialization;
using Castle.Generics;
using Castle.Audio;
using CyleTia;
using System.Xml.Serialization;

namespace CyleTia.Book
{
    public class Chapter : ContainerModel
    {
        [XmlIgnore]
        public Book Book
        {
            get
            {
                // The explicit cast throws if Module holds anything other than a Book. A null
                // Module gives null, which ChapterIndex checks for.
                return (Book)this.Module;
            }
            set
            {
                this.Module = value;
            }
        }

        protected List<Page> pages;
        public List<Page> Pages
        {
            get
            {
                return pages;
            }
            set
            {
                pages = value;
                // Clearing first makes the container hold exactly the new pages rather than a
                // merge with the old ones.
                clear();
                foreach (Page p in pages)
                {
                    add(p);
                }
            }
        }

        [XmlIgnore]
        public int ChapterIndex
        {
            get
            {
                if (this.Book != null)
                {
                    // IndexOf also gives -1 when the book does not list this chapter.
                    return this.Book.Chapters.IndexOf(this);
                }
                else
                {
                    return -1;
                }
            }
        }
        
        [XmlElement]
        public Page Page { get; set; }
        /// <summary>
        /// Any exception from the lookup gives false. With three pages, a pageNum of 3 or -1 gives
        /// false, and so does a null Pages.
        /// </summary>
        public bool tryGetPage(int pageNum, out Page page)
        {
            try
            {
                page = Pages[pageNum];
                return true;
            }
            catch 
            {
                page = null;
                return false;
            }
        }
        [XmlIgnore]
        public override IList<iUnitModel> Units
        {
            // A null pages list gives an empty list. The result is a new read-only snapshot, so
            // later changes to pages do not show in it.
            get { return (from p in (pages ?? new List<Page>()) select (iUnitModel)p).ToList().AsReadOnly(); }
        }

    }
}
