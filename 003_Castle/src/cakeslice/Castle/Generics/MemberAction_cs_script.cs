using System;
using System.Reflection;
using Castle.Generics;
using Castle.Serialization;
using System.Xml.Serialization;

namespace Castle.Generics
{
	/// <summary>
	/// A simple data replacement action that sets a data member and resets it on undo.
	/// </summary>
	[XmlType("Castle.Generics.MemberAction")]
	public class MemberAction : Action_Base
	{
		public MemberAction()
		{
			
		}
		
		/// <summary>
		/// The name of the member action to be replaced. This might be a field or a property. This member action must be public.
		/// </summary>
		private System.String memberName = string.Empty;
		
		public System.String MemberName
		{
			get
			{
				return memberName;
			}
			set
			{
				memberName = value;
			}
		}
		
		/// <summary>
		/// The value to set after the action has been applied.
		/// </summary>
		private System.String applyValue = string.Empty;
		
		public System.String ApplyValue
		{
			get
			{
				return applyValue;
			}
			set
			{
				applyValue = value;
			}
		}
		
		/// <summary>
		/// The original value of the MemberAction.
		/// </summary>
		private System.String originalValue = string.Empty;
		
		private System.Boolean firstApply = true;
		
		public static bool ValidType( System.Type type )
		{
			return type == typeof( bool ) || type == typeof( string ) || type == typeof( float ) || type == typeof( int ) || type == typeof( double );
		}
		
		/**
		 * Apply the action.
		 */
		public override void apply()
		{
			FieldInfo field = this.Target.GetType().GetField( this.MemberName );

			if( field != null )
			{
				if( firstApply )
				{
					object oval = field.GetValue( this.Target );
				
					if( oval != null )
						originalValue = oval.ToString();
					else
						originalValue = string.Empty;
				}
				
				object val = null;

				if( field.FieldType == typeof( bool ) )
				{
					val = bool.Parse( this.ApplyValue );
				}
				else if( field.FieldType == typeof( string ) )
				{
					val = this.ApplyValue;
				}
				else if( field.FieldType == typeof( float ) )
				{
					val = float.Parse( this.ApplyValue );
				}
				else if( field.FieldType == typeof( double ) )
				{
					val = double.Parse( this.ApplyValue );
				}
				else if( field.FieldType == typeof( int ) )
				{
					val = int.Parse( this.ApplyValue );
				}
				else
				{
					try
					{
						System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter( field.FieldType );
						val = converter.ConvertFromString( this.ApplyValue );
					}
					catch( Exception ex )
					{
						UnityEngine.Debug.LogException( ex );
						UnityEngine.Debug.LogError( "Unity 5.3.5 and prior cannot use create the converters required to Convert this value to type:" + field.FieldType.ToString() );
					}
				}
				
				field.SetValue( this.Target, val );
			}
			else
			{
				// lets try properties since there was no field
				PropertyInfo prop = this.Target.GetType().GetProperty( this.MemberName );
				
				if( prop != null )
				{
					if( firstApply )
					{
						object oval = prop.GetValue( this.Target, null );
					
						if( oval != null )
							originalValue = oval.ToString();
						else
							originalValue = string.Empty;
					}
				
					object val = null;

					if( prop.PropertyType == typeof( bool ) )
					{
						val = bool.Parse( this.ApplyValue );
					}
					else if( prop.PropertyType == typeof( string ) )
					{
						val = this.ApplyValue;
					}
					else if( prop.PropertyType == typeof( float ) )
					{
						val = float.Parse( this.ApplyValue );
					}
					else if( prop.PropertyType == typeof( double ) )
					{
						val = double.Parse( this.ApplyValue );
					}
					else if( prop.PropertyType == typeof( int ) )
					{
						val = int.Parse( this.ApplyValue );
					}
					else
					{
						try
						{
							System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter( prop.PropertyType );
							val = converter.ConvertFromString( this.ApplyValue );
						}
						catch( Exception ex )
						{
							UnityEngine.Debug.LogException( ex );
							UnityEngine.Debug.LogError( "Unity 5.3.5 and prior cannot use create the converters required to Convert this value to type:" + prop.PropertyType.ToString() );
						}
					}
				
					prop.SetValue( this.Target, val, null );
				}
			}
			
			this.firstApply = false;
		}
		
		public override void applyImmediate()
		{
			this.apply();
		}
		
		/// <summary>
		/// Undo the effect of the action.
		/// </summary>
		public override void undo()
		{
			FieldInfo field = Target.GetType().GetField( this.MemberName );
			
			if( field != null )
			{
				System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter( field.FieldType );

				field.SetValue( this.Target, converter.ConvertFromString( this.originalValue ) );
			}
			else
			{
				// lets try properties...
				PropertyInfo prop = Target.GetType().GetProperty( this.MemberName );
				
				if( prop != null )
				{
					System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter( prop.PropertyType );
				
					prop.SetValue( this.Target, converter.ConvertFromString( this.originalValue ), null );
				}
			}
		}

		/// <summary>
		/// Finalize any effect that may be present from a prior invokation of apply().
		/// </summary>
		public override void finalize(){}
	}
}
