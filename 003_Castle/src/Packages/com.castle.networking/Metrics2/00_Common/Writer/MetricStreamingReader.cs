/*
 * Exposes an assignment attempt ID through a read-only property alongside public metric lists and
 * an unsent count; the constructor assigns none of these fields.
 */
using System.Collections.Generic;

using Castle.Serialization;
using Castle.Utilities;

namespace Castle
{
	public class MetricStreamingReader
	{
		private string assignmentAttempID;
		public int UnsentMetricCount;
		public List<cmEvent> allMetrics;
		public List<cmEvent> UnsentMetrics;

		public MetricStreamingReader (string filename)
		{
		}

		public string AssignmentAttempID
		{
			get
			{
				return assignmentAttempID;
			}
		}
	}
}
