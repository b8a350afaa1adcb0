using System;
using System.Collections;
using System.Collections.Generic;
using Castle.Units;
using UnityEngine;

namespace Castle
{
	/*
	 * A specialized input system for generic data types. Tool-only.
	 */
	public class cuiInspector : cuiWindow
	{
		/*
		 * Source dealer
		 */
		public static cuiInspector makeInspector(cuiWindow parent = null, string name = "")
		{
			if( Defines.UseCastleImpl == Defines.CastleImplementation.UNITY2D ) {
				return new cuiInspector(parent, name);
			}
			else {
				return new cuiInspector(parent, name);
			}
		}
		
		protected cuiInspector(cuiWindow parent, string name) : base (parent, name)
		{
		}
		
		/*
		 * Specialized fields
		 */
		public enum FieldType {TEXT, INT, VECTOR2, VECTOR3, BOOLEAN, FLOAT, BUTTON, OBJECTFIELD, STRINGLIST, GENERICLIST, CHOICELIST, TEXTAREA, COLOR};
		protected List<KeyValuePair<string, FieldType>> fieldList = new List<KeyValuePair<string, FieldType>>();
		protected Dictionary<string, Vector2f> vector2Fields = new Dictionary<string, Vector2f>();
		protected Dictionary<string, Vector3> vector3Fields = new Dictionary<string, Vector3>();
		protected Dictionary<string, string> textFields = new Dictionary<string, string>();
		protected Dictionary<string, string> textArea = new Dictionary<string, string>();
		protected Dictionary<string, bool> boolFields = new Dictionary<string, bool>();
		protected Dictionary<string, int> intFields = new Dictionary<string, int>();
		protected Dictionary<string, float> floatFields = new Dictionary<string, float>();
		protected Dictionary<string, Color> colorFields = new Dictionary<string, Color>();
		protected Dictionary<string, bool> hideFields = new Dictionary<string, bool>();
		protected Dictionary<string, KeyValuePair<string, Defines.GetStringDelegate>> buttonFields = new Dictionary<string, KeyValuePair<string, Defines.GetStringDelegate>>();
		protected Dictionary<string, KeyValuePair<Type, UnityEngine.Object>> objectFields = new Dictionary<string, KeyValuePair<Type, UnityEngine.Object>>();
		protected Dictionary<string, List<string>> stringListFields = new Dictionary<string, List<string>>();
		protected Dictionary<string, KeyValuePair<Type, List<object>>> objectListFields = new Dictionary<string, KeyValuePair<Type, List<object>>>();
		protected Dictionary<string, int> objectListLength = new Dictionary<string, int>();
		protected Dictionary<string, KeyValuePair<int, List<string>>> choiceFields = new Dictionary<string, KeyValuePair<int, List<string>>>();
		
		/*
		 * Callback
		 */
		public event Defines.OnWindowUpdate OnInspectorChange;
		
		/*
		 * Helper functions
		 */
		public void addTextField(string fieldName) 
		{
			fieldList.Add(new KeyValuePair<string, FieldType>(fieldName, FieldType.TEXT));
			textFields[fieldName] = string.Empty;
		}
		public void addTextArea(string fieldName) 
		{
			fieldList.Add(new KeyValuePair<string, FieldType>(fieldName, FieldType.TEXTAREA));
			textArea[fieldName] = string.Empty;
		}
		public void addVector2Field(string fieldName) 
		{
			fieldList.Add(new KeyValuePair<string, FieldType>(fieldName, FieldType.VECTOR2));
			vector2Fields[fieldName] = new Vector2f(0.0f, 0.0f);
		}
		public void addVector3Field(string fieldName) 
		{
			fieldList.Add(new KeyValuePair<string, FieldType>(fieldName, FieldType.VECTOR3));
			vector3Fields[fieldName] = Vector3.zero;
		}
		public void addBoolField(string fieldName)
		{
			fieldList.Add(new KeyValuePair<string, FieldType>(fieldName, FieldType.BOOLEAN));
			boolFields[fieldName] = false;
		}
		public void addIntField(string fieldName)
		{
			fieldList.Add(new KeyValuePair<string, FieldType>(fieldName, FieldType.INT));
			intFields[fieldName] = 0;
		}
		public void addButtonField(string fieldName, Defines.GetStringDelegate calledOnClick)
		{
			fieldList.Add(new KeyValuePair<string, FieldType>(fieldName, FieldType.BUTTON));
			buttonFields[fieldName] = new KeyValuePair<string, Defines.GetStringDelegate>(fieldName, calledOnClick);
		}
		public void addFloatField(string fieldName)
		{
			fieldList.Add(new KeyValuePair<string, FieldType>(fieldName, FieldType.FLOAT));
			floatFields[fieldName] = 0.0f;
		}
		public void addObjectField(string fieldName, Type type)
		{
			fieldList.Add(new KeyValuePair<string, FieldType>(fieldName, FieldType.OBJECTFIELD));
			objectFields[fieldName] = new KeyValuePair<Type, UnityEngine.Object>(type, null);
		}
		public void addStringList(string fieldName)
		{
			fieldList.Add(new KeyValuePair<string, FieldType>(fieldName, FieldType.STRINGLIST));
			stringListFields[fieldName] = new List<string>();
		}
		public void addListField(string fieldName, Type type)
		{
			fieldList.Add(new KeyValuePair<string, FieldType>(fieldName, FieldType.GENERICLIST));
			objectListFields[fieldName] = new KeyValuePair<Type, List<object>>(type, new List<object>());
			objectListLength[fieldName] = 0;
		}
		public void addChoiceList(string fieldName)
		{
			fieldList.Add(new KeyValuePair<string, FieldType>(fieldName, FieldType.CHOICELIST));
			choiceFields[fieldName] = new KeyValuePair<int, List<string>>(0, new List<string>());
		}
		public void addColorField(string fieldName)
		{
			fieldList.Add(new KeyValuePair<string, FieldType>(fieldName, FieldType.COLOR));
			colorFields[fieldName] = Color.white;
		}
		/// <summary>
		/// Removes a field based on the fieldname and its FieldType.
		/// </summary>
		public void removeField(string fieldName, FieldType type)
		{
			fieldList.Remove(new KeyValuePair<string, FieldType>(fieldName, type));
		}
		
		/*
		 * Explicit getter/setters
		 */
		public void setField(string fieldName, string val)
		{
			if( textFields.ContainsKey(fieldName) ) {
				textFields[fieldName] = val;
			}
		}
		public void setTextArea(string fieldName, string val)
		{
			if( textArea.ContainsKey(fieldName) ) {
				textArea[fieldName] = val;
			}
		}
		public string getTextField(string fieldName)
		{
			if( textFields.ContainsKey(fieldName) ) {
				return textFields[fieldName];
			}
			return string.Empty;
		}
		public string getTextArea(string fieldName)
		{
			if( textArea.ContainsKey(fieldName) ) {
				return textArea[fieldName];
			}
			return string.Empty;
		}
		
		public Dictionary<string, string> getTextFields()
		{
			return new Dictionary<string, string>(textFields);
		}
		
		public void setField(string fieldName, Vector2f val)
		{
			if( vector2Fields.ContainsKey(fieldName) ) {
				vector2Fields[fieldName] = val;
			}
		}
		public void setField(string fieldName, Vector3 val)
		{
			if( vector3Fields.ContainsKey(fieldName) ) {
				vector3Fields[fieldName] = val;
			}
		}
		public Vector2f getVector2Field(string fieldName)
		{
			if( vector2Fields.ContainsKey(fieldName) ) {
				return vector2Fields[fieldName];
			}
			return new Vector2f(0.0f, 0.0f);
		}
		public Vector3 getVector3Field(string fieldName)
		{
			if( vector3Fields.ContainsKey(fieldName) ) {
				return vector3Fields[fieldName];
			}
			return Vector3.zero;
		}
		
		public void setField(string fieldName, bool val)
		{
			if( boolFields.ContainsKey(fieldName) ) {
				boolFields[fieldName] = val;
			}
		}
		public bool getBoolField(string fieldName)
		{
			if( boolFields.ContainsKey(fieldName) ) {
				return boolFields[fieldName];
			}
			return false;
		}
		
		public void setField(string fieldName, int val)
		{
			if( intFields.ContainsKey(fieldName) ) {
				intFields[fieldName] = val;
			}
		}
		public int getIntField(string fieldName)
		{
			if( intFields.ContainsKey(fieldName) ) {
				return intFields[fieldName];
			}
			return 0;
		}
		
		public void setField(string fieldName, Color val)
		{
			if( colorFields.ContainsKey(fieldName) ) {
				colorFields[fieldName] = val;
			}
		}
		public Color getColorField(string fieldName)
		{
			if( colorFields.ContainsKey(fieldName) ) {
				return colorFields[fieldName];
			}
			return Color.white;
		}
		
		public void setButtonField(string fieldName, string val)
		{
			if( buttonFields.ContainsKey(fieldName) ) {
				buttonFields[fieldName] = new KeyValuePair<string, Defines.GetStringDelegate>(val, buttonFields[fieldName].Value);
			}
		}
		public string getButtonField(string fieldName)
		{
			if( buttonFields.ContainsKey(fieldName) ) {
				return buttonFields[fieldName].Key;
			}
			return string.Empty;
		}

		public void setField(string fieldName, float val)
		{
			if( floatFields.ContainsKey(fieldName) ) {
				floatFields[fieldName] = val;
			}
		}
		public float getFloatField(string fieldName)
		{
			if( floatFields.ContainsKey(fieldName) ) {
				return floatFields[fieldName];
			}
			return 0.0f;
		}
		
		public void setField(string fieldName, UnityEngine.Object val)
		{
			if( objectFields.ContainsKey(fieldName) ) {
				objectFields[fieldName] = new KeyValuePair<Type, UnityEngine.Object>(objectFields[fieldName].Key, val);
			}
		}
		public UnityEngine.Object getObjectField(string fieldName)
		{
			if( objectFields.ContainsKey(fieldName) ) {
				return objectFields[fieldName].Value;
			}
			return null;
		}
		/*
		 * Use explicit casting to retrieve the proper data type off of an object
		 */
		public string getObjectField_AssetPath(string fieldName)
		{
			UnityEngine.Object src = getObjectField(fieldName);
			if( src != null ) {
			#if UNITY_EDITOR
				return UnityEditor.AssetDatabase.GetAssetPath(src);
			#endif
			}
			return string.Empty;
		}
		
		public void setField(string fieldName, int index, object val)
		{
			if ( objectListFields.ContainsKey(fieldName) ) {
				if (objectListFields[fieldName].Value.Count <= index) {
					objectListFields[fieldName] = new KeyValuePair<Type, List<object>>(objectListFields[fieldName].Key, (List<object>)resizeList(objectListFields[fieldName].Value, index + 1));
				}
				objectListFields[fieldName].Value[index] = val;
				objectListLength[fieldName] = objectListFields[fieldName].Value.Count;
			}
		}
		/*
		 * Use explicit casting to retrieve the proper data type off of an object
		 */
		public object getObjectListField(string fieldName, int index)
		{
			if( objectListFields.ContainsKey(fieldName) && index >= 0 ) {
				if (index < objectListFields[fieldName].Value.Count) {
					return objectListFields[fieldName].Value[index];
				}
			}
			return null;
		}
		public int getObjectListLength(string fieldName)
		{
			if( objectListFields.ContainsKey(fieldName) ) {
				return objectListFields[fieldName].Value.Count;
			}
			return 0;
		}
		
		public void setField(string fieldName, int index, string val)
		{
			if ( stringListFields.ContainsKey(fieldName) ) {
				if (stringListFields[fieldName].Count <= index) {
					stringListFields[fieldName] = (List<string>)resizeList(stringListFields[fieldName], index + 1);
				}
				stringListFields[fieldName][index] = val;
			}
		}
		public string getStringListField(string fieldName, int index)
		{
			if( stringListFields.ContainsKey(fieldName) && index >= 0) {
				if (index < stringListFields[fieldName].Count) {
					return stringListFields[fieldName][index];
				}
			}
			return string.Empty;
		}
		/// <summary>
		/// Gets a list of all of the values added in this List
		/// </summary>
		/// <returns>
		/// A new list containing the values of the list. No original references. Null if there is no established list.
		/// </returns>
		public List<string> getStringList(string fieldName)
		{
			if( stringListFields.ContainsKey(fieldName) ) {
				return new List<string>(stringListFields[fieldName]);
			}
			return null;
		}
		public int getStringListLength(string fieldName)
		{
			if( stringListFields.ContainsKey(fieldName) ) {
				return stringListFields[fieldName].Count;
			}
			return 0;
		}
		
		/// <summary>
		/// Sets the choice field.
		/// </summary>
		/// <param name='fieldName'>
		/// Field name.
		/// </param>
		/// <param name='choice'>
		/// Choice made from Unity editor, not XML/Generic sources
		/// </param>
		/// <param name='choiceList'>
		/// Choice list.
		/// </param>
		public void setField(string fieldName, int choice, List<string> choiceList)
		{
			if( choiceFields.ContainsKey(fieldName) ) {
				choiceFields[fieldName] = new KeyValuePair<int, List<string>>(choice, choiceList);
			}
		}
		/// <summary>
		/// Gets the choice field with respect to its context (from the Unity editor).
		/// </summary>
		/// <returns>
		/// The choice field string.
		/// </returns>
		/// <param name='fieldName'>
		/// Field name.
		/// </param>
		public string getChoiceField(string fieldName)
		{
			if( choiceFields.ContainsKey(fieldName) ) {
				return choiceFields[fieldName].Value[ getChoiceFieldInt(fieldName) ];
			}
			return string.Empty;
		}
		/// <summary>
		/// Gets the choice field with respect to its overall context.
		/// </summary>
		/// <returns>
		/// The absolute choice field int.
		/// </returns>
		/// <param name='fieldName'>
		/// Field name.
		/// </param>
		public int getChoiceFieldInt(string fieldName)
		{
			if( choiceFields.ContainsKey(fieldName) ) {
				return choiceFields[fieldName].Key;
			}
			return 0;
		}
		
		public bool hasField(string fieldName)
		{
			for(int i=0; i<fieldList.Count; ++i) {
				if( fieldList[i].Key == fieldName ) {
					return true;
				}
			}
			return false;
		}
		public void setHideFields(string fieldName, bool hide)
		{
			hideFields[fieldName] = hide;
		}
		public bool getHideFields(string fieldName)
		{
			bool val = false;
			if( hideFields.TryGetValue(fieldName, out val) ) {
				return val;
			}
			return false;
		}
		
		/*
		 * Callback event for cuiImputSource_UnityEditor to send a Event.Change event off to whoever gets the new data
		 */
		protected void inspectorChanged()
		{
			if(OnInspectorChange != null) {
				OnInspectorChange();
			}
		}
		
		/*
		 * Some ripped IList helper functions
		 */
		protected static IList resizeList(IList list, int newCount) 
		{
			while(list.Count <= newCount) {
				list.Add(null);
			}
			
			while(list.Count > newCount) {
				list.RemoveAt(list.Count - 1);
			}
			
			return list;
		}
		
		public void clearFields()
		{
			fieldList.Clear();
			vector2Fields.Clear();
			vector3Fields.Clear();
			textFields.Clear();
			textArea.Clear();
			boolFields.Clear();
			intFields.Clear();
			floatFields.Clear();
			colorFields.Clear();
		}
	}
}
