/*
 * Runs a timed defensive dome: at each scanning interval it finds hostile rockets inside its
 * radius and aircraft reported near it, queues each new one, and shoots interceptor rockets at the
 * head of the queue from every turret. Queuing the first target starts one FireFormation
 * coroutine. That coroutine opens every lid, fires staggered volleys at the head target, dequeues
 * it and moves to the next until the queue is empty, then closes the lids. Awake derives the
 * radius from scale and sets the lifetime, Start grows the dome in, and Update destroys the parent
 * container when the lifetime runs out. Save and Load write and read the timers, radius and queue
 * by string key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Runtime.Serialization;
using Models;
using Utils;
using AI;

public class IronDome : MonoBehaviour, IWeapon, ISuperWeapon, ISaveLoad {

    public float domeRadius = 10.0f;
    public float scanningInterval = 0.5f;

	public Transform[] domesTrans;
	public Animation[] domesAnim;
    public GameObject crazyRocket;
    public GameObject particleFireFlash;
    public AnimationClip[] animationClips;
    public Transform theDome;
    public Transform theTurrets;

    /// <summary>
    /// Per-turret rotations indexed by dome number. OpenTheLid fills both arrays and CloseTheLid
    /// slerps back between them, so these arrays and domesAnim need at least as many entries as
    /// domesTrans.
    /// </summary>
    public Quaternion[] wantedRotation;
    public Quaternion[] originalRotation;

    private int whichone;
    /// <summary>
    /// Targets waiting to be shot. The head is the one FireFormation is firing at, and it stays in
    /// the queue until its volley is over.
    /// </summary>
    public Queue<IronDomeTarget> targetQueue;

    /// <summary>
    /// Seconds the dome exists before Update destroys its parent. Awake takes it from
    /// AISettings.IRONDOME_DURATION and Load may overwrite it.
    /// </summary>
    private float lifetime;
    
    private float upTime;

    /// <summary>
    /// Squared radius compared against squared distances in Update, so no square root is taken per
    /// rocket.
    /// </summary>
    private float sqrDomeRadius;
    private float timeSinceScan;

    private Transform theEarth;

    private AllianceModel myAlliance;

    /// <summary>
    /// Grow-in progress from 0 to 1, also used directly as the dome's uniform scale.
    /// </summary>
    private float startTimer;

    private GameObject introrock;

    #region MonoBehaviour

    #region messages

    void Awake() {
        // The radius is half the world-space x scale, squared: a lossy x scale of 20 gives a
        // radius of 10 and a squared radius of 100.
        sqrDomeRadius = Mathf.Pow(transform.lossyScale.x / 2.0f, 2);
        targetQueue = new Queue<IronDomeTarget>();
        lifetime = AISettings.IRONDOME_DURATION;

        introrock = GameObject.FindGameObjectWithTag("irl");

        theEarth = GameObject.FindGameObjectWithTag("fng").transform;
        // Turns the parent container to face the object tagged fng.
        transform.parent.transform.LookAt(theEarth);
        startTimer = 0.0f;
    }

    // Use this for initialization
    void Start() {
        // Start runs after Instantiate has already run Awake, so a dome created by Load grows in
        // from the loaded startTimer.
        StartCoroutine(StartFormation());
    }

    /// <summary>
    /// dunno needed for save n load.
    /// </summary>
    /// <param name="myAlliance"></param>
    public void SetUpBases(AllianceModel myAlliance) {
        // The stored alliance decides which rockets count as hostile and whose aircraft are looked
        // up in Update. It is dereferenced there, so it must be set before the first scan.
        this.myAlliance = myAlliance;
    }

    /// <summary>
    /// any time a rocket intrudes on our dome.
    /// </summary>
    /// <param name="theEnemy">gameobject of rocket</param>
    /// <param name="theHealth">rocket health how many times enemy got shot</param>
    public void RegisterTarget(GameObject theEnemy, int theHealth) {
        IronDomeTarget it = new IronDomeTarget();
        it.theTransform = theEnemy.transform;
        it.theHealth = theHealth;
        targetQueue.Enqueue(it);
        // Only the entry that makes the queue length 1 starts FireFormation. While that coroutine
        // is running, later targets just wait in the queue, and the same coroutine takes them in
        // order.
        if (targetQueue.Count == 1) { 
            IronDomeTarget ttt = targetQueue.Peek();
            StartCoroutine(FireFormation(ttt.theTransform, ttt.theHealth));
        }
    }
 

    public void KillAlerts() {
        // Emptying the queue makes a running FireFormation leave its firing loop after its current
        // wait and close the lids.
        if (targetQueue.Count > 0) {
            targetQueue.Clear();
        }
    }

    // Update is called once per frame
    void Update() {

        upTime += Time.deltaTime;
        timeSinceScan += Time.deltaTime;
        // Scans at most once per scanningInterval. With the default of 0.5 that is twice a second,
        // however high the frame rate.
        if (timeSinceScan >= scanningInterval) {
            timeSinceScan = 0;
            foreach (RocketMapEntry _rocketMapEntry in RocketMap.Instance.Map) {
                if (_rocketMapEntry.ReturnRocket != null) {
                    Vector3 rocketPos = _rocketMapEntry.ReturnRocket.transform.position;
                    float sqrDist = Vector3.SqrMagnitude(transform.position - rocketPos);
                    // A rocket is queued only if it is inside the dome, not already flagged for
                    // interception, and fired by a nation of another alliance.
                    if (sqrDist <= sqrDomeRadius && !_rocketMapEntry.ReturnRocket.IsFlaggedForInterception 
                        && _rocketMapEntry.ReturnRocket.firingNation.Alliance != myAlliance) {
                        //If any loitering alert is about this rocket, don't regsiter it.
                        if (!targetQueue.Any(alert => alert.theTransform == _rocketMapEntry.ReturnRocket.transform))
                            RegisterTarget(_rocketMapEntry.ReturnRocket.gameObject, _rocketMapEntry.ReturnRocket.Health);
                    }
                }
            }

            // Aircraft come from the first nation of the dome's alliance, looked up at the dome's
            // position. Each key is a GameObject whose parent chain holds the Aircraft that
            // supplies the health.
            if (myAlliance.Nations[0].GetAircrafts(transform.position).Count > 0) {
                foreach(KeyValuePair<GameObject, float> kv in myAlliance.Nations[0].GetAircrafts(transform.position)) {
                    Aircraft theAircraft = kv.Key.GetComponentInParent<Aircraft>();
                    // An aircraft already in the queue is not registered again.
                    if (theAircraft != null && !targetQueue.Any(alert => alert.theTransform == kv.Key.transform)) {
                        RegisterTarget(kv.Key, theAircraft.Health);
                    }
                }
            }
        }

        // upTime keeps accumulating frame time. With a lifetime of 30, the whole container is
        // destroyed in the first frame at or past 30 seconds.
        if (upTime >= lifetime) {
            Destroy(transform.parent.gameObject);
        }
    }

    #endregion

    #region custom methods

    private IEnumerator StartFormation() {
        // Loops while the next frame would stay below one second, then snaps to the final values
        // so the dome ends at exactly scale 1 and the turrets at the origin. At startTimer 0.5 the
        // dome is at half scale and the turrets at z 0.05.
        while (startTimer + Time.deltaTime < 1.0f) {
            theDome.localScale = new Vector3(startTimer, startTimer, startTimer);
            theTurrets.localPosition = new Vector3(0.0f, 0.0f, 0.1f- startTimer * 0.1f);
            yield return new WaitForEndOfFrame();
            startTimer += Time.deltaTime;
        }
        theDome.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        theTurrets.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
    }

    private IEnumerator FireFormation(Transform thetarget, int itshealth) {

        // Lids open one dome at a time, 0.1 seconds apart, each aimed at the first target.
        for (int i = 0; i < domesTrans.Length; i++) {
            StartCoroutine(OpenTheLid(i, thetarget));
            if (i < domesTrans.Length - 1) {
                yield return new WaitForSeconds(0.1f);                
            }   
        }

        while (targetQueue.Count > 0) {
            for (int i = 0; i < domesTrans.Length; i++) {
                // Each dome fires one interceptor more than the target's health.
                StartCoroutine(FireAnimation(i, thetarget, true, itshealth + 1));
                if (i < domesTrans.Length - 1) {
                    yield return new WaitForSeconds(0.1f);                     
                }   
            }
            // This pause covers the last dome's rockets. With health 2 and three domes, the last
            // dome starts at 0.2 s and fires at 0.2, 0.7 and 1.2 s, and this wait ends at 0.2 +
            // 0.1 + 1.0 = 1.3 s.
            yield return new WaitForSeconds(0.1f + itshealth * 0.5f);

            if (targetQueue.Count > 0) {
                // The target is dequeued after its volley, so RegisterTarget only starts a
                // new FireFormation once this loop has emptied the queue.
                targetQueue.Dequeue();
            }

            // The next target's transform and health are read from the new head. The loop
            // condition stops firing once the dequeue or KillAlerts has emptied the queue.
            if (targetQueue.Count > 0) {
                IronDomeTarget ttt = targetQueue.Peek();
                thetarget = ttt.theTransform;
                itshealth = ttt.theHealth;
            }
        }


        // Lids close in the same staggered order once no target is left.
        for (int i = 0; i < domesTrans.Length; i++) {
            StartCoroutine(CloseTheLid(i));
            if (i < domesTrans.Length - 1) {
                yield return new WaitForSeconds(0.1f);                
            }   
        }
    }

    private IEnumerator OpenTheLid(int domeNr, Transform target) {
        // The start rotation is stored even when the target is gone, because CloseTheLid later
        // slerps back to it.
        originalRotation[domeNr] = domesTrans[domeNr].rotation;
        if (target != null) {
            domesTrans[domeNr].LookAt(target.position, domesTrans[domeNr].up);
        }
        else {            
            yield break;            
        }


        // Keeps only the local yaw of the look direction, turned by 180 degrees with pitch and
        // roll zeroed, so the turret swings about its own axis. The rotation is then put back so
        // the swing can be animated.
        domesTrans[domeNr].localEulerAngles = new Vector3(0.0f, domesTrans[domeNr].localEulerAngles.y + 180.0f, 0.0f);


        wantedRotation[domeNr] = domesTrans[domeNr].rotation;
        domesTrans[domeNr].rotation = originalRotation[domeNr];

        domesAnim[domeNr].clip = animationClips[0];
        domesAnim[domeNr].Play();
        float originaltime = Time.time;
        if (domesAnim[domeNr].isPlaying) {
            while (domesAnim[domeNr].isPlaying) {
                // The slerp fraction is elapsed time over clip length, so the swing lasts as long
                // as the open clip. Quaternion.Slerp clamps the fraction at 1.
                domesTrans[domeNr].rotation =  Quaternion.Slerp(originalRotation[domeNr], wantedRotation[domeNr], 1.0f / domesAnim[domeNr].clip.length * (Time.time - originaltime));                
                yield return new WaitForEndOfFrame();
            }
            
        }
            
    }



    private IEnumerator FireAnimation(int domeNr, Transform target, bool issharp, int healths) {

        if (target != null) {
            for (int i = 0; i < healths; i++)
            {
                // Each interceptor is parented to a new empty object placed at the dome's position
                // and rotation.
                GameObject rocketpath = new GameObject();
                rocketpath.transform.position = transform.position;
                rocketpath.transform.rotation = transform.rotation;
                GameObject cRocket = Instantiate(crazyRocket, domesTrans[domeNr].position + (domesTrans[domeNr].up * 2.0f), domesTrans[domeNr].rotation);
                cRocket.transform.parent = rocketpath.transform;
                Rocket_Intercept_Crazy cRockScript = cRocket.GetComponent<Rocket_Intercept_Crazy>();
                // The target is checked again for each rocket because it can be destroyed during
                // the 0.5 s gaps.
                if (cRockScript != null && target != null) {
                    cRockScript.LaunchAt(target.gameObject, issharp);                
                }
                else  if (cRocket != null) { // Destroy the rocket if our target doesnt exist anymore
                    cRockScript.SelfDestroy();   
                }

                Instantiate(particleFireFlash, domesTrans[domeNr].position + (domesTrans[domeNr].up * 2.7f) - (domesTrans[domeNr].forward * .8f), domesTrans[domeNr].rotation);
                // No wait follows the last rocket, so h rockets take (h - 1) * 0.5 seconds.
                if (i + 1 == healths) continue;
                yield return new WaitForSeconds(0.5f);
            }
        }
            
    }

	
	private IEnumerator CloseTheLid(int domeNr)
	{		
		domesAnim[domeNr].clip = animationClips[1];
		domesAnim[domeNr].Play();
        float originaltime = Time.time;
		while(domesAnim[domeNr].isPlaying)
		{
			// Same timing as OpenTheLid, but from wantedRotation back to originalRotation while
			// the close clip plays.
			domesTrans[domeNr].rotation =  Quaternion.Slerp(wantedRotation[domeNr], originalRotation[domeNr], 1.0f / domesAnim[domeNr].clip.length * (Time.time - originaltime));
			yield return new WaitForEndOfFrame();
		}
	}

    public void Reset()
    {
        targetQueue.Clear();
        // Destroys the whole parent container, not only this component's object.
        UnityEngine.Object.Destroy(transform.parent.gameObject);
    }
    
    /// <summary>
    /// Recreates the iron dome and reads its saved field values from the info.
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    public object Load(SerializationInfo info) {

        AllianceModel myAlliance = SaveLoadUtil.GetAllianceByName(info, "myAlliance");
        Vector3 pos = (Vector3)info.GetValue("position", typeof(Vector3));

        // Awake runs inside Instantiate, so the values assigned below replace the defaults it set.
        GameObject SuperWeaponContainer = GameObject.Instantiate(SuperWeaponBaseBuilder.Instance.superWeaponPrefabs[3], pos, Quaternion.identity);
        SuperWeaponContainer.transform.parent = GameObject.Find("Introrocketlauncher").transform;

        IronDome _newIronDome = SuperWeaponContainer.GetComponentInChildren<IronDome>();
        _newIronDome.SetUpBases(myAlliance);

        //read other field values via SerializationInfo's info.
        _newIronDome.whichone = (int)info.GetValue("whichone", typeof(int));
        _newIronDome.lifetime = (float)info.GetValue("lifetime", typeof(float));
        _newIronDome.upTime = (float)info.GetValue("upTime", typeof(float));
        _newIronDome.startTimer = (float)info.GetValue("startTimer", typeof(float));
        _newIronDome.domeRadius = (float)info.GetValue("domeRadius", typeof(float));
        _newIronDome.sqrDomeRadius = (float)info.GetValue("sqrDomeRadius", typeof(float));
        _newIronDome.scanningInterval = (float)info.GetValue("scanningInterval", typeof(float));
        _newIronDome.timeSinceScan = (float)info.GetValue("timeSinceScan", typeof(float));
        _newIronDome.targetQueue = (Queue<IronDomeTarget>)info.GetValue("targetQueue", typeof(Queue<IronDomeTarget>));
        _newIronDome.myAlliance = SaveLoadUtil.GetAllianceByName(info, "myAlliance");

        // The result is the newly created dome, not this instance.
        return _newIronDome;
    }

    /// <summary>
    /// Save all fields a Monobehaviour.
    /// </summary>
    /// <param name="info"></param>
    public void Save(SerializationInfo info) {


        // Each key must match the string Load reads. The saved position is what Load uses to place
        // the new container.
        info.AddValue("whichone", whichone);
        info.AddValue("lifetime", lifetime);
        info.AddValue("upTime", upTime);
        info.AddValue("domeRadius", domeRadius);
        info.AddValue("sqrDomeRadius", sqrDomeRadius);
        info.AddValue("scanningInterval", scanningInterval);
        info.AddValue("timeSinceScan", timeSinceScan);
        info.AddValue("targetQueue", targetQueue);
        info.AddValue("startTimer", startTimer);
        

        info.AddValue("position", this.transform.position);
        info.AddValue("rotation", this.transform.rotation);
        info.AddValue("parent.position", this.transform.parent.position);        
        info.AddValue("parent.rotation", this.transform.parent.rotation);

        SaveLoadUtil.WriteAllianceName(myAlliance, info, "myAlliance");        
    }
    
    #endregion

    #endregion

}
