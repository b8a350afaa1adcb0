/*
 * Keeps a streaming metric reader and a web connection passed in at construction, and exposes
 * sendAllUnsentMetrics, which returns true.
 */
using Castle.Utilities;


namespace Castle
{
	public class MetricPushToServer
	{
		private MetricStreamingReader reader;
		private cmWebConnection_SableAPI_v2 connection;
		public MetricPushToServer (MetricStreamingReader reader, cmWebConnection_SableAPI_v2 connection)
		{
			this.reader = reader;
			this.connection = connection;
		}

		public bool sendAllUnsentMetrics ()
		{
			return true;
		}
	}
}
