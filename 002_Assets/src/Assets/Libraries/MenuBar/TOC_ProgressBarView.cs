using System;
using Castle;
using Castle.Units;
using Castle.Utilities;
using ProgressBar;
using UnityEngine;

namespace CyleTia.Book
{
	public class TOC_ProgressBarView : IDisposable, TOCView 
	{
		#region TopWindow
		protected cuiWindow _content;
		protected cuiWindow topWindow;
		protected cuiScrollingWindow contentArea;
		
		protected Page content;

		protected SectionList sections;
		#endregion
		
		#region Progress Bar
		public BidirectionalProgressBarController bar;
		#endregion


		public TOC_ProgressBarView() 
		{
			initTopWindow();

			// Build the basic list of chapters/sections and pages (aka sections/entries)
			sections = new SectionList();
			Section chapter1 = new Section("1", "NewProgressBar.ProgressBarSection.Red", "1", true, false, false);
			chapter1.Entries.Add(new global::ProgressBar.Entry("entry1", "none", "page1", true, false, false,  "NewProgressBar.ProgressBarPage.Red", string.Empty));
			chapter1.Entries.Add(new global::ProgressBar.Entry("entry2", "none", "page2", true, false, false, "NewProgressBar.ProgressBarPage.Red", string.Empty));
			chapter1.Entries.Add(new global::ProgressBar.Entry("entry3", "none", "page3", true, false, false, "NewProgressBar.ProgressBarPage.Red", string.Empty));
			sections.Sections.Add(chapter1);

			initProgressBar(sections);
		}
		
		public TOC_ProgressBarView(SectionList sections) 
		{
			initTopWindow();
			initProgressBar(sections);
		}

		public TOC_ProgressBarView(string loadSectionList) 
		{
			initTopWindow();

			// Build the basic list of chapters/sections and pages (aka sections/entries)
			initProgressBar(cauSerializer.deserializeFromResources<SectionList>(loadSectionList));
		}

		public event TOC_ChaptersEvent onChangeChapter;
		public event TOC_ChapterPageEvent onChangePage;
		
		public virtual void Dispose()
		{
			Debug.Log("~TOC_ProgressBarView");

			topWindow.destroy();
			contentArea.destroy();
			bar.Dispose();
		}

		
		private void initTopWindow ()
		{
			// Create the top window
			topWindow = cuiColorWindow.makeColorWindow(null, "0x131313", "TOC_ProgressBarView");
			topWindow.RelativePos = new Vector2f(0,0);
			topWindow.RelativeSize = new Vector2f (1,1);
			
			// Create the content area for the Pages as they come in
			contentArea = cuiScrollingWindow.makeScrollingWindow(topWindow, "ContentArea");
			contentArea.RelativePos = new Vector2f (0.2f, 0.04f);
			contentArea.RelativeSize = new Vector2f (0.8f, 0.8f);
		}

		/// <summary>
		/// Called during the initialization of the View, this sets up the Progress Bar structure.
		/// </summary>
		/// <param name="sections">List of Sections to create on the ProgressBar</param>
		private void initProgressBar(SectionList sections) 
		{
			this.sections = sections;
			// Create the Progress Bar controller with the sections
			bar = new BidirectionalProgressBarController(sections.Sections);

			bar.SideAlignment = ProgressBarController.SIDE_ALIGNMENT.LEFT;
			
			bar.EntryArea.Parent = topWindow;
			bar.SectionArea.Parent = topWindow;
			bar.RelativeWidth = 0.2f;
			bar.VerticalRelativePosition = 0.05f;
			bar.ProgressBarSectionOpen += openSection;		// Whenever a section is opened from the TOC, call this function
			bar.PreventSectionDeselect = true;
			bar.SectionButtonHeight = 0.08f;
			
			bar.toggleButtonEvent+=openEntry;
		}
		#region Event Handling
		private void openSection (ProgressBarController sender, int sectionNum)
		{
			if(onChangeChapter!=null)
			{
				onChangeChapter(this, sectionNum);
			}			
		}
		
		private void openEntry(string entryUID)
		{
			if(onChangePage!=null)
			{
				//The sequence/loop might be removed if we can enforce that the navigation will always use the PageUID rather than the Name.
				for(int i=0; i<sections.Sections.Count;i++)
				{
					for(int j=0; j<sections.Sections[i].Entries.Count;j++)
					{
						if(sections.Sections[i].Entries[j].UID==entryUID)
						{
							onChangePage(this, i,j);
							return;
						}
					}
				}
			}
		}
		public void openChapter(Chapter ch)
		{
			bar.openSection(ch.UID);
		}

		public void focusPage(Page page)
		{
			bar.focusEntry(page.UID);
		}
		#endregion

		public cuiWindow TopWindow
		{
			get { return topWindow; }
		}
		
		public cuiWindow Content
		{
			get
			{
				return _content;
			}
			set
			{
				if(_content!=null)
				{
					_content.Parent=null;
				}
				
				_content = value;
				
				if(_content!=null)
				{
					_content.Parent = contentArea;
				}
			}
		}
		
		public string PageColor
		{
			get{ return string.Empty;}
			set{}
		}
		
		private void updatePageColor()
		{
			if (content != null)
			{
				if (content.PageColor != string.Empty)
				{
					PageColor = content.PageColor;
				}
				else if (content.Book != null)
				{
					PageColor = content.Book.DefaultPageColor;
				}
			}
		}

		public static SectionList generateSectionList(Book book)
		{
			SectionList sectionList = new SectionList();
			
			// Create the section list and corresponding pages using Book class
			foreach(Chapter chapter in book.Chapters)
			{
				// Build the section list to create the ProgressBar on the Menu Bar
				Section section = new Section(chapter.UID, 
				                              "NewProgressBar.ProgressBarSection."+chapter.TOC_Color,
				                              chapter.title, 
				                              true, 
				                              false, 
				                              false);
				
				// Add all the entries to this chapter
				foreach(Page page in chapter.Pages)
				{
					section.Entries.Add(new global::ProgressBar.Entry(page.UID, page.GetType().ToString(), page.Name, true, false, false,
					                              "ProgressBar/Resources/Layouts/ProgressBar/NewProgressBar/NewProgressBarPage_Outline.xml",
					                              "Project/Resources/Images/PagePreviews/"+page.UID+".png")
					                    );
				}
				
				sectionList.Sections.Add(section);
			}			
			
			return sectionList;
		}
	}
}
