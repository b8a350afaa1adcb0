/*
 * Loads data sources at startup: the static constructor runs autoload once, on first use of the
 * type, which reads the "defaultDtList" configuration and passes each listed resource name to
 * dtManager.loadSourceFromResource.
 */
using UnityEngine;


namespace Castle
{
	public class dtAutoLoader
	{
		public dtAutoLoader () {
		}
		
		static dtAutoLoader() { autoload (); }
				
		public static void autoload () {
			dtFileList fileList = dtFileList.readConfiguration ("defaultDtList");
			if (fileList != null) {
				foreach(var f in fileList.Files) {					
					Debug.Log("read: " + f);
					dtManager.loadSourceFromResource(f);
				}
			}
		}
	}
}
