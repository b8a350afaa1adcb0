/*
 * On Start, finds the object named NeuronCamera, reads this object's ParticleAnimator color
 * animation into modifiedColors, and emits an initial burst of particles if the object is named
 * Sodium Field (250) or Pot Field (220).
 */
using System;
using UnityEngine;
[Serializable]
public class PartTooltip : MonoBehaviour
{
	public Color origColor;
	public Color darken;
	public GameObject neuronCameraObj;
	public ParticleAnimator particleAnimator;
	public Color[] modifiedColors;
	public int toolbarint;
	public Material infoMaterial;
	public Material origMaterial;

	public virtual void Start()
	{
		neuronCameraObj = GameObject.Find("NeuronCamera");
		particleAnimator = (ParticleAnimator)GetComponent("ParticleAnimator");
		modifiedColors = particleAnimator.colorAnimation;
		if (gameObject.name == "Sodium Field")
		{
			((ParticleEmitter)GetComponent(typeof(ParticleEmitter))).Emit(250);
		}
		if (gameObject.name == "Pot Field")
		{
			((ParticleEmitter)GetComponent(typeof(ParticleEmitter))).Emit(220);
		}
	}

	public virtual void Update()
	{
	}

	public virtual void OnGUI()
	{
	}

	public virtual void Reset()
	{
	}
}
