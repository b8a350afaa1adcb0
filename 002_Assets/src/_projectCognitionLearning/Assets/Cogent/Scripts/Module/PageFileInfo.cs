/*
 * A PageRef variant whose page lives in its own file. In play mode it loads from
 * DirectoryPath/FilePath using DeserializeMode, falling back to Resource when a Project load
 * fails; otherwise it reads "Assets/" + FilePath. After a load or save it copies the page's Name
 * and UID, gives the page its Module, and relays block-condition ShowNext through its own event.
 * Touched_Unsaved marks a page that was started since the last save.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;
using Castle.Templating.Guide;
using Castle.Utilities;

using UnityEngine;
using Debug=UnityEngine.Debug;
using Castle.Layouts;
using Castle.Properties;
using Castle.Serialization;



namespace CyleTia {
	[XmlType("CyleTia.PageFileInfo")]
	public class PageFileInfo:PageRef {
		
		/// <summary>
		/// Not saved, so it defaults to "." until serializePageToDirectory sets it.
		/// </summary>
		[XmlIgnore()]
		public string DirectoryPath = ".";
		
		/// <summary>
		/// Elapsed milliseconds from the last play-mode save, stored as strings.
		/// </summary>
		public string serializeTime;
		public string writeTime;

		public string ResourceFilePath = string.Empty;
		public string FilePath = string.Empty;

		protected Castle.Generics.ObservableEvent<BlockCondition,BlockConditionMessage> blockCondition_showNext = new Castle.Generics.ObservableEvent<BlockCondition,BlockConditionMessage>();

		/// <summary>
		/// This hides PageRef.Page rather than overriding it, so code holding a PageRef reaches the
		/// base getter. Both getters call the overridden findPage, so either way the file is
		/// loaded.
		/// </summary>
		[XmlIgnore()]
		public virtual iPage Page {
			get {
				if(page == null)
					findPage();
				return page;
			}
		}

		[XmlIgnore()]
		public bool Touched_Unsaved {
			get;
			protected set;
		}


		cauSerializer.DeserializeMode _DeserializeMode = cauSerializer.DeserializeMode.Resource;
		[Castle.Serialization.Attribute("EditorHide","",(System.Type)null)]
		public cauSerializer.DeserializeMode DeserializeMode {
			get {
				return _DeserializeMode;
			}
			set {
				_DeserializeMode = value;
			}
		}
		
		
		public PageFileInfo () {
			Touched_Unsaved = false;
		}
		
		public PageFileInfo(Page p) : base(p) {
			// Starts as touched when the page is already loaded. UID is replaced with the page's
			// own UID.
			Touched_Unsaved = p.IsLoaded;
			UID = p.UID;

		}

		[XmlIgnore()]
		public virtual ModuleModel Module {
			get {
				return base.Module;
			}
			set {
				base.Module = value;
			}
		}
		
		// gets the page via file services
		public override void start(cuiWindow parent){
			base.start(parent);
			// Starting marks the page as touched until the next serializePage.
			Touched_Unsaved = true;
		}
		public override void end(){
			base.end();
		}

		// This page is not part of the layout hierarchy.
		// it is not "initted" via a trigger"or added in the children list
		public override void init(){
			deserializePage();
		}
		
		/// <summary>
		/// Every call reloads from file, so the first Page access deserializes the page.
		/// </summary>
		protected override void findPage(){
			deserializePage();
		}
		
		[XmlIgnore()]
		public override Castle.Generics.ObservableEvent<BlockCondition,BlockConditionMessage> BlockCondition_ShowNext {
			get {
				return blockCondition_showNext;
			}
			set {
				blockCondition_showNext = value;
			}
		}

		
		
		protected void deserializePage(){
			if(Application.isPlaying) {
				Debug.Log("<color=blue>deserializePage() " + Name + " " + UnityPaths.Join(new string[] { DirectoryPath, FilePath }) +"</color>");
				
				page = cauSerializer.deserialize<Page>(DeserializeMode,UnityPaths.Join(new string[] { DirectoryPath, FilePath }));
				// Only a failed Project load falls back to Resource. A failed Resource load is not
				// retried.
				if(page == null && DeserializeMode == cauSerializer.DeserializeMode.Project) {
					Debug.LogError("<color=blue>deserializePage() " + Name + " FAILED FROM FILE !! REVERTING TO RESOURCES </color>");
					page = cauSerializer.deserialize<Page>(cauSerializer.DeserializeMode.Resource,UnityPaths.Join(new string[] { DirectoryPath, FilePath }));
                }
			}
			else {
				page = cauSerializer.deserializeFromFile<Page>("Assets/" + FilePath);
			}

			Name = page.Name;
			UID = page.UID;
			page.Module = Module;

			// Block forwards to the page that was just loaded, so the subscriptions go onto its
			// conditions.
			for(int i = 0 ; i < Block.Count ; i++){
				Block[i].ShowNext += page_blockCondition;
			}
		}

		void page_blockCondition (BlockCondition b, BlockConditionMessage m){
			BlockCondition_ShowNext.fire(b,m);
		}
		
		public void serializePageToDirectory(string directoryPath)
		{
			// Switches later loads to the project directory being written to.
			DeserializeMode = cauSerializer.DeserializeMode.Project;
			DirectoryPath = directoryPath;
			serializePage();
		}
		
		public void serializePage()
		{
			
			if(Application.isPlaying) {
				Stopwatch stopWatch = System.Diagnostics.Stopwatch.StartNew();
				stopWatch.Start();
				// Page reloads from file first if no page is cached.
				System.Xml.XmlNode n = cauSerializer.serialize(Page,typeof(Page));
				stopWatch.Stop();
				serializeTime = stopWatch.ElapsedMilliseconds.ToString();
				stopWatch.Reset();
				
				stopWatch.Start();
				cauSerializer.writeToFile(n,UnityPaths.Join(new string[] { DirectoryPath, FilePath }),true,false);
				stopWatch.Stop();
				writeTime = stopWatch.ElapsedMilliseconds.ToString();
				stopWatch.Reset();
				
				Debug.Log(string.Format("<color=blue>Page {0} SerializeTime {1}ms  WriteTime {2}ms</color>",Name, serializeTime,writeTime));
			}
			else {
				cauSerializer.serializeToFile<Page>((Page)Page,"Assets/" + FilePath);
			}

			Name = page.Name;
			UID = page.UID;
			page.Module = Module;
			// Cleared only after the write, together with the Name and UID refresh.
			Touched_Unsaved = false;
		}
		
	}
}
