using System;
using System.Collections.Generic;
using Castle.Units;
using System.Xml.Serialization;

namespace Castle {
	/*
	 * Description: Some UE3D and Component GameObjects can't seem to deal with serialization or
	 * some naming conventions provided on demand. This is a secondary base object which provides
	 * UID naming and Callback-worthy variable generation.
	 */
	public class cuiManagedObject : cuiObject, iGloballyUniqueID
	{
		protected cuiManagedObject() : base()
		{
			// getUnityType is virtual, so an override runs here before the subclass constructor
			// body and must not rely on subclass fields.
			name = getUnityType().ToString();
			generateGUID();
		}
		
		/*
		 * Much like the SpriteData naming convention, an ideal situation would be to name every
		 * secondary base object created here with a specific name not with just a type.
		 */
		protected cuiManagedObject(string name)
		{
			// Only an empty string falls back to the type name; null is stored as given.
			if( name == string.Empty ) {
				this.name = getUnityType().ToString();
			}
			else {
				this.name = name;
			}
			generateGUID();
		}
		
		public event Defines.BasicObjectDelegate OnNameEvent;
		
		protected cuiWindowManager windowManager;
		public event Defines.BasicObjectDelegate OnWindowManagerChange;
		
		private string uid = string.Empty;
		private string name = string.Empty;
		public string UID {
			get {
				return uid;
			}
			set {
				uid = value;
			}
		}
		
		/*
		 * GUID generator
		 */
		public void generateGUID()
		{
			UID = System.Guid.NewGuid().ToString();
		}
		
		/*
		 * Means of display for inspector/serialization that allows for very unique target filtering
		 * by UnityEditor GUI. Then sends the data off to any callbacks.
		 */
		public string Name {
			get {
				return name;
			}
			set { 
				// Every assignment raises OnNameEvent, even an unchanged value; constructors write
				// the field directly and raise nothing.
				name = value;
				if(OnNameEvent != null) {
					OnNameEvent(this);
				}
			}
		}

		[XmlIgnore]
		public virtual cuiWindowManager WindowManager {
			get {
				return windowManager;
			}
			set {
				// A null or unchanged manager is ignored, so this property can never clear the
				// manager and the event fires only on a real change.
				if(windowManager != value && value != null) {
					windowManager = value;
					if(OnWindowManagerChange != null) {
						OnWindowManagerChange(this);
					}
				}
			}
		}
		
		/*
		 * Sends to any callbacks regarding this object that a WindowManager has been dealt to it.
		 */
		protected void distribute_OnWindowManagerChange()
		{
			if(OnWindowManagerChange != null) {
				OnWindowManagerChange(this);
			}
		}
		
		/*
		 * The determining factor for filtering through specific cuiManagedObjects. A lot of nifty
		 * functionality you can play with in your own classes.
		 */
		public virtual Type getUnityType()
		{
			return GetType();
		}
	}
}
