/*
 * Guides an interceptor in a straight line from its launch point toward a target weapon that may
 * move, and explodes once 98% of the path is covered. LaunchAndMissAt aims 2 units off in z, so
 * the target is not removed or hit. On a hit, it removes the target from RocketMap, calls GotHit,
 * spawns the explosion and starts a timer that destroys the parent holder. Load rebuilds that
 * holder.
 */
using UnityEngine;
using AI;
using Models;
using System.Runtime.Serialization;

public class Rocket_Intercept : Weapon,IWeapon, ISaveLoad
{
    public int targetWeaponID;
	public Transform targetTransform;
	public Weapon targetWeapon;
	public float speed = 1.0f;
	public Transform launchpad;
	public Vector3 targetCord;
	public float trajectoryHeight = 50.0f;
	Vector3 startPos = new Vector3(0, 0, 0);
	float lerpPos;
	bool started;
	public float explosionradius = 5;
	public GameObject explosion;
	public GameObject dummysphere;
	public Renderer rocket;
	public Transform rockettrans;
    bool willMissTarget;
	bool destroyer;
    float destroyertime = 5;
    public Transform introrock;
    public LineRenderer trajectory;

	void Start()
	{
		// Requires a parent and a grandparent; Load arranges this through the holder it creates.
		introrock = transform.parent.parent;
	}

	void Update()
	{
		
		if (started && targetTransform)
		{
			Vector3 from = transform.position;
			// lerpPos advances speed per second, so at speed 1 the explosion comes after about
			// 0.98 s.
			lerpPos = Mathf.Clamp(lerpPos + Time.deltaTime * speed, 0, 1f);
			targetCord = targetTransform.position;
            if (willMissTarget)
            {
                targetCord = targetCord + new Vector3(0, 0, 2);
            }
			// Interpolates from the fixed start toward the target's current position, so the path
			// follows a moving target.
			transform.position = Vector3.Lerp(startPos, targetCord, lerpPos);
			// The rocket faces a point above the target by 2 × (1 - lerpPos) along the target's up
			// axis, and that lift shrinks to zero on arrival.
			rockettrans.LookAt(targetCord + targetTransform.up*2*(1-lerpPos));
			if (lerpPos >= 0.98)
			{
				started = false;
				Explode();

			}
		}
		else if (!targetTransform)
		{
			SelfDestroy();
			// With the timer at zero, the destroyer block below destroys the parent in this same
			// frame.
			destroyertime = 0;
		}
		if(destroyer)
		{
			destroyertime -= Time.deltaTime;
			if(destroyertime <= 0)
			{
				Destroy(gameObject.transform.parent.gameObject);
			}
		}
	}

	public void LaunchAt(GameObject targetGO)
	{
		lerpPos = 0;
		targetTransform = targetGO.transform;
		Vector3 a = transform.position - targetTransform.position;
		startPos = transform.position;
		targetCord = targetGO.transform.position;
		// Looked up in the target's parents. Explode needs this weapon to exist unless the launch
		// is meant to miss.
		targetWeapon = targetGO.GetComponentInParent<Weapon>();
		started = true;
	}

    public void LaunchAndMissAt(GameObject targetGO)
    {
        willMissTarget = true;
        LaunchAt(targetGO);
    }

	void Explode()
	{

		if (!willMissTarget) {
			RocketMap.Instance.RemoveRocket (targetWeapon);
		}

		
        if (!willMissTarget)
        {
            targetWeapon.GotHit();
        }
		GameObject prefab = GameObject.Instantiate(explosion, transform.position, transform.rotation);
        prefab.transform.parent = introrock;

		// Particle children are removed and the renderer hidden at once, while the object itself
		// stays until the 5 s timer runs out.
		ParticleSystem[] list = base.gameObject.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem i in list) { 
			Destroy(i.gameObject);
        }
		rocket.enabled = false;

		destroyer = true;
	}

	public void SelfDestroy(){
		destroyer = true;
	}
	public override void Save(SerializationInfo info)
	{
		base.Save(info);
		info.AddValue("parent.rotation", transform.parent.rotation);
		info.AddValue("parent.position", transform.parent.position);

		info.AddValue("speed", speed);
        info.AddValue("willMissTarget", willMissTarget);
        // The target is stored as its hash code. Load reads it back only into targetWeaponID.
        info.AddValue("targetWeaponID", targetWeapon.GetHashCode());
	}
	public object Load(SerializationInfo info)
	{
		WeaponType billedWeaponType = (WeaponType)info.GetValue("weaponType", typeof(WeaponType));
		bool isAdvanced = (bool)info.GetValue("isAdvanced", typeof(bool));
		GameObject rocketGO;
		if (!isAdvanced)
		{
			rocketGO = Instantiate(GraphicsManager.Instance.InterceptRocket);

		}
		else
		{
            rocketGO = Instantiate(GraphicsManager.Instance.AdvancedInterceptRocket);

		}
		Rocket_Intercept rocket = rocketGO.GetComponent<Rocket_Intercept>();
		((Weapon)rocket).Load(info);

		rocket.speed = (float)info.GetValue("speed", typeof(float));
        rocket.willMissTarget = (bool)info.GetValue("willMissTarget", typeof(bool));
        rocket.targetWeaponID = (int)info.GetValue("targetWeaponID", typeof(int));

		//to preserve the rotation secondary we do this
		GameObject holder = new GameObject();
		holder.transform.position = (Vector3)info.GetValue("parent.position",typeof(Vector3));
		holder.transform.rotation = (Quaternion)info.GetValue("parent.rotation", typeof(Quaternion));
		rocketGO.transform.parent = holder.transform;
		holder.transform.parent = GraphicsManager.Instance.IntroRocket;

		return rocket;
	}
}
