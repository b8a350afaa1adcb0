using UnityEngine;

public class IBaseColor : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
}
