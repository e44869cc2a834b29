/*
 * Drives a superweapon carrier rocket that flies an arc, turns toward the object tagged fng,
 * climbs, and then releases six missiles: three warheads at the given points and three decoys at
 * neighbouring nations not already targeted. LaunchTo builds the per-missile arrays, resolves
 * target nations, shuffles the firing order, spawns missile objects into the MissilesGO slots and
 * hands the averaged target to the base class. Update then advances _lerpPos and a chain of
 * timers: stage detach past 0.45, rotation past 0.5, rise once half the rotation time has passed,
 * staggered launches one second before the rise ends, and a fade after the last delay. The rocket
 * resets once every MissilesGO entry is null or destroyed. Save and Load carry the phase flags,
 * timers and per-slot arrays, and Start re-seats the restored missiles when loaded is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;
using AI;

/// <summary>
/// Index 0 to 2 means a warhead and 3 to 5 a decoy in every per-missile array; MissilesGO starts as
/// slot anchors that SpawnMissiles replaces with the missile objects themselves.
/// </summary>
public class TridentRocket : NRocket, ISuperWeapon, IWeapon, ISaveLoad
{
    [Header("TRIDENT Settings")]
    private Animator ani;
    public AnimationCurve RecoilEasing;
    /// <summary>
    /// Only element 0 is used: DrawTheLine draws on it, and it is hidden once rotation starts.
    /// </summary>
    public LineRenderer[] Trajectories;
    public AnimationCurve RiseEasing;
    public AnimationCurve RotationEasing;
    /// <summary>
    /// Must hold six entries; each index is both a launch slot and the key into the other
    /// per-missile arrays.
    /// </summary>
    public GameObject[] MissilesGO;
    public bool[] MissilesAlive;
    /// <summary>
    /// Built in LaunchTo: one nation per real target point, then one entry per decoy, null where
    /// none was found.
    /// </summary>
    public List<Models.NationModel> NationTargets;
    private Vector3[] MissileTargets;
    /// <summary>
    /// Three decoy positions, read by missile index minus 3; an entry stays Vector3.zero when no
    /// nation was found.
    /// </summary>
    private Vector3[] FakeTargets;
    public AnimationCurve MissileLaunchEasing;
    /// <summary>
    /// Set on the first call to Rise or Rotate, so the setup there runs once; Update also reads
    /// them to stop writing position and facing.
    /// </summary>
    private bool rising;
    private bool rotating;
    /// <summary>
    /// Seconds since rising began; it gates the shot animation, the launch phase and the end of
    /// flight.
    /// </summary>
    private float riseTimer;
    private float rotateTimer;
    /// <summary>
    /// Per-missile launch clocks indexed by missile index; all start counting on the same frame.
    /// </summary>
    private float[] missileTimer;
    /// <summary>
    /// Set by Load so Start re-seats missiles from _missiles.
    /// </summary>
    private bool loaded;
    private Vector3 tempPos;

    /// <summary>
    /// Filled only by Save and Load, one entry per MissilesGO slot.
    /// </summary>
    private Missile[] _missiles = new Missile[6];

    private Vector3 startPosR;
    /// <summary>
    /// Rise end point: the start position pushed outward from the world origin by RiseAltitude.
    /// </summary>
    private Vector3 targetPosR;
    private Quaternion startRotR;
    /// <summary>
    /// Captured on the first Rotate call; Lerp blends toward it from startRotR.
    /// </summary>
    private Quaternion targetRotR;

    private Vector3[] missileStartPos;
    private Vector3[] missileTargetPos;
    private Quaternion[] missilesStartRot;
    private Quaternion[] missilesTargetRot;
    /// <summary>
    /// Lets LaunchMissle fire each missile once; Start also uses it to leave launched missiles
    /// unparented.
    /// </summary>
    private bool[] missileLaunched;

    /// <summary>
    /// Permutation of 0 to 5: the position in this array sets how long a missile waits, the value
    /// picks which missile.
    /// </summary>
    private int[] launchOrder;

    private bool missileStuffSet;

    /// <summary>
    /// Set on the first Vanish call; once started is false, Update uses it to wait for all missiles
    /// to be gone.
    /// </summary>
    private bool fading;

    public float RiseDuration = 2f;
    public float RotationDuration = 2f;
    public float RiseAltitude = 10f;
    /// <summary>
    /// Stagger in seconds between consecutive entries of launchOrder; the flight ends
    /// DelayPerMissile*6 after RiseDuration.
    /// </summary>
    public float DelayPerMissile = .2f;

    public GameObject NormalExhaust;
    public GameObject RotationExhaust;
    public GameObject RiseExhaust;

    public TridentRocket() { }

    public override void Awake()
    {
        weaponType = Weapon.WeaponType.SUPERWEAPON;
        superWeaponType = SuperWeaponTypes.TRIDENT;

        // Because the animator is on the child object that is spawned in from GraphicsManager.
        ani = GetComponentInChildren<Animator>();

        startLives = 3;

        base.Awake();
    }

    /// <summary>
    /// Reorders the identity permutation that LaunchTo's loop writes, so it must run after that
    /// loop.
    /// </summary>
    private void setRandomLaunchOrder()
    {
        launchOrder.Shuffle();
    }

    /// <summary>
    /// launchtargets must hold at least three points, since missiles 0 to 2 read MissileTargets by
    /// index. Call order matters: setTargetNations fills NationTargets before setFakeTargets
    /// searches their neighbours, and SpawnMissiles must replace the slots before the nuke and
    /// dummy flags are set.
    /// </summary>
    public void LaunchTo(Vector3[] launchtargets, Models.NationModel firingNation, Models.NationModel targetNation, float _trajectoryHeight = -1)
    {
        this.firingNation = firingNation;

        // Initalise arrays and alive bools
        NationTargets = new List<Models.NationModel>();
        launchOrder = new int[6];

        FakeTargets = new Vector3[3];
        missileTimer = new float[6];
        MissilesAlive = new bool[6];

        missileStartPos = new Vector3[6];
        missileTargetPos = new Vector3[6];
        missilesTargetRot = new Quaternion[6];
        missilesStartRot = new Quaternion[6];
        missileLaunched = new bool[6];

        for (int i = 0; i < MissilesAlive.Length; i++)
        {
            missileTimer[i] = 0;
            MissilesAlive[i] = true;
            missileLaunched[i] = false;
            launchOrder[i] = i;
        }

        // The base rocket flies to the mean of the real targets, e.g. (0,0,10), (0,10,0) and
        // (10,0,0) sum to (10,10,10) and give (3.33,3.33,3.33).
        Vector3 realTarget = SetRealTargets(launchtargets); // sets targets for nukes
        setTargetNations(MissileTargets);                   // sets targets for Nations
        setRandomLaunchOrder();
        setFakeTargets();

        SpawnMissiles();                                    // spawn missile graphics
        DrawFakeLines();

        NormalExhaust.SetActive(true);

        // GetComponent finds the Missile here because SpawnMissiles has just put the missile
        // objects into MissilesGO.
        MissilesGO[0].GetComponent<Missile>().IsTridentNuke = true;
        MissilesGO[1].GetComponent<Missile>().IsTridentNuke = true;
        MissilesGO[2].GetComponent<Missile>().IsTridentNuke = true;

        MissilesGO[3].GetComponent<Missile>().IsTridentDummy = true;
        MissilesGO[4].GetComponent<Missile>().IsTridentDummy = true;
        MissilesGO[5].GetComponent<Missile>().IsTridentDummy = true;

        base.LaunchTo(realTarget, firingNation, targetNation, _trajectoryHeight);
    }

    /// <summary>
    /// On a fresh rocket this returns after base.Start; after Load it moves each restored missile
    /// back into its slot.
    /// </summary>
    public override void Start()
    {
        base.Start();
        if (loaded == false) return;

        for (int i = 0; i < _missiles.Length; i++)
        {
            Missile m = _missiles[i];
            if (m != null)
            {
                GameObject missileGO = m.gameObject;
                m.SetLauncher(gameObject);

                // Same local pose that SpawnMissiles uses, so a reloaded missile sits in its slot
                // as it did before saving; one launched before saving flies on where it was restored.
                if (!missileLaunched[i])
                {
                    missileGO.transform.SetParent(MissilesGO[i].transform);
                    missileGO.transform.localRotation = Quaternion.Euler(90, 0, 0);
                    missileGO.transform.localPosition = new Vector3(.2f, -4.5f, 0);
                    missileGO.transform.localScale = new Vector3(.8f, .8f, .8f);
                }

                // The slot now holds the restored missile object, matching what SpawnMissiles
                // leaves after a fresh launch.
                MissilesGO[i] = missileGO;
            }
            else
                MissilesGO[i] = null;
        }

        // Past 0.45 Update had already detached stage 0 before saving, so the restored copy is
        // removed.
        if (_lerpPos > .45f)
        {
            Destroy(stages[0]);
        }
        // Rotate hides this line only in its first-call setup, which a restored rotating rocket
        // skips, so it is hidden here.
        if (rotating)
        {
            Trajectories[0].enabled = false;
        }
    }

    #region Launching Missiles and Setting Stuff Up

    // Spawns the missiles on launch and orients them correctly ready for use later
    public void SpawnMissiles()
    {
        // The loop reads the anchor in MissilesGO[i] for position and parent before overwriting
        // that slot with the missile.
        for(int i = 0; i < MissilesGO.Length; i++)
        {
            GameObject missile = Instantiate(GraphicsManager.Instance.Missile(Weapon.WeaponType.TRIDENTMISSILE), MissilesGO[i].transform.position, MissilesGO[i].transform.rotation);
            Missile m = missile.GetComponent<Missile>();
            m.SetLauncher(gameObject);

            m.weaponType = Weapon.WeaponType.TRIDENTMISSILE;

            missile.transform.SetParent(MissilesGO[i].transform);
            // Start repeats this local pose for unlaunched missiles after a load, so the two sets
            // of values must stay equal.
            missile.transform.localRotation = Quaternion.Euler(90, 0, 0);
            missile.transform.localPosition = new Vector3(.2f, -4.5f, 0);
            missile.transform.localScale = new Vector3(.8f, .8f, .8f);

            MissilesGO[i] = missile;
        }
    }

    /// <summary>
    /// Stores targs itself as MissileTargets, not a copy, and returns their mean; targs must not be
    /// empty.
    /// </summary>
    public Vector3 SetRealTargets(Vector3[] targs)
    {
        Vector3 middle = Vector3.zero;
        foreach(Vector3 v in targs)
        {
            middle += v;
        }
        middle /= targs.Length;
        MissileTargets = targs;
        return middle;
    }

    // Even though it is called fake targets, this just sets the same location for the 'fake' nukes 
    private void setFakeTargets()
    {
        // Slots with no suitable nation keep Vector3.zero, which setMissileTarget passes through
        // as the decoy's target, and a null entry in NationTargets.
        for(int i = 0; i < 3; i++)
        {
            // A found nation has already been appended to NationTargets by getRandomNearbyNation,
            // so only a miss adds here, keeping one entry per decoy.
            Models.NationModel nation = getRandomNearbyNation();

            if(nation != null)
                FakeTargets[i] = nation.Position;
            else
                NationTargets.Add(null);
        }

    }

    // Called from setFakeTargets makes sure there are no copies before adding to NationTargets list
    private Models.NationModel getRandomNearbyNation()
    {
        // Neighbours come from every non-null entry of NationTargets, so each call's pool also
        // includes neighbours of decoys picked by earlier calls.
        List<NationView> _allNeighbours = new List<NationView>();
        List<NationView> _tempNeighbours = new List<NationView>();

        foreach(Models.NationModel n in NationTargets.Where(t => t != null))
        {
            _tempNeighbours = n.GetLegacyNeighborViews().ToList();

            if (_tempNeighbours != null && _tempNeighbours.Count > 0)
                _allNeighbours.AddRange(_tempNeighbours);
        }

        Models.NationModel mod = null;
        // With no neighbours or no firing nation, null is returned and nothing is added.
        if(_allNeighbours.Count > 0 && firingNation != null)
        {
            // Keeps neighbours with no alliance, or with an alliance whose name differs from the
            // firing nation's.
            List<NationView> _potentials = _allNeighbours.Where(m => m.GetModel().Alliance == null || m.GetModel().Alliance.Name != firingNation.Alliance.Name).ToList();
            // Takes the first candidate in list order that is not already in NationTargets, so a
            // nation is never returned twice.
            for (int i = 0; i < _potentials.Count; i++)
            {
                if (!NationTargets.Contains(_potentials[i].GetModel()))
                {
                    mod = _potentials[i].GetModel();
                    NationTargets.Add(mod);
                    return mod;
                }
            }
        }
        return mod;
    }

    /// <summary>
    /// Nations are found by sampling a lookup texture at each world point; a point that hits no
    /// nation adds a null entry, so NationTargets keeps one entry per missile slot.
    /// </summary>
    private void setTargetNations(Vector3[] realTargets)
    {
        GameObject theEarth = GameObject.FindGameObjectWithTag("fng");
        Vector3 earthPos = Vector3.zero;

        LookUpTextureColor color = FindObjectOfType<LookUpTextureColor>();

        // Set real targets
        foreach (Vector3 v in realTargets)
        {
            // One entry per point, in order, so NationTargets[i] pairs with MissileTargets[i] for
            // i 0 to 2.
            NationTargets.Add(color.MakeColorCastFromWorld(v));
        }
    }

    #endregion

    public override void GotHit()
    {
        base.GotHit();
    }

    // Rotate so that the y axis pointing opposite the earths center.
    private void Rotate(float currentTime)
    {
        Vector3 startRot = rockettrans.rotation.eulerAngles;

        if (!rotating)
        {
            RotationExhaust.SetActive(true);

            GameObject theEarth = GameObject.FindGameObjectWithTag("fng");
            Vector3 dir = theEarth.transform.position - transform.position;

            startRotR = rockettrans.rotation;
            targetRotR = Quaternion.LookRotation(dir.normalized, Camera.main.transform.forward *-1);

            rotating = true;

            // Get rotation diff values for particle systems
            Vector3 rotDiff = startRot - rockettrans.rotation.eulerAngles;
            Quaternion q = Quaternion.LookRotation(rotDiff);
            RotationExhaust.transform.rotation = q;
            Trajectories[0].enabled = false;
        }

        // Example: RotationDuration 2 and currentTime 0.5 give p 0.25; later times clamp to 2, so
        // the rocket holds at targetRotR.
        currentTime = Mathf.Clamp(currentTime, 0, RotationDuration);
        float p = Mathf.InverseLerp(0, RotationDuration, currentTime);
        // The rotation is eased with the RiseEasing curve.
        float v = Utils.Ease.GetEase(RiseEasing, p, 0, 1);

        // The blend always starts from the captured startRotR, not the current rotation, so the
        // path depends only on time.
        rockettrans.rotation = Quaternion.Lerp(startRotR, targetRotR, v);
    }

    /// <summary>
    /// Update calls this every frame once rotation is half done; the first call sets up, later
    /// calls only move.
    /// </summary>
    private void Rise(float currentTime, bool overrideRising = false)
    {
        if (!rising)
        {
            RiseExhaust.SetActive(true);
            ParticleSystem[] particles = RotationExhaust.GetComponentsInChildren<ParticleSystem>(); // Since we must set the emmisionrate of the particle systems but they are prefabs

            // Stops new rotation-exhaust particles while the rise exhaust takes over.
            foreach (ParticleSystem ps in particles)
                ps.emissionRate = 0;

            startPosR = transform.position;
            // Example: start (0,0,50) with RiseAltitude 10 gives target (0,0,60), straight out
            // from the world origin.
            targetPosR = startPosR + (startPosR.normalized * RiseAltitude);
            rising = true;
        }

        // Past RiseDuration the time clamps, so the rocket holds at targetPosR while Update keeps
        // counting riseTimer.
        currentTime = Mathf.Clamp(currentTime, 0, RiseDuration);
        float p = Mathf.InverseLerp(0, RiseDuration, currentTime);
        float v = Utils.Ease.GetEase(RiseEasing, p, 0, 1);

        transform.position = Vector3.Lerp(startPosR, targetPosR, v);
    }

    /// <summary>
    /// Update calls this every frame while fading; only the first call does anything.
    /// </summary>
    private void Vanish()
    {
        if (!fading)
        {
            fading = true;
            // Passing true also finds fade components on inactive children.
            Rocket_fadeintoNothingness[] r = GetComponentsInChildren<Rocket_fadeintoNothingness>(true);

            foreach (Rocket_fadeintoNothingness rr in r)
            {
                rr.enabled = true;
                rr.fadestart = 5f;
                rr.fadetime = 3f;

                // Since we just want to fade it away, pass in a garbage vector..

                rr.StartDetach(rr.transform.position.normalized, false);
            }
        }
    }

    /// <summary>
    /// Missiles 0 to 2 take their real target by index; 3 to 5 take FakeTargets[index - 3], which
    /// is Vector3.zero for a decoy without a nation.
    /// </summary>
    private void setMissileTarget(int missileIndex)
    {
        if (missileIndex <= 2)
            missileTargetPos[missileIndex] = MissileTargets[missileIndex];
        else
        {
            if (FakeTargets[missileIndex - 3] == Vector3.zero)
                missileTargetPos[missileIndex] = Vector3.zero;
            else
                missileTargetPos[missileIndex] = FakeTargets[missileIndex - 3];
        }
    }

    /// <summary>
    /// Sets the same target as setMissileTarget, plus a start rotation from the slot's current pose
    /// and a target rotation facing away from the tagged object, turned -90 degrees about x.
    /// </summary>
    private void setMissileLerpStuff(int missileIndex)
    {
        GameObject theEarth = GameObject.FindGameObjectWithTag("fng");

        if (missileIndex <= 2)
            missileTargetPos[missileIndex] = MissileTargets[missileIndex];
        else
        {
            if (FakeTargets[missileIndex - 3] == Vector3.zero)
                missileTargetPos[missileIndex] = Vector3.zero;
            else
                missileTargetPos[missileIndex] = FakeTargets[missileIndex - 3];
        }

        missilesStartRot[missileIndex] = MissilesGO[missileIndex].transform.rotation;
        Vector3 theEarthDirection = theEarth.transform.position - MissilesGO[missileIndex].transform.position;
        missilesTargetRot[missileIndex] = Quaternion.LookRotation(theEarthDirection.normalized * -1) * Quaternion.Euler(-90, 0, 0);

        missileStuffSet = true;
    }

    /// <summary>
    /// StopAllCoroutines stops every coroutine on this component, so a recoil already running is
    /// cut off where it stands before the new one begins.
    /// </summary>
    private void TridentRecoil(float duration)
    {
        StopAllCoroutines();
        StartCoroutine(TridentRecoilRoutine(duration));
    }

    private IEnumerator TridentRecoilRoutine(float duration)
    {
        Vector3 startPos = transform.position;
        Transform theEarth = GameObject.FindGameObjectWithTag("fng").transform;
        // The end point is 0.4 units straight away from the tagged object.
        Vector3 dir = (theEarth.position - transform.position).normalized * -.4f;
        Vector3 endPos = startPos + dir;

        float endTime = duration;
        float currentTime = 0f;

        while (currentTime < endTime)
        {
            float time = Mathf.InverseLerp(0, endTime, currentTime);
            float p = Utils.Ease.GetEase(RecoilEasing, time, 0, 1);

            transform.position = Vector3.Lerp(startPos, endPos, p);

            // Yielding before adding deltaTime makes the first frame use time 0; the assignment
            // after the loop lands exactly on endPos however far the last frame overshoots.
            yield return null;
            currentTime += Time.deltaTime;
        }
        transform.position = endPos;
    }

    /// <summary>
    /// Update calls this each frame of the launch phase for every missile; normalIndex is its
    /// position in launchOrder. Example: DelayPerMissile 0.2 and normalIndex 3 fire on the first
    /// frame the timer exceeds 0.6; position 0 fires on the second frame, as its timer is exactly 0
    /// on the first.
    /// </summary>
    private void LaunchMissle(int missileIndex, float currentTime, int normalIndex, Models.NationModel firingN)
    {
        // The target is set on every call, before the launch check, so missileTargetPos is filled
        // even for missiles still waiting.
        setMissileTarget(missileIndex);
        currentTime -= (normalIndex * DelayPerMissile);

        if (currentTime > 0 && !missileLaunched[missileIndex])
        {
            missileLaunched[missileIndex] = true;
            Missile missile = MissilesGO[missileIndex].GetComponentInChildren<Missile>();

            // MissilesGO holds the missile object itself, so unparenting frees it from the
            // carrier's movement.
            MissilesGO[missileIndex].transform.SetParent(null);
            // NationTargets is indexed by missile index and holds six entries, null where no
            // nation was found.
            missile.LaunchTo(missileTargetPos[missileIndex], firingN, NationTargets[missileIndex], MissilesGO[missileIndex].transform.forward, 15f);
        }
    }

    /// <summary>
    /// Runs once, because setting nrofstages to 0 ends Update's check.
    /// </summary>
    private void DetachStages()
    {
        stages[0].transform.parent = null;

        Transform theEarth = GameObject.FindGameObjectWithTag("fng").transform;
        // A 0.1-unit step toward the world origin, divided by the frame time, e.g. 0.1 / 0.02 = 5
        // at 50 frames per second.
        Vector3 directionFromEarth = transform.position.normalized * -.1f;
        faders[0].StartDetach(directionFromEarth / Time.deltaTime, false);
        nrofstages = 0;
    }

    /// <summary>
    /// While started, the phases are gated by _lerpPos and by the rotate and rise timers; once
    /// started is cleared, the rocket only waits for its missiles to disappear.
    /// </summary>
    public override void Update()
    {
        if (started)
        {
            Vector3 oldPos = transform.position;
            // Example: speed 0.25 moves _lerpPos from 0 to 1 over four seconds; the clamp holds it
            // at 1 after that.
            _lerpPos = Mathf.Clamp(_lerpPos + Time.deltaTime * speed, 0, 1);

            tempPos = Vector3.Lerp(startPos, localTargetCord, _lerpPos);
            // Height follows half a sine wave: 0 at both ends and trajectoryHeight at _lerpPos
            // 0.5.
            float p = trajectoryHeight * Mathf.Sin(_lerpPos * Mathf.PI);

            // Equals z/2*(1 - cos(pi*t)), an ease-in-out from 0 to the target's local z, reaching
            // half of z at t 0.5.
            float arcScale = localTargetCord.z * 0.5f * Mathf.Cos(_lerpPos * Mathf.PI + Mathf.PI) + localTargetCord.z * 0.5f;
            // Blends linear and eased depth by h/(h+5); trajectoryHeight 5 weighs them equally,
            // larger heights favour the eased value.
            float lerpedArcScale = Mathf.Lerp(tempPos.z, arcScale, 1 / (trajectoryHeight + 5) * trajectoryHeight);

            float currentLocalScale = rockettrans.localScale.x;

            // Once rising, Rise owns the position, so the arc stops writing it.
            if (!rising)
            {
                transform.localPosition = new Vector3(tempPos.x, p + startPos.y, lerpedArcScale);
            }
            // !rising as when we rise the missiles should keep looking at targets
            if (!rotating && !rising)
                rockettrans.LookAt((transform.position) + (oldPos - transform.position) * 100.0f);

            if (_lerpPos < .1f)
            {
                // Grows from 0.2 to 1.0 of the original scale over the first tenth of the arc,
                // e.g. _lerpPos 0.05 gives 0.6.
                float scale = (_lerpPos * 8) + .2f;
                rockettrans.localScale = new Vector3(originallocalscale.x * scale, originallocalscale.y * scale, originallocalscale.z * scale);
            }
            else
            {
                rockettrans.localScale = originallocalscale;
            }

            if(_lerpPos > .45f && nrofstages > 0)
            {
                DetachStages();
            }

            // Rotation starts just past the arc's midpoint, and rotateTimer starts counting on
            // that frame.
            if (_lerpPos > .5f)
            {
                Rotate(rotateTimer);
                rotateTimer += Time.deltaTime;
            }

            // Rise overlaps rotation: with RotationDuration 2 it begins once rotation has run for
            // 1 second.
            if(rotateTimer >= (RotationDuration/2))
            {
                Rise(riseTimer);
                riseTimer += Time.deltaTime;
            }

            // Set once; with the default RiseDuration of 2 the threshold is -1, so it holds as
            // soon as this check runs.
            if (riseTimer >= RiseDuration - 3f && !ani.GetBool("Shot"))
            {
                ani.SetBool("Shot", true);
            }

            // With default values the launch phase opens at riseTimer 1 and runs every frame until
            // the flight ends.
            if(riseTimer >= RiseDuration - 1f)
            {
                // RiseExhaust stays active, so emission is zeroed again on each of these frames.
                if (RiseExhaust.activeSelf)
                {
                    ParticleSystem[] particles = RiseExhaust.GetComponentsInChildren<ParticleSystem>();
                    foreach (ParticleSystem ps in particles)
                    {
                        ps.emissionRate = 0; 
                    }
                }

                for(int i = 0; i < launchOrder.Length; i++)
                {
                    // i is the position in launchOrder and sets the delay; launchOrder[i] picks
                    // the missile and its timer.
                    LaunchMissle(launchOrder[i], missileTimer[launchOrder[i]], i, firingNation);

                    missileTimer[launchOrder[i]] += Time.deltaTime;
                }
            }

            // Example: RiseDuration 2 and DelayPerMissile 0.2 end the flight at riseTimer 3.2, 2.2
            // seconds after launching began, past the 1.0-second wait of the last missile.
            if(riseTimer >= RiseDuration + (DelayPerMissile*6))
            {
                started = false;
                Vanish();
            }
        }
        else
        {
            if (fading)
            {
                Vanish();
                bool stillFalling = false;
                // Destroyed objects compare equal to null in Unity, so this sees each missile
                // disappear, and Reset runs once every slot is gone.
                foreach(GameObject g in MissilesGO)
                {
                    if (g != null) stillFalling = true;
                }

                if (!stillFalling) Reset();
            }
        }
    }

    protected override void Explode(Vector3 position, bool reachedTargetPosition)
    {
        // Everything else is handled by the missiles themselves
    }

    /// <summary>
    /// Draws one arc on Trajectories[0] to the mean of entries 0 to 2 of missileTargetPos, e.g. x
    /// values 0, 3 and 6 give x 3.
    /// </summary>
    public override void DrawTheLine()
    {
        Vector3 cord = Vector3.zero;
        for(int i = 0; i < 3; i++)
        {
            cord += missileTargetPos[i];
        }

        cord /= 3;
        DrawOneLine(cord, Trajectories[0]);
    }

    private void DrawFakeLines()
    {
        
    }

    /// <summary>
    /// Samples the same local-space arc shape as Update at 15 points and converts each back to
    /// world space.
    /// </summary>
    private void DrawOneLine(Vector3 localTargetCord, LineRenderer traj)
    {
        int VERTCOUNT = 15;

        Color yellowAndClearAt = Color.yellow;
        Color redAndClearAt = Color.red;
        // The line fades from opaque yellow to half-transparent red along its length.
        redAndClearAt.a = 0.5f;

        traj.SetColors(yellowAndClearAt, redAndClearAt);
        traj.SetWidth(0.2f, 0.2f);
        traj.SetVertexCount(VERTCOUNT);

        // Working in the rocket's local space matches Update's use of startPos and
        // localTargetCord; TransformPoint below returns each vertex to world space.
        localTargetCord = transform.InverseTransformPoint(localTargetCord);

        for (int i = 0; i < VERTCOUNT; i++)
        {
            // Steps of 1/14: vertex 0 sits at 0, vertex 7 at 0.5 and vertex 14 at 1.
            float lerpStepTmp = Mathf.Clamp((i * (1.0f / (VERTCOUNT - 1))), 0.0f, 1.0f);

            Vector3 tempTrajPos = Vector3.Lerp(startPos, localTargetCord, lerpStepTmp);
            // A quarter sine, sin(pi*t/2), climbs to trajectoryHeight at the last vertex rather
            // than peaking midway as Update's half sine does.
            float p = trajectoryHeight * Mathf.Sin(lerpStepTmp * Mathf.PI * .5f);

            float arcScale = localTargetCord.z * .5f * Mathf.Cos(lerpStepTmp * Mathf.PI + Mathf.PI) + localTargetCord.z * 0.5f;
            float lerpedArcScale = Mathf.Lerp(tempTrajPos.z, arcScale, 1 / (trajectoryHeight + 5) * trajectoryHeight);

            Vector3 v = new Vector3(tempTrajPos.x, p + startPos.y, lerpedArcScale);

            traj.SetPosition(i, transform.TransformPoint(v));
        }
    }

    private void LookAtCore()
    {
        Vector3 TargetNormal = -transform.position.normalized;
        var rot = Quaternion.LookRotation(TargetNormal, Vector3.up);
    }

    #region Saving and Loading
    /// <summary>
    /// Key names here must match the reads in Load exactly; MissilesGO itself is not written, only
    /// the Missile components in _missiles.
    /// </summary>
    public override void Save(SerializationInfo info)
    {
        base.Save(info);
        info.AddValue("MissilesAlive", MissilesAlive);
        // Nations are stored by name and rebuilt by SaveLoadUtil in Load.
        SaveLoadUtil.WriteNationNamesList(NationTargets, info, "NationTargets");
        info.AddValue("MissileTargets", MissileTargets);
        info.AddValue("FakeTargets", FakeTargets);
        info.AddValue("DelayPerMissile", DelayPerMissile);
        info.AddValue("rising", rising);
        info.AddValue("rotating", rotating);
        info.AddValue("riseTimer", riseTimer);
        info.AddValue("rotateTimer", rotateTimer);
        info.AddValue("missileTimer", missileTimer);
        info.AddValue("tempPos", tempPos);
        info.AddValue("startPosR", startPosR);
        info.AddValue("targetPosR", targetPosR);
        info.AddValue("startRotR", startRotR);
        info.AddValue("targetRotR", targetRotR);
        info.AddValue("missileStartPos", missileStartPos);
        info.AddValue("missileTargetPos", missileTargetPos);
        info.AddValue("missilesStartRot", missilesStartRot);
        info.AddValue("missilesTargetRot", missilesTargetRot);
        info.AddValue("missileLaunched", missileLaunched);
        info.AddValue("launchOrder", launchOrder);
        info.AddValue("missileStuffSet", missileStuffSet);
        info.AddValue("fading", fading);

        // Each missile object is saved at its own MissilesGO slot, null where it is gone, so Start
        // restores it into the slot it left.
        _missiles = new Missile[6];
        int index = 0;
        foreach(GameObject g in MissilesGO)
        {
            if(g != null)
                _missiles[index] = g.GetComponent<Missile>();
            // The array is rebuilt on each save, and index also advances for null slots, so each
            // missile keeps its original index and a gone slot stays null.
            index++;
        }
        info.AddValue("_missiles", _missiles);
    }

    /// <summary>
    /// Sets loaded so Start re-seats the missiles; every key and type must mirror Save.
    /// </summary>
    public object Load(SerializationInfo info)
    {
        base.Load(info);
        loaded = true;

        NationTargets = SaveLoadUtil.GetNationByNameList(info, "NationTargets");
        MissilesAlive = (bool[])info.GetValue("MissilesAlive", typeof(bool[]));
        MissileTargets = (Vector3[])info.GetValue("MissileTargets", typeof(Vector3[]));
        FakeTargets = (Vector3[])info.GetValue("FakeTargets", typeof(Vector3[]));
        DelayPerMissile = (float)info.GetValue("DelayPerMissile", typeof(float));
        rising = (bool)info.GetValue("rising", typeof(bool));
        rotating = (bool)info.GetValue("rotating", typeof(bool));
        riseTimer = (float)info.GetValue("riseTimer", typeof(float));
        rotateTimer = (float)info.GetValue("rotateTimer", typeof(float));
        missileTimer = (float[])info.GetValue("missileTimer", typeof(float[]));
        tempPos = (Vector3)info.GetValue("tempPos", typeof(Vector3));
        startPosR = (Vector3)info.GetValue("startPosR", typeof(Vector3));
        targetPosR = (Vector3)info.GetValue("targetPosR", typeof(Vector3));
        startRotR = (Quaternion)info.GetValue("startRotR", typeof(Quaternion));
        targetRotR = (Quaternion)info.GetValue("targetRotR", typeof(Quaternion));
        missileStartPos = (Vector3[])info.GetValue("missileStartPos", typeof(Vector3[]));
        missileTargetPos = (Vector3[])info.GetValue("missileTargetPos", typeof(Vector3[]));
        missilesStartRot = (Quaternion[])info.GetValue("missilesStartRot", typeof(Quaternion[]));
        missilesTargetRot = (Quaternion[])info.GetValue("missilesTargetRot", typeof(Quaternion[]));
        missileLaunched = (bool[])info.GetValue("missileLaunched", typeof(bool[]));
        launchOrder = (int[])info.GetValue("launchOrder", typeof(int[]));
        missileStuffSet = (bool)info.GetValue("missileStuffSet", typeof(bool));
        fading = (bool)info.GetValue("fading", typeof(bool));

        // Start reads this to refill MissilesGO slot by slot.
        _missiles = (Missile[])info.GetValue("_missiles", typeof(Missile[]));

        return this;
    }
    #endregion

}
