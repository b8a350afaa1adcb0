/*
 * A page unit of a module with layout and text defaults, completion and lock flags, block
 * conditions, widgets and effects, plus observable events for post-start, end and return.
 * start(cuiWindow) is the entry point. It parents the top window and any widget views, resolves
 * paths for utility widgets, starts widgets, block conditions and effects, resolves its own paths,
 * sends doneLoading once, runs start(), then fires onPostStart. init subscribes to each block
 * condition's ShowNext so that BlockCondition_ShowNext relays them at page level. Setting
 * isCompleted to true for the first time after initialization calls done().
 */
using UnityEngine;
using System.Xml.Serialization;
using Castle;
using Castle.Templating.Guide;
using Castle.Generics;
using DG.Tweening;
using Castle.Layouts;
using CyleTia;

namespace CyleTia {
	[XmlType("CyleTia.Page")]
	public class Page:UnitModel,TemplatableLayout,iPage,ILayoutBackgroundColor {

		public enum PageLayoutDestroy {
			/// <summary>
			/// Default is an alias with the same value. PageRef reports this value when its page is
			/// unresolved.
			/// </summary>
			Controller_Default,
			Default = Controller_Default,
			Never_Destroy,
			Always_Destroy,

		}
		private PageLayoutDestroy destroyPreference = PageLayoutDestroy.Controller_Default; 
				
		private bool _isCompleted = false;

		private Castle.Generics.ObservableEvent<Page> _onPostStart = new Castle.Generics.ObservableEvent<Page>();
		private Castle.Generics.ObservableEvent<Page> _onEnd  = new ObservableEvent<Page>();
		private Castle.Generics.ObservableEvent<Page> _onReturn = new ObservableEvent<Page>();
		
		private bool _subWindow = true;
		private bool _showBackground = true;
		/// <summary>
		/// New pages start locked, shown in the progress bar, as a sub-window with a background.
		/// </summary>
		private bool _locked = true;

		private bool _ShowInProgressBar = true;

		private string referenceID = string.Empty;

		public Page () {}

		/// <summary>
		/// Any empty argument keeps the matching "$Project_" default. Null is not empty, so null
		/// would be assigned.
		/// </summary>
		public Page(string name, string defaultLayout, string defaultMainText, string defaultEtcText) : base(name){
			if(defaultLayout != string.Empty)
				DefaultLayout = defaultLayout;
			if(defaultMainText != string.Empty)
				DefaultMainText = defaultMainText;
			if(defaultEtcText != string.Empty)
				DefaultEtcText = defaultEtcText;
		}

		public event DtSerialize OnRequestSerialize; 

		public override void init(){
			base.init();
			// Only conditions present in Block at init time get relayed.
			for(int i = 0 ; i < Block.Count ; i++){
				Block[i].ShowNext += page_blockCondition;
			}
		}

		[XmlIgnore]
		public iSection Section {
			get {
				// Casts the container, so a container that is not an iSection throws
				// InvalidCastException.
				return (iSection)Container;
			}
		}

		public virtual void start(){
			// check the page.completed flag. this can fire immediately and it's pretty  

			if(isCompleted){
				onReturn.fire(this);
			}

		}
		
		public override void end(){
		  	  // completed  do nothing. new page loads in template notifcationa
			onEnd.fire(this);
			base.end();
		}
		
		
		protected virtual void done() {
		}
		
		/// <summary>
		/// Sealed, so subclasses customise through start() and done() instead.
		/// </summary>
		public sealed override void start(cuiWindow parent)
		{
			TopWindow.Parent = parent;

			// handle widgetWithViews
			for(int i = 0 ; i < this.Widgets.Count ; i++){
				// Widgets with views get each of their own top windows parented as well.
				if(widgets[i] is WidgetWithViews){
					for(int w = 0 ; w < ((WidgetWithViews)widgets[i]).TopWindows.Count ; w++){
						((WidgetWithViews)widgets[i]).TopWindows[w].Parent = parent;
					}	
				}
			}
			for(int i = 0 ; i < this.Widgets.Count ; i++) {
				// IsAssignableFrom also matches subclasses of UtilityWidget.
				if(typeof(CyleTia.Widgets.UtilityWidget).IsAssignableFrom(this.Widgets[i].GetType())){
					resolvePaths((CyleTia.Widgets.UtilityWidget)this.Widgets[i]);
				}
			}
			for(int i = 0 ; i < this.Widgets.Count ; i++) {
				widgets[i].start();
			}
			for(int i = 0 ; i < Block.Count ; i++){
				Block[i].start(this);
			}
			
			for(int i = 0 ; i < Effects.Count ; i++) {
				Effects[i].start(ObservableEventPathResolverDel,ObjectPathResolverDel);
			}
			
			resolvePaths(this);
			
			if(sendDoneLoading){
				// The flag is cleared before notifying, so doneLoading runs only once across
				// repeated starts: first for each widget, then for the page.
				sendDoneLoading = false;
				for(int i = 0 ; i < this.Widgets.Count ; i++){
					widgets[i].doneLoading();
				}
				doneLoading();
			}
			
			start();
			
			onPostStart.fire(this);
		}

		[XmlIgnore]
		public ObservableEvent<Page> onPostStart {
			get {
				return _onPostStart;
			}
			set {
				_onPostStart = value;
			}
		}
		
		[XmlIgnore]
		public ObservableEvent<Page> onEnd {
			get {
				return _onEnd;
			}
			set {
				_onEnd = value;
			}
		}

		[XmlIgnore]
		public ObservableEvent<Page> onReturn {
			get {
				return _onReturn;
			}
			set {
				_onReturn = value;
			}
		}

		public PageLayoutDestroy DestroyPreference {
			get {
				return destroyPreference;
			}
			set {
				destroyPreference = value;
			}
		}
		
		public bool ShowInProgressBar {
			get {
				return _ShowInProgressBar;
			}
			set {
				// Fires only on a real change, so setting the same value is a no-op.
				if(_ShowInProgressBar != value){
					_ShowInProgressBar = value;
					_OnShowInProgressBarChange.fire(this,value);
				}
			}
		}
		
		public bool subWindow {
			get {
				return _subWindow;
			}
			set {
				_subWindow = value;
			}
		}

		public bool showBackground {
			get {
				return _showBackground;
			}
			set {
				_showBackground = value;
			}
		}
								
		[Castle.Serialization.Attribute("EditorHide","",(System.Type)null)]
		public bool isCompleted {
			get {
				return _isCompleted;
			}
			set {
				// Computed from the old value before assignment. For example, false to true while
				// initialized calls done(); setting true again does not; a false to true change
				// before initialization stores the flag but never calls done() for it.
				bool pass = (!_isCompleted && isInitialized && value);
				_isCompleted = value;			
				if(pass)
					done();
			}
		}
		
		[Castle.Serialization.Attribute("EditorHide","",(System.Type)null)]
		public bool locked {
			get {
				return _locked;
			}
			set {
				_locked = value;
			}
		}

		[XmlAttribute]
		public string ReferenceID {
			get {
				return referenceID;
			}
			set {
				referenceID = value;
			}
		}

		string _backgroundColor = "#FFF9EB";
		
		public string BackgroundColor {
			get {
				return _backgroundColor;
			}
			set {
				_backgroundColor = value;
			}
		}

		protected Castle.Generics.ObservableEvent<BlockCondition,BlockConditionMessage> blockCondition_showNext = new Castle.Generics.ObservableEvent<BlockCondition,BlockConditionMessage>();
		[XmlIgnore]
		public virtual Castle.Generics.ObservableEvent<BlockCondition,BlockConditionMessage> BlockCondition_ShowNext {
			get {
				return blockCondition_showNext;
			}
			set {
				blockCondition_showNext = value;
			}
		}

		/// <summary>
		/// Relays a block condition's ShowNext to page-level listeners.
		/// </summary>
		void page_blockCondition (BlockCondition b, BlockConditionMessage m){
			BlockCondition_ShowNext.fire(b,m);
		}
		
		protected Castle.Generics.ObservableEvent<iPage,bool> _OnShowInProgressBarChange = new Castle.Generics.ObservableEvent<iPage,bool>();
		[XmlIgnore]
		public virtual Castle.Generics.ObservableEvent<iPage,bool> OnShowInProgressBarChange {
			get {
				return _OnShowInProgressBarChange;
			}
			set {
				_OnShowInProgressBarChange = value;
			}
		}
		
		/// <summary>
		/// Raises OnRequestSerialize, which a resolved PageRef relays to its own listeners.
		/// </summary>
		protected void RequestSerialize(){

			if(OnRequestSerialize != null){
				OnRequestSerialize();
			}
		}
		
		/// <summary>
		/// Default names used unless the constructor receives non-empty values. The properties
		/// below are XmlIgnore, so these are not saved.
		/// </summary>
		string defaultLayout = "$Project_DefaultPageLayout";
		string defaultMainText = "$Project_DefaultPageMainText";
		string defaultEtcText = "$Project_DefaultPageEtcText";

		[System.Xml.Serialization.XmlIgnore()]
		public string DefaultLayout{
			get {
				return defaultLayout;
			}
			set {
				defaultLayout = value;
			}
		}
		
		[System.Xml.Serialization.XmlIgnore()]
		public string DefaultMainText{
			get {
				return defaultMainText;
			}
			set {
				defaultMainText = value;
			}
		}
		
		[System.Xml.Serialization.XmlIgnore()]
		public string DefaultEtcText{
			get {
				return defaultEtcText;
			}
			set {
				defaultEtcText = value;
			}
		}

		[XmlIgnoreAttribute]
		public override System.Type ContainerType {
			get {
				return typeof(CyleTia.Guide.Section);
			}
		}
		
		[XmlIgnoreAttribute]
		public override int ContainerXMLParent {
			get {
				return 2;
			}
		}

		
		public override bool Equals(object obj)
		{
			// A PageRef is handed to PageRef.Equals, which compares against its resolved page, so
			// equality holds from either side.
			if (obj == this)
		    {
		        return true;			
		    }
	        if(obj is PageRef && obj != null) {
	        	return ((PageRef)obj).Equals(this);
	        }
	        return false;
		}
		
		public bool isSamePage(iPage p)
		{
			return Equals(p);
		}
	}
}
