using UnityEngine;

public class HUD_Tester : MonoBehaviour 
{	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
