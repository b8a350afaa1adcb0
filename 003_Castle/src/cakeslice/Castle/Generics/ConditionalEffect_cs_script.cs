/*
 * Runs a list of Action_Base effects when the inherited condition fires, and only then raises
 * Event. Call start first: it wires the observed event paths through the base resolve, then
 * resolves each effect's target. Effects need resolved targets, because Action_Base.Target throws
 * until its path is resolved.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Castle.Generics;
using Castle.Serialization;
using Castle.Utilities;

namespace Castle.Generics
{
	[XmlType("Castle.Generics.ConditionalEffect")]
	public class ConditionalEffect : ConditionalEvent, iSerializable, iGloballyUniqueID, iNamed
	{
		public bool ReapplyOnStart = false;

		private System.String name = "ConditionalEffect";
		
		private System.String uid = string.Empty;

		private System.Collections.Generic.List<Action_Base> actions = new System.Collections.Generic.List<Action_Base>();

		public ConditionalEffect ()
		{
			this.generateGUID();
		}
		
		public ConditionalEffect( bool fireIfNoEventDefined ) : base( fireIfNoEventDefined )
		{
			this.generateGUID();
		}
		
		public void generateGUID()
		{
			// Remove(5) keeps only the first five characters of the GUID text, so the UID is
			// short.
			this.UID = System.Guid.NewGuid().ToString().Remove( 5 );
		}
		
		[XmlAttribute]
		public System.String Name
		{
			get{ return name; }
			set{ name = value; }
		}
		
		[XmlAttribute]
		public System.String UID
		{
			get{ return uid; }
			set{ uid = value; }
		}
		
		[XmlElement("Effect")]
		public System.Collections.Generic.List<Action_Base> Effects
		{
			get{ return actions; }
			set{ actions = value; }
		}
		
		public void start( ObservableEventPathResolverDel EventPathResolver, ObjectPathResolverDel del )
		{
			this.resolve ( EventPathResolver );
			this.resolveEffectTargets( del );

			// fired comes from the base triggerEvent. Re-running applyImmediate here does not
			// raise Event.
			if( ReapplyOnStart && fired )
				this.applyImmediate();
		}
		
		public sealed override void resolve( ObservableEventPathResolverDel EventPathResolver )
		{
			base.resolve( EventPathResolver );
		}

		/// <summary>
		/// A null Effects list is skipped. Each effect caches its resolved object, or null with a
		/// logged warning.
		/// </summary>
		public void resolveEffectTargets( ObjectPathResolverDel del )
		{
			if( Effects != null )
				for( int i = 0; i < Effects.Count; i++ )
				{
					this.Effects[ i ].resolve( del );
				}
		}

		/**
		 * Undo the effect of the action.
		 */
		public void undo()
		{
			if( Effects != null )
				for( int i = 0; i < Effects.Count; i++ )
				{
					this.Effects[ i ].undo();
				}
		}

		/**
		 * Apply the action.
		 */
		public void apply()
		{
			if( Effects != null )
				for( int i = 0; i < Effects.Count; i++ )
				{
					this.Effects[ i ].apply();
				}
		}
		
		/**
		 * Apply the action.
		 */
		public void applyImmediate()
		{
			if( Effects != null )
				for( int i = 0; i < Effects.Count; i++ )
				{
					this.Effects[ i ].applyImmediate();
				}
		}

		/**
		 * Finalize any effect that may be present from a prior invokation of apply().
		 */
		public void finalize()
		{
			if( Effects != null )
				for( int i = 0; i < Effects.Count; i++ )
				{
					this.Effects[ i ].finalize();
				}
		}

		/// <summary>
		/// Effects are applied before Event fires, so its listeners already see the changed
		/// members.
		/// </summary>
		protected override void fireTheEvent()
		{
			this.apply();
			this.Event.fire( this );
		}
	}
}
