using System;
using System.Xml.Schema;
using Castle.Serialization;

namespace Castle.Utilities
{
    /// <summary>
    /// A schema object of a ValidatedXMLDocument together with the type names it stands for:
    /// the base type (from the schema) and the derived type (an xsi:type override, or the base type itself),
    /// and, where they are known, the matching System types.
    /// </summary>
    public class SerializableSchemaObject
    {
        public XmlSchemaObject schemaObject;
        public XmlSchemaType baseSchemaType;

        private string baseTypeStr = string.Empty;
        private string derivedTypeStr = string.Empty;
        private Type baseType;
        private Type derivedType;

        public SerializableSchemaObject(XmlSchemaObject schemaObject, XmlSchemaType baseSchemaType, string typeName)
        {
            this.schemaObject = schemaObject;
            this.baseSchemaType = baseSchemaType;
            baseTypeStr = (baseSchemaType != null && !string.IsNullOrEmpty(baseSchemaType.Name)) ? baseSchemaType.Name : typeName;
            derivedTypeStr = typeName;
        }

        public SerializableSchemaObject(string baseTypeStr, string derivedTypeStr)
        {
            this.baseTypeStr = baseTypeStr;
            this.derivedTypeStr = derivedTypeStr;
        }

        public SerializableSchemaObject(Type baseType, Type derivedType)
        {
            this.baseType = baseType;
            this.derivedType = derivedType;
            baseTypeStr = baseType != null ? baseType.FullName : string.Empty;
            derivedTypeStr = derivedType != null ? derivedType.FullName : string.Empty;
        }

        public string BaseTypeStr { get { return baseTypeStr; } }

        public string DerivedTypeStr { get { return derivedTypeStr; } }

        public Type BaseType
        {
            get
            {
                if (baseType == null && !string.IsNullOrEmpty(baseTypeStr))
                    baseType = SerializationInfo.GetType(baseTypeStr);
                return baseType;
            }
        }

        public Type DerivedType
        {
            get
            {
                if (derivedType == null && !string.IsNullOrEmpty(derivedTypeStr))
                    derivedType = SerializationInfo.GetType(derivedTypeStr);
                return derivedType;
            }
        }
    }
}
