/*
 * Flies an interceptor from its launch point to a target weapon, lerping each frame toward the
 * target's current position while two hinge transforms add a sideways sine wobble and a roll. A
 * sharp missile that arrives removes its target from RocketMap and calls GotHit on it. A dummy, or
 * any missile whose target is gone, only spawns an explosion. Either way destroyer is set and the
 * object, or its parent, is destroyed when destroyertime runs out. Load builds a fresh instance
 * from the IronDome prefab rather than filling this one.
 */
using System;
using System.Runtime.Serialization;
using AI;
using UnityEngine;
using Mathf = UnityEngine.Mathf;
using Random = UnityEngine.Random;
using Time = UnityEngine.Time;
using Models;

public class Rocket_Intercept_Crazy : Weapon, ISaveLoad {
    public int targetWeaponID;
    //when it explodes, the target
    public Transform targetTransform;
    public Transform sinusHinge;
    public Transform rotationHinge;
    public Weapon targetWeapon;

    //the origin of the missile
    public Transform launchpad;
    public bool realmissile = true;
    public Vector3 targetCord;

    public float speed = 1;
    private float lerpPos;
    //is the rocket started
    private bool started;
    public GameObject explosion;
    public GameObject dummysphere;
    public GameObject smoketrail;
    public Renderer rocket;
    public Transform rockettrans;
    private bool destroyer;
    private float startoffset;
    public Transform introrock;

    public float trajectoryHeight = 50f;
    /// <summary>
    /// Which point the missile started at
    /// </summary>
    private Vector3 startPos = Vector3.zero;
    public float explosionradius = 5f;

    /// <summary>
    /// Seconds between the explosion and destruction.
    /// </summary>
    private float destroyertime = 2f;
    /// <summary>
    /// Target position from the last frame it existed, used once the target is gone.
    /// </summary>
    public Vector3 lasttargetposition;
    public LineRenderer trajectory;

    private void Start() {
        // Random phase in 0..1 so missiles launched together wobble out of step.
        startoffset = (float)Models.GameModel.Random.NextDouble();
    }

    private void Update() {
        // The start point stays fixed while the end tracks the target, so the path bends as the
        // target moves.
        if(started && targetTransform) {
            Vector3 pos = transform.position;

            lasttargetposition = targetTransform.position;
            lerpPos = Mathf.Clamp(lerpPos + Time.deltaTime * speed, 0f, 1f);
            targetCord = targetTransform.position;
            transform.position = Vector3.Lerp(startPos, targetCord, lerpPos);
            //the position 2 timesteps ahead, to eliminate lag
            float nextpos = Mathf.Clamp(lerpPos + Time.deltaTime * 2 * speed, 0f, 1f);
            Vector3 nextlocation = Vector3.Lerp(startPos, targetCord, nextpos);

            //Determine in which sort of stage it is
            float att = (0.5f - Mathf.Abs( lerpPos - .5f )) * 2;
            float sinfreq = 1.5f;
            float sinampl = 4;
            float rollfreq = 7;
            // Sideways offset swings 1.5 times per second with amplitude 4 times the weight; roll
            // adds a sine-varying amount each frame to the hinge's current angle.
            sinusHinge.localPosition = new Vector3(Mathf.Sin((Time.time + startoffset) * Mathf.PI * 2 * sinfreq) * sinampl * att, 0, 0);
            rotationHinge.localEulerAngles = new Vector3(0,0,rotationHinge.localEulerAngles.z + Mathf.Sin(Time.time + startoffset) * rollfreq);
            rockettrans.LookAt(nextlocation);
            if(lerpPos >= 0.98)
            {
                started = false;
                // Only a sharp missile damages the target.
                if(realmissile)
                    Explode();
                else
                    DummyExplode();
            }
        }
        else if(!targetTransform && started)//follow lasttargetposition
        {
            // With the target gone, flight continues to its last position and always ends in
            // DummyExplode, even for a sharp missile.
            Vector3 pos = transform.position;
            lerpPos = Mathf.Clamp(lerpPos + Time.deltaTime * speed, 0f, 1f);
            targetCord = lasttargetposition;
            transform.position = Vector3.Lerp(startPos, targetCord, lerpPos);
            //Determine in which sort of stage it is
            float att = (0.5f - Mathf.Abs( lerpPos - .5f )) * 2;
            float sinfreq = 1.5f;
            float sinampl = 4;
            float rollfreq = 5;
            sinusHinge.localPosition = new Vector3(Mathf.Sin((Time.time + startoffset) * Mathf.PI * 2 * sinfreq) * sinampl * att, 0, 0);
            rotationHinge.localEulerAngles = new Vector3(0,0,rotationHinge.localEulerAngles.z + Mathf.Sin(Time.time + startoffset) * rollfreq);
            rockettrans.LookAt(targetCord);
            if(lerpPos >= 0.98)
            {
                started = false;
                DummyExplode();
            }
        }
        // After an explosion or SelfDestroy, counts down destroyertime and then destroys the
        // parent, taking the launch rig with it, or this object when it has no parent.
        if(destroyer) {
            destroyertime -= Time.deltaTime;
            if(destroyertime <= 0) {
                if(gameObject.transform.parent!=null) {
                    Destroy(gameObject.transform.parent.gameObject);
                }
                else {
                    Destroy(gameObject);
                }
            }
        }
    }
    /// <summary>
    /// The target weapon is found on the given object or its ancestors; only sharp missiles flag it
    /// for interception.
    /// </summary>
    public void LaunchAt(GameObject targetGO, bool isSharp) {
        realmissile = isSharp;
        lerpPos = 0f;
        targetTransform = targetGO.transform;
        Vector3 nixu = transform.position - targetTransform.position;
        startPos = transform.position;
        targetCord = targetGO.transform.position;
        targetWeapon = targetGO.GetComponentInParent<Weapon>();
        if(isSharp) {
            targetWeapon.FlagForInterception();
        }
        started = true;
    }
    private void Explode() {
        // The target leaves RocketMap before GotHit is called.
        RocketMap.Instance.RemoveRocket(targetWeapon);
        targetWeapon.GotHit();
        // The smoke trail is detached so it outlives the missile by five seconds.
        smoketrail.transform.parent = null;
        Destroy(smoketrail, 5);
        print("I'm destroying");
        GameObject innerExplosion = Instantiate(explosion, transform.position, transform.rotation);
        rocket.enabled = false;
        destroyer = true;
    }
    private void DummyExplode() {
        smoketrail.transform.parent = null;
        Destroy(smoketrail, 5);
        GameObject innerExplosion = Instantiate(explosion, transform.position, transform.rotation);
        rocket.enabled = false;
        destroyer = true;
    }
    public void SelfDestroy() {
        destroyer = true;
    }

    public override void Save(SerializationInfo info) {
        base.Save(info);
        info.AddValue("speed", speed);
        info.AddValue("realmissile", realmissile);
        // The target is written as its hash code, or 0 when there is none; Load stores this number
        // only and restores neither targetTransform nor targetWeapon.
        info.AddValue("targetWeaponID", targetWeapon ? targetWeapon.GetHashCode() : 0);
        info.AddValue("targetCord", targetCord);
        info.AddValue("trajectoryHeight", trajectoryHeight);
        info.AddValue("startPos", startPos);
        info.AddValue("lerpPos", lerpPos);
        info.AddValue("started", started);
        info.AddValue("explosionradius", explosionradius);
        info.AddValue("destroyer", destroyer);
        info.AddValue("destroyertime", destroyertime);
        info.AddValue("startoffset", startoffset);
    }

    public object Load(SerializationInfo info) {
        // Instantiates the fourth super weapon prefab, takes its IronDome's crazyRocket prefab,
        // instantiates that and destroys the super weapon. State is read into the new instance,
        // which is returned in place of this one.
        GameObject newsuperweapon = Instantiate(SuperWeaponBaseBuilder.Instance.superWeaponPrefabs[3]);
        IronDome iron = newsuperweapon.GetComponentInChildren<IronDome>();
        GameObject newrocketprefab = Instantiate(iron.crazyRocket);
        Destroy(newsuperweapon);
        Rocket_Intercept_Crazy babane = newrocketprefab.GetComponent<Rocket_Intercept_Crazy>();
        ((Weapon)babane).Load(info);

        babane.speed = (float)info.GetValue("speed", typeof(float));
        babane.targetWeaponID = (int)info.GetValue("targetWeaponID", typeof(int));
        babane.targetCord = (Vector3)info.GetValue("targetCord", typeof(Vector3));
        babane.trajectoryHeight = (float)info.GetValue("trajectoryHeight", typeof(float));
        babane.startPos = (Vector3)info.GetValue("startPos", typeof(Vector3));
        babane.lerpPos = (float)info.GetValue("lerpPos", typeof(float));
        // Because targetTransform is not restored, a missile loaded with started set resumes in
        // the lost-target branch and ends in DummyExplode.
        babane.started = (bool)info.GetValue("started", typeof(bool));
        babane.explosionradius = (float)info.GetValue("explosionradius", typeof(float));
        babane.destroyer = (bool)info.GetValue("destroyer", typeof(bool));
        babane.destroyertime = (float)info.GetValue("destroyertime", typeof(float));
        babane.startoffset = (float)info.GetValue("startoffset", typeof(float));
        babane.realmissile = (bool)info.GetValue("realmissile", typeof(bool));

        return babane;
    }
}
