/*
 * Base for units that own widgets, conditional effects and block conditions, and that hand layout
 * and text loading to a private LayoutModelBase. Construction gives the unit an 8-character UID
 * and subscribes onLayoutModelLoadUI to the layout's OnLoadUI, so a subclass's loadUI runs when
 * the layout reports its UI loaded. start gives the unit's and widgets' top windows a parent,
 * resolves paths, starts widgets and effects, and sends doneLoading once per UI load. end removes
 * those parents again. Reading Widgets points each widget's Container and Unit at this unit.
 */
#pragma warning disable 109
using Castle;
using Castle.Generics;
using Castle.Layouts;
using Castle.Serialization;
using cLib;
using CyleTia.Widgets;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
//using Attribute = Castle.Serialization.Attribute;
namespace CyleTia {
	public abstract class UnitModel
		: WidgetContainerBase
		, iUnitModel {
		[XmlIgnore]
		public abstract System.Type ContainerType { get; } //This unit type can be added to this type object.  All not implementing it must have a null return.
		[XmlIgnore]
		public abstract int ContainerXMLParent { get;}
		protected string uid = string.Empty;
		private string name = string.Empty;
		private LayoutModelBase layout = new LayoutModelBase();
		/// <summary>
		/// Starts true, so the first start sends doneLoading. Each OnLoadUI sets it true again.
		/// </summary>
		protected bool sendDoneLoading = true;

		[XmlArrayItem("ConditionalEffect")]
		[XmlArray("Effects")]
		public List<ConditionalEffect> Effects = new List<ConditionalEffect>();

		private iContainer container;
		private ModuleModel module;
		private iLayoutContainer layoutContainer;
		private List<BlockCondition> _Block = new List<BlockCondition>();
		public UnitModel() {
			isInitialized = false;

			generateGUID();
			this.layout.OnLoadUI += this.onLayoutModelLoadUI;
		}
		public UnitModel(string name) {
			isInitialized = false;
			generateGUID();
			this.Name = name;
			this.layout.OnLoadUI += this.onLayoutModelLoadUI;
		}
		/// <summary>
		/// The finalizer calls Dispose, so the layout and every widget get Dispose at collection
		/// whether or not a caller already disposed them.
		/// </summary>
		~UnitModel() {
			this.Dispose();
		}

		[XmlIgnore]
		public bool isInitialized {
			get;
			private set;
		}

		/// <summary>
		/// Marks the unit initialized and binds each widget's Container and Unit to this unit. This
		/// is the same binding the Widgets getter repeats on every read.
		/// </summary>
		public virtual void init(){
			this.isInitialized = true;
			for(int i=0; i<this.widgets.Count; i++) {
				this.widgets[i].Container = this;
				widgets[i].Unit = this;
			}
		}
		#region iGloballyUniqueID implementation.
		[XmlAttribute]
		public string UID {
			get { return this.uid; }
			set { this.uid = value; }
		}
		#endregion

		#region iNamedObject implementation.
		[XmlAttribute]
		public string Name {
			get { return this.name; }
			set { this.name = value; }
		}
		#endregion

		#region iGloballyUniqueID specific methods.
		public void generateGUID() {
			// Keeps the first 8 characters of a new GUID string. For example, a GUID beginning
			// 3f2a9c1e- gives the UID 3f2a9c1e.
			this.UID = Guid.NewGuid().ToString().Substring(0, 8);
		}
		#endregion

		[XmlIgnore]
		public virtual iContainer Container {
			get {
				return this.container;
			}
			// Also sets LayoutContainer when the value implements iLayoutContainer. Otherwise
			// LayoutContainer keeps its previous value.
			set {
				this.container = value;
				if(this.container is iLayoutContainer) { this.LayoutContainer = (iLayoutContainer)value; }
			}
		}
		[XmlIgnore]
		public ModuleModel Module {
			get {
				return this.module;
			}
			set {
				this.module = value;
			}
		}
		#region layout implementation.
		[XmlIgnore]
		public cuiWindow TopWindow {
			get { return this.layout.TopWindow; }
		}
		[XmlIgnore]
		public bool IsLoaded {
			get { return this.layout.IsLoaded; }
		}
		[Attribute("EditorHide")]
		public string LayoutPath {
			get { return this.layout.LayoutPath; }
			set { this.layout.LayoutPath = value; }
		}
		[Attribute("EditorHide")]
		public string MainTextPath {
			get { return this.layout.MainTextPath; }
			set { this.layout.MainTextPath = value; }
		}
		[Attribute("EditorHide")]
		public string EtcTextPath {
			get { return this.layout.EtcTextPath; }
			set { this.layout.EtcTextPath = value; }
		}
		[XmlIgnore]
		public dtSourceManager MainTextManager {
			get { return this.layout.MainTextManager; }
		}
		[XmlIgnore]
		public dtSourceManager EtcTextManager {
			get { return this.layout.EtcTextManager; }
		}
		#endregion layout Implementation.
		public void loadTopWindow() {
			this.layout.loadTopWindow();
		}
		/// <summary>
		/// Disposes the layout first, then each widget. Widgets are reached through the Widgets
		/// getter, so each one is bound to this unit again just before its Dispose.
		/// </summary>
		public virtual void Dispose() {
			this.layout.Dispose();
			for(int i=0; i<this.Widgets.Count; i++) {
				this.Widgets[i].Dispose();
			}
		}
		public virtual void loadTextSource() {
			this.layout.loadTextSource();
		}
		/// <summary>
		/// Handler for the layout's OnLoadUI. It builds the UI through loadUI, then sets
		/// sendDoneLoading again so the next start sends doneLoading.
		/// </summary>
		protected void onLayoutModelLoadUI(LayoutModel lm) {
			this.loadUI();
			this.sendDoneLoading = true;
		}
		/// <summary>
		/// Override this function to create your window (handled internally from manager).
		/// </summary>
		protected virtual void loadUI() {
		}
		/// <summary>
		/// Finds the members of obj of four path types and resolves each one against this unit.
		/// Object paths go through ObjectPathResolverDel, window paths through
		/// WindowPathResolverDel, and observable event paths and conditional events through
		/// ObservableEventPathResolverDel. Window paths search from TopWindow.Parent, so this must
		/// run after start has set that parent.
		/// </summary>
		protected void resolvePaths(Object obj) {
			List<ObjectPath> objectPaths = SerializationInfo.reflectAllMembers_Info<ObjectPath>(obj, 1).Keys.ToList();
			for(int i = 0; i < objectPaths.Count; i++) {
				objectPaths[i].resolve(this.ObjectPathResolverDel);
			}
			List<WindowPath> windowPaths = SerializationInfo.reflectAllMembers_Info<WindowPath>(obj, 1).Keys.ToList();
			for(int i = 0; i < windowPaths.Count; i++) {
				windowPaths[i].resolve(this.WindowPathResolverDel);
			}
			List<ObservableEventPathObject> observableEventPaths = SerializationInfo.reflectAllMembers_Info<ObservableEventPathObject>(obj, 1).Keys.ToList();
			for(int i = 0; i < observableEventPaths.Count; i++) {
				observableEventPaths[i].resolve(this.ObservableEventPathResolverDel);
			}
			List<ConditionalEvent> conditionalEvents = SerializationInfo.reflectAllMembers_Info<ConditionalEvent>(obj, 1).Keys.ToList();
			for(int i = 0; i < conditionalEvents.Count; i++) {
				conditionalEvents[i].resolve(this.ObservableEventPathResolverDel);
			}
		}
		protected virtual void doneLoading() {
		}
		/// <summary>
		/// The layout is checked for null before its windows are destroyed. Widgets without views
		/// are left alone here.
		/// </summary>
		public void destroyTopWindow() {
			if(this.layout != null) {
				this.layout.destroyTopWindow();
			}
			//Call the destroy top window function on all widgets with views.
			for(int i = 0; i < this.Widgets.Count; i++) {
				if(this.widgets[i] is WidgetWithViews) {
					(this.widgets[i] as WidgetWithViews).destroyTopWindows();
				}
			}
		}
		public void unloadTextSource() {
			this.layout.unloadTextSource();
		}

		/// <summary>
		/// The getter binds every widget's Container and Unit to this unit on each read. The setter
		/// replaces the list and binds each entry, so it must not be given null.
		/// </summary>
		[XmlIgnore]
		public List<Widget> Widgets {
			get {
				for(int i = 0; i < widgets.Count; i++) {
					Widget w = widgets[i];
					w.Container = this;
					w.Unit = this;
				}
				return widgets;
			}
			set {
				widgets = value;
				for(int i = 0; i < widgets.Count; i++) {
					Widget w = widgets[i];
					w.Container = this;
					w.Unit = this;
				}
			}
		}
		/// <summary>
		/// Returns the first widget whose UID matches, or null. It reads the field directly, so no
		/// widget is bound again.
		/// </summary>
		public Widget getWidgetByUID(string uid) {
			for(int i = 0; i < widgets.Count; i++) {
				Widget w = widgets[i];
				if(w.UID == uid) {
					return w;
				}
			}
			return null;
		}
		public Widget getWidgetByName(string name) {
			for(int i = 0; i < widgets.Count; i++) {
				Widget w = widgets[i];
				if(w.Name == name) {
					return w;
				}
			}
			return null;
		}
		/// <summary>
		/// Returns null when no widget has the name, and also when the first widget with that name
		/// is not a T. Later widgets with the same name are not searched.
		/// </summary>
		public T getWidgetByName<T>(string name) where T : Widget {
			Widget w = getWidgetByName(name);
			if(w != null && typeof(T).IsAssignableFrom(w.GetType())) {
				return (T)w;
			} else {
				return null;
			}
		}
		/// <summary>
		/// Handles the <c>start</c> function for this and all widgets.  Called from manager.
		/// </summary>
		public override void start(cuiWindow parent) {
			// Parents come first, because the resolvePaths calls below reach windows through
			// TopWindow.Parent.
			this.TopWindow.Parent = parent;
			for(int i = 0; i < Widgets.Count; i++) {
				if(Widgets[i] is WidgetWithViews) {
					for(int j = 0; j < (Widgets[i] as WidgetWithViews).TopWindows.Count; j++) {
						(Widgets[i] as WidgetWithViews).TopWindows[j].Parent = parent;
					}
				}
			}
			//Call resolvePaths in all widgets on this unit, since some may need the top window.
			for(int i = 0; i < this.Widgets.Count; i++) {
				// Only UtilityWidget widgets get their paths resolved here. The unit's own members
				// are resolved after widgets and effects have started.
				if(this.Widgets[i] is UtilityWidget) {
					this.resolvePaths(this.Widgets[i] as UtilityWidget);
				}
			}

			for(int i = 0; i < this.Widgets.Count; i++) {
				this.widgets[i].start();
			}
			for(int i = 0; i < Effects.Count; i++) {
				Effects[i].start(ObservableEventPathResolverDel, this.ObjectPathResolverDel);
			}
			this.resolvePaths(this);
			// The flag is cleared before notifying, so doneLoading reaches widgets and then the
			// unit only on the first start after each UI load. A later start with no new OnLoadUI
			// skips it.
			if(sendDoneLoading) {
				sendDoneLoading = false;
				for(int i = 0; i < this.Widgets.Count; i++) {
					this.widgets[i].doneLoading();
				}
				this.doneLoading();
			}
		}
		/// <summary>
		/// Handles the <c>end</c> function for this and all widgets.  Called from manager.
		/// </summary>
		public override void end() {
			// Each widget's top windows lose their parent before that widget's end runs. The
			// unit's own top window is detached last.
			for(int i = 0; i < this.Widgets.Count; i++) {
				if(this.widgets[i] is WidgetWithViews) {
					foreach(cuiWindow window in (this.widgets[i] as WidgetWithViews).TopWindows) {
						window.Parent = null;
					}
				}
				this.widgets[i].end();
			}
			this.TopWindow.Parent = null;
		}

		#region Conditional effect related
		/// <summary>
		/// Returns a ConditionalEffect object with the specified name.
		/// </summary>
		/// <returns>The effect object.</returns>
		/// <param name="name">Name of the ConditionalEffect object to return.</param>
		public ConditionalEffect getEffect(string name) {
			// Returns the first effect with a matching name. Later effects with the same name are
			// never returned.
			for(int i = 0; i < Effects.Count; i++) {
				if(Effects[i].Name == name) {
					return Effects[i];
				}
			}
			return null;
		}
		/// <summary>
		/// Returns a ConditionalEffect object with the specified UID.
		/// </summary>
		/// <returns>The effect object.</returns>
		/// <param name="uid">UID of the ConditionalEffect object to return.</param>
		public ConditionalEffect getEffectByUID(string uid) {
			for(int i = 0; i < Effects.Count; i++) {
				if(Effects[i].UID == uid) {
					return Effects[i];
				}
			}
			return null;
		}
		#endregion

		#region BlockCondition related
		/// <summary>
		/// XmlElement on a list writes each BlockCondition as a Block element directly inside the
		/// unit, with no wrapping element.
		/// </summary>
		[XmlElement("Block")]
		public List<BlockCondition> Block {
			get {
				return this._Block;
			}
			set {
				this._Block = value;
			}
		}
		/// <summary>
		/// Returns the first match by name, or null when none matches.
		/// </summary>
		public BlockCondition getBlock(string name) {
			for(int i = 0; i < Block.Count; i++) {
				if(Block[i].Name == name) {
					return Block[i];
				}
			}
			return null;
		}
		public BlockCondition getBlockByUID(string uid) {
			for(int i = 0; i < Block.Count; i++) {
				if(Block[i].UID == uid) {
					return Block[i];
				}
			}
			return null;
		}
		#endregion
		/// <summary>
		/// Tells the PathUtility class where to find an observable event for unit model components.
		/// </summary>
		/// <returns>The event.</returns>
		/// <param name="path">The path.</param>
		public ObservableEventBase ObservableEventPathResolverDel(string path) {
			return PathUtility.getEvent(path, this);
		}
		/// <summary>
		/// Tells WindowPath where to resolve the path.
		/// </summary>
		/// <returns>The path resolver.</returns>
		/// <param name="path">Path.</param>
		public cuiWindow WindowPathResolverDel(WindowPath path) {
			// Searches from TopWindow.Parent, which start sets and end clears to null. Outside
			// that span there is no parent to search from.
			return TopWindow.Parent.getWindowByPath(path, false, true);
		}
		/// <summary>
		/// Tells what to do with object paths.
		/// </summary>
		/// <returns>The path resolver.</returns>
		/// <param name="path">Path.</param>
		public object ObjectPathResolverDel(string path) {
			return PathUtility.getObject(path, this);
		}
		[XmlIgnore]
		public iLayoutContainer LayoutContainer {
			get {
				return this.layoutContainer;
			}
			set {
				this.layoutContainer = value;
			}
		}
		/// <summary>
		/// Fixed values that are the same for every subclass: 2, and the ContainerModel type below.
		/// </summary>
		[XmlIgnore]
		public int LayoutContainerXMLParent {
			get {
				return 2;
			}
		}
		[XmlIgnore]
		public Type LayoutContainerType {
			get {
				return typeof(ContainerModel);
			}
		}
	}
}
/** @} **/
#pragma warning restore 109
