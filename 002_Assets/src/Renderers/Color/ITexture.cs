using UnityEngine;

public class ITexture : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
}
