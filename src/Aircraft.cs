/*
 * Models a super-weapon aircraft that flies toward a launch target for a firing nation and can be
 * slowed and brought down. LaunchTo stores the target, both nations and the firing alliance, and
 * derives the point at which defenses are warned. FallDown has effect only once: it starts a
 * slowdown coroutine and, 1.5 s later, calls the overridable InitiateFallDownRoutine. Destroy
 * reports a spent aircraft to its alliance's super weapon manager. Save and Load write and read
 * the same keys on top of the base weapon data, and Load also re-parents the aircraft under a new
 * holder at the alliance emblem.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using AI;
using Models;
using UnityEngine;
using Utils;


public class Aircraft : Weapon, ISuperWeapon, IWeapon, ISaveLoad
{
    [NonSerialized]
    public NationModel firingNation;
    public NationModel targetNation;

	[NonSerialized]
	public bool cloacked;

	[NonSerialized]
	public float distance;

	[NonSerialized]
	public Vector3 launchtarget;
	protected float delayedLaunch;
	protected bool started;
	public float movespeed=10;
	protected float fallDownLerp;
	protected bool fallingDown;
	protected float timeAlive;
	public Transform thebomber;
	public GameObject bombermodel;

	[NonSerialized]
	public GameObject superWeaponBaseBuilderGO;


	public virtual void LaunchTo(Vector3 launchtarget, NationModel firingNation, NationModel targetNation)
    {
        target = launchtarget;
        this.launchtarget = launchtarget;
        this.firingNation = firingNation;
		this.alliance = firingNation.Alliance;
        this.targetNation = targetNation;
		
		// Squared distance from the firing alliance's capital to the target, so the capital must
		// be set before launch.
		float totalSqrMagnitude = ((launchtarget - this.firingNation.Alliance.Capital.transform.position))
										.sqrMagnitude;
		
		// The trigger is 42 squared as a fraction of the squared launch distance, not of the
		// distance itself. A target 100 units away gives 1764 / 10000 = 0.1764. Any target closer
		// than 42 units clamps to 1. A target exactly at the capital gives 0, because InverseLerp
		// returns 0 when both ends are equal.
		defenseWarningLerpTrigger = Mathf.InverseLerp(
														0, 
														totalSqrMagnitude,
														Mathf.Pow(42f, 2)
													 );
    }

	private void Start()
	{
		// Needs a scene object named "SuperWeaponBaseBuilder" that carries a
		// SuperWeaponBaseBuilder component; without it this line throws.
		this.superWeaponBaseBuilderGO = GameObject.Find("SuperWeaponBaseBuilder").GetComponent<SuperWeaponBaseBuilder>().gameObject;
	}

    public float LerpPos
    {
        get
        {
            return _lerpPos;
        }
    }

	[NonSerialized]
    public float defenseWarningLerpTrigger = 0.8f;

	public virtual void FallDown(Vector3 pos,bool overrideTime = false)
	{
		// fallingDown is set in the same call, so later calls do not restart the slowdown or
		// schedule a second fall.
		if(!fallingDown)
		{
			StartCoroutine(SlowDownTo(2));
			// Invoke calls by method name and cannot pass arguments, which is why the
			// parameterless StartInitiateFallDownRoutin wrapper exists. Renaming that method
			// silently breaks the call.
			Invoke("StartInitiateFallDownRoutin",1.5f);
			fallingDown = true;
		}
	}
	protected IEnumerator SlowDownTo(float targetSpeed)
	{
		// Speed drops by 5 units per second each frame and stops once it falls below the target
		// speed. Going from 10 to below 2 takes about 1.6 s, so the speed is still falling when
		// the fall routine starts at 1.5 s.
		while (movespeed >= targetSpeed)
		{
			movespeed -= 5*Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Empty hook for subclasses. It runs with lerpPos 0 when reached through FallDown.
	/// </summary>
	protected virtual void InitiateFallDownRoutine(float lerpPos = 0)
	{
		
	
	}

	protected void StartInitiateFallDownRoutin()
	{
		InitiateFallDownRoutine();
	}
	protected override void Destroy()
	{
		// Only a bomber with no lives left and an alliance not yet torn down (which has a super
		// weapon manager) reports its reusable slot as destroyed.
		if(this._lives <=0 && this.alliance != null && this.alliance.SuperWeaponManager != null){
			this.alliance.SuperWeaponManager.ConfirmReuseableDestroyed(this.superWeaponType);
		}
		base.Destroy();
	}

	public virtual void StopAnimateFlightPath() { }

	#region Save/Load
	/// <summary>
	/// Keys must match those written by Save. base.Load runs first, and the holder below uses
	/// alliance, which this method does not read from info itself.
	/// </summary>
	public object Load(SerializationInfo info)
	{
		base.Load(info);

        firingNation = SaveLoadUtil.GetNationByName(info, "firingNation");
        targetNation = SaveLoadUtil.GetNationByName(info, "targetNation");

		defenseWarningLerpTrigger = (float)info.GetValue("defenseWarningLerpTrigger", typeof(float));
		cloacked = (bool)info.GetValue("cloacked", typeof(bool));
		distance = (float)info.GetValue("distance", typeof(float));
		launchtarget = (Vector3)info.GetValue("launchtarget", typeof(Vector3));
		delayedLaunch = (float)info.GetValue("delayedLaunch", typeof(float));
		started = (bool)info.GetValue("started", typeof(bool));
		fallingDown = (bool)info.GetValue("fallingDown", typeof(bool));
		fallDownLerp = (float)info.GetValue("fallDownLerp", typeof(float));
		timeAlive = (float)info.GetValue("timeAlive", typeof(float));


		// The holder sits at the emblem with zero local offset and rotation, so the aircraft's
		// saved local placement is taken relative to the emblem.
		GameObject holder = new GameObject("SuperWeaponBase");
		holder.transform.parent = alliance.GetEmblemTransform();
		holder.transform.localPosition = Vector3.zero;
		holder.transform.localRotation = Quaternion.identity;
		transform.parent = holder.transform;
		
		return this;
	}
	public override void Save(SerializationInfo info)
	{
		base.Save(info);

        // Nations are stored by name and resolved back with GetNationByName in Load.
        SaveLoadUtil.WriteNationName(firingNation, info, "firingNation");
        SaveLoadUtil.WriteNationName(targetNation, info, "targetNation");

		info.AddValue("defenseWarningLerpTrigger", defenseWarningLerpTrigger);
		info.AddValue("cloacked", cloacked);
		info.AddValue("distance", distance);
		info.AddValue("launchtarget", launchtarget);
		info.AddValue("delayedLaunch", delayedLaunch);
		info.AddValue("started", started);
		info.AddValue("fallingDown", fallingDown);
		info.AddValue("fallDownLerp", fallDownLerp);
		info.AddValue("timeAlive", timeAlive);
	}
	
	#endregion//Save/Load
}
