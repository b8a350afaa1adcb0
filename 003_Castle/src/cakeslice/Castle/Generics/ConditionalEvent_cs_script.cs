using System;
using System.Xml.Serialization;
using System.Collections.Generic;

using Castle.Generics;
using Castle.Serialization;
using Castle.Utilities;

namespace Castle.Generics
{
	public class ConditionalEvent : System.IDisposable, iSerializable
	{
		public enum ConditionalOperator
		{
			/// <summary>
			/// All events must have been fired before this event will fire.
			/// </summary>
			AND,
			
			/// <summary>
			/// Any of the events will fire a response.
			/// </summary>
			OR,
			
			/// <summary>
			/// Events must be fired in the order that they are set in the EventPath list.
			/// For example, if you resolve event IDs 1, 2, and 3 respectively, the events will
			/// be collected as 1, 1-2, then 1-2-3.
			/// </summary>
			AND_IN_ORDER
		};

		public ConditionalOperator Operator;
		

		/// <summary>
		/// Fire the event only once.
		/// </summary>
		public bool fireOnlyOnce = true;
		
		public bool fireIfNoEventDefined = true;
		
		/// <summary>
		/// Fire the condition after some delay time.
		/// </summary>
		public float FireDelay_Sec;

		/// <summary>
		/// Fired when the condition is met and the delay has elapsed.
		/// </summary>
		[XmlIgnore]
		public ObservableEvent< ConditionalEvent > Event = new ObservableEvent<ConditionalEvent>();
		
		[Castle.Serialization.Attribute(  "EditorHide", "", null )]
		public bool fired = false;
		
		protected bool resolved;
		
		protected System.Collections.Generic.List<ObservableEventPathObject> eventPaths = new System.Collections.Generic.List<ObservableEventPathObject>();
		
		public ObservableEventPathObject Trigger_ResetFiredEvents = new ObservableEventPathObject();
		
		/// <summary>
		/// The delay timer.
		/// </summary>
		private Castle.Utilities.SimpleMainThreadTimer timer = null;
		
		protected System.Collections.Generic.Dictionary<ObservableEventPathObject, System.Boolean> firedEvent = new System.Collections.Generic.Dictionary<ObservableEventPathObject, System.Boolean>();
		
		protected System.Collections.Generic.Dictionary<ObservableEventBase, ObservableEventPathObject> eventToObjectMap = new System.Collections.Generic.Dictionary<ObservableEventBase, ObservableEventPathObject>();

		public ConditionalEvent()
		{
			
		}
		
		public ConditionalEvent( bool fireIfNoEventDefined )
		{
			this.fireIfNoEventDefined = fireIfNoEventDefined;
		}
		
		public void Dispose()
		{
			Event.Clear ();
		}
		
		[XmlArray("EventPaths")]
		[XmlArrayItem("EventPath")]
		public System.Collections.Generic.List<ObservableEventPathObject> EventPaths
		{
			get{ return this.eventPaths; }
			set{ this.eventPaths = value; }
		}
		
		public void resetFiredEvents()
		{
			System.Collections.Generic.List<ObservableEventPathObject> keys = System.Linq.Enumerable.ToList( firedEvent.Keys );
			
			for( int i = 0; i < keys.Count; i++ )
			{
				this.firedEvent[ keys[ i ] ] = false;
			}
		}
		
		public virtual void resolve( ObservableEventPathResolverDel EventPathResolver )
		{
			this.resolved = true;
			
			this.eventToObjectMap.Clear();
			
			this.Event.Clear();

			if( EventPathResolver != null && this.EventPaths.Count > 0 )
			{
				for( int i = 0; i < EventPaths.Count; i++ )
				{
					ObservableEventBase ev = this.EventPaths[ i ].resolve( EventPathResolver );
					
					if( ev != null )
					{
						ev.onFire -= this.testCondition;
						ev.onFire += this.testCondition;
						
						if( !firedEvent.ContainsKey( EventPaths[ i ] ) )
							firedEvent[ EventPaths[ i ] ] = false;
						
						eventToObjectMap[ ev ] = EventPaths[ i ];
					}
					else
					{
						UnityEngine.Debug.Log( "Cannot resolve path " + EventPaths[i].ObservedEventPath );
					}
				}
			}
			else if( this.fireIfNoEventDefined )
			{
				this.triggerEvent();
			}
			
			
			// resolved trigger events.
			if( Trigger_ResetFiredEvents.resolve( EventPathResolver ) != null )
			{
				Trigger_ResetFiredEvents.ObservedEvent.onFire += onTrigger_ResetFiredEvents;
			}
		}
		
		private void onTrigger_ResetFiredEvents( ObservableEventBase sender )
		{
			this.resetFiredEvents();
		}

		private void testCondition( ObservableEventBase eve )
		{
			
			if( this.Operator == ConditionalOperator.OR )
			{
				this.triggerEvent();
			}
			else if( this.Operator == ConditionalOperator.AND )
			{
				if( eventToObjectMap.ContainsKey( eve ) )
					firedEvent[ eventToObjectMap[ eve ] ] = true;
				
				System.Collections.Generic.List<System.Boolean> events = new System.Collections.Generic.List<System.Boolean>( firedEvent.Values );
				
				for( int i = 0; i < events.Count; i++ )
				{
					if( !events[ i ] )
						return;
				}
				
				this.triggerEvent();
			}
			else if( this.Operator == ConditionalOperator.AND_IN_ORDER )
			{
				// find the index of the object that was fired and check all objects before it for a firedEvent
				if( !eventToObjectMap.ContainsKey( eve ) )
					return;
				
				int evIndex = System.Linq.Enumerable.ToList( eventToObjectMap.Keys ).IndexOf( eve );
				bool[] inOrder = System.Linq.Enumerable.ToArray( firedEvent.Values );
				
				// check each previous event to be fired first
				for( int i = 0; i < evIndex; i++ )
				{
					if( !inOrder[ i ] )
						return;
				}
				
				if( eventToObjectMap.ContainsKey( eve ) )
					firedEvent[ eventToObjectMap[ eve ] ] = true;
					
				// if all previous-to-this events fired, and current event fired, trigger event condition
				if( evIndex == eventToObjectMap.Count - 1 )
					this.triggerEvent();
			}
		}
		
		private void triggerEvent()
		{
			if( !fired || !fireOnlyOnce )
			{
				fired = true;
				this.timer = new Castle.Utilities.SimpleMainThreadTimer( this.FireDelay_Sec, this.fireTheEvent );
				this.timer.start();
			}
		}
		
		protected virtual void fireTheEvent()
		{
			this.Event.fire( this );
		}
	}
}
