using System;
using System.Collections.Generic;
using UnityEngine;
using Models;
using System.Runtime.Serialization;

namespace AI
{
    /// <summary>
    /// The decision map's picture of one alliance: nations, rockets per type and where its nations
    /// lie. Changes only mark it dirty; the figures are brought up to date when the map
    /// recalculates, so between two recalculations they can lag behind the arsenals.
    /// </summary>
    public class DecisionMapEntry : ISaveLoad
    {
        private AllianceModel _alliance;
        private int _numNations;
        private int _numRocketsTotal;
        private int[] _numRocketsOfType = new int[3];
        private Vector3 _naiveMedianPos;
        private bool _dirty = true;

        /// <summary>
        /// Raised whenever the rocket total changes, with the new total.
        /// </summary>
        public event EventHandler<NumOfWeaponsChangedArgs> NumOfWeaponsChangedEvent;

        public DecisionMapEntry(AllianceModel alliance)
        {
            _alliance = alliance;
        }

        public void SetDirtyFlag()
        {
            _dirty = true;
        }

        /// <summary>
        /// Recounts the alliance if it was marked dirty. The median position is taken per axis over
        /// the nation positions.
        /// </summary>
        public void Recalculate()
        {
            if (!_dirty || _alliance == null) return;
            _dirty = false;

            List<NationModel> nations = _alliance.Nations;
            int[] ofType = new int[3];
            List<float> xs = new List<float>(), ys = new List<float>(), zs = new List<float>();
            foreach (NationModel n in nations)
            {
                for (int i = 0; i < ofType.Length; i++)
                    ofType[i] += n.NumWeaponsOfType((Weapon.WeaponType)i);
                xs.Add(n.Position.x);
                ys.Add(n.Position.y);
                zs.Add(n.Position.z);
            }
            _numNations = nations.Count;
            _numRocketsOfType = ofType;
            if (nations.Count > 0)
                _naiveMedianPos = new Vector3(Median(xs), Median(ys), Median(zs));
            SetRocketsTotal(ofType[0] + ofType[1] + ofType[2]);
        }

        /// <summary>
        /// A first strike empties the arsenals at once, while the nations only report back after
        /// their cooldown; the launched rockets are taken off the total right away.
        /// </summary>
        public void RecalculateRealtimeRocketArsenalOnFirstStrikePlayer(int numLaunched)
        {
            SetRocketsTotal(Mathf.Max(0, _numRocketsTotal - numLaunched));
            _dirty = true;
        }

        private void SetRocketsTotal(int total)
        {
            if (total == _numRocketsTotal) return;
            _numRocketsTotal = total;
            if (NumOfWeaponsChangedEvent != null)
            {
                NumOfWeaponsChangedArgs args = new NumOfWeaponsChangedArgs();
                args.NumWeapons = total;
                NumOfWeaponsChangedEvent(this, args);
            }
        }

        private static float Median(List<float> values)
        {
            values.Sort();
            int count = values.Count;
            return (values[count / 2] + values[(count - 1) / 2]) / 2f;
        }

        public AllianceModel Alliance { get { return _alliance; } }
        public int NumNations { get { return _numNations; } }
        public int NumRocketsTotal { get { return _numRocketsTotal; } }
        /// <summary>
        /// Indexed by Weapon.WeaponType: 0 cruise, 1 IRBM, 2 ICBM.
        /// </summary>
        public int[] NumRocketsOfType { get { return _numRocketsOfType; } }
        public Vector3 NaiveMedianPos { get { return _naiveMedianPos; } }

        #region Save, Load
        public object Load(SerializationInfo info)
        {
            DecisionMapEntry dme = new DecisionMapEntry(SaveLoadUtil.GetAllianceByName(info, "allianceName"));
            dme._numNations = (int)info.GetValue("_numNations", typeof(int));
            dme._numRocketsTotal = (int)info.GetValue("_numRocketsTotal", typeof(int));
            dme._numRocketsOfType = (int[])info.GetValue("_numRocketsOfType", typeof(int[]));
            dme._naiveMedianPos = (Vector3)info.GetValue("_naiveMedianPos", typeof(Vector3));
            dme._dirty = true;
            return dme;
        }

        public void Save(SerializationInfo info)
        {
            SaveLoadUtil.WriteAllianceName(_alliance, info, "allianceName");
            info.AddValue("_numNations", _numNations);
            info.AddValue("_numRocketsTotal", _numRocketsTotal);
            info.AddValue("_numRocketsOfType", _numRocketsOfType);
            info.AddValue("_naiveMedianPos", _naiveMedianPos);
        }
        #endregion
    }
}
