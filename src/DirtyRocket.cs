/*
 * Dirty superweapon rocket with two lives, a detachable first stage and outer pieces that drop
 * off. During flight, Update runs the base movement and, once _lerpPos exceeds 0.5, detaches stage
 * 0 and starts the "ActivateHooks" animations; FallDown does the same detach if it has not
 * happened yet. Explode does not call the base explosion. It marks the rocket landed, damages one
 * nation, marks the cities and the texture, spawns its own explosion and nudges the rocket toward
 * the world origin. hookActivated is saved and restored, except that a landed rocket reloads as
 * started with the flag cleared.
 */
using UnityEngine;
using Models;
using AI;
using System.Runtime.Serialization;
using Vectrosity;

public class DirtyRocket : NRocket, ISuperWeapon, IWeapon, ISaveLoad {

	public GameObject[] falloffs;
	public GameObject fallexplo;
	public Animator ani;
	public Animator aniDetache;
	/// <summary>
	/// Guards the one-time stage detach and is set by whichever of Update or FallDown runs first.
	/// </summary>
	private bool hookActivated = false;
	public GameObject cobaltGroundSound;
	private bool hasmadeeffect = false;
	public const float DistanceInGround = 0.001f;

	public DirtyRocket() : base() {

	}

	public override void Awake() {
		this.weaponType = Weapon.WeaponType.SUPERWEAPON;
		this.superWeaponType = SuperWeaponTypes.DIRTYROCKET;
		this.startLives = 2;
		base.Awake ();
	}

	// Update is called once per frame
	public override void Update () {
		FallDownUpdate ();
		// A rocket that is falling or not yet started skips the base flight update.
		if (!fallDown && started) {
			base.Update ();
			if(!hookActivated && _lerpPos>0.5f){
				// Passing true includes inactive children, so disabled parts of stage 0 are
				// detached as well.
				Rocket_fadeintoNothingness[] fadeIntoNothings = stages [0].GetComponentsInChildren< Rocket_fadeintoNothingness >(true);

				foreach(var fadeintoNothing in fadeIntoNothings){
					fadeintoNothing.StartDetach(Vector3.zero, false);
				}
				ani.SetBool("ActivateHooks",true);
				aniDetache.SetBool("ActivateHooks",true);
				hookActivated = true;
			}
		}

	}

	public override void FallDown ()
	{
		// Unlike Update, this path checks stage 0 and every component for null before detaching.
		if (!hookActivated) {
			if (stages [0] != null) {
				Rocket_fadeintoNothingness[] fadeIntoNothings = stages [0].GetComponentsInChildren<Rocket_fadeintoNothingness> (true);
				foreach (var fadeintoNothing in fadeIntoNothings) {
					if (fadeintoNothing != null) {
						fadeintoNothing.StartDetach (Vector3.zero, false);
					}
				}
				hookActivated = true;
				ani.SetBool ("ActivateHooks", hookActivated);
				aniDetache.SetBool ("ActivateHooks", hookActivated);
			}
		}
		base.FallDown ();
	}

	public override void GotHit ()
	{
		base.GotHit ();
		// Uses _lives, as read after base.GotHit, as the index, so falloffs needs more than _lives
		// entries; a piece that was already destroyed compares equal to null and is skipped.
		if ( falloffs[_lives] != null) {
			Instantiate (fallexplo, falloffs[_lives].transform.position, Quaternion.identity);
			Destroy (falloffs[_lives]);
		}
	}

	protected override void Explode(Vector3 position, bool reachedTargetPosition) {
		Transform core = GameObject.FindGameObjectWithTag("fng").transform;
		LookUpTextureColor looker = FindObjectOfType<LookUpTextureColor> ();
		citymanager cities = FindObjectOfType<citymanager> ();
		WriteTextureColor writer = looker.GetComponent<WriteTextureColor> ();
		landed = true;

		DestroyImmediate(InterceptTargetGO);
		//calculate the receiving point
		GameObject receive = new GameObject();
		receive.transform.position = position;
		receive.transform.rotation = this.transform.rotation;
		receive.transform.LookAt(core);
		receive.transform.Translate(new Vector3(0f,0f,-1f));
		NationModel nation = null;
		NationModel orignation = null;
		// The nation is looked up at the raw impact position, while the city and texture marks
		// below use the point one unit back from the core.
		nation = looker.MakeColorCastFromWorld (position);

		if (nation != null) {
			orignation = nation;
		}

		// Spawned at most once per rocket and only over a nation, with a lifetime of
		// DIRTY_DURATION.
		if(cobaltGroundSound!=null && !hasmadeeffect && nation != null){
			GameObject groundSound = Instantiate (cobaltGroundSound,nation.Transform.position,Quaternion.identity,introrock.transform);
            groundSound.GetComponent<DestroyTimed>().deadtime = AISettings.DIRTY_DURATION;
            hasmadeeffect = true;
		}

		//dirty stuff

		cities.RegisterRocketHit(receive.transform.position);  // this skulptuziert the cities on the texture


		writer.WriteAnArea (receive.transform.position);

		if (nation != null) {
			nation.ReceiveDamage (1);
			nation.DirtyHit ();

		}
		// The explosion is always reported as having reached its target, and the rocket is then
		// removed from the map.
		RocketMap.Instance.ReportRocketExplosion(this, true);
		RocketMap.Instance.DeletRocketFromMap(this);

		Destroy(receive);

		GameObject newexplo = Instantiate(explosion, position,this.transform.rotation);
		newexplo.transform.parent = introrock.transform;



		Camera.main.gameObject.GetComponent<TBOrbitMod>().Shake();
		// With the trajectory disabled, the landed rocket stays at the impact as its own visible
		// marker.
		this.trajectory.enabled = false;

		LookAtCore ();
	}

	public void LookAtCore () {


		// Unit vector from the rocket toward the world origin; the position moves 0.001 along it,
		// for example from (0, 10, 0) to (0, 9.999, 0).
		Vector3 relativePos = -this.transform.position.normalized;
		Quaternion rotation = Quaternion.LookRotation(relativePos, Vector3.up) * Quaternion.Euler(-90,0,0);
		this.transform.position = this.transform.position + relativePos * 0.001f;
	}

	public override void Save(SerializationInfo info) {
		base.Save (info);

		info.AddValue("hookActivated",hookActivated);
	}

	public object Load(SerializationInfo info) {
		base.Load (info);
		this.hookActivated = (bool)info.GetValue ("hookActivated", typeof(bool));
		// A landed rocket is marked started with hookActivated cleared, so Update can run the
		// detach again once it sees _lerpPos above 0.5 while not falling.
		if (this.landed) {
			this.started = true;
			this.hookActivated = false;
		}
		return null;
	}
}
