using Castle;
using CyleTia;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System;
using UnityEngine;
using System.Xml.Serialization;
using Castle.Serialization;
using CyleTia;
using Castle.Layouts;
using Castle.Logger;
using Castle.Generics;
using Castle.Utilities;
namespace CyleTia
{
	[XmlType ("CyleTia.BlockConditionMessage")]
	public class BlockConditionMessage : iNamed, Castle.Serialization.iSerializable
	{
		protected string name = "Block Condition Message";
		public BlockConditionMessage ()
		{/*Empty*/}
		public string Name {
			get {
				return name;
			}
			set {
				name = value;
			}
		}
	}

	[XmlType ("CyleTia.PageOrderMessage")]
	public class PageOrderMessage: BlockConditionMessage
	{
		public int MoveToIndex = 0;
		public ObjectPath PagePath = new ObjectPath();
		public PageOrderMessage ()
		{
			Name = "Page Order Message";
		}
	}

	[XmlType ("CyleTia.BlockCondition")]
	public class BlockCondition : iNamed, iGloballyUniqueID, Castle.Serialization.iSerializable
	{
		protected iPage page;
		protected string name = "BlockCondition";
		private string _UID = System.Guid.NewGuid().ToString();
		/// <summary>
		/// This will fire whenever something inherited from this block condition determines that the section
		/// should be unblocked
		/// </summary>
		protected ObservableEvent<BlockCondition, BlockConditionMessage> showNext = new ObservableEvent<BlockCondition, BlockConditionMessage>();
		[XmlElement("Message")]
		public List<BlockConditionMessage> Message = new List<BlockConditionMessage>();
		private bool blocked = true;
		public BlockCondition ()
		{/*Empty*/}
		public string Name {
			get {
				return name;
			}
			set {
				name = value;
			}
		}
		#region iGloballyUniqueID implementation
		/// <summary>
		/// Leaving this editable because otherwise the serialized value doesn't show up.
		/// </summary>
		/// <value>The UI.</value>
		[Castle.Serialization.Attribute("EditorHide", "")]
		public string UID {
			get {
				return _UID;
			}
			set {
				_UID = value;
			}
		}
		#endregion
		public void generateGUID ()
		{
			UID = System.Guid.NewGuid().ToString();
		}
		
		/// <summary>
		/// Called by the guide framework to initialize the condition with the page.
		/// </summary>
		/// <param name="page">Page.</param>
		public virtual void start (iPage page)
		{
			this.page = page;
			unblock();
		}
		
		/// <summary>
		/// Once this is false, the page can move onto the next page
		/// </summary>
		/// <value><c>true</c> if this instance is blocked; otherwise, <c>false</c>.</value>
		[XmlIgnore]
		public bool isBlocked {
			get {
				return blocked;
			}
			set {
				blocked = value;
			}
		}

		[XmlIgnore]
		public ObservableEvent<BlockCondition, BlockConditionMessage> ShowNext {
			get {
				return showNext;
			}
			set {
				showNext = value;
			}
		}

		[XmlIgnore]
		public iPage Page {
			get {
				return page;
			}
		}

		public void unblock ()
		{
			if(blocked)
			{
				if(Message.Count>0)
				{
					for (int i = 0; i < Message.Count; i++) {
						ShowNext.fire(this, Message[i]);
					}
				}
				else
				{
					ShowNext.fire(this, new BlockConditionMessage());
				}
			}
			blocked = false;
		}
	}

	[XmlType ("CyleTia.BlockUntilEvent")]
	public class BlockUntilEvent: BlockCondition, iObservableEventPath
	{
		/// <summary>
		/// The amount of time to wait, once the desired event has happened, before unblocking.
		/// </summary>
		public float Timer_BlockForSec = 0.0f;
		private SimpleMainThreadTimer timer;
		protected ObservableEventBase observedEvent;
		protected iPage findPage;
		protected cuiWindow findWindow;
		private string observedEventPath = string.Empty;
		public BlockUntilEvent ()
		{/*Empty*/}

		/// <summary>
		/// This overrides the default so we can get a pointer to the relevant observable that we're
		/// looking for.
		/// </summary>
		/// <param name="_page">Page.</param>
		public override void start (iPage _page)
		{
			page = _page;
			if(page!=null && ObservedEventPath != string.Empty)
			{
				observedEvent = PathUtility.getEvent(ObservedEventPath, page);
				findPage = page;
				findWindow = page.TopWindow.Parent;
				if(observedEvent != null)
				{
					observedEvent.onFire -= eventOccurred;
					observedEvent.onFire += eventOccurred;
				}
			}
		}

		protected void eventOccurred(ObservableEventBase e)
		{
			if(Timer_BlockForSec > 0)
			{
				timer = new SimpleMainThreadTimer(Timer_BlockForSec, unblock);
				timer.start();
			}
			else
			{
				unblock();
			}
		}

		public string ObservedEventPath {
			get {
				return observedEventPath;
			}
			set {
				observedEventPath = value;
			}
		}

		[XmlIgnore]
		public ObservableEventBase ObservedEvent {
			get {
				return observedEvent;
			}
		}

		[XmlIgnore]
		public iPage FoundPage {
			get {
				return findPage;
			}
		}

		[XmlIgnore]
		public cuiWindow FoundWindow {
			get {
				return findWindow;
			}
		}
	}

	[XmlType ("CyleTia.BlockUntilEvents")]
	public class BlockUntilEvents: BlockCondition, iObservableEventPath
	{
		private bool fire = false;
		/// <summary>
		/// The amount of time to wait, once the desired event has happened, before unblocking.
		/// </summary>
		public float Timer_BlockForSec = 0.0f;
		private SimpleMainThreadTimer timer;
		public EventFireType fireType = EventFireType.AND;
		[XmlType("CyleTia.BlockUntilEvents.EventFireType")] public enum EventFireType {AND, OR}
		private List<string> observedEventPaths = null;
		protected List<ObservableEventBase> observedEvents = new List<ObservableEventBase>();
		public List<bool> fired = new List<bool>();
		protected iPage findPage;
		protected cuiWindow findWindow;
		private string observedEventPath = string.Empty;
		public BlockUntilEvents ()
		{/*Empty*/}

		/// <summary>
		/// This overrides the default so we can get a pointer to the relevant observable that we're
		/// looking for.
		/// </summary>
		/// <param name="_page">Page.</param>
		public override void start (iPage _page)
		{
			page = _page;
			if(page!=null && ObservedEventPaths != null)
			{
				findPage = page;
				findWindow = page.TopWindow.Parent;
				for (int i = 0; i < ObservedEventPaths.Count; i++) {
					if(observedEvents.Count<ObservedEventPaths.Count)
						observedEvents.Add(PathUtility.getEvent(ObservedEventPaths[i], page));
					else
						observedEvents[i] = PathUtility.getEvent(ObservedEventPaths[i], page);
						
					if(observedEvents[i] != null)
					{
						observedEvents[i].onFire += eventOccurred;
					}
				}
				if(fired == null || fired.Count != ObservedEventPaths.Count)
				{
					fired.Clear();
					for (int i = 0; i < ObservedEventPaths.Count; i++) {
						fired.Add(false);
					}
				}
			}
		}
		
		protected void eventOccurred(ObservableEventBase e)
		{
			if(fireType == EventFireType.OR)
			{
				Fire();
			}
			else if(fireType == EventFireType.AND)
			{
				fired[ObservedEvents.IndexOf(e)] = true;
				fire = true;
				for (int i = 0; i < fired.Count; i++) {
					if(!fired[i])
					{
						fire = false;
						break;
					}
				}
				if(fire)
				{
					Fire();
				}
			}
		}
		
		private void Fire()
		{
			if(Timer_BlockForSec > 0)
			{
				timer = new SimpleMainThreadTimer(Timer_BlockForSec, unblock);
				timer.start();
			}
			else
			{
				unblock();
			}
		}

		[XmlArray ("ObservedEventPaths"), XmlArrayItem ("ObservedEventPath", typeof(string))]
		public List<string> ObservedEventPaths {
			get {
				return observedEventPaths;
			}
			set {
				observedEventPaths = value;
			}
		}
		
		public string ObservedEventPath {
			get {
				return observedEventPath;
			}
			set {
				observedEventPath = value;
			}
		}

		[XmlIgnore]
		public List<ObservableEventBase> ObservedEvents {
			get {
				return observedEvents;
			}
		}

		[XmlIgnore]
		public iPage FoundPage {
			get {
				return findPage;
			}
		}

		[XmlIgnore]
		public cuiWindow FoundWindow {
			get {
				return findWindow;
			}
		}
	}


	[XmlType ("CyleTia.BlockUntilTime")]
	public class BlockUntilTime: BlockCondition
	{
		/// <summary>
		/// The amount of time to wait before unblocking.
		/// </summary>
		public float Timer_BlockForSec = 5;
		private SimpleMainThreadTimer timer;
		public BlockUntilTime ()
		{/*Empty*/}
		
		public override void start (iPage page)
		{
			this.page = page;
			timer = new SimpleMainThreadTimer(Timer_BlockForSec, unblock);
			timer.start();
		}
	}
}
