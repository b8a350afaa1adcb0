using UnityEngine;
using System.Xml;

using Castle;
using Castle.Units;
using Castle.Utilities;
using Castle.Generics;


namespace Castle.Utilities {
    public interface cauSerializable
    {

        /// <summary>
        /// Returns the classes data-model representation in Xml
        /// </summary>
        XmlNode serialize();

        /// <summary>
        /// Initializes the class by passing in a serialized version of the class.  Returns true on success.
        /// </summary>
        bool deserialize( XmlNode node );
    }


    public interface cauGameObjectTracker {

        UnityEngine.GameObject SourceGameObject { get; }
        Vector2i ScreenPos { get; }
        cuiWindow TargetWindow { get; set; }
        Vector2i Offset { get; set; }
        Vector2f RelativeOffset { get; set; }
        event Defines.OnPositionDelegate onScreenPosEvent;
    }
}
