using System;
using Castle.Generics;
using Castle.Serialization;
using System.Xml.Serialization;

namespace Castle.Generics
{
	[XmlType("Castle.Generics.Action_Base")]
	public abstract class Action_Base: iSerializable, iAction
	{
		/// <summary>
		/// Name of the action. May be anything.
		/// </summary>
		private System.String name = "";
		
		[XmlAttribute( "Name" )]
		public System.String Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}
		
		/// <summary>
		/// The target path object, for deserialixation purposes.
		/// </summary>
		protected ObjectPath _TargetPath = new ObjectPath();
		
		
		/**
		 * Construct an action.
		 */
		public Action_Base()
		{
			Name = this.GetType().ToString();
		}
		
		
		/**
		 * Undo the effect of the action.
		 */
		public virtual void undo()
		{
			
		}
		
		/**
		 * Apply the action.
		 */
		public virtual void apply()
		{
		
		}
		
		public virtual void applyImmediate()
		{
			
		}
		
		/**
		 * Finalize any effect that may be present from a prior invokation of apply().
		 */
		public virtual void finalize()
		{
			
		}
		
		/**
		 * Resolve the target path to an actual object before use.
		 */
		public object resolve( ObjectPathResolverDel del )
		{
			return this.TargetPath.resolve( del );
		}

		[XmlIgnore]
		public object Target
		{
			get{ return this.TargetPath.Object; }
		}

		public virtual ObjectPath TargetPath
		{
			get{ return this._TargetPath; }
			set{ this._TargetPath = value; }
		}
	}
}
