using System;
using System.Collections.Generic;
using UnityEngine;

/**	Allocates and recycles GameObjects.
 *	
 *	Games often need to create and destroy temporary objects.  Allocation and
 *	deallocation are costly, so it's often useful to recycle objects once they
 *	are used.  cauGameObjectPool implements the object pool pattern to speed up
 *	object creation.
 */
public class cauGameObjectPool:MonoBehaviour
{
	/* representation */

	private const string PoolName = "Castle.PoolHome";
	private Queue<GameObject> pool = new Queue<GameObject>();
	
	// the reserve level determines how many objects should be conrectly set aside
	// for use.
	private int reserveLevel = 10; // the number of objects we should have

	// our singleton instance
	protected static cauGameObjectPool inst;
	
	// a variable for determining if game object pool point should be hidden from
	// the project hierarchy.
	protected bool hideInHierarchy;
	
	/* accessors */

	// Singleton instance access and setup
	protected static bool shutdown = false;
	public static cauGameObjectPool get() {
		if (inst == null && cuiWindowManager_Unity.InUpdateLoop) {
			try {
				cauGameObjectPool[] results = Resources.FindObjectsOfTypeAll<cauGameObjectPool>();
				if (results.Length > 0) {
					inst = results[0];
					
					// destroy any further instances of pools
					for (int i = 1; i < results.Length; ++i) {
						if (results[i].gameObject != inst.gameObject) {
							DestroyThis(results[i].gameObject); } } }
				else if (results == null || results.Length == 0) {
					/* create inst */ GameObject go = new GameObject(PoolName);
					go.SetActive(true);
					go.hideFlags = HideFlags.DontSave;
					inst = go.AddComponent<cauGameObjectPool>(); } }
			catch (Exception e) {
				Debug.LogError("cauGameObjectPool Failed to get() self: " + e.Message);
			}
		}
		return inst; }
	
	public static bool HideInHierarchy {
		get {
			if (shutdown) { return true; }
			cauGameObjectPool pool = get( );
			if (pool != null) { return pool.hideInHierarchy; }
			else { return true; } }
		set {
			if (shutdown) { return; }
			cauGameObjectPool pool = get( );
			if (pool != null) { pool.hideInHierarchy = value; } } }
	
	public static int PoolSize {
		get {
			if (shutdown) { return 0; }
			cauGameObjectPool pool = get( );
			if (pool != null) { return pool.reserveLevel; }
			else { return 0; } }}
	public static void Reserve(int newCount) {
		if (shutdown) { return; }
		cauGameObjectPool pool = get( );
		if (pool != null) { pool.reserve(newCount); } }
	public static void Cull(int finalCount) {
		if (shutdown) { return; }
		cauGameObjectPool pool = get( );
		if (pool != null) { pool.cull(finalCount); } }
	
	public static GameObject Withdraw(string name = "") {
		if (shutdown) { return null; }
		if (name == "O2_NoMem_Movie") {
			Debug.Log("GameObjectPoo.Withdraw -> O2_NoMem_Movie"); }
		cauGameObjectPool pool = get();
		if (pool != null) { return pool.withdraw(name);	}
		else { return new GameObject(); } }
	public static void Deposit(ref GameObject obj) {
		if (shutdown) { return; }
		cauGameObjectPool pool = get();
		if (pool != null) { pool.deposit(obj); }
		obj = null;
	}
	// a way to treat what we wanted to destroy, either through actual destruction or recyling, without having
	// to know into which heading it could be fit.  The before and after code matter since we don't want to
	// implement recycling before or after destruction calls in the rest of our code.
	public static void DestroyThis(UnityEngine.Object obj) {
		try {
			UnityEngine.Object.Destroy(obj);
		}
		catch (Exception e) {
			Debug.Log("cauGameObjectPool failed to destroy object " + e.Message);
		}
	}
	
	/* control */
	protected void Start() {
		inst = this;
		reserve(50);
	}
	
	void OnDestroy() {
		// go through the stack and pop them off
		cull(pool.Count);
	}
	void OnApplicationQuit() {
		Debug.Log("told to shutdown!");
		shutdown = true;
		cull(pool.Count);
		DestroyThis(this.gameObject);
	}
	
	protected void reserve(int count) {
		for (int i = pool.Count; i < count; ++i) {
			GameObject go = new GameObject("blank");
			go.SetActive(false);
			go.transform.parent = poolHome.transform;
			
			if (Application.isPlaying == true) {
				go.hideFlags = HideFlags.DontSave;
			} else {
				go.hideFlags = HideFlags.DontSave;
			}
			pool.Enqueue(go);
		}
		reserveLevel = count;
	}
	protected void cull(int count) {
		for (int i = pool.Count; i > count; --i) {
			// pop off one of the pieces
			GameObject go = pool.Dequeue() as GameObject;
			// then destroy it
			DestroyThis(go);
		}
		reserveLevel = count;
	}
	
	protected GameObject withdraw(string name = "")
	{	
		if (pool.Count == 0) { Reserve( this.reserveLevel ); }
		if (pool.Count == 0) { Reserve(10); }
		
		GameObject go = pool.Dequeue() as GameObject;
		if (name != string.Empty) {
			go.name = name; } // set the name to the valid name.
		go.transform.parent = null;
		go.SetActive(true); // activate it
		return go; }
	protected void deposit(GameObject drop) {
		if (drop == null) { return; }
		// clean the thing up before entry
		this.clean(ref drop);
		// mark me as the parent and make it inactive
		drop.transform.parent = poolHome.transform;
		pool.Enqueue(drop); }
	
	// a destructive clean ups the game object and anything it owns.
	protected void clean(ref GameObject drop) {
		if (drop == null) { return; }
		// go through all components and kill'em
		Component[] Components = drop.GetComponents<Component>( );
		foreach (Component comp in Components) {
			if (comp is Transform == false) {
					DestroyThis(comp); }}
		
		// make it inactive
		drop.SetActive(false);
		// change the name
		drop.name = "blank";
		// then clean out the children, as we'll not be reinstating these children exclusively
		for (int i = 0; i < drop.transform.childCount; ++i) {
			destroyRecursively(drop.transform.GetChild(i).gameObject); }
		// reset the position stuff
		drop.transform.localRotation = Quaternion.identity;
		drop.transform.localPosition = Vector3.zero;
		drop.transform.localScale = Vector3.one;
		// keep it out of saved scenes
		drop.hideFlags = HideFlags.DontSave;
	}
	
	// go down the lines recursively, killing things...
	protected void destroyRecursively(GameObject drop) {
		// clean up the kids
		for (int i = 0; i < drop.transform.childCount; ++i) {
			destroyRecursively(drop.transform.GetChild(i).gameObject); }
		// then destroy this
		DestroyThis(drop);
	}
	
	/* connections */
	private GameObject poolHome{
		get { return this.gameObject; }
	}
}
