/*
 * Flies a launched rocket along a parametric arc from its parent-local origin to a local target
 * point. Update advances a progress value from 0 to 1 each frame. LaunchTo fixes the arc height,
 * target and randomized speed, then DelayedLaunch sets started after a short delay. From then on
 * doNRocketUpdate moves, orients, scales and sheds stages until progress reaches 0.98 and Explode
 * runs. Once the EMP path through FallDown takes effect, it sets fallDown, which halts the arc and
 * blends the rocket toward a raycast ground point before exploding. Save and Load write and read
 * the flight and fall state under matching keys.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using Models;
using UnityEngine;
using Mathf = UnityEngine.Mathf;
using Random = UnityEngine.Random;
using Time = UnityEngine.Time;

public class NRocket : Weapon, IWeapon, ISaveLoad
{

    /// <summary>
    /// When true, DelayedLaunch skips spawning the start smoke.
    /// </summary>
    public bool DontIni = false;
    public bool IsTridentNuke = false;
    public bool IsTridentDummy = false;

    #region FallDown
    /// <summary>
    /// Seconds the EMP fall takes; FallDown adds a third of the fall distance to it, so a 30-unit
    /// fall starting from 0.1 lasts 10.1 seconds.
    /// </summary>
    public float FallDownTransitionDuration = 0.1f;
    [Header("EMP FallDown Settings")]
    protected bool fallDown;
    /// <summary>
    /// Counts down from FallDownTransitionDuration; fallDownUpdateTransform maps it to a 0..1
    /// blend.
    /// </summary>
    protected float fallDownTimer;
    Vector3 posAtFallDown;
    Quaternion rotAtFallDown;
    private Vector3 FallTarget;
    protected Vector3 worldFallTarget;
    private Vector3 fallLookDir;
    private float l;
    private Vector3 localTargetCordTemp;
    private float fallDist;
    /// <summary>
    /// Gate for FallDown, set true by both LaunchTo overloads and by DelayedLaunch, so a rocket
    /// that was never launched ignores an EMP.
    /// </summary>
    public bool EMPable = false;
    /// <summary>
    /// Makes FallDownUpdate explode only once after the fall timer runs out.
    /// </summary>
    protected bool exploded;
    #endregion

    #region Variables
    [HideInInspector]
    public float timeAlive;
    /// <summary>
    /// Progress per second along the arc; at 1 the flight takes about one second of scaled time,
    /// and the full LaunchTo scales it by a random 0.9 to 1.1.
    /// </summary>
    public float speed = 1f;
    /// <summary>
    /// Target in the rocket's own local space, computed at launch; the arc's x and z end here.
    /// </summary>
    public Vector3 localTargetCord;
    public Transform startTrans;
    public GameObject startsmoke;
    public GameObject groundburn;
    /// <summary>
    /// Peak height of the arc above startPos; LaunchTo sets it to 5 plus 0.4 times the launch
    /// distance unless a height is passed in.
    /// </summary>
    protected float trajectoryHeight = 50f;
    /// <summary>
    /// Real seconds left before DelayedLaunch sets started.
    /// </summary>
    public float delayedLaunch;
    protected Vector3 startPos = new Vector3(0,0,0);

    [HideInInspector]
    public bool launched;

    public bool landed;

    /// <summary>
    /// Is the animation started?
    /// </summary>
    public bool started;

    protected float explosionradius = 4f;
    //The launchpad object
    public Transform launchpad;
    protected Vector3 distVec;
    protected float dist;

    //For enemy radar detection
    [HideInInspector]
    public float defenseWarningLerpTrigger = float.PositiveInfinity;
    /// <summary>
    /// Launch-time value of defenseWarningLerpTrigger; Load resets the trigger from it, and
    /// positive infinity means no warning is pending.
    /// </summary>
    private float origDefenseWarningLerpTrigger = float.PositiveInfinity;

    //Prefabs
    public GameObject explosion;
    public GameObject dummysphere;
    public Renderer rocket;
    public Transform rockettrans;
    public LineRenderer trajectory;
    public Transform introrock;
    
    public GameObject[] minirockets;
    public float miniscale = 1f;
    public GameObject miniparent;
    /// <summary>
    /// Count of stages still attached; doNRocketUpdate lowers it as stages detach at progress 0.25
    /// and 0.5.
    /// </summary>
    public int nrofstages = 0;
    public GameObject[] stages;
    public Rocket_fadeintoNothingness[] faders;
    /// <summary>
    /// When true, the top and bottom parts split off at progress 0.8 and the rocket then explodes
    /// at each mini rocket instead of at itself.
    /// </summary>
    public bool finalopen;
    public bool openanim;
    public GameObject[] topnbottom;
    public Rocket_fadeintoNothingness[] topnbottomfaders;

    /// <summary>
    /// Original local scale of the rocket
    /// </summary>
    [HideInInspector]
    public Vector3 originallocalscale;

    //The playerscript for determining what layermask to ignore
    public PlayerView playerscript;

    /// <summary>
    /// The game model of this rocket
    /// </summary>
    [HideInInspector]
    public IGameModel myGameModel;

    /// <summary>
    /// Enables shrinking near the end of the arc and during the EMP fall.
    /// </summary>
    public bool doesScale;
    #endregion
    #region MonoBehaviours

    /// <summary>
    /// introrock is the grandparent transform, under which explosions and ground burns are
    /// parented. The rocket mesh starts at zero scale and stays hidden until the flight update
    /// scales it up.
    /// </summary>
    public virtual void Start()
    {
        introrock = transform.parent.parent;
        originallocalscale = rockettrans.localScale;

        //Hide those who need to
        rockettrans.localScale = new Vector3(0,0,0);

    }
    public virtual void Awake()
    {
        // Finds the player view by object name; its RaycastLayerMask filters the FallDown raycast.
        playerscript = GameObject.Find("Player1Control").GetComponent<PlayerView>();
        base.Awake();
    }
    /// <summary>
    /// Advances one frame of flight only while started and not falling, so FallDown freezes the arc
    /// at its current pose.
    /// </summary>
    protected void doNRocketUpdate() { 
        if(started && !fallDown)
        {
            // Position before this frame's move, used below for facing and for the per-second
            // velocity given to detached parts.
            Vector3 pos = transform.position;

            // Progress grows by deltaTime times speed and is clamped to 0..1.
            _lerpPos = Mathf.Clamp(_lerpPos + Time.deltaTime*speed, 0f, 1f);
            transform.localPosition = Vector3.Lerp(startPos, localTargetCord, _lerpPos);
            // Height is a sine hump: 0 at progress 0 and 1, trajectoryHeight at 0.5.
            float ypos = (trajectoryHeight * Mathf.Sin(_lerpPos * Mathf.PI));
            // Cosine ease for z: progress 0 gives 0, 0.5 gives half the target z, 1 gives the full
            // target z.
            float zpos = localTargetCord.z * .5f * Mathf.Cos(_lerpPos * Mathf.PI + Mathf.PI) + localTargetCord.z * .5f;
            // Blends the linear z just written with the eased z, weighting the eased one more for
            // taller arcs; Mathf.Lerp clamps the factor to 0..1.
            zpos = Mathf.Lerp(transform.localPosition.z, zpos, (0.0181818181f * trajectoryHeight));
            transform.localPosition = new Vector3(transform.localPosition.x, ypos + startPos.y, zpos);

            //the nuking
            if(Time.timeScale >= 0.05f) {
                // Aims the rocket at a point far out along this frame's displacement from the new
                // position back to the old one; skipped when the time scale is below 0.05.
                rockettrans.LookAt(transform.position + (pos - transform.position) * 100);
                Vector3 forwardinspection = rockettrans.rotation.eulerAngles;
            }
                
            float localscale = rockettrans.localScale.x;
            //scale it up at the beginning!
            if(_lerpPos < 0.1f) {
                // Scale grows linearly from 0.2 at progress 0 to 1.0 at progress 0.1, e.g. 0.6 at
                // progress 0.05.
                float scalefactor = _lerpPos * 8 + (0.2f);
                rockettrans.localScale = new Vector3(originallocalscale.x * scalefactor, originallocalscale.y * scalefactor, originallocalscale.z * scalefactor);
            }
            else {
                rockettrans.localScale = originallocalscale;
            }
            
            // With two stages, stage 1 leaves at progress 0.25 (count becomes 1) and stage 0 at
            // 0.5 (count becomes 0); lowering the count stops each from detaching twice. The
            // velocity passed is this frame's displacement per second.
            if(_lerpPos > 0.5f && nrofstages > 0) {
                stages[0].transform.parent = null;
                faders[0].StartDetach((transform.position - pos) / Time.deltaTime, false);
                nrofstages = 0;
            }
            if(_lerpPos > 0.25f && nrofstages > 1) {
                stages[1].transform.parent = null;
                faders[1].StartDetach((transform.position - pos) / Time.deltaTime, false);
                nrofstages = 1;
            }

            // Top and bottom parts fly off in opposite directions along the current velocity;
            // openanim then sends the final explosion to the mini rockets.
            if(_lerpPos > 0.8f && finalopen) {
                finalopen = false;
                openanim = true;
                topnbottom[0].transform.parent = null;
                topnbottom[1].transform.parent = null;
                topnbottomfaders[0].StartDetach((transform.position - pos) / Time.deltaTime, false);
                topnbottomfaders[1].StartDetach(-(transform.position - pos) / Time.deltaTime, false);
            }
            //scale the rocket down at wnd if they want that!
            if(_lerpPos > 0.90f && doesScale) {
                // Shrinks from 1.0 at progress 0.9 toward 0.2 at 1.0; at 0.98, where flight ends,
                // the factor is 0.36.
                float scalefactor = (0.1f - (_lerpPos - 0.9f)) * 8 + (0.2f);
                rockettrans.localScale = new Vector3(originallocalscale.x*scalefactor, originallocalscale.y * scalefactor, originallocalscale.z * scalefactor);
            }
            // Flight ends at 0.98 rather than 1; started is cleared first so this block runs once.
            if(_lerpPos >= 0.98)
            {
                this.started = false;
                if(openanim) {
                    openanim = false;
                    // Each mini rocket gets its own Explode call, so damage is counted and Reset
                    // runs once per mini rocket.
                    miniparent.transform.LookAt(Vector3.zero);
                    foreach(GameObject mini in minirockets) {
                        Explode(mini.transform.position, true);
                    }
                }
                else {
                    Explode(transform.position, true);
                }
            }

            //Check if it's time to warn nearby defenses
            if(_lerpPos >= defenseWarningLerpTrigger)
            {
                // Retried every frame past the trigger until the calculation reports true, then
                // disabled by setting the trigger to infinity.
                if(InterceptWarningCalculation(targetNation, transform))
                {
                    defenseWarningLerpTrigger = Mathf.Infinity;
                }
            }
        }
    }

    public virtual void Update()
    {
        timeAlive += Time.deltaTime;
        doNRocketUpdate();
    }

    //well actually during reentry. Now called deployment.
    public void detachStages () {
        // Re-applies stage separation for a restored progress value; Load calls it so stages that
        // should already be gone are detached. The parent check keeps a stage from detaching
        // twice, and the stages array length is checked rather than nrofstages.
        if(_lerpPos > 0.5f && stages.Length > 0 && stages[0].transform.parent != null) {
            stages[0].transform.parent = null;
            faders[0].StartDetach((transform.position) / Time.deltaTime, false);
        }
        if(_lerpPos > 0.25f && stages.Length > 1 && stages[1].transform.parent != null) {
            stages[1].transform.parent = null;
            faders[1].StartDetach((transform.position) / Time.deltaTime, false);
        }
    }

    /// <summary>
    /// Counts damage, spawns the explosion and ground burn under introrock so they live with it,
    /// hides the rocket renderer and calls Reset.
    /// </summary>
    protected virtual void Explode(Vector3 position, bool reachedTargetPosition)
    {
        myGameModel.AddTotalDamage();
        //Explosion
        GameObject superexplosion = Instantiate(explosion, position, transform.rotation);
        //parent it to the cooldown thingy so it will clean itself
        superexplosion.transform.parent = introrock;

        //The hole
        GameObject groundburny = Instantiate(groundburn, position, transform.rotation);
        groundburny.transform.parent = introrock;
        Vector3 direction = Vector3.zero;
        // The burn faces world origin, the same point FallDown raycasts toward, before the two
        // fixed turns.
        groundburny.transform.LookAt(direction, Vector3.up);
        groundburny.transform.Rotate(new Vector3(-90, 0, 0));
        groundburny.transform.Rotate(new Vector3(0, -90, 0));
        rocket.enabled = false;
        Reset();
    }

    #endregion

    #region Behaviours
    /// <summary>
    /// Minimal launch that sets the arc but no nations, game model or delay, and neither sets
    /// started nor starts DelayedLaunch; a second call is ignored through the launched check.
    /// </summary>
    public virtual void LaunchTo(Vector3 launchtarget)
    {
        if(launched)
            return;
        EMPable = true;
        launched = true;
        this.target = launchtarget;
        _lerpPos = 0f;
        distVec = transform.position - launchtarget;
        dist = distVec.magnitude;
        // Example: a target 100 units away gives a 45-unit arc height.
        trajectoryHeight = (5 + dist * 0.4f);
        startPos = new Vector3(0, 0, 0);
        localTargetCord = transform.InverseTransformPoint(launchtarget);
    }

    /// <summary>
    /// Full launch: stores nations and game model, sets the arc, warning trigger and optional
    /// target line, randomizes speed and delay, then starts DelayedLaunch, which sets started. A
    /// height of -1 selects the distance formula.
    /// </summary>
    public virtual void LaunchTo(Vector3 launchtarget, NationModel firingNation, NationModel targetNation, float _trajectoryHeight = -1f)
    {
        if(launched)
            return;
        launched = true;
        EMPable = true;
        this.firingNation = firingNation;
        alliance = firingNation.Alliance;
        this.targetNation = targetNation;
        myGameModel = firingNation.Alliance.GetGameModel();
        target = launchtarget;
        _lerpPos = 0f;
        distVec = transform.position - launchtarget;
        dist = distVec.magnitude;
        if(_trajectoryHeight == -1f)
        {
            trajectoryHeight = (5 + dist * 0.4f);
        }
        else
        {
            trajectoryHeight = _trajectoryHeight;
        }

        startPos = new Vector3(0, 0, 0);
        // startPos is zero, so the arc begins where the rocket sits in its parent's space.
        localTargetCord = transform.InverseTransformPoint(launchtarget);

        //Calculate the progress at 42 unity meters away
        defenseWarningLerpTrigger = 1f - Mathf.Min(42 / dist, 1);
        origDefenseWarningLerpTrigger = defenseWarningLerpTrigger;

        if(Shell.Instance.Game.GetPlayerAlliance().GetTechTree().Drawtargetlines) {
            DrawTheLine();
        }

        // Speed is scaled by a random 0.9..1.1 and launch delayed 0..0.3 seconds, both drawn from
        // the game model's generator.
        speed = (float)(speed * (0.9f + Models.GameModel.Random.NextDouble()*0.2f));
        delayedLaunch = (float)Models.GameModel.Random.NextDouble() * 0.3f;
        StartCoroutine(DelayedLaunch());
    }

    public virtual IEnumerator DelayedLaunch() {
        while(delayedLaunch > 0f) {
            // Dividing by timeScale counts real seconds, so the delay lasts the same under slow
            // motion.
            delayedLaunch -= Time.deltaTime / Time.timeScale;
            yield return new WaitForEndOfFrame();
        }
        delayedLaunch = 0f;
        EMPable = true;
        if(DontIni == false) {
            GameObject startpoif = Instantiate(startsmoke, base.transform.position, base.transform.rotation);
            startpoif.transform.parent = introrock;
        }
        // Setting started hands control to doNRocketUpdate.
        started = true;
        yield break;
    }
    
    /// <summary>
    /// Samples the same arc formula as doNRocketUpdate at 30 progress values, i over 29 so both
    /// ends are included, and maps each through startTrans to world space.
    /// </summary>
    public virtual void DrawTheLine()
    {
        Color32 c1 = Color.yellow;
        Color32 c2 = Color.red;
        trajectory.SetColors(c1, c2);
        trajectory.SetWidth(0.2f, 0.2f);
        //Always have 30 points
        trajectory.SetVertexCount(30);
        for (int i = 0; i < 30; i++)
        {
            float progress = Mathf.Clamp((i * 1f / 29f), 0f, 1f);

            Vector3 workpos = Vector3.Lerp(startPos, localTargetCord, progress);
            float ypos = (trajectoryHeight * Mathf.Sin(progress * Mathf.PI));
            float zpos = localTargetCord.z * .5f * Mathf.Cos(progress * Mathf.PI + Mathf.PI) + localTargetCord.z * .5f;
            zpos = Mathf.Lerp(workpos.z, zpos, (0.0181818181f * trajectoryHeight));
            Vector3 pos = new Vector3(workpos.x, ypos + startPos.y, zpos);

            trajectory.SetPosition(i, startTrans.TransformPoint(pos));
        }
    }

    #endregion

    #region Accessors:Mutators
    /// <summary>
    /// How much of the animation is over
    /// </summary>
    public float LerpPos
    {
        get
        {
            return _lerpPos;
        }
    }
    
    public IGameModel GameModel
    {
        set { myGameModel = value; }
    }
    #endregion

    #region EMP stuff
    public virtual void FallDown()
    {
        FallDown(false);
    }
    /// <summary>
    /// Starts the EMP fall only once EMPable is set. Within the first second of life it reschedules
    /// itself after 2 times the absolute value of 1 minus speed seconds, e.g. 0.2 s at speed 1.1
    /// and 0 s at speed exactly 1.
    /// </summary>
    public virtual void FallDown(bool ignoreTimeAlive = false)
    {
        if(!EMPable) {
            return;
        }

        if(!ignoreTimeAlive && timeAlive <= 1f)
        {
            //Failed falldown, try again
            Invoke("FallDown", 2f * Mathf.Abs(1f - speed));
            return;
        }
        
        posAtFallDown = this.transform.position;
        rotAtFallDown = this.transform.rotation;
        
        turnOff();
        
        Vector3 fromTarget = this.transform.position;
        localTargetCordTemp = localTargetCord;

        RaycastHit hit;
        // Casts from the rocket toward world origin, up to 1000 units, against the player's layer
        // mask; on a miss the previous fall target and duration stay as they were.
        Ray ray = new Ray(fromTarget, fromTarget * -1f);

        if(Physics.Raycast(ray, out hit, 1000f, playerscript.RaycastLayerMask))
        {
            worldFallTarget = hit.point;
            fallDist = Vector3.Distance(transform.position, hit.point);
            // Longer falls take longer: a third of a second per unit is added to the duration.
            this.FallDownTransitionDuration += fallDist / 3;
            fallLookDir = FallTarget - transform.position;
        }
        trajectory.enabled = false;
        fallDownTimer = FallDownTransitionDuration;
        // Setting fallDown stops doNRocketUpdate's flight branch.
        fallDown = true;
    }

    private void fallDownUpdateTransform()
    {
        // Blend is 0 while the timer equals the duration and 1 once it reaches 0.
        l = Mathf.InverseLerp(FallDownTransitionDuration, 0f, fallDownTimer);
        l = Mathf.Clamp(l, 0f, 1f);
        transform.position = Vector3.Lerp(posAtFallDown, worldFallTarget, l);
        transform.rotation = Quaternion.Lerp(rotAtFallDown, Quaternion.LookRotation(fallLookDir), l);
        // In the second half of the fall, scale blends from the original toward a uniform 0.5;
        // blend 0.75 gives the halfway point.
        if(doesScale && l > .5f) {
            float doscale = Mathf.InverseLerp(0.5f, 1, l);
            float newS = 0.5f;
            Vector3 newSize = new Vector3(newS, newS, newS);
            rockettrans.localScale = Vector3.Lerp(originallocalscale, newSize, doscale);
        }
    }
    /// <summary>
    /// Makes the rocket fall down rather than going to target.
    /// </summary>
    protected void FallDownUpdate()
    {
        // Update in this class does not call this, so the fall advances only when it is invoked
        // per frame. Once the timer runs out the rocket explodes where it is, once, guarded by
        // exploded.
        if(fallDown)
        {
            if(fallDownTimer > 0f)
            {
                fallDownUpdateTransform();
                fallDownTimer -= Time.deltaTime;
            }
            else if(!exploded)
            {
                exploded = true;
                Explode(transform.position, true);
            }
        }
    }

    /// <summary>
    /// The first EMP hit starts the fall; later hits disable trails and emission again and reapply
    /// the fall pose for the current timer without advancing it.
    /// </summary>
    public void EMPExplode(Vector3 pos, bool reached)
    {
        if(!fallDown)
        {
            FallDown();
        }
        else
        {
            doNRocketUpdate();
            turnOff();
            fallDownUpdateTransform();
        }
    }

    /// <summary>
    /// Disables every child trail and sets every child particle system's emission rate to zero, so
    /// no new particles spawn.
    /// </summary>
    private void turnOff()
    {
        TrailRenderer[] trails = GetComponentsInChildren<TrailRenderer>();
        foreach(TrailRenderer trail in trails)
        {
            trail.enabled = false;
        }
        ParticleSystem[] parts = GetComponentsInChildren<ParticleSystem>();
        foreach(ParticleSystem part in parts)//Fire and fire up smoke and smoke trail
        {
            part.emissionRate = 0f;
        }
    }
    #endregion EMP stuff

    #region Save and load

    /// <summary>
    /// Restores state into this instance: the start transform is rebuilt as a new empty GameObject
    /// at the saved pose, and the game model is taken from the current game.
    /// </summary>
    public object Load(SerializationInfo info)
    {
        //Create empty objects
        base.Load(info);

        GameObject startpos = new GameObject();
        startpos.transform.position = (Vector3)info.GetValue("start.position", typeof(Vector3));
        startpos.transform.rotation = (Quaternion)info.GetValue("start.rotation", typeof(Quaternion));
        startTrans = startpos.transform;

        firingNation = SaveLoadUtil.GetNationByName(info, "firingNation");
        targetNation = SaveLoadUtil.GetNationByName(info, "targetNation");

        GameModel = Shell.Instance.Game;
        //Simple "float and Vectors"
        _lerpPos = (float)info.GetValue("_lerpPos", typeof(float));
        dist = (float)info.GetValue("dist", typeof(float));
        distVec = (Vector3)info.GetValue("distVec", typeof(Vector3));
        explosionradius = (float)info.GetValue("explosionradius", typeof(float));
        started = (bool)info.GetValue("started", typeof(bool));
        startPos = (Vector3)info.GetValue("startPos", typeof(Vector3));
        trajectoryHeight = (float)info.GetValue("trajectoryHeight", typeof(float));
        delayedLaunch = (float)info.GetValue("delayedLaunch", typeof(float));
        speed = (float)info.GetValue("speed", typeof(float));
        launched = (bool)info.GetValue("launched", typeof(bool));
        landed = (bool)info.GetValue("landed", typeof(bool));
        timeAlive = (float)info.GetValue("timeAlive", typeof(float));
        localTargetCord = (Vector3)info.GetValue("localTargetCord", typeof(Vector3));
        miniscale = (float)info.GetValue("miniscale", typeof(float));
        nrofstages = (int)info.GetValue("nrofstages", typeof(int));
        // Called right after progress is restored, so stages past their separation point are
        // detached.
        detachStages();
        finalopen = (bool)info.GetValue("finalopen", typeof(bool));
        openanim = (bool)info.GetValue("openanim", typeof(bool));
        doesScale = (bool)info.GetValue("doesScale", typeof(bool));

        defenseWarningLerpTrigger = (float)info.GetValue("defenseWarningLerpTrigger", typeof(float));
        origDefenseWarningLerpTrigger = (float)info.GetValue("origDefenseWarningLerpTrigger", typeof(float));
        IsTridentNuke = (bool)info.GetValue("IsTridentNuke", typeof(bool));
        IsTridentDummy = (bool)info.GetValue("IsTridentDummy", typeof(bool));
        DontIni = (bool)info.GetValue("DontIni", typeof(bool));

        //EMP falldown stuff
        fallDown = (bool)info.GetValue("fallDown", typeof(bool));
        fallDownTimer = (float)info.GetValue("fallDownTimer", typeof(float));
        posAtFallDown = (Vector3)info.GetValue("posAtFallDown", typeof(Vector3));
        rotAtFallDown = (Quaternion)info.GetValue("rotAtFallDown", typeof(Quaternion));
        worldFallTarget = (Vector3)info.GetValue("worldFallTarget", typeof(Vector3));
        fallLookDir = (Vector3)info.GetValue("fallLookDir", typeof(Vector3));
        localTargetCordTemp = (Vector3)info.GetValue("localTargetCordTemp", typeof(Vector3));
        fallDist = (float)info.GetValue("fallDist", typeof(float));
        FallDownTransitionDuration = (float)info.GetValue("FallDownTransitionDuration", typeof(float));
        EMPable = (bool)info.GetValue("EMPable", typeof(bool));
        exploded = (bool)info.GetValue("exploded", typeof(bool));

        originallocalscale = (Vector3)info.GetValue("originallocalscale", typeof(Vector3));

        // The trigger is reset to its launch value, so a warning already given is given again once
        // flight passes that point.
        defenseWarningLerpTrigger = origDefenseWarningLerpTrigger;

        // A new empty parent is created at the saved parent pose and placed under the graphics
        // manager's IntroRocket, so the rocket's local arc coordinates keep their meaning.
        GameObject startpar = new GameObject();
        startpar.transform.position = (Vector3)info.GetValue("parent.position", typeof(Vector3));
        startpar.transform.rotation = (Quaternion)info.GetValue("parent.rotation", typeof(Quaternion));
        transform.parent = startpar.transform;
        startpar.transform.parent = GraphicsManager.Instance.IntroRocket;

        return this;
    }

    /// <summary>
    /// Writes under the same keys Load reads; the parent pose falls back to the rocket's own pose
    /// when it has no parent.
    /// </summary>
    public override void Save(SerializationInfo info)
    {
        base.Save(info);

        info.AddValue("start.rotation", startTrans.rotation);
        info.AddValue("start.position", startTrans.position);
        info.AddValue("parent.rotation", transform.parent ? transform.parent.rotation : transform.rotation);
        info.AddValue("parent.position", transform.parent ? transform.parent.position : transform.position);

        SaveLoadUtil.WriteNationName(firingNation, info, "firingNation");
        SaveLoadUtil.WriteNationName(targetNation, info, "targetNation");

        //Simple "float and vector"
        info.AddValue("_lerpPos", _lerpPos);
        info.AddValue("dist", dist);
        info.AddValue("distVec", distVec);
        info.AddValue("explosionradius", explosionradius);
        info.AddValue("started", started);
        info.AddValue("startPos", startPos);
        info.AddValue("trajectoryHeight", trajectoryHeight);
        info.AddValue("delayedLaunch", delayedLaunch);
        info.AddValue("speed", speed);
        info.AddValue("launched", launched);
        info.AddValue("landed", landed);
        info.AddValue("timeAlive", timeAlive);
        info.AddValue("localTargetCord", localTargetCord);
        info.AddValue("miniscale", miniscale);
        info.AddValue("nrofstages", nrofstages);
        info.AddValue("finalopen", finalopen);
        info.AddValue("openanim", openanim);
        info.AddValue("doesScale", doesScale);

        info.AddValue("defenseWarningLerpTrigger", defenseWarningLerpTrigger);
        info.AddValue("origDefenseWarningLerpTrigger", origDefenseWarningLerpTrigger);
        info.AddValue("originallocalscale", originallocalscale);
        info.AddValue("DontIni", DontIni);
        info.AddValue("IsTridentNuke", IsTridentNuke);
        info.AddValue("IsTridentDummy", IsTridentDummy);

        //EMP falldown stuff
        info.AddValue("fallDown", fallDown);
        info.AddValue("fallDownTimer", fallDownTimer);
        info.AddValue("posAtFallDown", posAtFallDown);
        info.AddValue("rotAtFallDown", rotAtFallDown);
        info.AddValue("FallTarget", FallTarget);
        info.AddValue("worldFallTarget", worldFallTarget);
        info.AddValue("fallLookDir", fallLookDir);
        info.AddValue("localTargetCordTemp", localTargetCordTemp);
        info.AddValue("fallDist", fallDist);
        info.AddValue("FallDownTransitionDuration", FallDownTransitionDuration);
        info.AddValue("EMPable", EMPable);
        info.AddValue("exploded", exploded);
    }
    #endregion

} //End of class
