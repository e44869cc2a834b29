/*
 * Base behaviour for missiles and aircraft: it tracks lives and interception flags, spreads blast
 * damage over nations by sampling points around an impact, warns the target alliance's player when
 * the weapon nears its target, and saves or loads its state. Awake sets lives from startLives and
 * registers three aircraft types with AI.RocketMap. Destroy, reached through GotHit or Reset,
 * removes the object (or its parent holder) and unregisters it from the same map. Load must run
 * after Awake, because Awake would otherwise overwrite the restored lives with startLives.
 */
using UnityEngine;
using Models;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
public class Weapon : MonoBehaviour, ISaveLoad
{
    /// <summary>
    /// Set only by Load. Save writes GetHashCode() under the "ID" key, not this field, so a loaded
    /// ID is the hash of the instance that was saved.
    /// </summary>
    [NonSerialized] public int ID;
	
	 public enum WeaponType { Cruise, IRBM, ICBM, TRIDENTMISSILE, SILOMISSILE, ARSENALMISSILE, SUPERWEAPON, NONE };
    [NonSerialized] public WeaponType weaponType = WeaponType.NONE;

    [NonSerialized] public bool isAdvanced;
    public Vector3 target;
    public AllianceModel alliance;
    public SuperWeaponTypes superWeaponType = SuperWeaponTypes.NONE;

    /// <summary>
    /// Counts FlagForInterception calls. The weapon counts as flagged once this reaches startLives,
    /// so a weapon with N lives needs N flags.
    /// </summary>
    protected int interceptionCounter = 0;
    protected bool _isFlaggedForInterception = false;
    public GameObject InterceptTargetGO = null;

    protected int _lives = 1;
    protected int startLives = 1;
    /// <summary>
    /// Kept squared (42 units gives 1764), so InterceptWarningCalculation can compare against
    /// sqrMagnitude without a square root. It is also saved and loaded.
    /// </summary>
    private float defenseWarningDistanceSqr = Mathf.Pow(42, 2);

    public bool IsAirCraft = false;

    public NationModel firingNation;
    public NationModel targetNation;

    [HideInInspector]
    public float _lerpPos = 0.0f;

    public float LerpPos
    {
        get { return _lerpPos; }
    }

    /// <summary>
    /// The check uses the exact runtime type, so a subclass of Satellite, Paratrooper or
    /// StealthBomber would not be registered as aircraft here.
    /// </summary>
    public virtual void Awake() {
        _lives = startLives;
        if (this.GetType() == typeof(Satellite) || this.GetType() == typeof (Paratrooper) || this.GetType() == typeof (StealthBomber)) {
            AI.RocketMap.Instance.RegisterAircraft(this);
        }

    }

    public virtual void GotHit()
    {
        _lives--;
        if (_lives <= 0)
        {
            Destroy();
        }
    }

    /// <summary>
    /// Each pair in damageArray is one ring of Key sample points, each dealing Value damage, and
    /// ring i lies at radius explosionradius * i, so every point of ring 0 sits on origin. A point
    /// that finds a nation calls ReceiveDamage(1) Value times on it. A point that finds none
    /// charges 1 damage to loodsstenga, the first nation found so far, or to nobody if none has
    /// been found yet. Only the first point of ring 0 reports a city hit, and only when ring 0 has
    /// at least one point.
    /// </summary>
    protected void CreateDamage(float explosionradius, KeyValuePair<int, int>[] damageArray, Transform origin)
    {

        Vector3 targetloc = Vector3.zero;
        Transform sphere = GameObject.FindGameObjectWithTag("fng").transform;
        LookUpTextureColor myLookUpText = FindObjectOfType<LookUpTextureColor>();
        citymanager cm = FindObjectOfType<citymanager>();
        WriteTextureColor wtc = myLookUpText.GetComponent<WriteTextureColor>();
        int num = 0;
        int damage = 0;
        NationModel github = null;

        NationModel loodsstenga = null;

        for (int i = 0; i < damageArray.Length; i++)
        {
            num = damageArray[i].Key;
            damage = damageArray[i].Value;

            for (int j = 0; j < num; j++)
            {
                // Odd rings are turned by half a step. With explosionradius 2 and pairs
                // {(1,4),(6,1)}: one point at origin takes 4 damage, then six points at distance 2
                // sit at 30°, 90° … 330° measured from +y toward +x, each offset -1 in z.
                targetloc = origin.position + new Vector3(explosionradius * i * Mathf.Sin(2 * Mathf.PI / num * (j + 0.5f * (i % 2))), explosionradius * i * Mathf.Cos(2 * Mathf.PI / num * (j + 0.5f * (i % 2))), -1);
                github = myLookUpText.MakeRocketColorCast(targetloc);
                if (loodsstenga == null && github != null)
                {
                    loodsstenga = github;
                }
                if (github != null)
                {
                    for (int p = 0; p < damage; p++)
                    {
                        github.ReceiveDamage(1);
                    }
                }
                else if (loodsstenga != null)
                {
                    loodsstenga.ReceiveDamage(1);
                }
                if (i == 0 && j == 0)
                {
                    cm.RegisterRocketHit(targetloc);
                }
            }
        }
    }

    public void Reset()
    {
        Destroy();
    }

    /// <summary>
    /// When the weapon has a parent, such as the "Rocketpath" holder from SuperWeaponBaseBuilder,
    /// the whole parent is destroyed so the holder goes with it; otherwise only this GameObject is
    /// destroyed. Both branches unregister from AI.RocketMap.
    /// </summary>
    protected virtual void Destroy()
    {

        if (gameObject != null && !System.Object.ReferenceEquals(transform, null)
            && !System.Object.ReferenceEquals(transform.parent, null)
            && !System.Object.ReferenceEquals(transform.parent.gameObject, null))
        {
            Destroy(transform.parent.gameObject);
            AI.RocketMap.Instance.RemoveRocket(this);

        }
        else if (gameObject != null && !System.Object.ReferenceEquals(gameObject, null))
        {
            Destroy(gameObject);
            AI.RocketMap.Instance.RemoveRocket(this);
        }
        else {
            Debug.LogError("Wanted to destroy weapon. Is already destroyed");
        }
    }

    /// <summary>
    /// With startLives 2, the first call leaves the weapon unflagged and the second sets the flag.
    /// Nothing here clears it again.
    /// </summary>
    public virtual void FlagForInterception()
    {
        interceptionCounter++;
        if (interceptionCounter >= startLives)
        {
            this._isFlaggedForInterception = true;
        }
    }



    public bool IsFlaggedForInterception
    {
        get { return _isFlaggedForInterception; }
    }


    public int Health
    {
        get { return this._lives; }
    }

    /// <summary>
    /// Bepaalt of de ICBM in de buurt komt van centerpiece nation en geeft dan al vast een waarschuwing aan de spton dat een raket incoming is
    /// Geeft false retour als het niet zo is en true als het wel zo is.
    /// </summary>
    public virtual bool InterceptWarningCalculation(NationModel targetNation, Transform balisticRepresentation)
    {
        // Measures this.target, not the passed targetNation, against the ballistic representation.
        // The report and the true result happen on every call made while the weapon is within
        // range.
        float distanceSqr = (balisticRepresentation.position - this.target).sqrMagnitude;

        if (distanceSqr <= defenseWarningDistanceSqr && targetNation != null && targetNation.Alliance != null)
        {
            targetNation.Alliance.GetPlayer().ReportAttackWarning(targetNation, this);
            return true;
        }
        return false;

    }

    public object Load(SerializationInfo info)
    {
        // Keys must match those written by Save. The transform pose is restored as well, and the
        // same instance is returned.
        this.target = (Vector3)info.GetValue("target", typeof(Vector3));
        this.ID = (int)info.GetValue("ID", typeof(int));
        this.weaponType = (WeaponType)info.GetValue("weaponType", typeof(WeaponType));
        this.superWeaponType = (SuperWeaponTypes)info.GetValue("superWeaponType", typeof(SuperWeaponTypes));
        this.isAdvanced = (bool)info.GetValue("isAdvanced", typeof(bool));
        
        this.alliance = SaveLoadUtil.GetAllianceByName(info, "alliance");

        this._lives = (int)info.GetValue("_lives", typeof(int));
        this.startLives = (int)info.GetValue("startLives", typeof(int));
        this.interceptionCounter = (int)info.GetValue("interceptionCounter", typeof(int));
        this._isFlaggedForInterception = (bool)info.GetValue("_isFlaggedForInterception", typeof(bool));
        this.defenseWarningDistanceSqr = (float)info.GetValue("defenseWarningDistanceSqr", typeof(float));

        this.transform.rotation = (Quaternion)info.GetValue("rotation", typeof(Quaternion));
        this.transform.position = (Vector3)info.GetValue("position", typeof(Vector3));

        return this;
    }

    /// <summary>
    /// Counterpart of Load. Any field added here must be read back under the same key in Load.
    /// </summary>
    public virtual void Save(SerializationInfo info)
    {
        info.AddValue("ID", this.GetHashCode());
        info.AddValue("weaponType", this.weaponType);
        info.AddValue("superWeaponType", this.superWeaponType);
        info.AddValue("isAdvanced", this.isAdvanced);
        info.AddValue("target", this.target);

        SaveLoadUtil.WriteAllianceName(this.alliance, info, "alliance");

        info.AddValue("_lives", this._lives);
        info.AddValue("startLives", this.startLives);
        info.AddValue("interceptionCounter", this.interceptionCounter);
        info.AddValue("_isFlaggedForInterception", this._isFlaggedForInterception);
        info.AddValue("defenseWarningDistanceSqr", this.defenseWarningDistanceSqr);

        info.AddValue("rotation", this.transform.rotation);
        info.AddValue("position", this.transform.position);

    }
}
