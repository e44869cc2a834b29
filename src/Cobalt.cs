/*
 * Cobalt superweapon rocket: on impact it samples the nation under the blast centre and under two
 * rings of points around it, calling CobaltHit on every nation it finds. Each sample point is a
 * temporary GameObject placed at the impact, turned to face the object tagged "fng", shifted in
 * its own frame and then passed to MakeRocketColorCast. A ground-sound prefab is spawned for the
 * centre nation, or for the first inner-ring nation if none was spawned yet. After the sampling,
 * the base explosion, the camera shake and the RocketMap report run in that order.
 */
using UnityEngine;
using System.Runtime.Serialization;
using Models;
using AI;

public class Cobalt : NRocket, ISuperWeapon, IWeapon, ISaveLoad {
	public GameObject cobaltGroundSound;
	/// <summary>
	/// Set once a ground sound has been spawned, so the inner ring does not add a second one.
	/// </summary>
	private bool hasmadeeffect = false;

	public Cobalt() : base() {
	}

	/// <summary>
	/// The type values are assigned before base.Awake, so they are already set when the base
	/// initialisation runs.
	/// </summary>
	public override void Awake() {
		this.weaponType = Weapon.WeaponType.SUPERWEAPON;
		this.superWeaponType = SuperWeaponTypes.COBALT;
		this.startLives = 1;
		base.Awake ();
	}

	// Update is called once per frame
	public override void Update () {
		FallDownUpdate ();
		base.Update ();
	}



	protected override void Explode(Vector3 position, bool reachedTargetPosition) {
		Transform core = GameObject.FindGameObjectWithTag("fng").transform;
		LookUpTextureColor looker = FindObjectOfType<LookUpTextureColor> ();
		WriteTextureColor writer = looker.GetComponent<WriteTextureColor> ();
		//calculate the receiving point
		GameObject receive = new GameObject();
		receive.transform.position = position;
		receive.transform.rotation = this.transform.rotation;
		receive.transform.LookAt(core);
		// After LookAt, local -z points away from the core, so the sample point moves one unit
		// back along the line from the core.
		receive.transform.Translate(new Vector3(0f,0f,-1f));
		NationModel nation = null;
		NationModel orignation = null;
		nation = looker.MakeRocketColorCast (receive.transform.position);

		if (nation != null) {
			orignation = nation;
		}

		if (nation != null) {
			nation.CobaltHit();
			if(cobaltGroundSound!=null){
				GameObject groundSound = Instantiate (cobaltGroundSound,nation.Transform.position,Quaternion.identity,introrock.transform);
                groundSound.GetComponent<DestroyTimed>().deadtime = AISettings.COBALT_DURATION;
				hasmadeeffect = true;
			}


		}

		// Each helper object is destroyed right after its cast; Unity's Destroy removes it at the
		// end of the frame.
		Destroy(receive);

		// Inner ring of three points at half the explosion radius, 120 degrees apart, starting on
		// local +y. For i = 1 with explosionradius 2, the angle is 2π/3, so the offset is about
		// (0.866, -0.5, -1).
		int number = 3;
		for(int i = 0;i<number;i++) {
			GameObject newreceive = new GameObject();
			newreceive.transform.position = position;
			newreceive.transform.rotation = this.transform.rotation;
			newreceive.transform.LookAt(core);
			newreceive.transform.Translate(new Vector3(explosionradius/2*Mathf.Sin(2*Mathf.PI/number*i),explosionradius/2*Mathf.Cos(2*Mathf.PI/number*i),-1f));
			nation = null;

			nation = looker.MakeRocketColorCast (newreceive.transform.position);

			if (nation != null) {
				nation.CobaltHit();


				// Only the first nation found here gets the sound, and only if the centre sample
				// spawned none.
				if(cobaltGroundSound!=null && !hasmadeeffect){
					GameObject groundSound = Instantiate (cobaltGroundSound,nation.Transform.position,Quaternion.identity,introrock.transform);
                    groundSound.GetComponent<DestroyTimed>().deadtime = AISettings.COBALT_DURATION;
                    hasmadeeffect = true;
				}

			}

			Destroy(newreceive);

		}

	    // Outer ring of six points at the full radius, shifted by half a step so it starts at 30
	    // degrees: for i = 0 the offset is (0.5r, 0.866r, -1). These samples never spawn sound. A
	    // nation under several samples gets CobaltHit once per sample, up to ten times.
	    number = 6;
		for (int i = 0; i < number; i++)
		{
			GameObject newreceive = new GameObject();
			newreceive.transform.position = position;
			newreceive.transform.rotation = this.transform.rotation;
			newreceive.transform.LookAt(core);
			newreceive.transform.Translate(new Vector3(explosionradius * Mathf.Sin(2 * Mathf.PI / number * (i + 0.5f)), explosionradius * Mathf.Cos(2 * Mathf.PI / number * (i + 0.5f)), -1f));
			nation = null;

			nation = looker.MakeRocketColorCast(newreceive.transform.position);

			if (nation != null) {
				nation.CobaltHit();
			}



			Destroy(newreceive);

		}
		base.Explode (position, reachedTargetPosition);
	    Camera.main.gameObject.GetComponent<TBOrbitMod>().Shake();
        RocketMap.Instance.ReportRocketExplosion(this, reachedTargetPosition);
	}

	/// <summary>
	/// The type fields are set again, so base.Save sees the cobalt superweapon values even if they
	/// were changed after Awake.
	/// </summary>
	public override void  Save (SerializationInfo info){
		this.weaponType = Weapon.WeaponType.SUPERWEAPON;
		this.superWeaponType = SuperWeaponTypes.COBALT;
		base.Save (info);
	}


	/// <summary>
	/// Restores state through base.Load and returns null instead of a new object.
	/// </summary>
	public object Load (SerializationInfo info){
		base.Load (info);
		return null;
	}
}
