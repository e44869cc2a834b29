/*
 * Hypersonic superweapon rocket that flies 20 units higher than the base trajectory and deals
 * heavy damage in graded rings. Explode samples the nation under the impact centre and under 3, 6
 * and 10 surrounding points. Each point is a temporary GameObject turned toward the "fng" object,
 * offset in its own frame and passed to MakeRocketColorCast. Damage falls off toward the edge, and
 * ring points that find no nation charge the centre nation at a lower rate instead. The base
 * explosion, camera shake and RocketMap report follow the sampling.
 */
using System.Runtime.Serialization;
using Models;
using UnityEngine;

using AI;
/// <summary>
/// Handles the hypersonics missile.
/// </summary>
public class HyperSonic : NRocket, ISuperWeapon, ISaveLoad {

	public HyperSonic () : base () {

	}

	public override void Awake() {
		this.startLives = 1;

		this.weaponType = Weapon.WeaponType.SUPERWEAPON;
		this.superWeaponType = SuperWeaponTypes.HYPERSONIC;
		base.Awake ();
	}

	public override void Update() {
		FallDownUpdate ();
		base.Update ();
	}

	protected override void Explode(Vector3 position, bool reachedTargetPosition) {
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
		nation = looker.MakeRocketColorCast (receive.transform.position);

		if (nation != null) {
			orignation = nation;
		}


		cities.RegisterRocketHit(receive.transform.position);  // this skulptuziert the cities on the texture


		writer.WriteAnArea (receive.transform.position);

		// Seven single calls. A nation under every sample could take 7 + 3*4 + 6*2 + 10*1 = 41
		// damage in total.
		if (nation != null) {
			nation.ReceiveDamage(1);
			nation.ReceiveDamage(1);
			nation.ReceiveDamage(1);
			nation.ReceiveDamage(1);
			nation.ReceiveDamage(1);
			nation.ReceiveDamage(1);
			nation.ReceiveDamage(1);
		}

		Destroy(receive);

		// Inner ring at half the radius: a nation that is hit takes 4, and a miss charges 2 to the
		// centre nation if one was found.
		int number = 3;
		for(int i = 0;i<number;i++) {
			GameObject newreceive = new GameObject();
			newreceive.transform.position = position;
			newreceive.transform.rotation = this.transform.rotation;
			newreceive.transform.LookAt(core);
			newreceive.transform.Translate(new Vector3(explosionradius/2*Mathf.Sin(2*Mathf.PI/number*i),explosionradius/2*Mathf.Cos(2*Mathf.PI/number*i),-1f));
			// nation is reset for each point, so a failed cast leaves it null and selects the
			// fallback branch.
			nation = null;
			nation = looker.MakeRocketColorCast (newreceive.transform.position);

			if (nation != null) {
				nation.ReceiveDamage(1);
				nation.ReceiveDamage(1);
				nation.ReceiveDamage(1);
				nation.ReceiveDamage(1);
			}
			else if (orignation != null) {
				orignation.ReceiveDamage(1);
				orignation.ReceiveDamage(1);
			}

			Destroy(newreceive);

		}





		// Middle ring at the full radius, offset half a step so it starts at 30 degrees: 2 damage
		// per hit, 1 as fallback.
		number = 6;
		for(int i = 0;i<number;i++) {
			GameObject newreceive = new GameObject();
			newreceive.transform.position = position;
			newreceive.transform.rotation = this.transform.rotation;
			newreceive.transform.LookAt(core);
			newreceive.transform.Translate(new Vector3(explosionradius*Mathf.Sin(2*Mathf.PI/number*(i+0.5f)),explosionradius*Mathf.Cos(2*Mathf.PI/number*(i+0.5f)),-1f));
			nation = null;

			nation = looker.MakeRocketColorCast (newreceive.transform.position);

			if (nation != null) {
				nation.ReceiveDamage(1);
				nation.ReceiveDamage(1);
			}
			else if (orignation != null) {
				orignation.ReceiveDamage(1);
			}

			Destroy(newreceive);

		}


		// The outer ring of ten is an ellipse whose x uses 1.5 times the radius. For i = 0 with
		// explosionradius 2, the angle is π/10, giving about (0.93, 1.90, -1). A hit and the
		// fallback both deal 1.
		number = 10;
		for(int i = 0;i<number;i++) {
			GameObject newreceive = new GameObject();
			newreceive.transform.position = position;
			newreceive.transform.rotation = this.transform.rotation;
			newreceive.transform.LookAt(core);
			newreceive.transform.Translate(new Vector3(explosionradius*1.5f*Mathf.Sin(2*Mathf.PI/number*(i+0.5f)),explosionradius*Mathf.Cos(2*Mathf.PI/number*(i+0.5f)),-1f));
			nation = null;

			nation = looker.MakeRocketColorCast (newreceive.transform.position);

			if (nation != null) {
				nation.ReceiveDamage(1);
			}
			else if (orignation != null)  {
				orignation.ReceiveDamage(1);
			}

			Destroy(newreceive);

		}

		base.Explode (position, reachedTargetPosition);
		Camera.main.gameObject.GetComponent<TBOrbitMod>().Shake();
		RocketMap.Instance.ReportRocketExplosion(this, reachedTargetPosition);
	}

	public override void LaunchTo(Vector3 launchtarget,NationModel firingNation, NationModel targetNation, float _trajectoryHeight = -1f) {
		base.LaunchTo (launchtarget, firingNation, targetNation, _trajectoryHeight);
		// Added after base.LaunchTo, so the extra 20 stacks on whatever height the base call left.
		trajectoryHeight = trajectoryHeight + 20f;
		// Target lines are drawn only when the player alliance's tech tree enables
		// Drawtargetlines; the one-argument overload never draws them.
		if (Shell.Instance.Game.GetPlayerAlliance ().GetTechTree ().Drawtargetlines) {
			DrawTheLine ();
		}
	}

	public override void LaunchTo(Vector3 launchtarget) {
		base.LaunchTo (launchtarget);
		trajectoryHeight = trajectoryHeight + 20f;
	}

	public override void  Save (SerializationInfo info){
		base.Save (info);
	}


	/// <summary>
	/// Restores state through base.Load and returns null.
	/// </summary>
	public object Load (SerializationInfo info){
		base.Load (info);
		return null;
	}




}
