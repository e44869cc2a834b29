/*
 * Record of one launch: the weapon, attacking and attacked nations, target point, launch time and
 * whether the target was reached. RocketMap creates these on launch and filters them by
 * AttackedAlliance and ReturnRocket. Save writes the weapon type and subtype, lets the weapon add
 * its own state to the same SerializationInfo, then writes the entry fields under RME.-prefixed
 * keys. Load reads the type back first to decide how to rebuild the weapon, then restores the
 * entry fields around it.
 */
using UnityEngine;
using System.Runtime.Serialization;

namespace AI {
    public sealed class RocketMapEntry : ISaveLoad {
        Weapon _rocket;
        Aircraft _aircraft;
        Models.NationModel _attackingNation;
        Models.NationModel _attackedNation;
        Vector3 _targetPosition;
        bool _reachedTargetPosition;
        /// <summary>
        /// Stamped from Time.time at construction, so it is measured in game seconds; Load writes
        /// over it with the saved value.
        /// </summary>
        float _launchTime;

        public RocketMapEntry(Weapon rocket, Models.NationModel attackingNation, Models.NationModel attackedNation, Vector3 targetPosition) {
            _rocket = rocket;
            _attackingNation = attackingNation;
            _attackedNation = attackedNation;
            _targetPosition = targetPosition;
            _reachedTargetPosition = false;
            _launchTime = Time.time;
        }

        public Models.NationModel AttackingNation { get { return _attackingNation; } }
        public Models.AllianceModel AttackingAlliance { get { return _attackingNation.Alliance; } }
        public Models.NationModel AttackedNation { get { return _attackedNation; } }
        /// <summary>
        /// Logs an error and returns null when the attacked nation is missing, and returns null
        /// when that nation has no alliance. RocketMap's filters then compare that null against the
        /// requested alliance.
        /// </summary>
        public Models.AllianceModel AttackedAlliance { get {
            if(_attackedNation == null) { Debug.LogError("_attackedNation == null"); return null; }
            if (_attackedNation.Alliance != null) {
                return _attackedNation.Alliance;
            }
            return null;
        } }
        public Vector3 TargetPosition { get { return _targetPosition; } }

        public Weapon ReturnRocket { get { return _rocket; } }
        public Aircraft ReturnAircraft { get { return _aircraft; } }

        public bool ReachedTargetPosition { get { return _reachedTargetPosition; } set { _reachedTargetPosition = value; } }
        public float LaunchTime { get { return _launchTime; } }

        #region Save, Load
        /// <summary>
        /// Cruise, IRBM and ICBM are rebuilt through a new Rocket, the three missile types through
        /// a new Missile, and the listed superweapon subtypes from a prefab. Any other type,
        /// including the NONE written for an entry without a weapon, leaves r null, and so does the
        /// STEALTHBOMBER subtype, so the entry is rebuilt without a weapon.
        /// </summary>
        public object Load(SerializationInfo info) {
            NRocket r = null;
            Weapon.WeaponType weaponType = (Weapon.WeaponType) info.GetValue("RME.weaponType", typeof(Weapon.WeaponType));
            SuperWeaponTypes weaponSubType = (SuperWeaponTypes) info.GetValue("RME.superWeaponType", typeof(SuperWeaponTypes));
            switch(weaponType) {
            case Weapon.WeaponType.Cruise:
            case Weapon.WeaponType.IRBM:
            case Weapon.WeaponType.ICBM:
                r = (NRocket) new Rocket().Load(info);
                break;
            case Weapon.WeaponType.TRIDENTMISSILE:
            case Weapon.WeaponType.SILOMISSILE:
            case Weapon.WeaponType.ARSENALMISSILE:
                r = (NRocket) new Missile().Load(info);
                break;
            case Weapon.WeaponType.SUPERWEAPON:
                switch(weaponSubType) {
                case SuperWeaponTypes.HYPERSONIC:
                case SuperWeaponTypes.EMP:
                case SuperWeaponTypes.TRIDENT:
                case SuperWeaponTypes.DIRTYROCKET:
                case SuperWeaponTypes.SILOROCKET:
                case SuperWeaponTypes.TSAR:
                case SuperWeaponTypes.COBALT:
                    Vector3 position = (Vector3)info.GetValue( "position", typeof( Vector3 ) );
                    Quaternion rotation = (Quaternion)info.GetValue( "rotation", typeof( Quaternion ) );

                    // The prefab array is indexed by the subtype's integer value, so its order has
                    // to follow SuperWeaponTypes.
                    GameObject go = MonoBehaviour.Instantiate( SuperWeaponBaseBuilder.Instance.superWeaponPrefabs[ (int)weaponSubType ], position, rotation );
                    r = go.GetComponent< NRocket >();

                    // The type is set on the fresh instance here, before the component restores
                    // the rest of its state from the same info.
                    r.weaponType = weaponType;
                    ((ISaveLoad)r).Load(info);

                    // A new parent object recreates the saved parent transform and is itself
                    // placed under the intro rocket container, which puts the weapon back into its
                    // saved placement.
                    GameObject p = new GameObject();
                    p.transform.position = (Vector3)info.GetValue( "parent.position", typeof( Vector3 ) );
                    p.transform.rotation = (Quaternion)info.GetValue( "parent.rotation", typeof( Quaternion ) );
                    r.transform.parent = p.transform;
                    p.transform.parent = GraphicsManager.Instance.IntroRocket;

                    if(Shell.Instance.Game.GetPlayerAlliance().GetTechTree().Drawtargetlines) {
                        r.DrawTheLine();
                    }

                    // Only a weapon that had neither started nor landed when saved restarts its
                    // launch sequence.
                    if(!r.started && !r.landed) {
                        r.StartCoroutine(r.DelayedLaunch());
                    }
                    break;
                case SuperWeaponTypes.STEALTHBOMBER:
                    break;
                }
                break;
            }

            Vector3 targetPosition = (Vector3) info.GetValue("RME._targetPosition", typeof(Vector3));
            Models.NationModel attackingNation = SaveLoadUtil.GetNationByName(info,"RME._attackingNationName");
            Models.NationModel attackedNation = SaveLoadUtil.GetNationByName(info,"RME._attackedNationName");

            // The constructor stamps the current time and a false flag, so both are overwritten
            // with the saved values afterwards.
            RocketMapEntry rme = new RocketMapEntry(r, attackingNation, attackedNation, targetPosition);

            rme._reachedTargetPosition = (bool) info.GetValue("RME._reachedTargetPosition", typeof(bool));
            rme._launchTime = (float) info.GetValue("RME._launchTime", typeof( float ));
            return rme;
        }

        /// <summary>
        /// The weapon's Save writes into the same info, so its keys must not collide with the
        /// RME.-prefixed ones. The NONE markers make Load skip rebuilding a weapon.
        /// </summary>
        public void Save(SerializationInfo info) {
            if(_rocket != null) {
                info.AddValue("RME.weaponType", _rocket.weaponType );
                info.AddValue("RME.superWeaponType", _rocket.superWeaponType );
                ((ISaveLoad)_rocket).Save(info);
            } else {
                info.AddValue("RME.weaponType", Weapon.WeaponType.NONE);
                info.AddValue("RME.superWeaponType", SuperWeaponTypes.NONE);
            }

            SaveLoadUtil.WriteNationName(_attackingNation, info, "RME._attackingNationName");
            SaveLoadUtil.WriteNationName(_attackedNation, info, "RME._attackedNationName");
            info.AddValue( "RME._targetPosition", _targetPosition );
            info.AddValue( "RME._reachedTargetPosition", _reachedTargetPosition );
            info.AddValue( "RME._launchTime", _launchTime );
        }
        #endregion
    }
}
