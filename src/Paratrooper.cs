/*
 * Flies an infiltrator superweapon out to a target, drops pods, starts a conquest of the target
 * nation, then flies back and removes itself. LaunchTo sets a random start delay. StartAnimation
 * waits it out in real time, then records the start and end rotations and the path length.
 * AnimateFlightPath then runs the outbound leg, the drop, the return leg and the landing. Progress
 * on each leg is kept in _lerpPos and learp_j and the stage reached in shown_animations; Save
 * writes these and Load uses them to resume. When the carrier is hit, FallDown leads through
 * InitiateFallDownRoutine to FallDownRoutine, which crashes the bomber onto the ground and resets
 * it.
 */
using UnityEngine;
using System.Collections;
using Models;
using AI;
using System.Runtime.Serialization;
using Utils;
using Utils.Helpers;

public class Paratrooper : Aircraft, ISuperWeapon, IWeapon, ISaveLoad {
    // varaibles
    private float learp_j = 0;
    /// <summary>
    /// Stage reached: 0 before the drop, 1 after the pods dropped and conquest started, 2 after the
    /// landing clip. It is saved so a reload skips stages already shown.
    /// </summary>
    private int shown_animations = 0;
    /// <summary>
    /// Carrier rotations at the start and end of the outbound leg. The return leg slerps between
    /// them in reverse.
    /// </summary>
    public Quaternion QuatRotationStart;
    public Quaternion QuatRotationEnd;
    public Vector3 VectRotationStart;
    public Vector3 VectRotationEnd;
    public Animation bomberanim;
    public AnimationClip[] bomberanims;
    public Animator paraAnimator;
    public Animator podAnimator;
    public GameObject podParent;
    public AudioClip dropSoundClip;

    //methods

    private void Update()
    {
        // timeAlive lets FallDown tell whether the carrier was hit within its first second.
        timeAlive += Time.deltaTime;
    }
    public override void Awake()
    {
        // Assigned before base.Awake, so any use of startLives there sees 1.
        startLives = 1;
        base.Awake();
        this.weaponType = Weapon.WeaponType.SUPERWEAPON;
        this.superWeaponType = SuperWeaponTypes.INFILTRATORS;
    }

    public override void LaunchTo(Vector3 launchtarget, NationModel firingNation, NationModel targetNation) {
        base.LaunchTo(launchtarget, firingNation, targetNation);
        // StartAnimation counts this delay down before the carrier moves. started stays false
        // until it runs out, and Load uses that to pick which coroutine to resume.
        this.delayedLaunch = (float)GameModel.Random.NextDouble();
        this.started = false;
        StartCoroutine(this.StartAnimation());
    }


    private IEnumerator StartAnimation() {
        while (this.delayedLaunch > 0.0f) {
            // Dividing deltaTime by timeScale gives roughly unscaled frame time, so the delay
            // lasts the same real time at any game speed.
            this.delayedLaunch -= Time.deltaTime / Time.timeScale;
            yield return new WaitForEndOfFrame();
        }
        this.delayedLaunch = 0.0f;
        this.started = true;

        // Without an emblem, the carrier's current rotation becomes the start rotation.
        if (firingNation.Alliance != null && firingNation.Alliance.GetEmblemTransform() != null) {
            this.transform.LookAt(firingNation.Alliance.GetEmblemTransform().position);
        }
        
        QuatRotationStart = this.transform.rotation;
        VectRotationStart = this.transform.eulerAngles;
        this.transform.LookAt(this.launchtarget);
        QuatRotationEnd = this.transform.rotation;
        VectRotationEnd = this.transform.eulerAngles;
        // The path length is measured from the emblem (without one, from the carrier) to the
        // target and is used for both the outbound and the return leg.
        Vector3 distvec = this.launchtarget - (firingNation.Alliance != null && firingNation.Alliance.GetEmblemTransform() != null ? firingNation.Alliance.GetEmblemTransform().position : this.transform.position);
        this.distance = Vector3.Magnitude(distvec);
        // Both leg counters and the stage are reset here, so a new launch starts from the
        // beginning.
        this._lerpPos = 0;
        this.learp_j = 0;
        this.shown_animations = 0;
        StartCoroutine(AnimateFlightPath());
    }

    private void FallDown() {
        Vector3 pos = this.transform.position;
        FallDown(pos, false);
    }

    public override void FallDown(Vector3 pos, bool overrideTime = false)
    {
        // A hit within the first second is deferred. The parameterless overload runs two seconds
        // later and checks again, so a hit at 0.4 s is handled at about 2.4 s, when timeAlive is
        // past 1.
        if (!overrideTime && timeAlive <= 1.0f)
        {
            Invoke("FallDown", 2.0f);
            return;
        }
        // The carrier slows down and the base fall-down runs first; the crash routine starts 1.5
        // seconds later.
        StartCoroutine(SlowDownTo(2f));
        base.FallDown(pos);
        Invoke("InitiateFallDownRoutine", 1.5f);
    }

    protected override void InitiateFallDownRoutine(float lerpPos = 0.0f)
    {
        fallDownLerp = lerpPos;
        // Stopping all coroutines halts the flight path and the slowdown before the crash starts.
        StopAllCoroutines();

        fallDownLerp = lerpPos;

        Vector3 gopos = this.thebomber.transform.position;
        RaycastHit hit;
        PlayerView pv = GameObject.FindObjectOfType<PlayerView>();
        // The ray points from the bomber toward the world origin and reaches 400 units, so the
        // crash point is the first surface on the PlayerView mask beneath it.
        Ray r = new Ray(gopos, gopos.normalized * -1);
        Physics.Raycast(r, out hit, 400, pv.RaycastLayerMask);

        StartCoroutine(FallDownRoutine(hit.point));
    }

    private IEnumerator FallDownRoutine(Vector3 targ)
    {
        float fallDownDuration = 3f;

        Vector3 startPos = thebomber.transform.position;
        Vector3 endPos = targ;

        Quaternion startRot = thebomber.transform.rotation;
        Quaternion endRot = Quaternion.LookRotation(targ - thebomber.transform.position);

        float f = 0;
        while (f < fallDownDuration)
        {
            // fallDownLerp is f over 3 seconds, so after 1.5 s the bomber is halfway along the
            // straight line to the impact point. The value is kept so Load can pass it back.
            fallDownLerp = Mathf.InverseLerp(0, fallDownDuration, f);
            thebomber.position = Vector3.Lerp(startPos, endPos, fallDownLerp);
            thebomber.rotation = Quaternion.Lerp(startRot, endRot, fallDownLerp);
            yield return null;
            f += Time.deltaTime;
        }

        // Snaps to the exact impact point and heading, since the loop can stop short of f = 3.
        thebomber.position = endPos;
        thebomber.rotation = endRot;

        this._lives = 0;

        Reset();
    }

    public override void StopAnimateFlightPath() {
        StopAllCoroutines();
    }

    public IEnumerator AnimateFlightPath() {
        bomberanim.clip = bomberanims[1];
        bomberanim.Play();
        while (this._lerpPos < this.distance) {
            Vector3 bombertarget = Vector3.zero;
            // normtime is outbound progress from 0 to 1. With distance 50 and _lerpPos 20 it is
            // 0.4, so the look-ahead below uses 0.5.
            float normtime = Mathf.InverseLerp(0.0f, this.distance, this._lerpPos);
            Quaternion lastbomberrotation = thebomber.rotation;
            // The carrier is first turned 0.1 ahead to find where the bomber will be, then turned
            // back to the current fraction.
            this.transform.rotation = Quaternion.Slerp(QuatRotationStart, QuatRotationEnd, Mathf.Min(1.0f, normtime + 0.1f));
            bombertarget = thebomber.position;

            this.transform.rotation = Quaternion.Slerp(QuatRotationStart, QuatRotationEnd, normtime);
            // Aims the bomber at that ahead point, using the carrier's forward as up.
            thebomber.LookAt(bombertarget, this.transform.forward);
            Quaternion newbomberroration = thebomber.rotation;

            // Turning only 5 percent toward the new heading each frame smooths the bomber's turn.
            thebomber.rotation = Quaternion.Lerp(lastbomberrotation, newbomberroration, 0.05f);

            if (normtime >= defenseWarningLerpTrigger)
            {

                if (InterceptWarningCalculation(this.targetNation, thebomber))
                {
                    // Setting the trigger to infinity stops further warning checks once a warning
                    // has been raised.
                    defenseWarningLerpTrigger = Mathf.Infinity;
                }
            }

            yield return new WaitForEndOfFrame();
            // Progress grows by movespeed per second, so a leg of distance 50 at movespeed 10
            // takes 5 seconds.
            this._lerpPos += Time.deltaTime * this.movespeed;
        }

        if (shown_animations == 0)
        {
            podAnimator.SetBool("DropPods", true);
            // Reparenting the pods moves them out of this carrier's hierarchy, which DestroyMe
            // later destroys.
            podParent.transform.SetParent(Shell.Instance.Menuswitcher.irl.transform);
            AudioObject.Play(dropSoundClip, thebomber.transform.position);
            bomberanim.clip = bomberanims[0];
            bomberanim.Play();
            while (bomberanim.isPlaying)
            {
                yield return new WaitForEndOfFrame();
            }
            // Conquest starts only if the target nation is in neither the dirtybomb nor the cobalt
            // state. Otherwise the stage stays 0 and the landing clip is skipped later.
            if (targetNation.CurrentState != NationState.States.dirtybomb && targetNation.CurrentState != NationState.States.cobalt)
            {
                alliance.StartConquer(5, targetNation);
                shown_animations = 1; 
            }
        }

        // Return leg, slerping from the end rotation back to the start, with the same lead of 0.1.
        while (this.learp_j < this.distance) {
            Vector3 bombertarget = Vector3.zero;

            // Same look-ahead as the outbound leg, with progress taken as learp_j over distance.
            float normtime = (1.0f / this.distance * this.learp_j);
            Quaternion lastbomberrotation = thebomber.rotation;
            this.transform.rotation = Quaternion.Slerp(QuatRotationEnd, QuatRotationStart, Mathf.Min(1.0f, normtime + 0.1f));
            bombertarget = thebomber.position;

            this.transform.rotation = Quaternion.Slerp(QuatRotationEnd, QuatRotationStart, normtime);
            thebomber.LookAt(bombertarget, this.transform.forward);
            Quaternion newbomberroration = thebomber.rotation;
            thebomber.rotation = Quaternion.Lerp(lastbomberrotation, newbomberroration, 0.05f);
            yield return new WaitForEndOfFrame();

            this.learp_j += Time.deltaTime * this.movespeed;
        }

        if(shown_animations == 1){
            paraAnimator.SetBool("Land", true);
            bomberanim.clip = bomberanims[2];
            bomberanim.Play();
            while (bomberanim.isPlaying)
            {
                yield return new WaitForEndOfFrame();
            }
            shown_animations = 2;
        }

        if (alliance != null)
        {
            // Reports the carrier home to the superweapon manager before it is removed.
            alliance.SuperWeaponManager.ConfirmReuseableHomecoming(superWeaponType);
        }
        DestroyMe(); // destroy when rocket is gone
        yield break;
    }

    /// <summary>
    /// deals with killing the parent container gameobject or this gameobject
    /// </summary>
    private void DestroyMe()
    {
        // A carrier with no lives left is also reported as destroyed.
        if (_lives <= 0 && alliance != null)
        {
            alliance.SuperWeaponManager.ConfirmReuseableDestroyed(superWeaponType);
        }
        // If the carrier sits in a container, the whole container is destroyed, otherwise only its
        // own object. Either way it is taken off the RocketMap.
        if (this.gameObject != null && this.transform != null && this.transform.parent != null && this.transform.parent.gameObject != null)
        {            
            UnityEngine.Object.Destroy(this.transform.parent.gameObject);
            RocketMap.Instance.RemoveRocket(this);
        }
        else if (this.gameObject != null && this.gameObject != null)
        {            
            UnityEngine.Object.Destroy(this.gameObject);
            RocketMap.Instance.RemoveRocket(this);
        }
    }

    /// <summary>
    /// Empty override, so the base Destroy does nothing here and removal goes through DestroyMe.
    /// </summary>
    protected override void Destroy() {
    }

    public new object Load(SerializationInfo info) {
        // Creates a new carrier from prefab 4 and returns it. The Aircraft part reads its own keys
        // first.
        GameObject SuperWeaponContainer = GameObject.Instantiate(SuperWeaponBaseBuilder.Instance.superWeaponPrefabs[4]);
        Paratrooper _newParatrooper = SuperWeaponContainer.GetComponent<Paratrooper>();
        ((Aircraft)_newParatrooper).Load(info);

        _newParatrooper.QuatRotationStart = (Quaternion)info.GetValue("QuatRotationStart", typeof(Quaternion));
        _newParatrooper.QuatRotationEnd = (Quaternion)info.GetValue("QuatRotationEnd", typeof(Quaternion));
        _newParatrooper.VectRotationStart = (Vector3)info.GetValue("VectRotationStart", typeof(Vector3));
        _newParatrooper.VectRotationEnd = (Vector3)info.GetValue("VectRotationEnd", typeof(Vector3));
        _newParatrooper.shown_animations = (int)info.GetValue("shown_animations", typeof(int));
        // The outbound progress is stored under the key learp_i.
        _newParatrooper._lerpPos = (float)info.GetValue("learp_i", typeof(float));
        _newParatrooper.learp_j = (float)info.GetValue("learp_j", typeof(float));

        // started picks where to resume. A carrier that had started continues its flight path from
        // the loaded progress and stage; otherwise the launch delay runs again.
        if (_newParatrooper.started)
        {
            _newParatrooper.StartCoroutine(_newParatrooper.AnimateFlightPath());
        }
        else
        {
            _newParatrooper.StartCoroutine(_newParatrooper.StartAnimation());
        }
         
        // A carrier saved while falling restarts the crash, which stops the coroutine started just
        // above.
        if (_newParatrooper.fallingDown)
        {
            _newParatrooper.InitiateFallDownRoutine(_newParatrooper.fallDownLerp);
        }

        return _newParatrooper;
    }

    public override void Save(SerializationInfo info) {


        // The weapon and superweapon types are set again, as in Awake, right before base.Save.
        this.weaponType = Weapon.WeaponType.SUPERWEAPON;
        this.superWeaponType = SuperWeaponTypes.INFILTRATORS;
        base.Save(info);
        // Keys must match the strings Load reads back.
        info.AddValue("QuatRotationStart", QuatRotationStart);
        info.AddValue("QuatRotationEnd", QuatRotationEnd);
        info.AddValue("VectRotationStart", VectRotationStart);
        info.AddValue("VectRotationEnd", VectRotationEnd);
        info.AddValue("learp_i", _lerpPos);
        info.AddValue("learp_j", learp_j);
        info.AddValue("shown_animations", shown_animations);
    }
}
