/*
 * A shared registry of launched weapons. ReportRocketLaunch stores each launch as one entry in two
 * lists: _map holds the weapons still in flight and _history holds every launch. Explosions and
 * deletions take entries back out. AI code queries _map per attacked alliance, either to count
 * incoming weapons or to pick the one furthest along its flight. Game state callbacks tie the
 * registry to the match: a stopped game resets the live weapons in the scene, and init also
 * empties all three lists. Load builds a detached instance from the saved lists, and LoadInstance
 * copies that instance into the shared one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Models;
using System.Runtime.Serialization;

namespace AI {
    public class RocketMap : GameStatusListener, ISaveLoad {
        /// <summary>
        /// Instance returns this same object, and LoadInstance refills it instead of replacing it,
        /// so code holding the object sees the loaded data.
        /// </summary>
        public static RocketMap _instance = new RocketMap();

        List<RocketMapEntry> _map;
        List<RocketMapEntry> _history;
        /// <summary>
        /// Aircraft added through RegisterAircraft; they are reset together with the rockets but
        /// never appear in the map entries.
        /// </summary>
        List<Weapon> weapons;

        private RocketMap() {
            _map = new List<RocketMapEntry>();
            _history = new List<RocketMapEntry>();
            weapons = new List<Weapon>();
        }

        #region Game Sequence Management
        public void SetupGameModel(Models.IGameModel gameModel) {
            SetupGameStatusListener(gameModel);
        }

        public void Reset() {
            RemoveAllWeapons();
            CleanMapAndHistory();
        }

        /// <summary>
        /// Needs a scene object named Introrocketlauncher with an IntroRocketLauncher component,
        /// since GameObject.Find returns null otherwise and the next line would throw. This only
        /// resets objects; CleanMapAndHistory empties the lists separately.
        /// </summary>
        void RemoveAllWeapons() {
            IntroRocketLauncher introRocketLauncher = GameObject.Find("Introrocketlauncher").GetComponent<IntroRocketLauncher>();
            introRocketLauncher.DestroyMyRockets();

            ArsenalThrower[] arsenalThrowers = (ArsenalThrower[])UnityEngine.Object.FindObjectsOfType(typeof(ArsenalThrower));
            foreach(ArsenalThrower arsenalThrower in arsenalThrowers) {
                arsenalThrower.Reset();
            }

            TridentRocket[] tridentRockets = (TridentRocket[])UnityEngine.Object.FindObjectsOfType(typeof(TridentRocket));
            foreach(TridentRocket tridentRocket in tridentRockets) {
                tridentRocket.Reset();
            }

            // Iterates from the end, so if a Reset removes its weapon from this list, the weapons
            // not yet visited keep their indices.
            for(int i = weapons.Count-1; i>=0; i--) {
                weapons[i].Reset();
            }
        }

        /// <summary>
        /// TrimExcess after Clear also shrinks the backing arrays, so capacity built up during a
        /// match is not carried into the next one.
        /// </summary>
        void CleanMapAndHistory() {
            _map.Clear();
            _map.TrimExcess();

            _history.Clear();
            _history.TrimExcess();

            weapons.Clear();
            weapons.TrimExcess();
        }
        #endregion

        #region Rocket Management
        /// <summary>
        /// The same entry object goes into both lists, so a later change to it, such as
        /// ReachedTargetPosition, is seen through either list.
        /// </summary>
        public void ReportRocketLaunch(Weapon rocket, NationModel attackingNation, NationModel attackedNation, Vector3 targetPosition) {
            RocketMapEntry rocketMapEntry = new RocketMapEntry(rocket, attackingNation, attackedNation, targetPosition);
            _map.Add(rocketMapEntry);
            _history.Add(rocketMapEntry);
        }

        /// <summary>
        /// The entry always leaves _map. Only a weapon that reached its target gets its first
        /// matching _history entry marked, and the record stays in history either way.
        /// </summary>
        public void ReportRocketExplosion(Weapon rocket, bool reachedTargetPosition) {
            RemoveRocket(rocket);

            if(reachedTargetPosition) {
                foreach(RocketMapEntry entry in _history) {
                    if(entry.ReturnRocket == rocket) {
                        entry.ReachedTargetPosition = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Matches by weapon reference and removes only the first match. The break right after
        /// Remove is required, because changing a List inside foreach makes the next enumeration
        /// step throw InvalidOperationException.
        /// </summary>
        public void RemoveRocket(Weapon rocket) {
            foreach(RocketMapEntry entry in _map) {
                if(entry.ReturnRocket == rocket) {
                    _map.Remove(entry);
                    break;
                }
            }
        }

        /// <summary>
        /// Unlike RemoveRocket, this also erases the launch from _history, so no record of it
        /// remains.
        /// </summary>
        public void DeletRocketFromMap(Weapon rocket) {
            RemoveRocket( rocket );

            foreach(RocketMapEntry entry in _history) {
                if(entry.ReturnRocket == rocket) {
                    _history.Remove(entry);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns null when nothing targets the alliance. Otherwise it returns the entry with the
        /// highest LerpPos: for LerpPos 0.2, 0.7 and 0.5 the order becomes 0.7, 0.5, 0.2 and the
        /// 0.7 entry is returned.
        /// </summary>
        public RocketMapEntry GetNearestRocket(AllianceModel alliance) {
            //Find all rockets coming towards me
            List<RocketMapEntry> entries = _map.Where(e => e.AttackedAlliance == alliance).ToList();

            Debug.Log("Rockets: " + entries.Count);
            if(entries.Count > 0) {
                //Sort from Nearest
                entries.Sort(CompareRocketLerp);
                return entries.First();
            } else {
                return null;
            }
        }

        public int NumRocketsAttacking(AllianceModel alliance) {
            return _map.FindAll(e => e.AttackedAlliance == alliance).Count;
        }

        /// <summary>
        /// Sorts descending by LerpPos and places entries without a weapon after all others; -1
        /// means x comes first.
        /// </summary>
        static int CompareRocketLerp(RocketMapEntry x, RocketMapEntry y) {
            if(x.ReturnRocket == null && y.ReturnRocket == null) return 0;
            else if(x.ReturnRocket == null) return 1;
            else if(y.ReturnRocket == null) return -1;
            else {
                float xLerp = x.ReturnRocket.LerpPos;
                float yLerp = y.ReturnRocket.LerpPos;

                if( xLerp > yLerp ) { return -1; }
                else if( xLerp < yLerp ) { return 1; }

                return 0;
            }
        }
        #endregion

        #region Getters
        /// <summary>
        /// Both getters hand out the live lists, so callers that modify them modify the registry.
        /// </summary>
        public List<RocketMapEntry> Map { get { return _map; } }
        public List<RocketMapEntry> History { get { return _history; } }

        public static RocketMap Instance { get { return RocketMap._instance; } }
        #endregion

        #region GameStatus Managing
        protected override void HandleGameStateStopped() {
            RemoveAllWeapons();
        }

        protected override void HandleGameStateInit() {
            Reset();
        }

        public void RegisterAircraft(Weapon wpn) {
            weapons.Add(wpn);
        }

        public List<Weapon> Weapons { get { return weapons; } }
        #endregion

        #region Save, Load
        /// <summary>
        /// Fills a new instance, not this one; pass the result to LoadInstance to make it current.
        /// The keys must match those written by Save.
        /// </summary>
        public object Load(SerializationInfo info) {
            RocketMap s = new RocketMap();
            s._history = (List<RocketMapEntry>)info.GetValue( "_history", typeof(List<RocketMapEntry>) );
            s._map =  (List<RocketMapEntry>)info.GetValue( "_map", typeof(List<RocketMapEntry>) ) ;
            s.weapons = (List<Weapon>)info.GetValue( "weapons", typeof(List<Weapon>) );

            return s;
        }

        public void Save(SerializationInfo info) {
            info.AddValue( "_map", _map );
            info.AddValue( "_history", _history );
            info.AddValue( "weapons", weapons );
        }

        public static void LoadInstance( RocketMap rm ) {
            _instance.CleanMapAndHistory();
            _instance._map.AddRange(rm._map);
            _instance._history.AddRange(rm._history);
            _instance.weapons.AddRange(rm.weapons);
        }

        #endregion
    }
}
