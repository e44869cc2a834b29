/*
 * Flies a rocket carrying one missile per ball locator and releases the missiles over the target.
 * Awake spawns missiles; Start spawns them afresh, or swaps in copies of the saved ones for a
 * loaded rocket. Update watches the flight progress LerpPos. Past 0.65 it triggers the shot
 * animation and halves speed; past 0.68 it detaches the funnels and launches every missile at a
 * scattered point near the target. The first hit reported by any missile starts the burner chain,
 * and once every missile is gone the rocket resets.
 */
using UnityEngine;
using Models;
using System;
using System.Runtime.Serialization;

public class SiloBurner : NRocket, ISuperWeapon, ISaveLoad
{
    public GameObject[] falloffs;
    public GameObject fallexplo;

    [Header("Silo Burner Special Settings")]
    [Tooltip("Determines how long it takes for the burner, to reach a neighbor silo.")]
    public float TimeToReachNeighbor = 10f;
    [Tooltip("Defines how many neighbors the chain will go through.")]
    public int BurnerReach = 3;


    public override void Start()
    {
        base.Start();
        // A loaded rocket reuses its saved missiles instead of spawning new ones; Awake has
        // already spawned some, and those are destroyed here.
        if (!loaded)
        {
            SpawnBalls();
            AI.RocketMap.Instance.ReportRocketLaunch(this, firingNation, targetNation, target);
        }
        else
        {
            // Save packs the surviving missiles to the front, so index i need not be the locator a
            // missile left from: saved balls A, null, C come back as A, C, null.
            for (int i = 0; i < _missiles.Length; i++)
            {
                Missile missile = _missiles[i];
                // A slot whose saved missile is null keeps this destroyed object. Unity's null
                // check reports it as null once destruction completes at frame end, so Update
                // counts that slot as empty.
                Destroy(balls[i]);
                //if this missile is to be loaded;
                if (missile != null)
                {
                    missile = missile.InFlightCopy();

                    GameObject missileObj = missile.gameObject;
                    missile.SetLauncher(this.gameObject);
                    // Missiles already in flight fly on; only those still on the rocket go back to their locators.
                    if (!ballsLaunched)
                    {
                        missileObj.transform.SetParent(BallLocators[i]);
                        missileObj.transform.localPosition = Vector3.zero;
                        missileObj.transform.localScale = Vector3.one;
                        missileObj.transform.localRotation = Quaternion.identity;
                    }
                    balls[i] = missileObj;

                    // Unlaunched missiles get their handler in LaunchBalls; launched ones need it
                    // attached here.
                    if (ballsLaunched)
                    {
                        missile.OnHitNation += OnFirstHit;
                    }
                }
            }
        }
    }

    public override void Awake()
    {
        weaponType = Weapon.WeaponType.SUPERWEAPON;
        superWeaponType = SuperWeaponTypes.SILOROCKET;

        trajectoryHeight = 120f;

        startLives = 3;

        ani = GetComponentInChildren<Animator>();
        colorcaster = FindObjectOfType<LookUpTextureColor>();

        // This array must exist before SpawnBalls fills it after base.Awake.
        balls = new GameObject[BallLocators.Length];

        base.Awake();

        SpawnBalls();
    }

    private void SpawnBalls()
    {
        for (int i = 0; i < BallLocators.Length; i++)
        {
            GameObject missileObj = Instantiate(GraphicsManager.Instance.Missile(Weapon.WeaponType.SILOMISSILE), BallLocators[i].position, BallLocators[i].rotation);
            Missile missile = missileObj.GetComponent<Missile>();
            // A missile spawned before (by Awake) gives way to the new one.
            if (balls[i] != null) Destroy(balls[i]);
            missile.weaponType = Weapon.WeaponType.SILOMISSILE;
            missileObj.transform.SetParent(BallLocators[i]);
            missileObj.transform.localPosition = Vector3.zero;
            missileObj.transform.localScale = Vector3.one;
            missileObj.transform.localRotation = Quaternion.identity;
            missile.SetLauncher(this.rockettrans.gameObject);
            Color lineColor = Color.yellow;
            lineColor.a = 0;
            missile.SetLineProps(lineColor, Color.red, 0.08f);
            balls[i] = missileObj;
        }
    }

    Animator ani;
    public Transform[] BallLocators;
    bool ballsLaunched = false;
    GameObject[] balls;

    public override void Update()
    {
        FallDownUpdate();
        base.Update();

        // Both checks fire only once: the animator's Shot flag and ballsLaunched block a repeat,
        // so speed is halved only once.
        if (LerpPos > .65f && !ani.GetBool("Shot"))
        {
            ani.SetBool("Shot", true);
            speed *= 0.5f;
        }

        if (LerpPos > 0.68f && !ballsLaunched)
        {
            Vector3 dir = transform.forward * -1;
            var funnels = rocket.transform.parent.gameObject.GetComponentsInChildren<Rocket_fadeintoNothingness>();
            foreach(var u in funnels)
            {
                u.StartDetach(dir, true);
            }
            trajectory.enabled = false;
            LaunchBalls();
        }

        if(ballsLaunched)
        {
            // Set when any slot still holds a missile. Destroyed missiles compare equal to null,
            // so Reset runs once all of them are gone.
            bool noBallsMoreOnTheWayy = false;
            foreach (var ball in balls)
            {
                if (ball != null)
                {
                    noBallsMoreOnTheWayy = true;
                }
            }

            if (!noBallsMoreOnTheWayy)
            {
                Reset();
            }
        }
    }
    bool firstHit = false;

    private void OnFirstHit(object sender, EventArgs<NationModel> e)
    {
        // Only the first report counts, whichever missile sends it. A hit with no nation still
        // uses it up and still reports the explosion.
        if (!firstHit)
        {
            firstHit = true;
            if (e.Value != null)
            {
                e.Value.SiloBurnerHit(0, BurnerReach, e.Value.View, false);
            }
            AI.RocketMap.Instance.ReportRocketExplosion(this, true);
        }
    }

    void LaunchBalls()
    {
        ballsLaunched = true;
        for (int i = 0; i < balls.Length; i++)
        {
            // Each of x and y is (6r - 3) / 2 for a random r in [0, 1), giving a range of -1.5 to
            // 1.5. For example, r = 0.9 gives 1.2.
            Vector3 ranWeight = new Vector3((6 * UnityEngine.Random.value - 3) / 2, (6 * UnityEngine.Random.value - 3) / 2, 0f);
            Vector3 newTarget = target + ranWeight;
            // Cast from above the surface: a scattered point may lie up to 2.1 inside the globe, where the cast finds nothing.
            NationModel nm = colorcaster.MakeColorCastFromWorld(newTarget + newTarget.normalized * 3f);
            balls[i].transform.SetParent(null);
            balls[i].GetComponent<Missile>().LaunchTo(newTarget, firingNation, nm, 1f);
            balls[i].GetComponent<Missile>().OnHitNation += OnFirstHit;
        }
    }
    void LaunchBalls(Vector3 newTarg)
    {
        ballsLaunched = true;
        for (int i = 0; i < balls.Length; i++)
        {
            NationModel nm = colorcaster.MakeColorCastFromWorld(newTarg);
            balls[i].transform.SetParent(null);
            balls[i].GetComponent<Missile>().LaunchTo(newTarg, firingNation, nm, 1f);
            balls[i].GetComponent<Missile>().OnHitNation += OnFirstHit;
        }
    }

    LookUpTextureColor colorcaster;

    public override void Save(SerializationInfo info)
    {
        base.Save(info);
        info.AddValue("firstHit", firstHit);
        info.AddValue("ballsLaunched", ballsLaunched);
        int i = 0;
        // Rebuilt at every save with the locator count. Surviving missiles are packed from index
        // 0, and the remaining slots stay null.
        _missiles = new Missile[BallLocators.Length];
        foreach (var ball in balls)
        {
            if (ball != null)
            {
                _missiles[i++] = ball.GetComponent<Missile>();
            }
        }
        info.AddValue("_missiles", _missiles);
    }

    bool loaded;
    Missile[] _missiles;

    /// <summary>
    /// Fills this rocket instead of creating a new one. Setting loaded makes Start reuse _missiles.
    /// </summary>
    public new System.Object Load(SerializationInfo info)
    {
        base.Load(info);
        loaded = true;
        firstHit = (bool)info.GetValue("firstHit", typeof(bool));
        ballsLaunched = (bool)info.GetValue("ballsLaunched", typeof(bool));
        _missiles = (Missile[])info.GetValue("_missiles", typeof(Missile[]));
        return this;
    }
}
