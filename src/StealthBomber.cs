/*
 * Flies a one-life superweapon bomber from its alliance emblem toward a launch target after a
 * random start delay. The flight turns this transform between two stored orientations, cloaks the
 * bomber mid-flight, drops the bomb during a drop clip, flies back and then reports its
 * homecoming. Progress is held in _lerpPos for the outbound leg, learp_j for the return leg and
 * shown_animations for the clip stage. Save and Load persist these, so a loaded bomber resumes the
 * flight at the same stage. Falling down stops every coroutine, lerps the bomber to a raycast hit
 * toward the world origin and explodes it there.
 */
using Models;

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;


public class StealthBomber : Aircraft, ISuperWeapon
{

  /// <summary>
  /// Return-leg progress, counted from 0 up to distance in the same units as _lerpPos.
  /// </summary>
  private float learp_j = 0;
  /// <summary>
  /// Clip stage: 0 before the take-off clip, 1 after it, 2 after the drop clip, 3 after the landing
  /// clip. AnimateFlightPath checks it so that a resumed flight skips clips it has already played.
  /// </summary>
  private int shown_animations = 0;

  /// <summary>
  /// The rotation when facing the emblem and the rotation when facing the target; the flight slerps
  /// between the two.
  /// </summary>
  public Quaternion QuatRotationStart;
  public Quaternion QuatRotationEnd;

  public Vector3 VectRotationStart;
  public Vector3 VectRotationEnd;


  public Animation bomberanim;
  /// <summary>
  /// Indexed as 1 for take-off, 0 for the drop and 2 for landing, so the array needs at least three
  /// clips.
  /// </summary>
  public AnimationClip[] bomberanims;

  public Material[] bombermaterials;
  public Renderer bombrenderer;
  public TrailRenderer[] bombertrails;


  public Color[] playertrails;
  public Color[] enemytrails;
  public Color[] decloacktrail;

  public Color playercolor;
  public Color enemycolor;
  public Color decloackcolor;

  public GameObject nukeprefab;
  public GameObject groundburn;

  /// <summary>
  /// Flight or fade progress from 0 to 1, written by both ToggleCloak and AnimateFlightPath.
  /// </summary>
  private float normtime;

  private float explosionradius = 4;

  /// <summary>
  /// Cleared after the drop explosion, and Explode returns early while it is false, so the bomb
  /// detonates at most once.
  /// </summary>
  private bool hasPayLoad = true;

  /// <summary>
  /// Seconds taken by each cloak fade, in either direction.
  /// </summary>
  public float CloakDuration = 1.5f;


  void Update()
	{
    // FallDown reads this scaled running time to hold off falls during the first second.
    timeAlive += Time.deltaTime;
  }


  public override void Awake()
  {
    weaponType = WeaponType.SUPERWEAPON;
    superWeaponType = SuperWeaponTypes.STEALTHBOMBER;
    startLives = 1;
    
    base.Awake();
  }


  /// <summary>
  /// Picks a start delay in [0, 1) seconds. started = false tells Load to resume through
  /// StartAnimation rather than AnimateFlightPath.
  /// </summary>
  public void LaunchTo(Vector3 launchtarget, NationModel firingNation, NationModel targetNation)
  {
    base.LaunchTo(launchtarget, firingNation, targetNation);

    delayedLaunch = (float)(GameModel.Random.NextDouble());

    started = false;

    StartCoroutine(StartAnimation());
  }


  IEnumerator StartAnimation()
  {
    while (delayedLaunch > 0)
    {
      // Dividing by timeScale turns scaled frame time back into real seconds, so the delay does
      // not stretch when the game is slowed.
      delayedLaunch -= Time.deltaTime / Time.timeScale;
      yield return new WaitForEndOfFrame();
    }

    delayedLaunch = 0;

    started = true;

    // Looks at the emblem and then at the target to capture both orientations; afterwards this
    // transform is left facing the target.
    transform.LookAt(alliance.GetEmblemTransform().position);

    QuatRotationStart = transform.rotation;

    VectRotationStart = transform.eulerAngles;

    transform.LookAt(launchtarget);

    QuatRotationEnd = transform.rotation;

    VectRotationEnd = transform.eulerAngles;

    Vector3 distvec = launchtarget - alliance.GetEmblemTransform().position;
    // The straight-line length from the emblem to the target sets the path length. For example,
    // with a distance of 20, normtime reaches 0.5 at _lerpPos 10.
    this.distance = Vector3.Magnitude(distvec);

    this._lerpPos = 0f;

    learp_j = 0;

    shown_animations = 0;

    StartCoroutine(AnimateFlightPath());
  }


  /// <summary>
  /// Parameterless so that Invoke can call it by name; it falls from the current position.
  /// </summary>
  void FallDown()
  {
    Vector3 pos = this.transform.position;
    FallDown(pos);
  }

  public override void FallDown(Vector3 pos, bool overrideTime = false)
  {
    // Set first so AnimateFlightPath stops toggling the cloak.
    fallingDown = true;

    StartCoroutine(ToggleCloak(false));

    if (!overrideTime && timeAlive <= 1)
    {
      // During the first second the fall is retried 2 seconds later through the parameterless
      // overload, which repeats this check.
      Invoke("FallDown", 2f);
      return;
    }

    StartCoroutine(SlowDownTo(2f));

    base.FallDown(pos);

    Invoke("StartInitiateFallDownRoutin", 1.5f);
  }

  protected override void InitiateFallDownRoutine(float lerpPos = 0)
  {
    // Halts the flight, cloak and slow-down coroutines before the fall path takes over.
    StopAllCoroutines(); // we need a safe way to disable all routines that just started with initiate fall down

    this.fallDownLerp = lerpPos;

    Vector3 pos = thebomber.transform.position;

    RaycastHit hit;

    PlayerView view = UnityEngine.Object.FindObjectOfType<PlayerView>();

    Ray ray = new Ray(pos, pos.normalized * -1);

    // Casts from the bomber toward the world origin for up to 400 units. If nothing is hit, hit
    // keeps its default and its point is the origin.
    Physics.Raycast(ray, out hit, 400, view.RaycastLayerMask);

    StartCoroutine(FallDownRoutine(hit.point));
  }



  /// <summary>
  /// Moves the bomber linearly to targ over 3 seconds while turning it to face targ from where it
  /// started. Because i grows after the yield, the first frame uses lerp 0. The final snap covers
  /// the remainder left when the loop exits early.
  /// </summary>
  IEnumerator FallDownRoutine(Vector3 targ)
  {
    var fallDownDuration = 3f;

    var startPos = thebomber.transform.position;
    var endPos = targ;

    var startRot = thebomber.transform.rotation;
    var endRot = Quaternion.LookRotation(targ - thebomber.transform.position);

    float i = 0;

    while (i < fallDownDuration)
    {
      this.fallDownLerp = Mathf.InverseLerp(0, fallDownDuration, i);
      this.thebomber.transform.position = Vector3.Lerp(startPos, endPos, this.fallDownLerp);
      this.thebomber.transform.rotation = Quaternion.Lerp(startRot, endRot, this.fallDownLerp);

      yield return null;

      i = i + Time.deltaTime;
    }
    
    thebomber.transform.position = endPos;
    thebomber.transform.rotation = endRot;

    // Explode the rocket
    Explode(true, targ);
    _lives = 0;
    Reset();
  }




  public override void StopAnimateFlightPath()
  {
    // Stops the delay, flight and cloak coroutines alike, since all run on this component.
    StopAllCoroutines();
  }






  /// <summary>
  /// Cloaking ramps _SliceAmount from 0 to 1 and shrinks trail time from 2 to 0, then disables the
  /// trails. Uncloaking re-enables the trails first and runs the same ramps backwards. For example,
  /// with CloakDuration 1.5 at i = 0.75, normtime is 0.5, so the slice is 0.5 and trail time is 1.
  /// </summary>
  public IEnumerator ToggleCloak(bool cloak)
  {

    var timer = CloakDuration;

    if (cloak)
    {
      // cloak in
      for (float i = 0; i < timer; i += Time.deltaTime)
      {
        normtime = Mathf.Min(1f/timer * i, 1f);

        bombrenderer.material.SetFloat("_SliceAmount", normtime);

        for (int j = 0; j < bombertrails.Length; j++)
        {
          bombertrails[j].time = Mathf.Lerp(2f, 0f, normtime);
        }

        yield return new WaitForEndOfFrame();
      }

      for (int j = 0; j < bombertrails.Length; j++)
      {
        bombertrails[j].enabled = false;
      }


      // set to 1
      bombrenderer.material.SetFloat("_SliceAmount", 1f);
    }
    else
    {
      for (int j = 0; j < bombertrails.Length; j++)
      {
        bombertrails[j].enabled = true;
      }

      for (float i = 0; i < timer; i += Time.deltaTime)
      {
        normtime = Mathf.Min(1f / timer * i, 1f);

        bombrenderer.material.SetFloat("_SliceAmount", 1 - normtime);

        for (int j = 0; j < bombertrails.Length; j++)
        {
          bombertrails[j].time = Mathf.Lerp(0f, 2f, normtime);
        }

        yield return new WaitForEndOfFrame();
      }

      bombrenderer.material.SetFloat("_SliceAmount", 0f);
    }
  }




  public IEnumerator AnimateFlightPath()
  {
    // The take-off clip plays only at stage 0, so a loaded mid-flight bomber does not replay it.
    if (shown_animations == 0)
    {
      bomberanim.clip = bomberanims[1];
      bomberanim.Play();
      shown_animations++;
    }
    

    while (_lerpPos < distance)
    {
      Vector3 bombertarget = Vector3.zero;

      normtime = (1.0f / distance * _lerpPos);


      Quaternion lastbomberrotation = thebomber.rotation;

      // Turns this transform 0.1 further along the arc, clamped at 1, and records where thebomber
      // sits there. It then turns back so thebomber can face that point ahead. Blending only 5%
      // per frame smooths the turn.
      transform.rotation = Quaternion.Slerp(QuatRotationStart, QuatRotationEnd, Mathf.Min(1f,normtime+0.1f));
      bombertarget = thebomber.position;

      transform.rotation = Quaternion.Slerp(QuatRotationStart, QuatRotationEnd, normtime);
      thebomber.LookAt(bombertarget, transform.forward);
      Quaternion newbomberroration = thebomber.rotation;
      thebomber.rotation = Quaternion.Lerp(lastbomberrotation, newbomberroration, 0.05f);


      // Uncloaks from 90% onward. The cloacked flag keeps each toggle to a single start, and a
      // falling bomber skips both.
      if (normtime >= 0.9f && cloacked && !fallingDown)
      {
        StartCoroutine(ToggleCloak(false));
        cloacked = false;
      }

      // Cloaks once, somewhere between 25% and 50% of the outbound leg.
      if (normtime >= 0.25f && !cloacked && !fallingDown && normtime <= 0.5f)
      {
        StartCoroutine(ToggleCloak(true));
        cloacked = true;
      }


      if (normtime >= defenseWarningLerpTrigger && InterceptWarningCalculation(targetNation, transform))
      {
        // Set to infinity so a successful warning is not raised again.
        defenseWarningLerpTrigger = Mathf.Infinity;
      }


      yield return new WaitForEndOfFrame();
      _lerpPos += Time.deltaTime * movespeed;
    }
    

    // The drop explosion fires one third of the way into the drop clip; a 3-second clip explodes
    // after 1 second. It lands 1.5 units beyond the target, outward from the origin.
    if (shown_animations == 1)
    {
      bomberanim.clip = bomberanims[0];
      bomberanim.Play();
      bool hasexploded = false;

      float currenttime = 0;
      while (bomberanim.isPlaying)
      {
        currenttime += Time.deltaTime;

        if (currenttime > bomberanims[0].length / 3f &&  !hasexploded)
        {
          Explode(true, launchtarget + (launchtarget.normalized) * 1.5f);
          hasPayLoad = false;
          hasexploded = true;
        }

        yield return new WaitForEndOfFrame();
      }
      // Counted once the drop clip is over, so a bomber saved during the clip drops again.
      shown_animations++;
    }
    

    // Mirrors the outbound leg using learp_j, from the end orientation back toward the start.
    while (learp_j < distance)
    {
      Vector3 bombertarget = Vector3.zero;

      normtime = (1.0f / distance * learp_j);


      Quaternion lastbomberrotation = thebomber.rotation;

      // Return leg runs End to Start; the look-ahead is 0.1 ahead in normtime, as on the way out.
      transform.rotation = Quaternion.Slerp(QuatRotationEnd, QuatRotationStart, Mathf.Min(1f, normtime + 0.1f));
      bombertarget = thebomber.position;

      transform.rotation = Quaternion.Slerp(QuatRotationEnd, QuatRotationStart, normtime);
      thebomber.LookAt(bombertarget, transform.forward);
      Quaternion newbomberroration = thebomber.rotation;
      thebomber.rotation = Quaternion.Lerp(lastbomberrotation, newbomberroration, 0.05f);

      yield return new WaitForEndOfFrame();

      learp_j += Time.deltaTime * movespeed;
    }



    if (shown_animations == 2)
    {
      // The landing clip plays only once the drop stage is done, and the coroutine waits for it to
      // finish.
      bomberanim.clip = bomberanims[2];
      bomberanim.Play();
      shown_animations++;
      while (bomberanim.isPlaying)
      {
        yield return new WaitForEndOfFrame();
      }
    }

    if (alliance != null)
    {
      alliance.SuperWeaponManager.ConfirmReuseableHomecoming(superWeaponType);
    }


    DestroyMe();
  }



  /// <summary>
  /// Destroys the parent object when there is one and otherwise this object, removing the bomber
  /// from the rocket map in either case. ReferenceEquals tests the C# reference itself and bypasses
  /// Unity's overloaded null check.
  /// </summary>
  void DestroyMe()
  {
    // Only a bomber with no lives left reports its loss, to an alliance not yet torn down.
    if (_lives <= 0 && alliance != null && alliance.SuperWeaponManager != null)
    {
      alliance.SuperWeaponManager.ConfirmReuseableDestroyed(superWeaponType);
    }

    if (this.gameObject != null && !object.ReferenceEquals(this.transform, null) 
      && !object.ReferenceEquals(this.transform.parent, null) && !object.ReferenceEquals(this.transform.parent.gameObject, null))
    {
      GameObject.Destroy(this.transform.parent.gameObject);
      AI.RocketMap.Instance.RemoveRocket(this);
    }
    else if (this.gameObject != null && !object.ReferenceEquals(this.gameObject, null))
    {
      GameObject.Destroy(this.gameObject);
      AI.RocketMap.Instance.RemoveRocket(this);
    }
  }




  /// <summary>
  /// Overridden empty, so a call to Destroy does nothing on this bomber; teardown goes through
  /// DestroyMe.
  /// </summary>
  protected override void Destroy() { }





  private void Explode(bool reachedTargetPosition, Vector3 _launchtarget)
  {

    if (!hasPayLoad)
    {
      return;
    }

    CreateDamage(explosionradius, new KeyValuePair<int, int>[] { new KeyValuePair<int, int>(1, 4), new KeyValuePair<int, int>(3, 2), new KeyValuePair<int, int>(6, 1) }, thebomber);

    // The nuke spawns 1 unit above the target along the target nation's up axis, and both effects
    // are parented under the superweapon builder object.
    GameObject nuke = Instantiate(nukeprefab, _launchtarget + targetNation.Transform.up * 1, targetNation.Transform.rotation);
    nuke.transform.parent = superWeaponBaseBuilderGO.transform;
    

    GameObject ground = GameObject.Instantiate(groundburn, _launchtarget, targetNation.Transform.rotation);
    ground.transform.parent = superWeaponBaseBuilderGO.transform;

    Vector3 earthcenter = Vector3.zero;
    // The ground effect first faces the world origin, and the two Rotate calls then apply fixed
    // corrections to that facing.
    ground.transform.LookAt(earthcenter,Vector3.up);
    ground.transform.Rotate(new Vector3(-90, 0, 0));
    ground.transform.Rotate(new Vector3(0, -90, 0));


    Camera.main.gameObject.GetComponent<TBOrbitMod>().Shake();
  }



  /// <summary>
  /// Builds a new bomber from prefab 1 and fills it, returning that instance rather than this one.
  /// Keys must match Save; "learp_i" feeds _lerpPos.
  /// </summary>
  public object Load(SerializationInfo info)
  {
    GameObject stealthPrefab = GameObject.Instantiate(SuperWeaponBaseBuilder.Instance.superWeaponPrefabs[1]);
    StealthBomber theBomber = stealthPrefab.GetComponent<StealthBomber>();


    ((Aircraft)theBomber).Load(info);

    theBomber.explosionradius = (float)info.GetValue("explosionradius", typeof(float));
    theBomber.QuatRotationStart = (Quaternion)info.GetValue("QuatRotationStart", typeof(Quaternion));
    theBomber.QuatRotationEnd = (Quaternion)info.GetValue("QuatRotationEnd", typeof(Quaternion));

    theBomber.VectRotationStart = (Vector3)info.GetValue("VectRotationStart", typeof(Vector3));
    theBomber.VectRotationEnd = (Vector3)info.GetValue("VectRotationEnd", typeof(Vector3));

    theBomber.shown_animations = (int)info.GetValue("shown_animations", typeof(int));
    theBomber._lerpPos = (float)info.GetValue("learp_i", typeof(float));
    theBomber.learp_j = (float)info.GetValue("learp_j", typeof(float));
    theBomber.hasPayLoad = (bool)info.GetValue("hasPayLoad", typeof(bool));

    // started, cloacked and fallingDown are read after the base load. shown_animations decides
    // which stage AnimateFlightPath resumes at.
    if (theBomber.started)
    {
      if (theBomber.cloacked)
      {
        theBomber.StartCoroutine(theBomber.ToggleCloak(true));
      }

      theBomber.StartCoroutine(theBomber.AnimateFlightPath());
    }
    else
    {
      theBomber.StartCoroutine(theBomber.StartAnimation());
    }


    if (theBomber.fallingDown)
    {
      // Stops the coroutines started just above and begins the fall instead.
      theBomber.InitiateFallDownRoutine(theBomber.fallDownLerp);
    }

    return theBomber;
  }

  public override void Save(SerializationInfo info)
  {
    // The type fields are set again before base.Save so they are written with this bomber's
    // values.
    this.weaponType = WeaponType.SUPERWEAPON;
    this.superWeaponType = SuperWeaponTypes.STEALTHBOMBER;

    base.Save(info);

    info.AddValue("explosionradius", this.explosionradius);

    info.AddValue("QuatRotationStart", this.QuatRotationStart);
    info.AddValue("QuatRotationEnd", this.QuatRotationEnd);

    info.AddValue("VectRotationStart", this.VectRotationStart);
    info.AddValue("VectRotationEnd", this.VectRotationEnd);

    info.AddValue("learp_i", this._lerpPos);
    info.AddValue("learp_j", this.learp_j);
    info.AddValue("shown_animations", this.shown_animations);
    info.AddValue("hasPayLoad", this.hasPayLoad);
  }

}
