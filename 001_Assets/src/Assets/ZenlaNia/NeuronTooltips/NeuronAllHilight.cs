/*
 * Holds a set of public flags, two of them set true in the constructor, and offers
 * resetNeuronColors, which gives the material of every MeshRenderer on this object and its
 * children one fixed opaque grey; EpilepsyTreatment.gotoEnd calls it.
 */
using System;
using UnityEngine;
[Serializable]
public class NeuronAllHilight : MonoBehaviour
{
	public bool darken;
	public bool lightDown;
	public bool infoUp;
	public bool siezureOn;
	public bool siezureOff;
	public bool seizure;
	public bool seizColor;
	public bool seizure2;
	public bool rollover;
	public bool rollovercheck;
	public NeuronAllHilight()
	{
		siezureOn = true;
		rollovercheck = true;
	}

	public virtual void Start()
	{
	}

	public virtual void resetNeuronColors()
	{
		foreach (MeshRenderer childsRenderer in GetComponentsInChildren(typeof(MeshRenderer)))
		{
			childsRenderer.material.color = new Color(0.4627451f, 0.4627451f, 0.4627451f, (float)1);
		}
	}
}
