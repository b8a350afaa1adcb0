using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Castle.Generics;
using Castle.Layouts;
using Castle;
using Castle.Templating.Guide;
using Castle.Serialization;

namespace CyleTia {
	[XmlType("CyleTia.PageRef")]
	public class PageRef:iPage,Castle.Layouts.LayoutModelReadonly {
		
		/// <summary>
		/// UID of the target page. When it is empty, findPage logs an error and nothing resolves.
		/// </summary>
		public string PageRefID = string.Empty;
		public PageRef() {
			generateGUID();
		}
		
		/// <summary>
		/// Copies the page's UID and Name but not the page itself, so the first Page access still
		/// resolves it through Module. The ref's own UID is a fresh GUID.
		/// </summary>
		public PageRef(Page p) {
			generateGUID();
			PageRefID = p.UID;
			Name = p.Name;
		}

		private string name = string.Empty;
		[XmlAttribute("Name")]
		public string Name {
			get {
				return name;
			}
			set {
				name = value;
			}
		}
		
		/// <summary>
		/// Cached target. It stays null until findPage succeeds or the Page setter assigns it.
		/// </summary>
		protected iPage page;
		
		public event DtSerialize OnRequestSerialize;

		[XmlIgnore()]
		public virtual iPage Page {
			get {
				if(page == null)
					findPage();
				return page;
			}
			// Keeps PageRefID in step with the assigned page. Null clears it to empty.
			set {
				page = value;
				if(page != null) {
					PageRefID = ((iUnitModel)page).UID;
				} else {
					PageRefID = string.Empty;
				}
			}
		}
		
		public virtual void init(){
			findPage();
		}
		
		protected string uid = string.Empty;
		[XmlAttribute()]
		public string UID {
			get {
				return uid;
			}
			set {
				uid = value;
			}
		}
		
		public void generateGUID(){
			UID = System.Guid.NewGuid().ToString();
		}	
		
		public virtual void Dispose() {
		}

		private ModuleModel module;
		
		[XmlIgnore()]
		public virtual ModuleModel Module {
			get {
				return module;
			}
			set {
				module = value;
			}
		}
		
		private iSection trackSection;
		[XmlIgnore()]
		public iSection Section {
			get {
				return trackSection;
			}
			set {
				trackSection = value;
			}
		}
					
		/// <summary>
		/// With a null Module this returns silently and page stays null, so the next Page access
		/// tries again. A failed lookup logs a warning and also leaves page null.
		/// </summary>
		protected virtual void findPage(){
			if(PageRefID != string.Empty) {
				if(Module != null) {
					iUnitModel u = null; 
					if(Module.tryGetUnit(PageRefID,out u)){
						page = (u as iPage);
						// Runs only while page was null, so each successful resolution adds one
						// relay subscription.
						page.OnRequestSerialize += Page_OnRequestSerialize;
					}else {
						Debug.LogWarning("PageName:" + Name + " PageRef: " + UID + " cannot find page: " + PageRefID);
					}
				}
			} 
			else {
				Debug.LogError("PageRef: " + UID + " does not have a PageRefID");
			}
		}

		void Page_OnRequestSerialize()
		{
			if(OnRequestSerialize != null){
				OnRequestSerialize();
			}
		}
		
		#region iPage
		// not sure about how we want to do this, keeping a separate pageref means have to have separate interfaces
		// which this does for pageref.
		// because we want separation, cannot extend page ref, but we cannot overaload interface methods

		[XmlIgnore()]
		public Page.PageLayoutDestroy DestroyPreference {
			get {
				// With no page, reads report Controller_Default and writes are dropped.
				return (Page != null ? Page.DestroyPreference : CyleTia.Page.PageLayoutDestroy.Controller_Default);
			}
			set {
				if(Page != null) Page.DestroyPreference = value;
			}
		}
		
		[XmlIgnore()]
		public string LayoutPath {
			get {
				return (Page != null ? Page.LayoutPath : null);
			}
		}
		
		[XmlIgnore()]
		public string MainTextPath {
			get {
				return (Page != null ? Page.MainTextPath : null);
			}
		}
		
		[XmlIgnore()]
		public string EtcTextPath {
			get {
				return (Page != null ? Page.EtcTextPath : null);
			}
		}
		/// <summary>
		/// This member and the other unguarded ones that follow access Page directly, so they need
		/// a resolvable page.
		/// </summary>
		[XmlIgnore()]
		public cuiWindow TopWindow {
			get {
				return  Page.TopWindow;
			}
		}
		[XmlIgnore()]
		public Castle.dtSourceManager MainTextManager{
			get {
				return  Page.MainTextManager;
			}
		}
		[XmlIgnore()]
		public Castle.dtSourceManager EtcTextManager{
			get {
				return Page.EtcTextManager;
			}
		}
		[XmlIgnore()]
		public bool IsLoaded {
			get {
				return Page.IsLoaded;
			}
		}

		public void loadTextSource(){
			Page.loadTextSource();
		}
		
		public void unloadTextSource(){
			Page.unloadTextSource();
		}
		public void destroyTopWindow(){
			Page.destroyTopWindow();
		}
		
		[XmlIgnore()]
		public string DefaultLayout{
			get {
				return Page.DefaultLayout;
			}
		}
		
		[XmlIgnore()]
		public string DefaultMainText{
			get {
				return Page.DefaultMainText;
			}
		}
		
		[XmlIgnore()]
		public string DefaultEtcText{
			get {
				return Page.DefaultEtcText;
			}
		}

		public virtual void start(cuiWindow parent){
			Page.start(parent);
		}
		
		public virtual void end(){
			// Uses the cached field rather than Page, so ending never triggers a lookup. An
			// unresolved ref ends nothing.
			if(page != null)  
				page.end();
		}
		
		[XmlIgnore()]
		public bool ShowInProgressBar {
			get {
				return Page.ShowInProgressBar;
			}
			set {
				Page.ShowInProgressBar = value;
			}
		}
		
		
		[XmlIgnore()]
		public bool subWindow {
			get {
				return Page.subWindow;
			}
			set {
				Page.subWindow = value;
			}
		}
		[XmlIgnore()]
		public bool showBackground {
			get {
				return Page.showBackground;
			}
			set {
				Page.showBackground = value;
			}
		}
		
		[XmlIgnore()]
		public bool isCompleted {
			get {
				// Unresolved refs read as not completed and ignore writes. locked, ReferenceID and
				// Container below follow the same pattern.
				if(Page != null) 
					return Page.isCompleted;
				return false;
			}
			set {
				if(Page != null) 
					Page.isCompleted = value;
			}
		}
		[XmlIgnore()]
		public bool locked {
			get {
				if(Page != null) 
					return Page.locked;
				return false;
			}
			set {
				if(Page != null)
					Page.locked = value;
			}
		}

		[XmlIgnore()]
		public string ReferenceID {
			get {
				if(Page != null) 
					return Page.ReferenceID;
				return string.Empty;
			}
			set {
				if(Page != null)
					Page.ReferenceID = value;
			}
		}



		
		[XmlIgnore()]
		public iContainer Container {
			get {
				if(Page != null) 
					return Page.Container;
				return null;
			}
			set {
				if(Page != null)
					Page.Container = value;
			}
		}
		
		[XmlIgnore()]
		public List<BlockCondition> Block {
			get {
				if(Page != null) 
					return Page.Block;
				return null;
			}
		}
		
		[XmlIgnore()]
		public virtual Castle.Generics.ObservableEvent<BlockCondition,BlockConditionMessage> BlockCondition_ShowNext {
			get {
				if(Page != null) 
					return Page.BlockCondition_ShowNext;
				return null;
			}
			set {
				if(Page != null) 
					Page.BlockCondition_ShowNext = value;
			}
		}
		[XmlIgnore()]
		public virtual Castle.Generics.ObservableEvent<iPage,bool> OnShowInProgressBarChange {
			get {
				if(Page != null) 
					return Page.OnShowInProgressBarChange;
				return null;
			}
			set {
				if(Page != null) 
					Page.OnShowInProgressBarChange = value;
			}
		}

		[XmlIgnore()]
		public List<Widget> Widgets {
			get {
				if(Page != null) 
					return Page.Widgets;
				return null;
			}
		}
		
		public Widget getWidgetByUID(string uid){
			if(Page != null) 
				return Page.getWidgetByUID(uid);
			return null;
		}
		public BlockCondition getBlock(string name){
			if(Page != null) 
				return Page.getBlock(name);
			return null;
		}
		public BlockCondition getBlockByUID(string name){
			if(Page != null) 
				return Page.getBlockByUID(name);
			return null;
		}
		
		[XmlIgnore()]
		public string BackgroundColor {
			get {
				return Page.BackgroundColor;
			}
			set {
				Page.BackgroundColor = value;
			}
		}
		
		#endregion
		
		/// <summary>
		/// Equal to itself or to its resolved page; reading Page here may trigger a lookup. Two
		/// PageRefs compare their cached page fields by reference, so two refs whose pages are both
		/// still null compare equal.
		/// </summary>
		public override bool Equals(object obj){
			if(obj == this.Page || obj == this)
			{
				return true;			
			}
			if(obj is PageRef && obj != null) {
				return ((PageRef)obj).page == page;
			}
			return false;
		}
		
		/// <summary>
		/// Accepts either a page or another ref, through Equals.
		/// </summary>
		public bool isSamePage(iPage p)
		{
			return Equals(p);
		}
	}
}
