/*
 * Defines savedPackets, the serializable record of one assignment attempt's events with a
 * per-event flag and identifying IDs, and writes a list of them to a file through cauSerializer;
 * MetricReader.loadFromPath reads the same list type back.
 */
using System.Collections.Generic;

using Castle.Utilities;

namespace Castle
{
	public class MetricWriter {

		public MetricWriter() {
		}

		#region structures and stuff

		public void SerializeToPath (List<savedPackets> toSave, string path) {
			cauSerializer.serializeToFile (toSave, path,null,true,false);
		}

		public class savedPackets : Castle.Serialization.iSerializable {
			/// <summary>
			/// MetricReader treats a false flag as unsent; the parameterless constructor leaves
			/// this list null, while the three-argument one creates it empty.
			/// </summary>
			public List<SerializableKeyValuePair<cmEvent, bool>> events;
			public string assignmentAttemptID = string.Empty;
			public string applicationID = string.Empty;
			public string rubricVersionID = string.Empty;

			public savedPackets() {}
			
			public savedPackets (string assignmentAttemtID, string applicationID, string rubricVersionID)
			{
				this.assignmentAttemptID = assignmentAttemtID;
				this.applicationID = applicationID;
				this.rubricVersionID = rubricVersionID;
				this.events = new List<SerializableKeyValuePair<cmEvent, bool>>();
			}
		}

		#endregion
	}
}
