/*
 * Holds the names of the data resources that dtAutoLoader loads; the list is read through
 * cauSerializer from Resources and written to a file path, and createConfiguration writes a sample
 * list with one entry.
 */
using System.Collections.Generic;
using UnityEngine;
using Castle.Utilities;

namespace Castle
{
	public class dtFileList
	{	
		public List<string> Files = new List<string>();
		
		public dtFileList() { }
		
		public void addSample() {
			Files.Add("defaultDt");
		}
		
		public static void createConfiguration(string path) {
			dtFileList list = new dtFileList();
			list.addSample ();
			writeConfiguration (path, list);
		}
		
		public static dtFileList readConfiguration(string path) {
			dtFileList list = null;
			list = cauSerializer.deserializeFromResources<dtFileList> (path);
			
			return list;
		}
		
		public static void writeConfiguration(string path, dtFileList list) {
			cauSerializer.serializeToFile<dtFileList> (list, path);
		}
	}
}
