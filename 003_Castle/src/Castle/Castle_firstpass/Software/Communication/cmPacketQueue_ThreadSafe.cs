using System;
using System.Threading;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEngine;
#endif

namespace Castle {

	public class cmPacketQueue_ThreadSafe : cmPacketQueueInterface {
		
		private Mutex mutex;
		Queue<cmPacket> packets;

		public cmPacketQueue_ThreadSafe() {

			#region Mutex
			this.mutex = new Mutex();
			this.mutex.WaitOne();
			#endregion
	
            packets = new Queue<cmPacket>();

			#region Mutex
			this.mutex.ReleaseMutex();
			#endregion
		}

		public void enqueue(cmPacket packet) {
			#region Mutex
			this.mutex.WaitOne();
			#endregion

			packets.Enqueue(packet);
			
			#region Mutex
			this.mutex.ReleaseMutex();
			#endregion
		}

		public cmPacket dequeue() {
			cmPacket packet = null;
			
			#region Mutex
			this.mutex.WaitOne();
			#endregion

            packet = packets.Dequeue();

			#region Mutex
			this.mutex.ReleaseMutex();
			#endregion

			return packet;
		}

		public bool has(cmPacket packet) {
			bool ret = false;
			
			#region Mutex
			this.mutex.WaitOne();
			#endregion

            ret = packets.Contains(packet);

			#region Mutex
			this.mutex.ReleaseMutex();
			#endregion

			return ret;
		}
		public void clear() {
			#region Mutex
			this.mutex.WaitOne();
			#endregion

			packets.Clear();

			#region Mutex
			this.mutex.ReleaseMutex();
			#endregion
		}

		/// <summary>
		/// How many packets are pending.
		/// </summary>
		public int Count {
			get {
				int count = 0;
				
				#region Mutex
				this.mutex.WaitOne();
				#endregion

                count = packets.Count;

				#region Mutex
				this.mutex.ReleaseMutex();
				#endregion

				return count;
			}
		}
	}
}
