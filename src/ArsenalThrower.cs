/*
 * Runs a six-missile launcher. It spawns a missile on each rocket position, plays a set-up
 * animation stretched to SetUpDuration, turns the Tower toward the target, then rotates the
 * Revolver and fires one missile per turn. Ini starts this sequence and schedules AlignToTarget.
 * Update then drives two phases in order, aligning and then launching, and both share lerpPosTimer
 * and lerpPos as their clock. The final missile's hit handler calls Reset, which destroys the
 * launcher after a delay. Save and Load capture the phase state and the missiles by slot, so a
 * loaded launcher resumes where it was.
 */
using UnityEngine;
using Models;
using Utils;
using System.Runtime.Serialization;
using AI;
using System;

public class ArsenalThrower : GameStatusListenerMonoBehaviour, IWeapon, ISuperWeapon, ISaveLoad
{
	#region PrivateFields
	[Header("Arsenal Thrower Settings")]
	private Animator ani;
	private Transform theEarth;
	private AllianceModel myAlliance;
	private GameObject introrock;
    #endregion//PrivateFields

    #region Fields
    private Vector3 target;
    private float lerpPosTimer;
    private float lerpPos;
    private float easingPos;
    private float recoilEasingPos;
    private bool loaded;
    private float iniYRot;
    private float targetYRot;
    private float alignYRot;

    #endregion

    #region PublicFields
    public GameObject Tower;
	public GameObject Revolver;
	public GameObject StaticLaunchPad;
	public GameObject RecoilObject;

    private NationModel firingNation;
    /// <summary>
    /// Filled only while saving and loading, with Missile components by slot. The live missile
    /// objects are in Missiles, which is also six slots long.
    /// </summary>
    private Missile[] _missiles = new Missile[6];

    public AnimationCurve RotationEasing;
	public AnimationCurve RecoilEasing;
    public Transform[] RocketPositions;
	private GameObject[] Missiles;
	LookUpTextureColor colorcaster;

	#endregion// PublicProperties

	#region PublicConfigProperties
	public float AlignSpeed = 2.5f;
	public float SetUpDuration = 1.0f;
	public float RevolverTurnDuration = 0.4f;
	public float RevolverRecoil = 3f;
	public int RocketLaunchOffset = 1;
    public SuperWeaponTypes superWeaponType = SuperWeaponTypes.NONE;
    #endregion//PublicConfigProperties

    #region PrivateProperties
    bool aligning;
	bool launching;
	Vector3 recoilPos;
	private Quaternion startRot;
	private Quaternion targetRot;
	private int currentRocket;

	#endregion//PrivateProperties

	void Awake()
	{
        superWeaponType = SuperWeaponTypes.ARSENALTHROWER;
        // Computed once here, for example (0, -3, 0) for a recoil of 3. Load overwrites it for a
        // restored launcher.
        recoilPos = new Vector3(0,-RevolverRecoil,0);
		colorcaster = FindObjectOfType<LookUpTextureColor>();
		ani = GetComponentInChildren<Animator>();
		iniYRot = Tower.transform.localRotation.eulerAngles.y;
		Missiles = new GameObject[6];
	}

	public override void HandleGameStateReset()
	{
		Reset();
	}

	public void Start()
	{
		// Load sets loaded right after instantiating, before this Start runs. A fresh launcher
		// spawns new missiles, while a loaded one rebuilds its missiles from _missiles.
		if (loaded == false)
		{
			this.SpawnArsenal();
		}
		else
		{
			for (int i = 0; i < _missiles.Length; i++)
			{
				Missile missile = this._missiles[i];
				if (missile != null)
				{
					// Missiles that were still in their slots get the same local pose that
					// SpawnArsenal gives them. Missiles that were already launched keep their own
					// placement.
					missile = missile.InFlightCopy();
					// The last missile's hit handler, which is not saved, is given again.
					if (i == 5 && currentRocket >= 5) missile.OnHitNation += new EventHandler<EventArgs<NationModel>>(onHitNation);
					var t = RocketPositions[i];
					var go = missile.gameObject;
					if (!missile.launched)
					{
						go.transform.SetParent(t);
						go.transform.localScale = Vector3.one;
						go.transform.localPosition = Vector3.zero;
						go.transform.localRotation = Quaternion.Euler(-90, 0, 0);
					}
                    Missiles[i] = go;
                }
			}
			// Plays the set-up animation at 100 times its speed, so a loaded launcher skips
			// through it almost at once.
			ani.speed = 100;  
		}
	}

	private void SpawnArsenal()
	{
		// Each position fills the slot with the same index in Missiles, which has six slots, so
		// RocketPositions must not hold more than six entries.
		for (int i = 0; i < RocketPositions.Length; i++)
		{

			var t = RocketPositions[i];
			var go = Instantiate(
				GraphicsManager.Instance.Missile(Weapon.WeaponType.ARSENALMISSILE),
				t.position,
				t.rotation);
			var missile = go.GetComponent<Missile>();
			missile.weaponType = Weapon.WeaponType.ARSENALMISSILE; 
			go.transform.SetParent(t);
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.Euler(-90, 0, 0);



			Missiles[i] = go;
		}
	}

	public void Ini(Vector3 _target, NationModel _firingNation)
	{
		this.firingNation = _firingNation;
		this.target = _target;
		introrock = GameObject.FindGameObjectWithTag("irl");

		var stateInfo = ani.GetCurrentAnimatorStateInfo(0);

		float animationLength = stateInfo.length;
		
		// Reads the length of the clip playing on layer 0, which requires a clip to be playing
		// there. This value replaces the state length read just above.
		animationLength = ani.GetCurrentAnimatorClipInfo(0)[0].clip.length;

		var currentSpeed = ani.speed;

		// Scales playback so the clip ends after SetUpDuration. For example, a 2 s clip with a
		// SetUpDuration of 1 and speed 1 gives speed 2.
		float newSpeed = ((animationLength / SetUpDuration)) * currentSpeed;
		ani.speed = newSpeed;

		// Starts alignment 0.5 s after set-up ends. It goes through the parameterless overload
		// because Invoke cannot pass the target.
		Invoke ("AlignToTarget", SetUpDuration + 0.5f );


	}




	private void AlignToTarget()
	{
		AlignToTarget(target);
	}

	/// <summary>
	///     Aligns the arsenalwaffe and let's the rockets fly
	/// </summary>
	/// <param name="_target"></param>
	public void AlignToTarget(Vector3 _target)
	{
		this.aligning = true;
		// The direction from the world origin to the tower serves as the up vector for
		// LookRotation.
		var myPos = this.Tower.transform.position.normalized;
		this.target = _target;
		this.iniYRot = this.Tower.transform.localRotation.eulerAngles.y; ;
		var lookVector = (target - Tower.transform.position).normalized;

		// The look direction is taken into the tower's local space, and only its yaw is used, plus
		// a fixed 90°. For example, a local yaw of 30° gives a targetYRot of 120°.
		Vector3 euler = Quaternion.LookRotation(
								this.Tower.transform.InverseTransformDirection(lookVector), myPos
															).eulerAngles;

		Vector3 euler2 = Quaternion.LookRotation (lookVector, myPos).eulerAngles;

		this.targetYRot = euler.y + 90;

		// Stops the animator so it does not overwrite the Tower rotation that Update sets.
		this.ani.enabled = false;
	}

	void Update()
	{
		if (this.aligning)
		{
            // The align phase lasts 1 / AlignSpeed seconds, which is 0.4 s at 2.5. LerpAngle turns
            // the short way across the 0°/360° wrap.
            this.lerpPosTimer += Time.deltaTime * AlignSpeed;
            this.lerpPos = Mathf.Clamp(this.lerpPosTimer, 0, 1);

            this.easingPos = Ease.GetEase(RotationEasing, lerpPos, 0, 1);

			var y = Mathf.LerpAngle (this.iniYRot, this.targetYRot, this.easingPos);

			Tower.transform.localRotation = Quaternion.Euler (0, y, 0);
			if (this.lerpPos >= 1)
			{
				this.aligning = false;
				// Resetting lerpPos to 0 is what lets the launching branch, in this same frame,
				// set up the revolver for the first rocket.
				this.lerpPosTimer = 0;
				this.lerpPos = 0;
				this.launching = true;
			}
		}



		if (this.launching)
		{
            // lerpPos is 0 only at the start of each rocket's cycle, so the start and target
            // revolver rotations are captured once per rocket.
            if (this.lerpPos == 0)
				this.SetRevolverVars(currentRocket);
            this.lerpPosTimer += Time.deltaTime;
            // The revolver turn and the recoil curve share lerpPos, which goes from 0 to 1 over
            // RevolverTurnDuration.
            this.lerpPos = Mathf.InverseLerp(0, RevolverTurnDuration, this.lerpPosTimer);
            this.easingPos = Ease.GetEase(RotationEasing, lerpPos, 0, 1);
            this.recoilEasingPos = Ease.GetEase(RecoilEasing, lerpPos, 0, 1);
            Revolver.transform.localRotation = Quaternion.Lerp(this.startRot, this.targetRot,
																easingPos);

			// Fires after the turn plus a 0.5 s pause, for example 0.9 s into the cycle with the
			// default 0.4 s. The bound keeps firing to slots 0 to 5.
			if (this.lerpPosTimer >= RevolverTurnDuration + 0.5f &&
					this.currentRocket <= 5)
			{
                this.LaunchOneRocket(this.currentRocket);
                this.currentRocket++;
                this.lerpPos = 0;
                this.lerpPosTimer = 0;

				// After the increment, a value of 5 means slot 5 fires next. Its hit handler is
				// attached before it flies, so only the last missile's hit calls Reset.
				if (this.currentRocket == 5)
				{
					Missiles[5].GetComponent<Missile>().OnHitNation += new EventHandler<EventArgs<NationModel>>(onHitNation);
				}
			}
			if (this.currentRocket > 5)
            {
                this.launching = false;
            }
			
		}
		// Recoil applies from the first launch onward. After launching stops, recoilEasingPos
		// keeps its last sampled value.
		if(currentRocket > 0 && currentRocket <= 6)
		RecoilObject.transform.localPosition = Vector3.Lerp(Vector3.zero, this.recoilPos, this.recoilEasingPos);
	}

	private void SetRevolverVars(int rocketIndex)
	{
		startRot = Revolver.transform.localRotation;
		targetRot = startRot;
		var euler = targetRot.eulerAngles;
		// The integer step is 360 / 6 = 60° per slot, offset by -90°. Slot 0 gives -90°, slot 3
		// gives 90° and slot 5 gives 210°.
		euler.y = ((360 / (Missiles.Length)) * (rocketIndex))-90;
		targetRot = Quaternion.Euler(euler);
	}

	private void LaunchArsenal()
	{
		for (int i = 0; i < 6; i++)
		{
			LaunchOneRocket(i);
		}
	}

	private void onHitNation(System.Object sender, EventArgs<NationModel> e)
	{
		this.Reset ();
	}

	void LaunchOneRocket(int rocketIndex)
	{
		// Each of x and y is a random value between -2 and 2.
		var randomOffsetVector = new Vector3((((8f * UnityEngine.Random.value) - 4f) / 2),
													((8f * UnityEngine.Random.value) - 4f) / 2, 0);
		// The shifted aim point is pushed 2 units further from the origin along its own direction.
		// For example, target (0, 0, 10) with offset (1, -1, 0) gives (1, -1, 10) plus about
		// (0.20, -0.20, 1.98), which is about (1.20, -1.20, 11.98).
		var nextTargetPos = this.target + randomOffsetVector + ((this.target + randomOffsetVector).normalized * 2) ;
		var arsenalMissile = this.Missiles[rocketIndex].GetComponent<Missile>();

		arsenalMissile.SetLauncher(this.gameObject);
		// MakeRocketColorCast returns the nation found at the aim point, or null, and that value
		// is passed on to LaunchTo.
		var color = colorcaster.MakeRocketColorCast(nextTargetPos);

		arsenalMissile.superWeaponType = SuperWeaponTypes.ARSENALTHROWER;
		
		// Detaches the slot transform that holds the missile, so the launcher's delayed Destroy in
		// Reset does not take the flying missile with it.
		arsenalMissile.transform.parent.parent = null;
		arsenalMissile.LaunchTo(nextTargetPos, this.firingNation, color, -1);

	}

	public void Reset()
	{
		// ReferenceEquals tests for a true null reference, not Unity's overloaded check for
		// destroyed objects. The destroy is delayed by SetUpDuration plus 0.5 s.
		if(!ReferenceEquals(this.gameObject, null)){
     	Destroy(transform.gameObject, SetUpDuration + 0.5f);}
	}

	#region Serialization

	public object Load(SerializationInfo info)
	{
		var position = (Vector3)info.GetValue("position", typeof(Vector3));
		var rotation = (Quaternion)info.GetValue("rotation", typeof(Quaternion));

		// Load builds and returns a new launcher from the prefab list. Its fields are set right
		// after Instantiate, before its Start runs.
		var arsenalGO = Instantiate(SuperWeaponBaseBuilder.Instance.superWeaponPrefabs[11], position, rotation);
		var arsenal = arsenalGO.GetComponentInChildren<ArsenalThrower>();


		arsenal.loaded = true;
		arsenal.recoilPos = (Vector3)info.GetValue("recoilPos", typeof(Vector3));

		arsenal.startRot = (Quaternion)info.GetValue("startRot", typeof(Quaternion));
		arsenal.targetRot = (Quaternion)info.GetValue("targetRot", typeof(Quaternion));
		arsenal.target = (Vector3)info.GetValue("target", typeof(Vector3));
		arsenal.lerpPosTimer = (float)info.GetValue("lerpPosTimer", typeof(float));
		arsenal.lerpPos = (float)info.GetValue("lerpPos", typeof(float));
		arsenal.easingPos = (float)info.GetValue("easingPos", typeof(float));
		arsenal.recoilEasingPos = (float)info.GetValue("recoilEasingPos", typeof(float));
		arsenal.iniYRot = (float)info.GetValue("iniYRot", typeof(float));
		arsenal.targetYRot = (float)info.GetValue("targetYRot", typeof(float));
		arsenal.alignYRot = (float)info.GetValue("alignYRot", typeof(float));
		arsenal.aligning = (bool)info.GetValue("aligning", typeof(bool));
		arsenal.launching = (bool)info.GetValue("launching", typeof(bool));
		arsenal.currentRocket = (int)info.GetValue("currentRocket", typeof(int));
		arsenal.firingNation = SaveLoadUtil.GetNationByName(info, "firingNation");
		arsenal._missiles = (Missile[])info.GetValue("_missiles", typeof(Missile[]));
		// Saved during the set-up phase: the alignment that Ini invoked is invoked again.
		if (!arsenal.aligning && !arsenal.launching && arsenal.currentRocket == 0) arsenal.Invoke("AlignToTarget", arsenal.SetUpDuration + 0.5f);

		arsenal.Tower.transform.localRotation = (Quaternion)info.GetValue("Tower.localRotation", typeof(Quaternion));
		arsenal.Revolver.transform.localRotation = (Quaternion)info.GetValue("Revolver.localRotation", typeof(Quaternion));

		return arsenal;
	}

	public void Save(SerializationInfo info)
	{

		info.AddValue("position", this.transform.position);
		info.AddValue("rotation", this.transform.rotation);

		info.AddValue("recoilPos", this.recoilPos);
		info.AddValue("startRot", this.startRot);
		info.AddValue("targetRot", this.targetRot);

		info.AddValue("target", this.target);
		info.AddValue("lerpPosTimer", this.lerpPosTimer);
		info.AddValue("lerpPos", this.lerpPos);
		info.AddValue("easingPos", this.easingPos);
		info.AddValue("recoilEasingPos", this.recoilEasingPos);
		info.AddValue("iniYRot", this.iniYRot);
		info.AddValue("targetYRot", this.targetYRot);
		info.AddValue("alignYRot", this.alignYRot);
		info.AddValue("aligning", this.aligning);
		info.AddValue("launching", this.launching);
		info.AddValue("currentRocket", this.currentRocket);

		// Remaining missiles keep their slot index; gaps left by fired missiles stay empty, so
		// each one returns to its own slot after loading.
		this._missiles = new Missile[6];
		int index = 0;
		// The index advances for empty slots too, so every missile keeps the slot number that
		// Start uses to re-seat it.
		foreach (var missileGO in this.Missiles)
		{
		     if (missileGO != null)
		     {
				this._missiles[index] = missileGO.GetComponent<Missile>();
		     }
		     index++;
		}

		info.AddValue("_missiles", this._missiles);

		info.AddValue("Tower.localRotation", this.Tower.transform.localRotation);
		info.AddValue("Revolver.localRotation", this.Revolver.transform.localRotation);
		SaveLoadUtil.WriteNationName(this.firingNation, info, "firingNation");
	}

	#endregion // Serialization
}
