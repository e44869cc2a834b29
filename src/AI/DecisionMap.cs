using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Models;
using System.Runtime.Serialization;

namespace AI
{
    /// <summary>
    /// Singleton the AI consults for its choices: one DecisionMapEntry per registered alliance,
    /// refreshed every DECISION_MAP_RECALC_INTERVAL seconds, and one TitForTat per alliance that
    /// records what the others did to it.
    /// </summary>
    public class DecisionMap : ISaveLoad
    {
        private static DecisionMap _instance = new DecisionMap();

        private Dictionary<AllianceModel, DecisionMapEntry> _entries;
        private Dictionary<AllianceModel, TitForTat> _titForTat;

        public enum DrawType { BuildRocket, Disarm, SuperWeaponUse, Attack, Defend, FirstStrike, CounterStrike, Expand, Research }

        private DecisionMap()
        {
            _entries = new Dictionary<AllianceModel, DecisionMapEntry>();
            _titForTat = new Dictionary<AllianceModel, TitForTat>();
        }

        public static DecisionMap Instance { get { return _instance; } }

        #region Registration
        /// <summary>
        /// A second registration of the same alliance starts it over with a fresh entry.
        /// </summary>
        public DecisionMapEntry RegisterAI(AllianceModel alliance)
        {
            DecisionMapEntry dme = new DecisionMapEntry(alliance);
            _entries[alliance] = dme;
            _titForTat[alliance] = new TitForTat();
            return dme;
        }

        public void CleanAIFromMap(AllianceModel alliance)
        {
            _entries.Remove(alliance);
            _titForTat.Remove(alliance);
            foreach (TitForTat tft in _titForTat.Values)
            {
                tft.CleanAllianceFromMap(alliance);
            }
        }
        #endregion

        public void Recalculate()
        {
            foreach (DecisionMapEntry dme in _entries.Values.ToList())
            {
                dme.Recalculate();
            }
            foreach (TitForTat tft in _titForTat.Values)
            {
                tft.RecalculateStack();
            }
        }

        /// <summary>
        /// Records a move. Attacks, first and counter strikes and super weapon use are unfriendly,
        /// the rest friendly. A move with a target is recorded by the target only; one without is
        /// recorded by every other alliance. Each report counts as one draw, so a move reported
        /// several times weighs more.
        /// </summary>
        public void ReportDraw(DrawType type, AllianceModel drawingAlliance, AllianceModel targetAlliance = null)
        {
            bool unfriendly = type == DrawType.Attack || type == DrawType.FirstStrike
                || type == DrawType.CounterStrike || type == DrawType.SuperWeaponUse;

            foreach (KeyValuePair<AllianceModel, TitForTat> entry in _titForTat)
            {
                if (entry.Key == drawingAlliance) continue;
                if (targetAlliance == null || entry.Key == targetAlliance)
                {
                    entry.Value.AddDraw(unfriendly, drawingAlliance);
                }
            }

            DecisionMapEntry dme;
            if (drawingAlliance != null && _entries.TryGetValue(drawingAlliance, out dme))
            {
                dme.SetDirtyFlag();
            }
        }

        public TitForTat GetTitForTatEntries(AllianceModel alliance)
        {
            TitForTat tft;
            _titForTat.TryGetValue(alliance, out tft);
            return tft;
        }

        #region Choices
        /// <summary>
        /// Picks a nation of focusOn, or, without a usable focus, of an enemy alliance chosen by
        /// one of the weighted attack choosers in AISettings. Pact partners are spared unless the
        /// AI_DECISIONMAP_INTERIOR_NAP_PROBABILITY roll says otherwise. Returns null when no enemy
        /// nation is left.
        /// </summary>
        public NationModel GetEnemyNationToAttack(AllianceModel alliance, AllianceModel focusOn)
        {
            AllianceModel enemy = focusOn;
            if (enemy == null || enemy == alliance || enemy.Nations.Count == 0)
            {
                enemy = ChooseEnemyAlliance(alliance);
            }
            if (enemy == null)
            {
                return null;
            }
            return ChooseNationToAttack(alliance, enemy);
        }

        private AllianceModel ChooseEnemyAlliance(AllianceModel alliance)
        {
            bool spareNAP = GameModel.Random.NextDouble() >= AISettings.AI_DECISIONMAP_INTERIOR_NAP_PROBABILITY;
            List<AllianceModel> enemies = _entries.Keys.Where(a => a != alliance && a.Nations.Count > 0
                && !(spareNAP && NAP.NAPManager2.Instance.AreInNAP(alliance, a))).ToList();
            if (enemies.Count == 0)
            {
                return null;
            }
            // Shuffled first, so ties go to a random alliance.
            enemies.Shuffle();

            float[] weights = {
                AISettings.AI_DECISIIONMAP_ATTACK_CHOOSER_MOST_ATTACKING,
                AISettings.AI_DECISIIONMAP_ATTACK_CHOOSER_MOST_EXPANDING,
                AISettings.AI_DECISIIONMAP_ATTACK_CHOOSER_MOST_ROCKTES,
                AISettings.AI_DECISIIONMAP_ATTACK_CHOOSER_LEAST_ROCKTES,
                AISettings.AI_DECISIIONMAP_ATTACK_CHOOSER_MOST_NATIONS,
                AISettings.AI_DECISIIONMAP_ATTACK_CHOOSER_LEAST_NATIONS,
                AISettings.AI_DECISIIONMAP_ATTACK_CHOOSER_HEALTHIEST,
                AISettings.AI_DECISIIONMAP_ATTACK_CHOOSER_UNHEALTHIEST,
                AISettings.AI_DECISIIONMAP_ATTACK_CHOOSER_RANDOM };
            double die = GameModel.Random.NextDouble() * weights.Sum();
            int chooser = 0;
            while (chooser < weights.Length - 1 && die >= weights[chooser])
            {
                die -= weights[chooser];
                chooser++;
            }

            Func<AllianceModel, float> score;
            switch (chooser)
            {
                case 0: score = a => a.Nations.Sum(n => n.NumAttacksOverall); break;
                case 1: score = a => a.Nations.Sum(n => n.NumExpansions); break;
                case 2: score = a => _entries[a].NumRocketsTotal; break;
                case 3: score = a => -_entries[a].NumRocketsTotal; break;
                case 4: score = a => _entries[a].NumNations; break;
                case 5: score = a => -_entries[a].NumNations; break;
                case 6: score = a => (float)a.Nations.Average(n => n.Health); break;
                case 7: score = a => -(float)a.Nations.Average(n => n.Health); break;
                default: return enemies[0];
            }

            AllianceModel best = enemies[0];
            foreach (AllianceModel a in enemies)
            {
                if (score(a) > score(best)) best = a;
            }
            return best;
        }

        /// <summary>
        /// A random nation of the enemy within ICBM reach of one of the alliance's nations, or,
        /// if none is, the enemy nation closest to them.
        /// </summary>
        private NationModel ChooseNationToAttack(AllianceModel alliance, AllianceModel enemy)
        {
            List<NationModel> targets = enemy.Nations.ToList();
            targets.Shuffle();
            if (alliance.Nations.Count == 0)
            {
                return targets[0];
            }

            NationModel nearest = null;
            float nearestSqr = float.PositiveInfinity;
            foreach (NationModel target in targets)
            {
                float sqr = alliance.Nations.Min(n => (n.Position - target.Position).sqrMagnitude);
                if (sqr <= AISettings.REACH_ICBM * AISettings.REACH_ICBM)
                {
                    return target;
                }
                if (sqr < nearestSqr)
                {
                    nearestSqr = sqr;
                    nearest = target;
                }
            }
            return nearest;
        }

        /// <summary>
        /// A computer alliance outside any pact with this one whose rocket total is among the
        /// closest to its own; the closest AI_DECISIONMAP_INTERIOR_NAP_MAX_ALLIANCE_DIVERSITY share
        /// of the map (at least one) is drawn from. Null when there is none.
        /// </summary>
        public AllianceModel GetSimilarArmedNation(AllianceModel alliance)
        {
            DecisionMapEntry own;
            if (!_entries.TryGetValue(alliance, out own))
            {
                return null;
            }
            List<DecisionMapEntry> candidates = _entries.Values.Where(e => e.Alliance != alliance
                && e.Alliance.Nations.Count > 0
                && (AISettings.AI_NAP_PLAYER_CAN_BE_REQUESTED || !e.Alliance.IsHuman)
                && !NAP.NAPManager2.Instance.AreInNAP(alliance, e.Alliance)).ToList();
            if (candidates.Count == 0)
            {
                return null;
            }
            candidates.Sort((e1, e2) => Math.Abs(e1.NumRocketsTotal - own.NumRocketsTotal).CompareTo(Math.Abs(e2.NumRocketsTotal - own.NumRocketsTotal)));
            int pool = Mathf.Min(candidates.Count, Mathf.Max(1, (int)Math.Ceiling(_entries.Count * AISettings.AI_DECISIONMAP_INTERIOR_NAP_MAX_ALLIANCE_DIVERSITY)));
            return candidates[GameModel.Random.Next(pool)].Alliance;
        }
        #endregion

        #region Save, Load
        /// <summary>
        /// Builds a separate instance keyed by the live alliances; LoadInstance copies it into the
        /// singleton.
        /// </summary>
        public object Load(SerializationInfo info)
        {
            DecisionMap dm = new DecisionMap();
            Dictionary<UsedAlliances.AllianceName, DecisionMapEntry> e = (Dictionary<UsedAlliances.AllianceName, DecisionMapEntry>)info.GetValue("entriesNameDict", typeof(Dictionary<UsedAlliances.AllianceName, DecisionMapEntry>));
            foreach (KeyValuePair<UsedAlliances.AllianceName, DecisionMapEntry> entry in e)
            {
                dm._entries.Add(Shell.Instance.Game.View.GetAlliance(entry.Key), entry.Value);
            }
            Dictionary<UsedAlliances.AllianceName, TitForTat> t = (Dictionary<UsedAlliances.AllianceName, TitForTat>)info.GetValue("tftNameDict", typeof(Dictionary<UsedAlliances.AllianceName, TitForTat>));
            foreach (KeyValuePair<UsedAlliances.AllianceName, TitForTat> entry in t)
            {
                dm._titForTat.Add(Shell.Instance.Game.View.GetAlliance(entry.Key), entry.Value);
            }
            return dm;
        }

        public void Save(SerializationInfo info)
        {
            Dictionary<UsedAlliances.AllianceName, DecisionMapEntry> e = new Dictionary<UsedAlliances.AllianceName, DecisionMapEntry>();
            foreach (KeyValuePair<AllianceModel, DecisionMapEntry> entry in _entries)
            {
                e.Add(entry.Key.Name, entry.Value);
            }
            Dictionary<UsedAlliances.AllianceName, TitForTat> t = new Dictionary<UsedAlliances.AllianceName, TitForTat>();
            foreach (KeyValuePair<AllianceModel, TitForTat> entry in _titForTat)
            {
                t.Add(entry.Key.Name, entry.Value);
            }
            info.AddValue("entriesNameDict", e);
            info.AddValue("tftNameDict", t);
        }

        /// <summary>
        /// The singleton takes the loaded map's contents, so a loaded map never mixes with the one
        /// already there.
        /// </summary>
        public static void LoadInstance(DecisionMap dm)
        {
            _instance._entries = dm._entries;
            _instance._titForTat = dm._titForTat;
        }
        #endregion
    }
}
