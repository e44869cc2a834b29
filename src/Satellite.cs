/*
 * Runs an orbiting laser satellite as a reusable super weapon, registered per alliance in
 * SatelliteList while it lives. LaunchTo sets up the orbit through InitializePosition. Update then
 * plays a two-second rise-in, turns the hinges every frame and paints the ground below while
 * firing. Shoot starts a coroutine that casts ten times, a second apart, from the satellite's
 * position and damages the nation below. The cooldown coroutine then counts thirty seconds before
 * the weapon is reported back. Save and Load carry the orbit and timer state across a reload.
 */
using UnityEngine;
using System.Collections;
using Models;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using static Models.UsedAlliances;

public class Satellite : Aircraft, ISuperWeapon
{

    /// <summary>
    /// Keyed by alliance name. LaunchTo adds to it and Destroy removes from it, so an alliance has
    /// at most one registered satellite at a time.
    /// </summary>
    public static Dictionary<AllianceName, Satellite> SatelliteList { get; private set; }

    public const float shootingInterval = 1f;

    /// <summary>
    /// Seconds that LaserCooldown counts in frame time before the laser can fire again.
    /// </summary>
    public const float laserCooldown = 30f;

    /// <summary>
    /// Shots fired in the current burst. Shoot resets it to zero, and Load restores it so that a
    /// resumed burst fires only the shots that remain.
    /// </summary>
    public int timesShot = 0;

    [Header("Satellite Properties")]
    public int DamageFactor = 1;

    /// <summary>
    /// Elapsed cooldown seconds, counted up from zero towards laserCooldown. It is saved so that a
    /// restored cooldown resumes instead of restarting.
    /// </summary>
    public float currentLaserCooldown = 0;

    /// <summary>
    /// Shots per burst, fired one per second, so a burst lasts about ten seconds.
    /// WillHitOwnAlliance and WillHitAnything sample the same number of points ahead.
    /// </summary>
    public const int nrOfShots = 10;

    /// <summary>
    /// Only Load sets this. Otherwise it stays false, so Update and InitializePosition take the
    /// polar orbit branch.
    /// </summary>
    private bool useswayMovement;
    /// <summary>
    /// Set only by SwitchAnimationState, and true only in state 3. It gates ground painting in
    /// Update and tells the AllowFire setter whether a burst must be cut short.
    /// </summary>
    private bool firing;
    /// <summary>
    /// True in state 1. Save stores it so that Load can restart the cooldown coroutine.
    /// </summary>
    private bool cooling;

    [Header("Animations and Path")]
    public float swayRotationMaximum = 45f;
    public float swayPolarAdjustment = 15f;
    public float swayRotationDamper = 0.05f;
    public float cosAdjuster = 0.75f;
    public float horizontalRotationSpeed = 2f;




    /// <summary>
    /// Seconds since launch. It drives the intro and both hinge angles, and GetPositionInSeconds
    /// adds to it to predict ahead.
    /// </summary>
    private float currentTime;
    /// <summary>
    /// Seconds since the last paint. It keeps growing while the laser is not firing, so the first
    /// frame of a burst paints at once.
    /// </summary>
    private float painttime;
    private bool usePolarOrbit = true;
    /// <summary>
    /// Either +1 or -1, chosen in InitializePosition. It sets the spin direction of MyABHinge and
    /// TrailABHinge.
    /// </summary>
    private int inverter = 1;
    /// <summary>
    /// Number of seconds ahead on the orbit at which the trail is drawn. trailForwardAdjust rises
    /// from 0 to this value during the intro.
    /// </summary>
    private float trailDesiredForwardAdjust = 10f;
    private float trailForwardAdjust = 0f;
    private int paintsize = 5;
    private float paintIntervall = 0.4f;
    public Transform MyABHinge;
    public Transform myHinge;
    /// <summary>
    /// Length in seconds of the rise-in, during which the satellite grows and moves outward.
    /// </summary>
    private float introanimatime = 2f;
    public Transform TrailHinge;
    public Transform TrailABHinge;
    public TrailRenderer TrailRendering;
    public Color allianceColor;
    public tk2dSprite theRecticle;
    public float timeTillArrival;
    private Vector3 startPositionHinge;
    private Vector3 startPositionABHinge;
    private Vector3 targetNationEuler;
    private Vector3 myAllianceEuler;
    /// <summary>
    /// Makes the end-of-intro step in Update run only once. It is saved so that a loaded satellite
    /// does not repeat that step.
    /// </summary>
    private bool startfinished;
    private bool allowFire = true;

    public GameObject theSatelite;

    private Transform theEarth;

    private LookUpTextureColor colorcaster;
    private WriteTextureColor colorwriter;

    public GameObject particleCharger;
    public GameObject particleFire;
    public GameObject particleReady;

    public GameObject thePod;
    public GameObject theDetach;
    public AudioSource laserSound;
    public GameObject abschussWolke;

    private int mySlotInt;

    /// <summary>
    /// Turning fire off cuts short a running burst through CoolDown and disables the HUD slot for a
    /// human alliance. Turning fire on re-enables the slot only when no cooldown is running, so the
    /// button cannot come back mid-cooldown.
    /// </summary>
    public bool AllowFire
    {
        get
        {
            return allowFire;
        }
        set
        {
            allowFire = value;
            if (!allowFire)
            {
                if (firing)
                {
                    CoolDown();
                }
                if (myNation != null && myNation.GetModel().Alliance.IsHuman)
                    if(myNation.GetModel().Alliance.SuperWeaponManager.View.IsHudButtonEnabledForSlot(mySlotInt))
                    { myNation.GetModel().Alliance.SuperWeaponManager.View.DisableHudButton(mySlotInt); }
            }
            else if(!CoolingDown && myNation != null && myNation.GetModel().Alliance.IsHuman)
                if(!myNation.GetModel().Alliance.SuperWeaponManager.View.IsHudButtonEnabledForSlot(mySlotInt))
                { myNation.GetModel().Alliance.SuperWeaponManager.View.EnableHudButtonForSlot(mySlotInt); }
        }
    }
    /// <summary>
    /// Firing nation's view, set in LaunchTo. The AllowFire setter reaches the HUD through it and
    /// skips the HUD while it is still null.
    /// </summary>
    INationView myNation;

    public override void Awake()
    {
        if (SatelliteList == null)
        {
            SatelliteList = new Dictionary<AllianceName, Satellite>();
        }

        startLives = 2;

        base.Awake();
        weaponType = Weapon.WeaponType.SUPERWEAPON;
        superWeaponType = SuperWeaponTypes.SATELLITE;
        theEarth = GameObject.FindGameObjectWithTag("fng").transform;

        colorcaster = FindObjectOfType<LookUpTextureColor>();
        colorwriter = colorcaster.GetComponent<WriteTextureColor>();
    }

    /// <summary>
    /// Runs at launch and again from Load. For the player's own alliance it finds which of the two
    /// HUD slots holds the satellite type. If both slots do, slot 1 wins because it is checked
    /// last; if neither does, mySlotInt keeps its default of 0.
    /// </summary>
    public new void LaunchTo(Vector3 launchtarget, NationModel firingNation, NationModel targetNation)
    {
        myNation = firingNation.View;

        PlayerView pv = FindObjectOfType<PlayerView>();
        if (firingNation.Alliance.Name.Equals(pv.GetPlayerAlliance().Name))
        {
            var t1 = pv.Controller.GetHumanPlayer().DME.Alliance.SuperWeaponManager.GetAssignedTypeForSlot(0);
            var t2 = pv.Controller.GetHumanPlayer().DME.Alliance.SuperWeaponManager.GetAssignedTypeForSlot(1);
            if (t1.Equals(superWeaponType))
            {
                mySlotInt = 0;
            }
            if (t2.Equals(superWeaponType))
            {
                mySlotInt = 1;
            }
        }

        base.LaunchTo(launchtarget, firingNation, targetNation);

        // Dictionary.Add throws on a duplicate key, so this alliance must have no satellite
        // registered yet.
        SatelliteList.Add(alliance.Name, this);

        allianceColor = firingNation.Alliance.HighlightingMaterial.color;
        // Alpha is forced to 1 so that the reticle and trail tint are fully opaque, whatever the
        // alpha of the material colour.
        allianceColor = new Color(allianceColor.r, allianceColor.g, allianceColor.b, 1);
        theRecticle.color = allianceColor;


        // started stays true after the first call, so a repeated call keeps the orbit already set
        // and spawns no second launch cloud.
        if (!started)
        {
            InitializePosition(targetNation.Position, firingNation.Alliance.GetEmblemTransform().position);
            GameObject launchCloud = Instantiate(abschussWolke, firingNation.Alliance.GetEmblemTransform().position, firingNation.Alliance.GetEmblemTransform().rotation);
            launchCloud.transform.parent = null;
        }


        transform.localScale = new Vector3(1f, 1f, 1f);
        TrailRendering.enabled = true;
        TrailRendering.material.SetColor("_TintColor", allianceColor);

        started = true;
    }



    /// <summary>
    /// Does nothing while fire is disallowed or a cooldown runs. The coroutine is started by name
    /// because StopCoroutine with a string, as CoolDown uses it, only stops coroutines started that
    /// way.
    /// </summary>
    public void Shoot()
    {
        if (AllowFire && !CoolingDown)
        {
            timesShot = 0;
            StartCoroutine("StartLaser");
        }
    }

    private IEnumerator StartLaser()
	{
        // State 3 sets firing, which makes Update paint the ground along the path.
        SwitchAnimationState(3);
        NationModel lastNationTargeted = null;
        while (timesShot < nrOfShots)
        {
            NationModel hityou = null;
            // Returns the nation under the satellite's current world position, or null over empty
            // ground.
            hityou = colorcaster.MakeRocketColorCast(theSatelite.transform.position);
            if (hityou != null)
            {
                // A warning goes out only when the hit nation differs from the previous one, so
                // hits on A, A, B, A warn A, then B, then A again. Nations without an alliance
                // still take damage but get no warning.
                if(hityou != lastNationTargeted && hityou.Alliance != null)
                {
                    hityou.Alliance.GetPlayer().ReportAttackWarning(hityou, this);
                    lastNationTargeted = hityou;
                }
                hityou.ReceiveDamage(DamageFactor);
            }

            timesShot++;
            // Fixed one-second gap between shots, so the ten shots take about ten seconds.
            yield return new WaitForSeconds(1f);
        }
        // The lowercase coolDown skips the stop, as the burst is over; the CoolingDown flag is
        // set here as CoolDown sets it for an interrupted burst.
        CoolingDown = true;
        coolDown();
    }

    public bool CoolingDown = false;

    /// <summary>
    /// Stops a running burst and then enters cooldown. The AllowFire setter calls this.
    /// </summary>
    private void CoolDown()
    {
        StopCoroutine("StartLaser");
        CoolingDown = true;
        coolDown();
    }
    /// <summary>
    /// Starts the cooldown from zero. State 1 clears firing, stops the sound and opens the sail,
    /// and then LaserCooldown counts up.
    /// </summary>
    private void coolDown()
    {
        currentLaserCooldown = 0;
        SwitchAnimationState(1);
        
        StartCoroutine(LaserCooldown());
    }

    /// <summary>
    /// Adds frame time until 30 seconds have passed. It never resets currentLaserCooldown, so Load
    /// can resume it: a saved value of 12 leaves 18 seconds. At the end it clears CoolingDown,
    /// shows the ready state and reports the weapon back to the super-weapon manager.
    /// </summary>
    private IEnumerator LaserCooldown()
	{
        while (currentLaserCooldown < laserCooldown)
        {
            currentLaserCooldown += Time.deltaTime;
            yield return null;
        }
        CoolingDown = false;

        SwitchAnimationState(2);

        if (alliance != null)
        {
            alliance.SuperWeaponManager.ConfirmReuseableHomecoming(superWeaponType);
        }
    }

    /// <summary>
    /// Unregisters by alliance name before the base teardown, which frees the alliance's entry in
    /// SatelliteList.
    /// </summary>
    protected override void Destroy()
    {
        SatelliteList.Remove(this.alliance.Name);
        base.Destroy();
    }

    void Update()
    {
        // Sway branch: pitch swings sinusoidally around swayPolarAdjustment, while yaw grows
        // linearly with a cosine wobble. Both are offset by the start angles.
        if(useswayMovement)
        {
            currentTime += Time.deltaTime;
            Vector3 euler = new Vector3(swayRotationMaximum * Mathf.Sin(currentTime * swayRotationDamper) + swayPolarAdjustment, horizontalRotationSpeed * currentTime + (horizontalRotationSpeed * cosAdjuster) * (Mathf.Cos(((currentTime * 2) + (Mathf.PI / 2)) * swayRotationDamper)), 0);
            myHinge.localEulerAngles = euler + startPositionHinge;
        }
        if(usePolarOrbit)
        {
            currentTime += Time.deltaTime;
            painttime += Time.deltaTime;
            // During the intro the factor currentTime / 2 runs from 0 to 1. At 1 s it is 0.5,
            // which gives a local z of 54.5, a scale of 0.505 and a trail offset of 5.
            if (currentTime < introanimatime)
            {
                theSatelite.transform.localPosition = new Vector3(theSatelite.transform.localPosition.x, theSatelite.transform.localPosition.y, Mathf.Lerp(47f, 62f, (1f / introanimatime) * currentTime));
                theSatelite.transform.localScale = new Vector3(Mathf.Lerp(0.01f, 1f, (1f / introanimatime) * currentTime), Mathf.Lerp(0.01f, 1f, (1f / introanimatime) * currentTime), Mathf.Lerp(0.01f, 1f, (1f / introanimatime) * currentTime));
                trailForwardAdjust = Mathf.Lerp(0f, trailDesiredForwardAdjust, (1f / introanimatime) * currentTime);
            }
            else if (!startfinished)
            {
                startfinished = true;

                if (alliance != null)
                {
                    alliance.SuperWeaponManager.ConfirmReuseableHomecoming(superWeaponType);
                }

                theSatelite.transform.localPosition = new Vector3(theSatelite.transform.localPosition.x, theSatelite.transform.localPosition.y, 62f);
                theSatelite.transform.localScale = new Vector3(1f, 1f, 1f);
                thePod.SetActive(false);
                trailForwardAdjust = trailDesiredForwardAdjust;
                GameObject detach = Instantiate(theDetach, thePod.transform.position, thePod.transform.rotation);
                // The detach drift points from the pod toward the world origin, scaled by 0.01.
                detach.GetComponent<Rocket_fadeintoNothingness>().StartDetach((-thePod.transform.position) * 0.01f, false);
                SwitchAnimationState(2);
            }

            // Paints every paintIntervall / horizontalRotationSpeed seconds, which is 0.4 / 2 =
            // 0.2 s with the defaults, and only while firing.
            if (painttime > (paintIntervall / horizontalRotationSpeed) && firing)
            {
                PaintAtPosition();
                painttime = 0;
            }
            // myHinge turns about z at speed × 0.1 degrees per second, which is 0.2 with the
            // defaults. MyABHinge turns about x at speed × inverter, which is ±2 degrees per
            // second. GetPositionInSeconds repeats these formulas.
            myHinge.localEulerAngles = new Vector3(startPositionHinge.x, startPositionHinge.y, startPositionHinge.z + horizontalRotationSpeed * 0.1f * currentTime);
            MyABHinge.localEulerAngles = new Vector3(startPositionABHinge.x + (horizontalRotationSpeed * currentTime) * inverter, startPositionABHinge.y, startPositionABHinge.z);
            // The trail hinges use the same formulas shifted trailForwardAdjust seconds ahead.
            // After the intro, TrailABHinge leads by 2 × 10 = 20 degrees and TrailHinge sits at
            // 0.2 × 10 = 2 degrees.
            TrailHinge.localEulerAngles = new Vector3(0f, 0f, horizontalRotationSpeed * 0.1f * trailForwardAdjust);
            TrailABHinge.localEulerAngles = new Vector3(startPositionABHinge.x + (horizontalRotationSpeed * (currentTime + trailForwardAdjust)) * inverter, startPositionABHinge.y, startPositionABHinge.z);
        }
    }

    /// <summary>
    /// Predicts the satellite's world position inSeconds from now. It copies the hinge, AB hinge
    /// and satellite into a throwaway hierarchy under myHinge's parent, poses the copies with
    /// Update's polar formulas at currentTime + inSeconds, and reads the copy's world position.
    /// Sway movement is not modelled, and each call creates three objects.
    /// </summary>
    public Vector3 GetPositionInSeconds(float inSeconds)
    {
        GameObject dummy = new GameObject();
        dummy.transform.position = myHinge.transform.position;
        dummy.transform.eulerAngles = myHinge.transform.eulerAngles;
        dummy.transform.parent = myHinge.transform.parent;
        dummy.name = "DummyHinge";
        GameObject dummy2 = new GameObject();
        dummy2.transform.position = MyABHinge.transform.position;
        dummy2.transform.localEulerAngles = MyABHinge.transform.localEulerAngles;
        dummy2.name = "DummyABHinge";
        GameObject dummy3 = new GameObject();
        dummy3.transform.position = theSatelite.transform.position;
        dummy3.transform.localEulerAngles = theSatelite.transform.localEulerAngles;
        dummy3.name = "DummySat";
        dummy2.transform.parent = dummy.transform;
        dummy3.transform.parent = dummy2.transform;
        dummy3.transform.localPosition = theSatelite.transform.localPosition;

        dummy.transform.localEulerAngles = new Vector3(startPositionHinge.x, startPositionHinge.y, startPositionHinge.z + horizontalRotationSpeed * 0.1f * (currentTime + inSeconds));
        dummy2.transform.localEulerAngles = new Vector3(startPositionABHinge.x + (horizontalRotationSpeed * (currentTime + inSeconds)) * inverter, startPositionABHinge.y, startPositionABHinge.z);
        Vector3 ergPos = dummy3.transform.position;
        // Destroying the root also destroys its two children. The position was already read before
        // this.
        Destroy(dummy);
        return ergPos;
    }
    public float GetSecondsTillDestination(Vector3 destination)
    {
        return 1f;
    }

    /// <summary>
    /// All three particle objects are switched off first, so at most one shows. State 0 leaves
    /// everything off and the flags untouched; 1 is cooling, 2 is ready and 3 is firing. Any other
    /// value acts like 0.
    /// </summary>
    public void SwitchAnimationState(int state)
    {
        particleCharger.SetActive(false);
        particleFire.SetActive(false);
        particleReady.SetActive(false);
        switch (state)
        {
            case 0:
                break;
            case 1:
                particleCharger.SetActive(true);
                cooling = true;
                firing = false;
                satAnimator.SetBool("OpenSail", true);
                laserSound.Stop();
                break;
            case 2:
                particleReady.SetActive(true);
                cooling = false;
                firing = false;
                satAnimator.SetBool("OpenSail", false);
                laserSound.Stop();
                break;
            case 3:
                particleFire.SetActive(true);
                cooling = false;
                firing = true;
                satAnimator.SetBool("OpenSail", false);
                laserSound.Play();
                break;
        }
    }

    /// <summary>
    /// Points a helper from the satellite at the Earth, moves it one unit backward along that
    /// facing (away from the Earth), and paints an area of paintsize there.
    /// </summary>
    private void PaintAtPosition()
    {
        GameObject dummy = new GameObject();
        dummy.transform.position = theSatelite.transform.position;
        dummy.transform.rotation = theSatelite.transform.rotation;
        dummy.transform.LookAt(theEarth);
        dummy.transform.Translate(new Vector3(0f, 0f, -1f));
        colorwriter.WriteAnVariableArea(dummy.transform.position, paintsize);
        Destroy(dummy);
    }

    public Animator satAnimator;

    /// <summary>
    /// Both branches measure directions from the world origin. In LaunchTo, startPos is the firing
    /// alliance's emblem and targetPos is the target nation.
    /// </summary>
    private void InitializePosition(Vector3 targetPos, Vector3 startPos)
    {
        if (useswayMovement)
        {
            GameObject helperEmblem = new GameObject();
            helperEmblem.transform.position = Vector3.zero;
            helperEmblem.transform.LookAt(startPos, Vector3.up);
            helperEmblem.name = "EmblemRotater";
            GameObject helperNation = new GameObject();
            helperNation.transform.position = Vector3.zero;
            helperNation.transform.LookAt(targetPos, Vector3.up);
            helperNation.name = "NationRotater";
            targetNationEuler = helperNation.transform.eulerAngles;
            myAllianceEuler = helperEmblem.transform.eulerAngles;
            
            Destroy(helperNation);
            Destroy(helperEmblem);

            // Euler x comes back in the range 0–360. Values above 90 are turned negative so that
            // pitch is signed: 350 becomes -10.
            if (targetNationEuler.x > 90)
            {
                targetNationEuler = new Vector3(targetNationEuler.x - 360, targetNationEuler.y, targetNationEuler.z);
            }
            if (myAllianceEuler.x > 90)
            {
                myAllianceEuler = new Vector3(myAllianceEuler.x - 360, myAllianceEuler.y, myAllianceEuler.z);
            }

            startPositionHinge = targetNationEuler;
            // The sway centre is minus a third of the pitch, so a pitch of -30 gives 10.
            swayPolarAdjustment = -(targetNationEuler.x / 3);
        }
        if(usePolarOrbit)
        {
            GameObject helperEmblem = new GameObject();
            helperEmblem.transform.position = Vector3.zero;
            helperEmblem.transform.LookAt(startPos, Vector3.up);
            helperEmblem.name = "EmblemRotater";
            GameObject helperNation = new GameObject();
            helperNation.transform.position = Vector3.zero;
            helperNation.transform.LookAt(targetPos, Vector3.up);
            helperNation.name = "NationRotater";
            GameObject tester = new GameObject();
            tester.transform.position = Vector3.zero;
            // The hinge's forward points at the target with its up toward the emblem. The AB hinge
            // is posed the other way round: forward at the emblem, up toward the target.
            tester.transform.LookAt(targetPos, startPos);
            tester.name = "Tester";
            myHinge.eulerAngles = tester.transform.eulerAngles;
            startPositionHinge = myHinge.localEulerAngles;
            tester.transform.LookAt(startPos, targetPos);
            MyABHinge.eulerAngles = tester.transform.eulerAngles;
            startPositionABHinge = MyABHinge.localEulerAngles;
            targetNationEuler = helperNation.transform.eulerAngles;
            myAllianceEuler = helperEmblem.transform.eulerAngles;

            Destroy(helperNation);
            Destroy(helperEmblem);
            Destroy(tester);

            // Because the angle to -forward is 180 minus the angle to forward, inverter is +1 when
            // the emblem lies within 90 degrees of the target direction, and -1 otherwise.
            if (Vector3.Angle(myHinge.forward, startPos) < Vector3.Angle(-myHinge.forward, startPos))
            {
                inverter = 1;
            }
            else
            {
                inverter = -1;
            }
        }
    }

    /// <summary>
    /// Samples the predicted position at 0, 1, … 9 seconds ahead (10 / 10 × i), matching the
    /// burst's ten shots one second apart. It returns true at the first sample over a nation of
    /// this alliance.
    /// </summary>
    public bool WillHitOwnAlliance()
    {
        float distTravel = 10f;
        int extrapolationIterations = nrOfShots ;
        for (int i = 0; i < extrapolationIterations; i++)
        {
            Models.NationModel hityou = null;
            hityou = colorcaster.MakeRocketColorCast(GetPositionInSeconds(distTravel / extrapolationIterations * i));
            if (hityou != null)
            {
                if(hityou.Alliance == this.alliance)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Uses the same samples and returns true if any of them lies over a nation that has an
    /// alliance. Unlike WillHitOwnAlliance it does not stop early, so all ten casts run.
    /// </summary>
    public bool WillHitAnything()
    {
        float distTravel = 10f;
        int extrapolationIterations = nrOfShots;
        bool willHit = false;
        for (int i = 0; i < extrapolationIterations; i++)
        {
            Models.NationModel hityou = null;
            hityou = colorcaster.MakeRocketColorCast(GetPositionInSeconds(distTravel / extrapolationIterations * i));
            if (hityou != null)
            {
                if (hityou.Alliance != null)
                {
                    willHit = true;
                }
            }
        }
        return willHit;
    }

    /// <summary>
    /// Builds and returns a new satellite rather than filling this one. It instantiates the prefab
    /// at that index of the builder's list and lets Aircraft.Load restore the base state. It then
    /// hangs the satellite under a fresh parent at the parent pose that Save stored.
    /// </summary>
    public new object Load(SerializationInfo info)
    {
        GameObject satObj = Instantiate(SuperWeaponBaseBuilder.Instance.superWeaponPrefabs[5]);
        Satellite sat = satObj.GetComponent<Satellite>();
        ((Aircraft)sat).Load(info);
        GameObject parentObj = new GameObject();
        parentObj.transform.position = (Vector3)info.GetValue("parent.position", typeof(Vector3));
        parentObj.transform.rotation = (Quaternion)info.GetValue("parent.rotation", typeof(Quaternion));
        satObj.transform.parent = parentObj.transform;
        sat.useswayMovement = (bool)info.GetValue("useswayMovement", typeof(bool));
        sat.usePolarOrbit = (bool)info.GetValue("usePolarOrbit", typeof(bool));
        sat.firing = (bool)info.GetValue("firing", typeof(bool));
        sat.cooling = (bool)info.GetValue("cooling", typeof(bool));
        sat.currentTime = (float)info.GetValue("currentTime", typeof(float));
        sat.painttime = (float)info.GetValue("painttime", typeof(float));
        sat.swayRotationMaximum = (float)info.GetValue("swayRotationMaximum", typeof(float));
        sat.swayPolarAdjustment = (float)info.GetValue("swayPolarAdjustment", typeof(float));
        sat.swayRotationDamper = (float)info.GetValue("swayRotationDamper", typeof(float));
        sat.cosAdjuster = (float)info.GetValue("cosAdjuster", typeof(float));
        sat.horizontalRotationSpeed = (float)info.GetValue("horizontalRotationSpeed", typeof(float));
        sat.inverter = (int)info.GetValue("inverter", typeof(int));
        sat.trailDesiredForwardAdjust = (float)info.GetValue("trailDesiredForwardAdjust", typeof(float));
        sat.trailForwardAdjust = (float)info.GetValue("trailForwardAdjust", typeof(float));
        sat.startfinished = (bool)info.GetValue("startfinished", typeof(bool));
        sat.timesShot = (int)info.GetValue("timesShot", typeof(int));
        sat.currentLaserCooldown = (float)info.GetValue("currentLaserCooldown", typeof(float));
        sat.startPositionHinge = (Vector3)info.GetValue("startPositionHinge", typeof(Vector3));
        sat.startPositionABHinge = (Vector3)info.GetValue("startPositionABHinge", typeof(Vector3));
        sat.targetNationEuler = (Vector3)info.GetValue("targetNationEuler", typeof(Vector3));
        sat.myAllianceEuler = (Vector3)info.GetValue("myAllianceEuler", typeof(Vector3));
        // LaunchTo re-registers the satellite and redoes the HUD slot and colours, now with the
        // restored fields in place.
        sat.LaunchTo(sat.target, sat.firingNation, sat.targetNation);
        // A saved burst resumes from the restored timesShot, so 4 shots done leaves 6 more. Shoot
        // is bypassed because it would reset the count.
        if (sat.firing)
        {
            sat.StartCoroutine("StartLaser");
        }
        // cooling is saved but CoolingDown is not, so CoolingDown is set here. LaserCooldown then
        // continues from the restored currentLaserCooldown.
        if (sat.cooling)
        {
            sat.CoolingDown = true;
            sat.StartCoroutine(sat.LaserCooldown());
        }
        return sat;
    }

    /// <summary>
    /// Needs a parent transform, which Load rebuilds. Every key written here must match a key Load
    /// reads; their order does not matter, because values are looked up by name.
    /// </summary>
    public override void Save(SerializationInfo info)
    {
        base.Save(info);
        info.AddValue("parent.rotation", transform.parent.rotation);
        info.AddValue("parent.position", transform.parent.position);
        info.AddValue("useswayMovement", useswayMovement);
        info.AddValue("usePolarOrbit", usePolarOrbit);
        info.AddValue("firing", firing);
        info.AddValue("cooling", cooling);
        info.AddValue("currentTime", currentTime);
        info.AddValue("painttime", painttime);
        info.AddValue("swayRotationMaximum", swayRotationMaximum);
        info.AddValue("swayPolarAdjustment", swayPolarAdjustment);
        info.AddValue("swayRotationDamper", swayRotationDamper);
        info.AddValue("cosAdjuster", cosAdjuster);
        info.AddValue("horizontalRotationSpeed", horizontalRotationSpeed);
        info.AddValue("inverter", inverter);
        info.AddValue("trailDesiredForwardAdjust", trailDesiredForwardAdjust);
        info.AddValue("trailForwardAdjust", trailForwardAdjust);
        info.AddValue("startfinished", startfinished);
        info.AddValue("startPositionHinge", startPositionHinge);
        info.AddValue("startPositionABHinge", startPositionABHinge);
        info.AddValue("targetNationEuler", targetNationEuler);
        info.AddValue("myAllianceEuler", myAllianceEuler);
        info.AddValue("timesShot", timesShot);
        info.AddValue("currentLaserCooldown", currentLaserCooldown);
    }
}
