/*
 * Base for XML-serialized widgets that belong to a UnitModel. The constructor gives each instance
 * its type name as Name and a new GUID as UID; attributes read during deserialization can then
 * replace both. The lifecycle hooks doneLoading, start and end are virtual, and only start does
 * any work here, setting IsStarted. Event paths are resolved relative to the assigned Unit.
 */
using System;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;

using Castle;
using Castle.Generics;

namespace CyleTia
{
	[System.Xml.Serialization.XmlTypeAttribute("CyleTia.Widget")]
	public class Widget : iNamed, iGloballyUniqueID, IDisposable,iContainedObject,IWidget
	{
		//==========================================================================
		#region IContaineredObject
		iContainer container;
		
		[XmlIgnore]
		public iContainer Container
		{
			get {return container;}
			set {container = value;}
		}
		
		[XmlIgnore]
		public Type ContainerType 
		{
			// This is fixed to UnitModel whatever object Container actually holds.
			get { return typeof(UnitModel); }
		}
		
		[XmlIgnore]
		public int ContainerXMLParent 
		{
			get { return (int) XMLContainerIndex.UnitModel; }
		}
		
		#endregion
		
		
		#region Serialization
		[XmlAttribute]
		public virtual string UID {
			get {
				return uid;
			}
			set
			{
				uid = value;
			}
		}
		
		[XmlAttribute] 
		public virtual string Name {
			get {
				return this.name;
			}
			
			set {
				this.name = value;
			}
		}
		#endregion
		
		public virtual void generateGUID()
		{ UID= System.Guid.NewGuid().ToString();}
		
		#region Deconstructor
		
		public virtual void Dispose()
		{}
		#endregion
		
		bool isStarted = false;
		protected bool IsStarted { get { return isStarted; } }
		
		protected string uid		= string.Empty;	// unique ID
		protected string name		= string.Empty;
		
		public Widget()
		{
			// The virtual generateGUID runs here, before any subclass constructor body, so an
			// override cannot depend on subclass fields set in that constructor.
			name = GetType().Name;
			generateGUID();
		}
	
		#region events
	
		[XmlIgnore]
		public Castle.Generics.ObservableEvent<Widget> Done = new Castle.Generics.ObservableEvent<Widget>();
		
		/// <summary>
		/// Doneloadings this instance.
		/// </summary>
		public virtual void doneLoading()
		{
		}
		/// <summary>
		/// Start this instance.
		/// </summary>
		public virtual void start()
		{
			// An override that does not call base.start leaves IsStarted false.
			isStarted = true;
		}
		
		/// <summary>
		/// Ends the widget.
		/// </summary>
		public virtual void end()
		{
		}

		public ObservableEventBase ObservableEventPathResolverDel(string path)
		{
			// The path is resolved against Unit as it is at the time of the call.
			return PathUtility.getEvent(path, Unit);
		}
		#endregion
			
		
		UnitModel unit = null;
		/// <summary>
		/// Gets or sets the unit.
		/// </summary>
		/// <value>The unit.</value>
		[XmlIgnore]
		public virtual UnitModel Unit{get{return unit;}set{unit=value;}}	
		}
	
}
