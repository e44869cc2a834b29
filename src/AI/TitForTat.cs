/*
 * Keeps one TFTEntry per alliance, created on that alliance's first draw. RecalculateStack
 * refreshes every entry's score and sums the scores into CummulatedStack. GetMostEvilAlliance
 * reads the scores from the last recalculation, so new draws count only after RecalculateStack
 * runs. Saving replaces alliance objects with their names, and loading looks those names up in the
 * current game view to get the alliances back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Models;
using System.Runtime.Serialization;

namespace AI {
    public class TitForTat : ISaveLoad {
        Dictionary<Models.AllianceModel, TFTEntry> tft;

        int _cummulatedStack;

        public TitForTat() {
            Reset();
        }

        public void AddDraw(bool unfriendly, Models.AllianceModel drawingAlliance) {
            if(!tft.ContainsKey(drawingAlliance)) {
                tft.Add(drawingAlliance, new TFTEntry(drawingAlliance));
            }

            tft[drawingAlliance].AddDraw( unfriendly );
        }

        /// <summary>
        /// Uses a strict greater-than, so it returns null when every score is 0 and keeps the first
        /// enumerated alliance on a tie.
        /// </summary>
        public Models.AllianceModel GetMostEvilAlliance() {
            int eval = 0;
            AllianceModel evilAlliance = null;
            foreach(KeyValuePair<Models.AllianceModel,TFTEntry> entry in tft) {
                if(entry.Value.StackValue > eval) {
                    evilAlliance = entry.Key;
                    eval = entry.Value.StackValue;
                }
            }

            return evilAlliance;
        }

        public Models.AllianceModel GetRandomAlliance() {
            // Returns null when no alliance is recorded, as GetMostEvilAlliance does.
            if(tft.Count == 0) return null;
            // The upper bound of Next is exclusive, so any index from 0 to Count - 1 can be drawn.
            // The result is the entry's Alliance property, not the dictionary key.
            int eval = Models.GameModel.Random.Next( 0, tft.Count );

            return tft.ElementAt(eval).Value.Alliance;
        }

        public void RecalculateStack() {
            _cummulatedStack = 0;

            foreach(KeyValuePair<Models.AllianceModel,TFTEntry> entry in tft) {
                entry.Value.Recalculate();
                _cummulatedStack += entry.Value.StackValue;
            }
        }

        public void Reset() {
            tft = new Dictionary<AllianceModel, TFTEntry>();
            _cummulatedStack = 0;
        }

        /// <summary>
        /// Recalculates after the removal so the sum no longer includes the removed alliance's
        /// score.
        /// </summary>
        public void CleanAllianceFromMap(Models.AllianceModel alliance) {
            if(tft.ContainsKey( alliance )) {
                tft.Remove( alliance );
            }
            RecalculateStack();
        }

        #region Save, Load
        /// <summary>
        /// Restores the saved sum unchanged and takes each entry's score from its own saved data.
        /// Every saved name has to resolve to an alliance in the current game view.
        /// </summary>
        public object Load(SerializationInfo info) {
            TitForTat o = new TitForTat();
            o.tft = new Dictionary<AllianceModel, TFTEntry>();
            o._cummulatedStack = (int)info.GetValue("_cummulatedStack", typeof(int) );

            Dictionary<UsedAlliances.AllianceName, TFTEntry> t = (Dictionary<UsedAlliances.AllianceName, TFTEntry>)info.GetValue("tftNameDict", typeof(Dictionary<UsedAlliances.AllianceName, TFTEntry>) );
            foreach(KeyValuePair<UsedAlliances.AllianceName, TFTEntry> entry in t) {
                o.tft.Add( Shell.Instance.Game.View.GetAlliance( entry.Key ), entry.Value );
            }

            return o;
        }

        public void Save(SerializationInfo info) {
            Dictionary<UsedAlliances.AllianceName, TFTEntry> t = new Dictionary<UsedAlliances.AllianceName, TFTEntry>();
            foreach(KeyValuePair<AllianceModel,TFTEntry> entry in tft) {
                t.Add( entry.Key.Name, entry.Value );
            }
            info.AddValue("tftNameDict", t );
            info.AddValue( "_cummulatedStack", _cummulatedStack );
        }

        #endregion

        public int CummulatedStack { get { return _cummulatedStack; } }
    }
}
