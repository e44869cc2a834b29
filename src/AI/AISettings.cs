/*
 * Holds the tuning constants and lookup tables shared by every AI, plus one AI's five need
 * weights: arm, attack, expansion, research and disarm. Each need has three layers: a target need
 * clamped to 0..1, a current value that drifts toward it, and a normalized share of the current
 * total. The constructor seeds current from need, Recalculate moves each current a fixed fraction
 * toward its need, and the Current setters override a value outright. Each of these paths ends in
 * Normalize, so the five shares add up to one. Save and Load write and read all fifteen instance
 * values under their field names.
 */
using System;
using UnityEngine;
using Models;
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace AI
{
    #region cheat settings

    //Cheat Settings
    public class AISettings : ISaveLoad
    {
        #region stable settings

        /// <summary>
        /// A compile-time constant, so any branch on it is fixed when the code is built, and every
        /// assembly that reads it must be rebuilt after a change.
        /// </summary>
        public const bool CHEAT_UNLOCK_ALL = false; 

        public const float AI_INTERACTION_FEATHER = 0.25f;                //deviation into both positive and negative direction


        public const float AI_AUTO_DEFENSE_MANUAL_PROBABILTY = 0.1f;         //Probability with which the AI uses the manual fireControl, else uses auto

        /// <summary>
        /// Index 0 holds the standard value and index 1 the reactive one, the same layout as
        /// AI_INTERACTION_INTERVAL_MAX. The reactive range of 0.2 to 0.4 is much narrower than the
        /// standard range of 0.2 to 4.5.
        /// </summary>
        public static readonly float[] AI_INTERACTION_INTERVAL_MIN = new float[]{0.2f, 0.2f};            //{standard, reactive}
        /// <summary>
        /// static readonly fixes only the array reference, not its elements. Writing an element at
        /// run time changes the range for every AI in the process.
        /// </summary>
        public static readonly float[] AI_INTERACTION_INTERVAL_MAX = new float[]{4.5f, 0.4f};            //{standard, reactive}
        /// <summary>
        /// static readonly rather than const, so callers read it at run time instead of having the
        /// value copied into them at compile time.
        /// </summary>
        public static readonly int AI_INTERACTION_INTERVAL_HISTORY_LENGTH = 10;                //Length of a single queue for each of the reaction types
        public const int AI_AUTO_DEFENSE_SUPERWEAPON_TRIGGER = 1;          //Max of SW of this AI, needed to turn on Irondome


        public const float AI_HYPERSONIC_MISS_FACTOR = 0.5f;                    //Factor that determines how much of the Missiles are afected by the hypersonic 
        public const float CRUISE_TO_NATION_FACTOR = 0.5f;
        public const int AI_SURRENDER_UPPER_TRIGGER = 7;                            //if nation has less than this  value rockets, AI might surrender it
        public const int AI_SURRENDER_LOWER_TRIGGER = 2;                            //if surrender was not valid, Nation will destroy rockets untill this value threshold is reached

        public const float INTERCEPTION_REACH_FACTOR = 1.2f;            //used to determine whether arsenalthrower works or not

        /// <summary>
        /// The three reach constants rise in the order cruise, IRBM, ICBM.
        /// </summary>
        public const float REACH_CRUISE = 35f;
        public const float REACH_IRBM = 52f;
        public const float REACH_ICBM = 76f;
        public const float ROCKET_FLY_TIME = 5f;
        public const float DECISION_MAP_RECALC_INTERVAL = 5f;
        public const float WAIT_AFTER_LAUNCH_TIME = 30f;
        public const float FAST_PLAY_TIMESCALE = 3f;
        /// <summary>
        /// COBALT_DURATION and IRONDOME_DURATION are equal at 45, and DIRTY_DURATION is 800 times
        /// as long.
        /// </summary>
        public const float COBALT_DURATION = 45f;
        public const float DIRTY_DURATION = 36000f;
        public const float IRONDOME_DURATION = 45f;
        public const int MAX_HEALTH = 12;
        public const int ORDER_STACK_LENGTHS = 3;
        public const int MAX_LOCKED_ALLIANCES = 2;

        /// <summary>
        /// Lists each of the twelve alliance names exactly once.
        /// </summary>
        public static UsedAlliances.AllianceName[] ALLIANCE_ORDER = new UsedAlliances.AllianceName[]{UsedAlliances.AllianceName.USA, //GeographicOrder
                                                                                                              UsedAlliances.AllianceName.WesternEurope,
                                                                                                              UsedAlliances.AllianceName.NorthKorea,
                                                                                                              UsedAlliances.AllianceName.Russia,
                                                                                                              UsedAlliances.AllianceName.IndiaPakistan,
                                                                                                              UsedAlliances.AllianceName.Israel,
                                                                                                              UsedAlliances.AllianceName.Brasil,
                                                                                                              UsedAlliances.AllianceName.SouthAfrica,
                                                                                                              UsedAlliances.AllianceName.Australia,
                                                                                                              UsedAlliances.AllianceName.China,
                                                                                                              UsedAlliances.AllianceName.Iran,
                                                                                                              UsedAlliances.AllianceName.Kazakhstan};

        /// <summary>
        /// Holds the same twelve names as ALLIANCE_ORDER in a different sequence, so an index does
        /// not pick the same alliance in both arrays. For example, index 1 is Brasil here but
        /// WesternEurope there.
        /// </summary>
        public static readonly UsedAlliances.AllianceName[] ALLIANCE_GEO_ORDER = new UsedAlliances.AllianceName[]{UsedAlliances.AllianceName.USA, 
                                                                                                                    UsedAlliances.AllianceName.Brasil,
                                                                                                                    UsedAlliances.AllianceName.WesternEurope,
                                                                                                                    UsedAlliances.AllianceName.SouthAfrica,
                                                                                                                    UsedAlliances.AllianceName.Israel,
                                                                                                                    UsedAlliances.AllianceName.Iran,
                                                                                                                    UsedAlliances.AllianceName.Russia,
                                                                                                                    UsedAlliances.AllianceName.Kazakhstan,
                                                                                                                    UsedAlliances.AllianceName.IndiaPakistan,
                                                                                                                    UsedAlliances.AllianceName.China,
                                                                                                                    UsedAlliances.AllianceName.NorthKorea,
                                                                                                                    UsedAlliances.AllianceName.Australia};

        /// <summary>
        /// One entry per superweapon type, all set to 60. Reading a missing type through the
        /// indexer throws KeyNotFoundException, so a new SuperWeaponTypes value needs an entry here
        /// and in the two tables below.
        /// </summary>
        public static Dictionary<SuperWeaponTypes, float> TIME_TO_RESEARCH_SUPERWEAPON = new Dictionary<SuperWeaponTypes, float>{
                { SuperWeaponTypes.TSAR,            60f},
                { SuperWeaponTypes.STEALTHBOMBER,   60f},
                { SuperWeaponTypes.COBALT,          60f},
                { SuperWeaponTypes.IRONDOME,        60f},
                { SuperWeaponTypes.INFILTRATORS,    60f},
                { SuperWeaponTypes.SATELLITE,       60f},
                { SuperWeaponTypes.HYPERSONIC,      60f},
                { SuperWeaponTypes.EMP,             60f},
                { SuperWeaponTypes.DIRTYROCKET,     60f},
                { SuperWeaponTypes.ARSENALTHROWER,  60f},
                { SuperWeaponTypes.TRIDENT,         60f},
                { SuperWeaponTypes.SILOROCKET,      60f}};

        /// <summary>
        /// The INFILTRATORS value is the int literal 120, implicitly converted to float. TSAR and
        /// ARSENALTHROWER share the longest build time of 180.
        /// </summary>
        public static Dictionary<SuperWeaponTypes, float> TIME_TO_BUILD_SUPERWEAPON = new Dictionary<SuperWeaponTypes, float>{
                { SuperWeaponTypes.TSAR,            180f},
                { SuperWeaponTypes.STEALTHBOMBER,   80f},
                { SuperWeaponTypes.COBALT,          60f},
                { SuperWeaponTypes.IRONDOME,        120f},
                { SuperWeaponTypes.INFILTRATORS,    120},
                { SuperWeaponTypes.SATELLITE,       80f},
                { SuperWeaponTypes.HYPERSONIC,      30f},               //should result in no switch from EMP to hypersonic
                { SuperWeaponTypes.EMP,             100f},
                { SuperWeaponTypes.TRIDENT,         120f},
                { SuperWeaponTypes.DIRTYROCKET,     80f},
                { SuperWeaponTypes.SILOROCKET,      80f},
                { SuperWeaponTypes.ARSENALTHROWER,  180f}};

        /// <summary>
        /// Integer severity per type. SILOROCKET is the only entry at 0, and TSAR and
        /// ARSENALTHROWER share the top value of 10.
        /// </summary>
        public static Dictionary<SuperWeaponTypes, int> SEVERITY_OF_SUPERWEAPON_USE_IN_DM = new Dictionary<SuperWeaponTypes, int>{
                { SuperWeaponTypes.TSAR,            10},
                { SuperWeaponTypes.STEALTHBOMBER,   5},
                { SuperWeaponTypes.COBALT,          4},
                { SuperWeaponTypes.IRONDOME,        7},
                { SuperWeaponTypes.INFILTRATORS,    7},
                { SuperWeaponTypes.SATELLITE,       5},
                { SuperWeaponTypes.HYPERSONIC,      2},
                { SuperWeaponTypes.EMP,             6},
                { SuperWeaponTypes.TRIDENT,         7},
                { SuperWeaponTypes.DIRTYROCKET,     6},
                { SuperWeaponTypes.SILOROCKET,      0},
                { SuperWeaponTypes.ARSENALTHROWER,  10}};

        /// <summary>
        /// Filled by the static initializer, which calls NationView.GetNation once for each of the
        /// twelve alliances when the static fields are initialized, no later than the first access
        /// to one of them. If a call throws there, the error surfaces as a
        /// TypeInitializationException for AISettings. Looking up an alliance that is not a key
        /// throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<UsedAlliances.AllianceName, NationView> CAPITAL_NATIONS = new Dictionary<UsedAlliances.AllianceName, NationView> {
                { UsedAlliances.AllianceName.Australia, NationView.GetNation("Australia_Victoria")},
                { UsedAlliances.AllianceName.Brasil, NationView.GetNation("Bra_MatoGrosso")},
                { UsedAlliances.AllianceName.China, NationView.GetNation("China_Heilojiang")},
                { UsedAlliances.AllianceName.IndiaPakistan, NationView.GetNation("AS_IndiaNorth")},
                { UsedAlliances.AllianceName.Iran, NationView.GetNation("ME_Iran")},
                { UsedAlliances.AllianceName.Israel, NationView.GetNation("ME_IsraelJordan")},
                { UsedAlliances.AllianceName.Kazakhstan, NationView.GetNation("ME_Kazakhstan")},
                { UsedAlliances.AllianceName.NorthKorea, NationView.GetNation("AS_NorthKorea")},
                { UsedAlliances.AllianceName.Russia, NationView.GetNation("AS_Russia_Moscow")},
                { UsedAlliances.AllianceName.SouthAfrica, NationView.GetNation("AF_SouthAfrika")},
                { UsedAlliances.AllianceName.USA, NationView.GetNation("USA_British_Columbia")},
                { UsedAlliances.AllianceName.WesternEurope, NationView.GetNation("EU_FR-CH")}};

        /// <summary>
        /// Starts at zero, so with the default needs DisarmNormalized is 0. A direct write to this
        /// public field skips the 0..1 clamp that the DisarmNeed setter applies.
        /// </summary>
        public float _disarmNeed = 0;


        // Settings for tit for tat strategy
        public const bool USE_TIT_FOR_TAT = false;
        public const int TIT_FOR_TAT_TRIGGER_N1 = 1;
        public const int TIT_FOR_TAT_TRIGGER_N3 = 2;
        public const int TIT_FOR_TAT_TRIGGER_N20 = 5;
        public const int TIT_FOR_TAT_TRIGGER_N100 =12;
        public const int TIT_FOR_TAT_PAROLE_DRAWS = 12;
        public const int TIT_FOR_TAT_PAROLE_CLEAN_DRAWS = 32;
        public const float TIT_FOR_TAT_PAROLE_FACTOR = .6f;
        #endregion

        #region battle settings

        #region first strike
        public const float FIRST_STRIKE_RADIUS = 10f;
        public const float COUNTER_STRIKE_REACTION_TIME = 1.5f;                          //Time for an automatic reaction after a FirstStrike has been detected (also possibly inducing a firststrike)
        #endregion

        #region standard settings

        public const bool FIRST_STRIKE_USE_WHOLE_ARSENAL = true;            //If false, than the launched volley will be send only to its own dm (?)
        public const float AI_STANDARD_FIRST_STRIKE_PROBABILITY = 0.01f;          //Probability of this AI attacking a foreign alliance NOT in retaliation to an dming draw, but by its own (also dependent on friendstrenghtreference)
        /// <summary>
        /// A separate threshold from MIN_ROCKETS_NEEDED_FOR_FIRSTSTRIKE, which is 9; changing one
        /// leaves the other as it is.
        /// </summary>
        public const int AI_STANDARD_FIRST_STRIKE_MIN_ROCKET_COUNT = 5;  //if less than this number of rockets left, AI will never send a firststrike
        public const bool AI_USE_JUMP_ON_FIRST_STRIKE_BANDWAGON = true;        //if true, an alliance will try to include other shooters than its own if it firstStrikes.
        public const float AI_JUMP_ON_FIRST_STRIKE_BANDWAGON_PROBABILTIY = .5f;
        public const float AI_COUNTERSTRIKE_REACTION_PROB = 0.8f;                  //Probabilty for an reaction to a seen drawType
        public const float AI_COUNTERSTRIKE_REACTION_TIME = 2f;        //reaction time to a watched drawing
        public const float AI_COUNTERSTRIKE_NUM_NATIONS_TRIGGER = .2f;      //if this fraction of nations in this alliance is affected, immediate reaction
        #endregion

        #region NAP/Aggression Handling settings

        public const int AI_NAP_MAX_PEERS = 3;                              //Max number of accepted members in a locked alliance (+1 after lock up) In two lists from each alliance
        public const bool AI_NAP_BLOCK_ALL_ALLIANCES_IN_REQUEST = false;           //Whether an AI blocks other All the other alliances if one of the requested alliances are busy.
        public const float AI_NAP_EXPAND_VS_NAP_FACTOR = 0.925f;
        public const bool AI_NAP_PLAYER_CAN_BE_REQUESTED = false;          //Whether the player can be requested to conserver a NAP with him voluntarily
        public const float AI_NAP_REQUEST_TIME = 10f;
        public const float AI_NAP_IGNORANCE_PROBABILTY = 0.02f;                    //probity of ignoring a nuclear attack from a peer (Probabilitiy of ignoring user in simulations)
        #endregion



        #region internals

        public const float ARSENAL_OFFST_RADIUS = 4f;
        #endregion

        #endregion

        #region decision settings
        #region decisionMap settings

        public const float AI_DECISIONMAP_INTERIOR_NAP_PROBABILITY = .1f;   //1 = this Alliance lock up can be destroyed by this AI;  //0 = this Alliance lock up will always be avoided by this AI; 
        public const float AI_DECISIONMAP_INTERIOR_NAP_MAX_ALLIANCE_DIVERSITY = .2f;    //Fraction of alliances in the decisionMap that this Interactor might consider shooting in with or at depending on his NAP/Aggression state
        #endregion
        #region AI Crazyness settings

        public const float CRAZY_UPPER_TRIGGER = 2f;
        public const float CRAZY_LOWER_TRIGGER = .2f;
        public const float AI_CRAZY_PROBABILITY_FIRSTSTRIKE = 0.05f;
        #endregion
        #region need weights

        /// <summary>
        /// Fraction of the remaining gap between a current value and its need that Recalculate
        /// closes on each call. It is private, so only this class applies it.
        /// </summary>
        private const float NEED_COOLDOWN = 0.15f;

        #endregion
        #region decision Methods settings

        //Weights for attack chooser in AI
        public const float AI_DECISIIONMAP_ATTACK_CHOOSER_MOST_ATTACKING = 0.6f;
        /// <summary>
        /// The nine attack-chooser weights add up to 3.2, not 1, so they cannot serve directly as a
        /// probability distribution.
        /// </summary>
        public const float AI_DECISIIONMAP_ATTACK_CHOOSER_MOST_EXPANDING = 0.4f;
        public const float AI_DECISIIONMAP_ATTACK_CHOOSER_MOST_ROCKTES = 0.2f;
        public const float AI_DECISIIONMAP_ATTACK_CHOOSER_LEAST_ROCKTES = 0.5f;
        public const float AI_DECISIIONMAP_ATTACK_CHOOSER_MOST_NATIONS = 0.6f;
        public const float AI_DECISIIONMAP_ATTACK_CHOOSER_LEAST_NATIONS = 0.2f;
        public const float AI_DECISIIONMAP_ATTACK_CHOOSER_HEALTHIEST = 0.1f;
        public const float AI_DECISIIONMAP_ATTACK_CHOOSER_UNHEALTHIEST = 0.4f;
        public const float AI_DECISIIONMAP_ATTACK_CHOOSER_RANDOM = 0.2f;

        //other DM choices
        public const int MIN_ROCKETS_NEEDED_FOR_FIRSTSTRIKE = 9;
        public const float HUD_HIGHLIGHTING_COOLDOWN = 60f;
        public const float HUD_FIRSTSTRIKE_COOLDOWN = 15f;
        public const float AI_RESEARCH_SUPERWEAPON_PROBABILTY = 0.25f;              //Probability with which the AI creates a SW when researched
        /// <summary>
        /// DefenseMinister.Arm builds a pending superweapon only when GameModel.Random.NextDouble()
        /// falls below this value, so roughly one in four Arm calls with a filled slot builds it.
        /// </summary>
        public const float AI_BUILD_SUPERWEAPON_PROBABILITY = 0.25f;                //Probability of building the selected superweapon in the lower threshold
        public const float AI_USE_SUPERWEAPON_PROBABILITY = 0.25f;                  //Prob of using a SW in the upper threshold
        public const float AI_SELECT_OWN_SUPERWEAPON_PROBABILITY = 0.9f;            //Prob of selecting your own SW

        #endregion

        #region silo settings

        public const float SILO_TIME_TO_REACH_NEIGHBOR = 20;
        public const float SILO_RADIUS = 3f;
        #endregion
        #endregion

        #region need

        /// <summary>
        /// Each need uses three fields: the public target, written through its clamping property or
        /// directly, a private current value and a private normalized share. The default targets
        /// total 1.7.
        /// </summary>
        public float _armNeed = 0.8f;
        private float _armCurrent;
        private float _armNormalized;
        public float _attackNeed = 0.7f;
        private float _attackCurrent;
        private float _attackNormalized;
        public float _expansionNeed = 0.1f;
        private float _expansionCurrent;
        private float _expansionNormalized;
        public float _researchNeed = 0.1f;
        private float _researchCurrent;
        private float _researchNormalized;
        private float _disarmCurrent;
        private float _disarmNormalized;

        #endregion
        #region need methods

        /// <summary>
        /// Field initializers run before this body, so each current starts equal to its default
        /// need. Normalize then gives shares of 0.8/1.7 ≈ 0.47 for arm, 0.7/1.7 ≈ 0.41 for attack,
        /// about 0.06 each for expansion and research, and 0 for disarm.
        /// </summary>
        public AISettings()
        {
            this._armCurrent = this.ArmNeed;
            this._attackCurrent = this.AttackNeed;
            this._expansionCurrent = this.ExpansionNeed;
            this._researchCurrent = this.ResearchNeed;
            this._disarmCurrent = this.DisarmNeed;
            this.Normalize();
        }

        /// <summary>
        /// Divides each current value by the sum of all five. For example, currents 1, 1, 0, 0, 0
        /// give shares 0.5, 0.5, 0, 0, 0. With all five currents at zero, the float divisions yield
        /// NaN instead of throwing, so at least one current must stay above zero.
        /// </summary>
        public void Normalize()
        {
            float sum = this._armCurrent + this._attackCurrent + this._expansionCurrent + this._researchCurrent + this._disarmCurrent;
            this._armNormalized = this._armCurrent / sum;
            this._attackNormalized = this._attackCurrent / sum;
            this._expansionNormalized = this._expansionCurrent / sum;
            this._researchNormalized = this._researchCurrent / sum;
            this._disarmNormalized= this._disarmCurrent / sum;

            
        }

        /// <summary>
        /// Moves each current 15% of the remaining way toward its need, rounds to two decimals,
        /// then renormalizes. Example: an arm current of 1.0 with need 0.8 becomes 1.0 + (0.8 −
        /// 1.0) × 0.15 = 0.97, then 0.9445, which rounds to 0.94. At a gap of 0.02 or less the step
        /// is under 0.005 and rounds away, so a current can settle a hundredth or two from its
        /// need.
        /// </summary>
        public void Recalculate()
        {
            this._armCurrent += (ArmNeed - _armCurrent) * NEED_COOLDOWN;
            this._armCurrent = (float)Math.Round(this._armCurrent, 2);
            this._attackCurrent += (AttackNeed - _attackCurrent) * NEED_COOLDOWN;
            this._attackCurrent = (float)Math.Round(this._attackCurrent, 2);
            this._expansionCurrent += (ExpansionNeed - _expansionCurrent) * NEED_COOLDOWN;
            this._expansionCurrent = (float)Math.Round(this._expansionCurrent, 2);
            this._researchCurrent += (ResearchNeed - _researchCurrent) * NEED_COOLDOWN;
            this._researchCurrent = (float)Math.Round(this._researchCurrent, 2);
            this._disarmCurrent += (DisarmNeed - _disarmCurrent) * NEED_COOLDOWN;
            this._disarmCurrent = (float)Math.Round(this._disarmCurrent, 2);
            this.Normalize();
        }

        /// <summary>
        /// The normalized getters return cached shares, which Normalize refreshes and Load
        /// overwrites; reading them does not recompute anything.
        /// </summary>
        public float ArmNormalized
        {
            get { return this._armNormalized; }
        }
        public float AttackNormalized
        {
            get { return this._attackNormalized; }
        }
        public float ExpansionNormalized
        {
            get { return this._expansionNormalized; }
        }
        public float ResearchNormalized
        {
            get { return this._researchNormalized; }
        }
        public float DisarmNormalized
        {
            get { return this._disarmNormalized; }
        }

        #region get and set for need and current
        /// <summary>
        /// Each Current setter passes the value through LimitToNeed, rounds it to two decimals and
        /// renormalizes, so raising one current shrinks every other share. From the defaults, an
        /// expansion current of 1 (if LimitToNeed keeps it at 1) makes the total 2.6 and the
        /// expansion share about 0.38. Later Recalculate calls pull the value back toward its need.
        /// </summary>
        public float ArmCurrent
        {
            get { return this._armCurrent; }
            set
            {
                this._armCurrent = (float)Math.Round(value.LimitToNeed(), 2);
                Normalize();
            }
        }
        public float AttackCurrent
        {
            get { return this._attackCurrent; }
            set
            {
                this._attackCurrent = (float)Math.Round(value.LimitToNeed(), 2);
                Normalize();
            }
        }
        public float DisarmCurrent
        {
            get { return this._disarmCurrent; }
            set
            {
                this._disarmCurrent = (float)Math.Round(value.LimitToNeed(), 2);
                Normalize();
            }
        }
        public float ExpansionCurrent
        {
            get { return this._expansionCurrent; }
            set
            {
                this._expansionCurrent = (float)Math.Round(value.LimitToNeed(), 2);
                Normalize();
            }
        }
        public float ResearchCurrent
        {
            get { return this._researchCurrent; }
            set {
                this._researchCurrent = (float)Math.Round(value.LimitToNeed(), 2);
                Normalize();
            }
        }

        //NEEDS
        public float ArmNeed
        {
            // Clamps to 0..1 before storing: 1.3 becomes 1 and −0.2 becomes 0. NaN fails both
            // comparisons and is stored unchanged. The current value does not follow the new need
            // at once, only gradually through Recalculate.
            get { return this._armNeed; }
            set
            {
                if (value > 1)
                {
                    value = 1;
                }
                if (value < 0)
                {
                   value =  0;
                }
                this._armNeed = value;
            }
        }
        public float AttackNeed
        {
            get { return this._attackNeed; }
            set
            {
                if (value > 1)
                {
                    value = 1;
                }
                if (value < 0)
                {
                    value = 0;
                }
                this._attackNeed = value;
            }
        }
        public float ExpansionNeed
        {
            get { return this._expansionNeed; }
            set
            {
                if (value > 1)
                {
                    value = 1;
                }
                if (value < 0)
                {
                    value = 0;
                }
                this._expansionNeed = value;
            }
        }
        public float ResearchNeed
        {
            get { return this._researchNeed; }
            set
            {
                if (value > 1)
                {
                    value = 1;
                }
                if (value < 0)
                {
                    value = 0;
                }
                this._researchNeed = value;
            }
        }
        public float DisarmNeed
        {
            get { return this._disarmNeed; }
            set
            {
                if (value > 1)
                {
                    value = 1;
                }
                if (value < 0)
                {
                    value = 0;
                }
                this._disarmNeed = value;
            }
        }

        #endregion
        #endregion

        #region loading and saving


        /// <summary>
        /// Returns a new instance rather than filling this one. The parameterless constructor first
        /// computes shares from the defaults, then the object initializer overwrites all fifteen
        /// fields, so the saved shares are kept as they are and Normalize is not rerun. The direct
        /// field writes also skip the need clamping. Every key must exist, since
        /// SerializationInfo.GetValue throws for a missing name.
        /// </summary>
        public object Load(SerializationInfo info)
        {
            return new AISettings()
            {
                _armNeed = (float)info.GetValue("_armNeed", typeof(float)),
                _attackNeed = (float)info.GetValue("_attackNeed", typeof(float)),
                _expansionNeed = (float)info.GetValue("_expansionNeed", typeof(float)),
                _researchNeed = (float)info.GetValue("_researchNeed", typeof(float)),
                _disarmNeed = (float)info.GetValue("_disarmNeed", typeof(float)),
                _armCurrent = (float)info.GetValue("_armCurrent", typeof(float)),
                _armNormalized = (float)info.GetValue("_armNormalized", typeof(float)),
                _attackCurrent = (float)info.GetValue("_attackCurrent", typeof(float)),
                _attackNormalized = (float)info.GetValue("_attackNormalized", typeof(float)),
                _expansionCurrent = (float)info.GetValue("_expansionCurrent", typeof(float)),
                _expansionNormalized = (float)info.GetValue("_expansionNormalized", typeof(float)),
                _researchCurrent = (float)info.GetValue("_researchCurrent", typeof(float)),
                _researchNormalized = (float)info.GetValue("_researchNormalized", typeof(float)),
                _disarmCurrent = (float)info.GetValue("_disarmCurrent", typeof(float)),
                _disarmNormalized = (float)info.GetValue("_disarmNormalized", typeof(float))
            };
        }

        /// <summary>
        /// Writes every need, current and normalized value under its field name. These strings are
        /// the only link to Load, so a key renamed on one side alone breaks loading.
        /// </summary>
        public void Save(SerializationInfo info)
        {
            info.AddValue("_armNeed", _armNeed);
            info.AddValue("_attackNeed", _attackNeed);
            info.AddValue("_expansionNeed", _expansionNeed);
            info.AddValue("_researchNeed", _researchNeed);
            info.AddValue("_disarmNeed", _disarmNeed);
            info.AddValue("_armCurrent", _armCurrent);
            info.AddValue("_armNormalized", _armNormalized);
            info.AddValue("_attackCurrent", _attackCurrent);
            info.AddValue("_attackNormalized", _attackNormalized);
            info.AddValue("_expansionCurrent", _expansionCurrent);
            info.AddValue("_expansionNormalized", _expansionNormalized);
            info.AddValue("_researchCurrent", _researchCurrent);
            info.AddValue("_researchNormalized", _researchNormalized);
            info.AddValue("_disarmCurrent", _disarmCurrent);
            info.AddValue("_disarmNormalized", _disarmNormalized);
        }

        #endregion
    }

    #endregion
}
