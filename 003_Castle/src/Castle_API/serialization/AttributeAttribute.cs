using System;

namespace Castle.Serialization
{
	/// <summary>
	/// A key and value attached to a member for the editors, e.g. [Attribute("EditorHide")] or [Attribute("EditorHelpText", "...")].
	/// </summary>
	public class AttributeAttribute : System.Attribute
	{
		public string Key;
		public string Value;
		public Type ValueType;

		public AttributeAttribute(string key)
		{
			Key = key;
		}

		public AttributeAttribute(string key, string value)
		{
			Key = key;
			Value = value;
		}

		public AttributeAttribute(string key, string value, Type valueType)
		{
			Key = key;
			Value = value;
			ValueType = valueType;
		}
	}
}
