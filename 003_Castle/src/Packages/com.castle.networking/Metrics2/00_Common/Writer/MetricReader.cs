/*
 * Loads a list of saved metric packets from a file and offers views of their events grouped by
 * assignment attempt ID. loadFromPath replaces deserializedPackets and rebuilds the ID list in
 * file order. allMetrics and UnsentMetrics build new lists from deserializedPackets on every read,
 * so they always reflect the latest load. Each stored event is paired with a bool flag, and
 * UnsentMetrics keeps only events whose flag is false.
 */
using System.Collections.Generic;
using Castle.Utilities;

namespace Castle
{
	public class MetricReader
	{
		/// <summary>
		/// Null until loadFromPath runs, and replaced on every load rather than appended to.
		/// </summary>
		List<string> assignmentAttempIDs;

		public List<MetricWriter.savedPackets> deserializedPackets = new List<MetricWriter.savedPackets> ();

		public List<string> AssignmentAttempIDs
		{
			get
			{
				return assignmentAttempIDs;
			}
		}

		/// <summary>
		/// Counts attempts, not events: with two packets, one holding three unflagged events and
		/// one fully flagged, this returns 1.
		/// </summary>
		public int UnsentMetricCount
		{
			get
			{
				return UnsentMetrics.Count;
			}
		}

		public List<KeyValuePair<string, List<cmEvent>>> allMetrics
		{
			get
			{
				List<KeyValuePair<string, List<cmEvent>>> attempt_and_events = new List<KeyValuePair<string, List<cmEvent>>> ();
				List<cmEvent> events = new List<cmEvent> ();
				// One pair per packet, including packets with no events, which yield an empty
				// list.
				for (int i = 0; i < deserializedPackets.Count; i++) {
					events = new List<cmEvent> ();
					for (int j = 0; j < deserializedPackets [i].events.Count; j++) {
						events.Add (deserializedPackets [i].events [j].Key);
					}
					attempt_and_events.Add (new KeyValuePair<string, List<cmEvent>>(deserializedPackets [i].assignmentAttemptID, events));
				}
				return attempt_and_events;
			}
		}

		public List<KeyValuePair<string, List<cmEvent>>> UnsentMetrics
		{
			get
			{
				List<KeyValuePair<string, List<cmEvent>>> attempt_and_events = new List<KeyValuePair<string, List<cmEvent>>> ();
				List<cmEvent> events = new List<cmEvent> ();
				for (int i = 0; i < deserializedPackets.Count; i++) {
					events = new List<cmEvent> ();
					for (int j = 0; j < deserializedPackets [i].events.Count; j++) {
						// A false flag marks an event as not yet sent.
						if (!deserializedPackets [i].events [j].Value) {
							events.Add (deserializedPackets [i].events [j].Key);
						}
					}
					// Packets whose events are all flagged are left out entirely, so every
					// returned list has at least one event.
					if (events.Count > 0) {
						attempt_and_events.Add (new KeyValuePair<string, List<cmEvent>> (deserializedPackets [i].assignmentAttemptID, events));
					}
				}
				return attempt_and_events;
			}
		}

		public MetricReader ()
		{
		}

		public void loadFromPath (string path)
		{
			deserializedPackets = cauSerializer.deserializeFromFile<List<MetricWriter.savedPackets>> (path);
			assignmentAttempIDs = new List<string> ();
			for (int i = 0; i < deserializedPackets.Count; i++) {
				assignmentAttempIDs.Add (deserializedPackets [i].assignmentAttemptID);
			}
		}
	}
}
