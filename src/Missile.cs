using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Models;
using AI;
using UnityEngine;

/// <summary>
/// Warhead carried by the trident, the arsenal thrower and the silo burner. Launched from where it
/// sits, it leaves along its start direction and bends onto the target on a quadratic curve.
/// Trident decoys and silo missiles deal no damage themselves; every impact is announced through
/// OnHitNation with the target nation.
/// </summary>
public class Missile : NRocket, ISaveLoad
{
    public event EventHandler<EventArgs<NationModel>> OnHitNation;

    private Vector3 flightStart;
    private Vector3 flightControl;
    private Color lineStartColor = Color.yellow;
    private Color lineEndColor = Color.red;
    private float lineWidth = 0.2f;

    public override void Awake()
    {
        // Until a launcher is set the missile is its own launch point.
        startTrans = transform;
        base.Awake();
    }

    /// <summary>
    /// Missiles sit visibly in their launcher, so unlike NRocket nothing is hidden here.
    /// </summary>
    public override void Start()
    {
        introrock = GraphicsManager.Instance.IntroRocket;
        originallocalscale = rockettrans.localScale;
    }

    /// <summary>
    /// The object the missile is launched from, as startTrans is for NRocket.
    /// </summary>
    public void SetLauncher(GameObject launcher)
    {
        startTrans = launcher.transform;
    }

    /// <summary>
    /// A loaded missile in flight is in the rocket map too, which loads its own copy: that copy
    /// flies on, and this one is destroyed. Otherwise the missile itself is returned.
    /// </summary>
    public Missile InFlightCopy()
    {
        RocketMapEntry entry = launched ? RocketMap.Instance.Map.Find(r => r.ReturnRocket && r.ReturnRocket.ID == ID) : null;
        if (entry == null)
            return this;
        Destroy(gameObject);
        return (Missile)entry.ReturnRocket;
    }

    public void SetLineProps(Color start, Color end, float width)
    {
        lineStartColor = start;
        lineEndColor = end;
        lineWidth = width;
    }

    /// <summary>
    /// Leaves straight away from the globe centre.
    /// </summary>
    public override void LaunchTo(Vector3 launchtarget, NationModel firingNation, NationModel targetNation, float _trajectoryHeight = -1f)
    {
        LaunchTo(launchtarget, firingNation, targetNation, transform.position.normalized, _trajectoryHeight);
    }

    /// <summary>
    /// The curve's middle point lies trajectoryHeight along startDirection; -1 picks the height from
    /// the distance, as NRocket does. Only missiles aimed at a nation are reported to the rocket
    /// map.
    /// </summary>
    public void LaunchTo(Vector3 launchtarget, NationModel firingNation, NationModel targetNation, Vector3 startDirection, float _trajectoryHeight)
    {
        if (launched)
            return;
        flightStart = transform.position;
        float height = _trajectoryHeight == -1f ? 5 + (flightStart - launchtarget).magnitude * 0.4f : _trajectoryHeight;
        flightControl = flightStart + startDirection.normalized * height;
        base.LaunchTo(launchtarget, firingNation, targetNation, height);
        if (targetNation != null)
        {
            RocketMap.Instance.ReportRocketLaunch(this, firingNation, targetNation, target);
        }
    }

    private Vector3 PointAt(float t)
    {
        return (1 - t) * (1 - t) * flightStart + 2 * (1 - t) * t * flightControl + t * t * target;
    }

    public override void Update()
    {
        timeAlive += Time.deltaTime;
        FallDownUpdate();
        if (!started || fallDown)
            return;

        Vector3 lastPos = transform.position;
        _lerpPos = Mathf.Clamp(_lerpPos + Time.deltaTime * speed, 0f, 1f);
        transform.position = PointAt(_lerpPos);
        if (transform.position != lastPos)
        {
            transform.LookAt(transform.position + (transform.position - lastPos));
        }

        if (_lerpPos >= defenseWarningLerpTrigger && InterceptWarningCalculation(targetNation, transform))
        {
            defenseWarningLerpTrigger = Mathf.Infinity;
        }
        if (_lerpPos >= 1f)
        {
            started = false;
            landed = true;
            Explode(transform.position, true);
        }
    }

    /// <summary>
    /// A warhead hits like a rocket: 4 at the centre, 2 at each of 3 points at half radius and 1 at
    /// each of 6 points at full radius.
    /// </summary>
    protected override void Explode(Vector3 position, bool reachedTargetPosition)
    {
        if (!IsTridentDummy && weaponType != WeaponType.SILOMISSILE)
        {
            CreateDamage(explosionradius, new KeyValuePair<int, int>[] { new KeyValuePair<int, int>(1, 4), new KeyValuePair<int, int>(3, 2), new KeyValuePair<int, int>(6, 1) }, transform);
        }
        RocketMap.Instance.ReportRocketExplosion(this, reachedTargetPosition);
        if (OnHitNation != null)
        {
            OnHitNation(this, new EventArgs<NationModel>(targetNation));
        }
        base.Explode(position, reachedTargetPosition);
    }

    public override void DrawTheLine()
    {
        trajectory.SetColors(lineStartColor, lineEndColor);
        trajectory.SetWidth(lineWidth, lineWidth);
        trajectory.SetVertexCount(30);
        for (int i = 0; i < 30; i++)
        {
            trajectory.SetPosition(i, PointAt(i / 29f));
        }
    }

    #region Save and load
    public override void Save(SerializationInfo info)
    {
        base.Save(info);
        info.AddValue("missile.flightStart", flightStart);
        info.AddValue("missile.flightControl", flightControl);
        info.AddValue("missile.lineStartColor", lineStartColor);
        info.AddValue("missile.lineEndColor", lineEndColor);
        info.AddValue("missile.lineWidth", lineWidth);
    }

    /// <summary>
    /// Builds a new missile from the prefab for the saved type and returns it; a missile in flight
    /// flies on, one still in its launcher is put back by the launcher's Start.
    /// </summary>
    public new object Load(SerializationInfo info)
    {
        WeaponType billedWeaponType = (WeaponType)info.GetValue("weaponType", typeof(WeaponType));
        GameObject missileGO = Instantiate(GraphicsManager.Instance.Missile(billedWeaponType));
        Missile missile = missileGO.GetComponent<Missile>();
        ((NRocket)missile).Load(info);
        missile.flightStart = (Vector3)info.GetValue("missile.flightStart", typeof(Vector3));
        missile.flightControl = (Vector3)info.GetValue("missile.flightControl", typeof(Vector3));
        missile.lineStartColor = (Color)info.GetValue("missile.lineStartColor", typeof(Color));
        missile.lineEndColor = (Color)info.GetValue("missile.lineEndColor", typeof(Color));
        missile.lineWidth = (float)info.GetValue("missile.lineWidth", typeof(float));

        if (missile.started && Shell.Instance.Game.GetPlayerAlliance().GetTechTree().Drawtargetlines)
        {
            missile.DrawTheLine();
        }
        // A missile saved while waiting for its delayed start is started again.
        if (missile.launched && !missile.started && !missile.landed)
        {
            missile.StartCoroutine(missile.DelayedLaunch());
        }
        return missile;
    }
    #endregion
}
