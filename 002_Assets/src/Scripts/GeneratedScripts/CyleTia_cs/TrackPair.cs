/*
 * Serializable link from a module name to a track UID. TrackUID starts empty and ModuleName starts
 * null.
 */
#pragma warning disable 109
using Castle;
using Castle.Serialization;
using System.Xml.Serialization;
namespace CyleTia {
	public class TrackPair : iSerializable {
		public string ModuleName;
		public string TrackUID = string.Empty;
	}
}
/** @} **/
#pragma warning restore 109
