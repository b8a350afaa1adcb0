using UnityEngine;

public class IColorByVerts : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
}
