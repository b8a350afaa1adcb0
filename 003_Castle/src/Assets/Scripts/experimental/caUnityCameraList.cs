/*
 * Keeps a singleton list of every Camera in the scene, sorted by ascending depth, and reorders
 * cameras by writing new depth values relative to their neighbours. Get rebuilds the list on every
 * call, so each static method works from the current scene. A depth written here changes the list
 * order only at the next Get.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Castle.Utilities
{
	public class caUnityCameraList {
		protected LinkedList<Camera> cameraList = new LinkedList<Camera>();
		
		protected caUnityCameraList() { }
		private static caUnityCameraList inst = null;
		public static caUnityCameraList Get() {
			if (inst == null)
				inst = new caUnityCameraList ();
			inst.grabAllCameras ();
			return inst;
		}
		
		public static void Print() {
			Debug.Log (ToString ());
		}
		
		public static string ToString() {
			string ret = string.Empty;
			foreach (var c in Get ().cameraList) {
				ret += string.Format("{0}: {1}\n", c.depth, c.name);
			}
			return ret;
		}
		
		
		/// <summary>
		/// Sets depth one below the lowest depth, e.g. 1 when the first camera is at 2; nothing
		/// changes if camera already heads the list.
		/// </summary>
		public static void SortCameraFirst(Camera camera) {
			caUnityCameraList list = Get ();
			if (list.cameraList.First.Value != camera) {
				camera.depth = list.cameraList.First.Value.depth - 1;
			}
		}
		
		public static void SortCameraLast(Camera camera) {
			caUnityCameraList list = Get ();
			if (list.cameraList.Last.Value != camera) {
				camera.depth = list.cameraList.Last.Value.depth + 1;
			}			
		}	
		/// <summary>
		/// Walks back past cameras that share beforeThis's depth to the nearest lower depth and
		/// takes the midpoint, e.g. 0 and 1 give 0.5; when no lower depth exists it uses
		/// beforeThis's depth minus 1. Find returns the first node holding beforeThis.
		/// </summary>
		public static void SortCameraBefore(Camera toSort, Camera beforeThis) {
			caUnityCameraList list = Get ();
			if (toSort == null || beforeThis == null) {
				throw new System.Exception("caUnityCameraList.SortCameraBefore Exception: Invalid Parameter. Input == null");
			} else {
				LinkedListNode<Camera> node = list.cameraList.Find (beforeThis);
				LinkedListNode<Camera> previous = node.Previous;
				while(previous != null && previous.Value.depth == node.Value.depth) {
					previous = previous.Previous;
				}
				if (previous != null) {
					toSort.depth = (previous.Value.depth + node.Value.depth) / 2;
				} else {
					toSort.depth = node.Value.depth - 1;
				}
			}
		}
		
		
		/// <summary>
		/// Mirrors SortCameraBefore: it takes the midpoint to the next higher depth, e.g. 1 and 3
		/// give 2, or afterThis's depth plus 1 at the end; it also logs the list first.
		/// </summary>
		public static void SortCameraAfter(Camera toSort, Camera afterThis) {
			caUnityCameraList list = Get ();
			if (toSort == null || afterThis == null) {
				throw new System.Exception("caUnityCameraList.SortCameraBefore Exception: Invalid Parameter. Input == null");
			} else {
				LinkedListNode<Camera> node = list.cameraList.Find (afterThis);
				LinkedListNode<Camera> next = node.Next;
				Print ();
				
				while(next != null && node.Value.depth == next.Value.depth) {
					next = next.Next;
				}				
				if (next != null) {
					toSort.depth = (node.Value.depth + next.Value.depth) / 2;
				} else {
					toSort.depth = node.Value.depth + 1;
				}
			}
		}
		
		/// <summary>
		/// Insertion sort: each camera goes before the first one whose depth is equal or higher, so
		/// among equal depths, cameras found later come first.
		/// </summary>
		protected void grabAllCameras() {
			Camera [] cameras = GameObject.FindObjectsOfType<Camera>();
			cameraList.Clear ();
			Camera toPlace = null;
			
			for (int i = 0; i < cameras.Length; i++) {
				toPlace = cameras[i];
				if (cameraList.Count == 0) {
					cameraList.AddFirst(toPlace);
				} else {
					
					//move inwards
					//could easily make this faster using quicksort or binary tree, not sure if need
					bool placed = false;
					LinkedListNode<Camera> traverse = cameraList.First;
					while(traverse != null && placed == false) {
						if(traverse.Value.depth >= toPlace.depth) {
							cameraList.AddBefore(traverse, toPlace);
							placed = true;
						} else {
							traverse = traverse.Next;
						}
					}
					//none found? going to the end of the list
					if(placed == false) {
						cameraList.AddLast(toPlace);
					}
				}
			}
		}
	}
}
