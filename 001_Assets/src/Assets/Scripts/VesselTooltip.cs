/*
 * Shows the inside of a blood vessel while the mouse is over the object. It turns on the interior
 * and the blood particles, hides the exterior's renderer and activates the blood-flow object, then
 * restores all of this when the mouse leaves, the component is disabled or setEnable(false) is
 * called. Start finds by name any scene objects not assigned beforehand, and Update keeps the
 * blood-flow object's active state and animation speed in step with the fields.
 */
using System;
using UnityEngine;

[Serializable]
public class VesselTooltip : MonoBehaviour
{
    public GameObject bloodObject;

    public GameObject bloodEmitter;

    public GameObject NaEmitter;

    public GameObject BloodFlow;

    public Animation BloodFlowAnim;

    public Color[] modifiedColors;

    /// <summary>
    /// Applied to every clip of BloodFlowAnim; -1 plays them backwards.
    /// </summary>
    public float BloodFlowAnim_Speed = -1f;

    public Color hilight;

    public Color origColor;

    public Material origMaterial;

    public Material solidMaterial;

    public Material hilightPar;

    public Material origVessel;

    public Material hilightVes;

    public Material hilightVes2;

    public bool mouseOver = true;

    public bool rollover;

    public GameObject VesselExterior;

    public GameObject VesselInterior;

    private float nativeResH = 690f;

    private float nativeResW = 1035f;

    private bool bloodFlowState;

    private bool isEnabled = true;

    /// <summary>
    /// Starts at 0, so the first Update after Start reapplies the speed once and logs it.
    /// </summary>
    private float BloodFlowAnim_SpeedPrev;

    public virtual void setEnable(bool enable)
	{
		this.isEnabled = enable;
		// While disabled, Update and both mouse handlers do nothing, so the vessel is hidden
		// straight away.
		if (!enable)
		{
			this.Hide();
		}
	}

	public virtual void Start()
	{
		if (this.bloodObject == null)
		{
			this.bloodObject = GameObject.Find("Everything");
		}
		if (this.bloodEmitter == null)
		{
			this.bloodEmitter = GameObject.Find("BloodParticles");
		}
		if (this.NaEmitter == null)
		{
			this.NaEmitter = GameObject.Find("FogBarrier/Sodium Field");
		}
		if (this.BloodFlow == null)
		{
			this.BloodFlow = GameObject.Find("Everything/Vessel_InteriorFlipped/Neurons_Blood_baked/BloodRoot");
		}
		if (this.VesselExterior == null)
		{
			this.VesselExterior = GameObject.Find("Vessel_Exterior");
		}
		if (this.VesselInterior == null)
		{
			this.VesselInterior = GameObject.Find("Vessel_InteriorFlipped");
		}
		if (this.BloodFlowAnim != null)
		{
			foreach (AnimationState animationState in this.BloodFlowAnim)
			{
				animationState.speed = this.BloodFlowAnim_Speed;
			}
		}
		this.bloodFlowState = false;
	}

	public virtual void Update()
	{
		if (this.isEnabled)
		{
			if (this.BloodFlow != null)
			{
				// The blood-flow object is toggled only when its active state differs from
				// bloodFlowState, which the mouse handlers and Hide set.
				bool flag = this.BloodFlow.activeSelf;
				if (flag != this.bloodFlowState)
				{
					this.BloodFlow.SetActiveRecursively(this.bloodFlowState);
				}
			}
			if (this.BloodFlowAnim != null && this.BloodFlowAnim_Speed != this.BloodFlowAnim_SpeedPrev)
			{
				foreach (AnimationState animationState in this.BloodFlowAnim)
				{
					animationState.speed = this.BloodFlowAnim_Speed;
					Debug.Log(animationState.name + "state flip speed: " + animationState.speed);
				}
				this.BloodFlowAnim_SpeedPrev = this.BloodFlowAnim_Speed;
			}
		}
	}

	public virtual void OnMouseOver()
	{
		if (this.isEnabled)
		{
			// mouseOver gates the reveal; enabled is the component's own flag.
			if (this.mouseOver && this.enabled)
			{
				this.bloodFlowState = true;
				if (this.bloodEmitter != null)
				{
					this.bloodEmitter.active = true;
				}
				this.VesselInterior.active = true;
				this.VesselExterior.GetComponent<Renderer>().enabled = false;
			}
			this.rollover = true;
		}
	}

	public virtual void OnMouseExit()
	{
		if (this.isEnabled)
		{
			this.Hide();
		}
	}

	/// <summary>
	/// Unity also calls a method named Reset in the editor when the component is added or reset.
	/// Unlike Hide, this leaves the exterior renderer and NaEmitter untouched.
	/// </summary>
	public virtual void Reset()
	{
		this.bloodObject.active = true;
		this.bloodFlowState = false;
		if (this.bloodEmitter != null)
		{
			this.bloodEmitter.active = false;
		}
		this.VesselInterior.active = false;
	}

	public virtual void OnDisable()
	{
		this.Hide();
	}

	/// <summary>
	/// Every object is null-checked here, so Hide works even when Start found none of them.
	/// </summary>
	public virtual void Hide()
	{
		this.rollover = false;
		this.mouseOver = true;
		if (this.NaEmitter != null)
		{
			this.NaEmitter.active = true;
		}
		if (this.bloodObject != null)
		{
			this.bloodObject.active = true;
		}
		this.bloodFlowState = false;
		if (this.bloodEmitter != null)
		{
			this.bloodEmitter.active = false;
		}
		if (this.VesselInterior != null)
		{
			this.VesselInterior.active = false;
		}
		if (this.VesselExterior != null)
		{
			this.VesselExterior.GetComponent<Renderer>().enabled = true;
		}
	}
}
