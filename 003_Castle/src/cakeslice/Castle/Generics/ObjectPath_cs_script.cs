using System;
using Castle.Serialization;
using Castle.Generics;
using System.Xml.Serialization;

namespace Castle.Generics
{

	/// <summary>
	/// The String representation of the path to some object PLUS a reference to that object.
	/// </summary>
	public class ObjectPath : iSerializable
	{
		public static char[] DelimList = {'#'};
		
		/// <summary>
		/// The value.
		/// </summary>
		protected string _value;

		private System.Boolean resolved = false;
		
		public System.Boolean IsResolved
		{
			get
			{
				return this.resolved;
			}
		}
		
		/// <summary>
		/// A cached version of the object resolved by ObjectPath. Not serialized.
		/// </summary>
		private System.Object _obj = null;

		public ObjectPath ()
		{
			this._value = string.Empty;
		}

		public ObjectPath( string value )
		{
			this._value = value;
		}
		
		public object resolve( ObjectPathResolverDel del )
		{
			this.resolved = true;
			this._obj = del( this.str );
			
			if( this._obj == null )
			{
				UnityEngine.Debug.LogWarning( "ObjectPath.resolve could not find: " + this.str );
			}
			
			return this._obj;
		}
		
		/// <summary>
		/// Gets the object pointed to by str as an Object type.
		/// </summary>
		/// <value>The object.</value>
		[XmlIgnore]
		public object Object
		{
			get
			{
				if( !this.resolved )
					throw new Exception( "ObjectPath has not been resolved. Call ObjectPath.resolve( del ) to resolve the path before accessing the Object object." );

				return this._obj;
			}
		}
		
		/// <summary>
		/// Gets the Object as type T.
		/// </summary>
		/// <returns>The T.</returns>
		/// <typeparam name="T">The type parameter.</typeparam>
		public T get<T>()
		{
			try
			{
				if( this.resolved )
					if( this._obj is T )
						return ( T )this._obj;
			}
			catch( Exception ex )
			{
				UnityEngine.Debug.LogException( ex );
			}
		
			return default( T );
		}
		
		/// <summary>
		/// Returns the unresolved path string.
		/// </summary>
		public string ToString()
		{
			return this._value;
		}
		
		public virtual string[] List
		{
			get
			{
				return this._value.Split( ObjectPath.DelimList );
			}
		}
		
		/// <summary>
		/// Implicitly convert ObjectPath objects to their root string.
		/// </summary>
		/// <returns>The operator.</returns>
		/// <param name="d">D.</param>
		public static implicit operator string ( ObjectPath d )
		{
			return d.str;
		}
		
		/// <summary>
		/// A string representation of the ObjectPath before it has been resolved.
		/// </summary>
		/// <value>The string.</value>
		public string str
		{
			get
			{
				return this._value;
			}
			
			set
			{
				this._value = value;
			}
		}
		
		/// <summary>
		/// A simple implicit string conversion callback for ObjectPath. Convert a string to an ObjectPath object.
		/// </summary>
		/// <returns>The operator.</returns>
		/// <param name="d">D.</param>
		public static implicit operator ObjectPath ( string d )
		{
			return new ObjectPath( d );
		}
	}
}
