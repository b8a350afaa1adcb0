/*
 * Serializable group of tracks with a name, two rubric version IDs and a list of TrackPair
 * entries, each starting empty rather than null.
 */
#pragma warning disable 109
using Castle;
using Castle.Serialization;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace CyleTia {
	public class TrackGroup : iSerializable {
		public string Name = string.Empty;
		public string Production_RubricVersionID = string.Empty;
		public string Staging_RubricVersionID = string.Empty;
		public List<TrackPair> TrackPairs = new List<TrackPair>();
	}
}
/** @} **/
#pragma warning restore 109
