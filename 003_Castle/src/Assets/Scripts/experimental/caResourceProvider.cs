/*
 * Looks up Unity objects by name across every caResourceProvider found in the scene. Each provider
 * checks its alternate names before the objects' own names. The static provider list is cached on
 * the first lookup and cleared whenever any provider is enabled or destroyed.
 */
using UnityEngine;

public class caResourceProvider : MonoBehaviour 
{
	public Object[] resources;
	public string[] alternateNames;

	
	private static caResourceProvider[] list = null;
	public static Object getResource(string name) {
		getResourceProviderList ();
		for (int i = 0; i < list.Length; i++) {
			Object o = list[i].getResourceByName(name);
			if(o != null) {
				return o;
			}
		}
		return null;
	}
	
	
	public Object getResourceByName(string name) {
		int idx = 0;
		foreach (var s in alternateNames) {
			if(name == s) {
				// An alternate name is paired with the resource at the same index, so the match
				// returns resources[idx].
				return resources[idx];
			}
			idx++;
		}
		foreach (var o in resources) {
			if(name == o.name) {
				return o;
			}
		}
		return null;
	}

	protected static void getResourceProviderList () {
		if (list == null) {
			list = (caResourceProvider[])FindObjectsOfType(typeof(caResourceProvider));
		}
	}
	
	//Sample stub if someone needs it for future debugging
	public void printAllNames() {
	}

	void OnEnable() {
		list = null;
	}

	void OnDestroy() {
		list = null;
	}
}
