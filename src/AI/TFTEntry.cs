/*
 * Tracks how one alliance has behaved. Each AddDraw pushes 1 for an unfriendly draw or 0 for a
 * friendly one onto a LimitedStack created with a limit of 100. Recalculate turns the sums over
 * the first 1, 3, 20 and 100 stack values into a bit-flag score. A three-state mode adds memory: a
 * nonzero score moves Standard to Punishment, a set number of draws then leads to Parole, and in
 * Parole clean draws lead back to Standard while any unfriendly draw restarts Punishment.
 * TitForTat keeps one entry per alliance and sums the scores.
 */
using System;
using UnityEngine;
using System.Linq;
using Models;
using System.Runtime.Serialization;

namespace AI {
    public class TFTEntry : ISaveLoad {
        AllianceModel _alliance;
        LimitedStack<int> _history;

        int _stackValue;

        /// <summary>
        /// Never set in the constructor, so it starts as Standard, the first enum value, and
        /// counter starts at 0.
        /// </summary>
        Mode currentMode;
        int counter;

        public TFTEntry(AllianceModel drawingAlliance) {
            _alliance = drawingAlliance;
            _history = new LimitedStack<int>(100);
            _stackValue = 0;
        }

        /// <summary>
        /// Standard is never left here; only Recalculate moves it to Punishment. Punishment counts
        /// every draw and ends once counter exceeds the setting, so a setting of 5 switches to
        /// Parole on the sixth draw. Parole counts only clean draws in the same way.
        /// </summary>
        public void AddDraw(bool unfriendly) {
            _history.Push( unfriendly ? 1 : 0 );

            #region Stateful Mode
            if(currentMode.Equals(Mode.Punishment)) {
                counter ++;
                if(counter > AISettings.TIT_FOR_TAT_PAROLE_DRAWS) {
                    currentMode = Mode.Parole;
                    counter=0;
                }
            } else if(currentMode.Equals(Mode.Parole)) {
                if(!unfriendly) {
                    counter++;
                    if(counter > AISettings.TIT_FOR_TAT_PAROLE_CLEAN_DRAWS) {
                        currentMode = Mode.Standard;
                        counter=0;
                    }
                } else {
                    currentMode = Mode.Punishment;
                    counter=0;
                }
            }
            #endregion
        }
        enum Mode {
            Standard,
            Punishment,
            Parole
        }

        /// <summary>
        /// Bit 1 comes from the 1-draw window, 2 from 3 draws, 4 from 20 and 8 from 100. Triggers
        /// on just the 1- and 3-draw windows give 0x1 | 0x2 = 3, so the longer windows weigh more
        /// when GetMostEvilAlliance compares scores.
        /// </summary>
        public void Recalculate() {
            int evaluation = 0;
            if(UnfriendlyLast1Rounds) evaluation |= 0x1;
            if(UnfriendlyLast3Rounds) evaluation |= 0x2;
            if(UnfriendlyLast20Rounds) evaluation |= 0x4;
            if(UnfriendlyLast100Rounds) evaluation |= 0x8;

            _stackValue = evaluation;

            #region Statefulness
            if(currentMode.Equals(Mode.Standard)) {
                if(evaluation > 0) {
                    currentMode = Mode.Punishment;
                    counter=0;
                }
            }
            #endregion
        }

        bool UnfriendlyLast1Rounds {
            get {
                return GetUnfriendlyCount(1) >= AISettings.TIT_FOR_TAT_TRIGGER_N1;
            }
        }

        bool UnfriendlyLast3Rounds {
            get {
                return GetUnfriendlyCount(3) >= AISettings.TIT_FOR_TAT_TRIGGER_N3;
            }
        }

        bool UnfriendlyLast20Rounds {
            get {
                int baseCount = AISettings.TIT_FOR_TAT_TRIGGER_N20;
                // In Parole the threshold is scaled and the cast truncates, so a threshold of 7
                // with a factor of 0.5 becomes 3.
                if(currentMode.Equals(Mode.Parole)) {
                    baseCount = (int)(baseCount * AISettings.TIT_FOR_TAT_PAROLE_FACTOR);
                }

                return GetUnfriendlyCount(20) >= baseCount;
            }
        }

        bool UnfriendlyLast100Rounds {
            get {
                int baseCount = AISettings.TIT_FOR_TAT_TRIGGER_N100;
                if(currentMode.Equals(Mode.Parole)) {
                    baseCount = (int)(baseCount * AISettings.TIT_FOR_TAT_PAROLE_FACTOR);
                }

                return GetUnfriendlyCount(100) >= baseCount;
            }
        }

        /// <summary>
        /// Returns 0 until the history holds at least rounds values, so the 20- and 100-draw
        /// windows stay quiet early on. Since the values are 0 or 1, the sum is the unfriendly
        /// count.
        /// </summary>
        int GetUnfriendlyCount(int rounds) {
            int count = 0;

            if(_history.Count < rounds) {
                return 0;
            }

            for(int i = 0; i < rounds; i++) {
                count += _history.ElementAt(i);
            }

            return count;
        }

        #region Save, Load
        /// <summary>
        /// Replaces the empty history made by the constructor with the saved stack and restores the
        /// mode and counter, so a loaded entry continues its Punishment or Parole phase.
        /// </summary>
        public object Load(SerializationInfo info) {
            return new TFTEntry(SaveLoadUtil.GetAllianceByName(info, "allianceName") ) {
                _history = (LimitedStack<int>)info.GetValue( "_history", typeof(LimitedStack<int>) ),
                _stackValue = (int)info.GetValue( "_stackValue", typeof(int) ),
                currentMode = (Mode)info.GetValue( "currentMode", typeof(Mode) ),
                counter = (int)info.GetValue( "counter", typeof(int) )
            };
        }

        public void Save(SerializationInfo info) {
            SaveLoadUtil.WriteAllianceName(_alliance, info, "allianceName");
            info.AddValue( "_history", _history );
            info.AddValue( "_stackValue", _stackValue );
            info.AddValue( "currentMode", currentMode );
            info.AddValue( "counter", counter );
        }

        #endregion

        public AllianceModel Alliance { get { return _alliance; } set { _alliance = value; } }
        public LimitedStack<int> History { get { return _history; } }
        public int StackValue { get { return _stackValue; } }
    }
}
