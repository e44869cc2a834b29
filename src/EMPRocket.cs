/*
 * EMP superweapon rocket with one life and outer pieces that drop off. On impact it first spawns
 * an EMP field built for the firing nation's view. It then marks the cities and the texture at a
 * point one unit back from the core, deals one damage to the nation found, shakes the camera,
 * reports to RocketMap, stops the trajectory and finishes with the base explosion.
 */
using UnityEngine;
using System.Runtime.Serialization;
using Models;
using AI;

public class EMPRocket : NRocket, ISuperWeapon, IWeapon, ISaveLoad {

	public GameObject[] falloffs;
	public GameObject fallexplo;

	[Header("EMP Settings")]
	public GameObject EMPEffectPrefab;

	public EMPRocket() : base() {
	}

	public override void Awake() {
		this.weaponType = Weapon.WeaponType.SUPERWEAPON;
		this.superWeaponType = SuperWeaponTypes.EMP;
		this.startLives = 1;
		base.Awake ();
	}

	public override void GotHit ()
	{
		base.GotHit ();
		// As in the dirty rocket, falloffs is indexed by _lives after base.GotHit, so the array
		// must be long enough for that index.
		if ( falloffs[_lives] != null) {
			Instantiate (fallexplo, falloffs[_lives].transform.position, Quaternion.identity);
			Destroy (falloffs[_lives]);
		}
	}

	protected override void Explode(Vector3 position, bool reachedTargetPosition) {
		//Executed when impacting

		// Spawn EMP field
		SpawnEMPField(position);


		Transform core = GameObject.FindGameObjectWithTag("fng").transform;
		LookUpTextureColor looker = FindObjectOfType<LookUpTextureColor> ();
		citymanager cities = FindObjectOfType<citymanager> ();
		WriteTextureColor writer = looker.GetComponent<WriteTextureColor> ();
		//calculate the receiving point
		GameObject receive = new GameObject();
		receive.transform.position = position;
		receive.transform.rotation = this.transform.rotation;
		receive.transform.LookAt(core);
		receive.transform.Translate(new Vector3(0f,0f,-1f));

		NationModel nation = null;
		NationModel orignation = null;
		nation = looker.MakeRocketColorCast (position + Camera.main.transform.forward * -1f); //cast a ray the oposite of the camera view (so it will allways hit something)

		if (nation != null) {
			orignation = nation;
		}

		cities.RegisterRocketHit(receive.transform.position);  // this skulptuziert the cities on the texture


		// The city and texture marks use the offset point, whereas the nation lookup above uses a
		// point shifted toward the camera.
		writer.WriteAnArea (receive.transform.position);

		if (nation != null) {
			nation.ReceiveDamage(1);
		}

		Destroy(receive);

		Camera.main.gameObject.GetComponent<TBOrbitMod>().Shake();
		RocketMap.Instance.ReportRocketExplosion(this, reachedTargetPosition);
		LookAtCore ();
		this.trajectory.enabled = false;
	    // The base always receives true here, while RocketMap was given the actual
	    // reachedTargetPosition.
	    base.Explode(position, true);
	}

	private void SpawnEMPField(Vector3 pos)
	{
		// The field is placed at the impact point and then turned so its forward axis points at
		// the world origin.
		var EMPField = Instantiate(EMPEffectPrefab, pos, Quaternion.identity);

		EMPField.transform.LookAt(Vector3.zero);
		EMPField.GetComponent<EMPField>().Build(
            this.firingNation.View);
	}

	void LookAtCore ()
	{
		Vector3 relativePos = -this.transform.position.normalized;
		Quaternion rotation = Quaternion.LookRotation(relativePos, Vector3.up);
	}

	public override void Update() {
		FallDownUpdate ();
		base.Update ();
	}



	public override void  Save (SerializationInfo info){
		base.Save (info);
	}


	public object Load (SerializationInfo info){
		base.Load (info);
		return null;
	}

}
