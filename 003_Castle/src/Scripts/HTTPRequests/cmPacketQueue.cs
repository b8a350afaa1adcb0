/*
 * Implements cmPacketQueueInterface by forwarding every call to a cmPacketQueue_ThreadSafe
 * instance created in the constructor, so its behavior comes from that class.
 */
using Castle.Utilities;
using UnityEngine;

namespace Castle
{
	public class cmPacketQueue : cmPacketQueueInterface
	{
		private cmPacketQueueInterface ops;
		public cmPacketQueue ()
		{
			ops = new cmPacketQueue_ThreadSafe ();
		}

		public void enqueue (cmPacket packet)
		{
			ops.enqueue (packet);
		}

		public cmPacket dequeue ()
		{
			return  ops.dequeue ();
		}

		public bool has (cmPacket packet)
		{
			return ops.has (packet);
		}

		public void clear ()
		{
			ops.clear ();
		}

		public int Count
		{
			get {
				return ops.Count;
			}
		}
	}
}
