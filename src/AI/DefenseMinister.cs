/*
 * Carries out arming and disarming for the alliance behind DME. Act takes the next queued order
 * and, for Arm or Disarm, builds or removes one rocket, or builds a pending superweapon. Each
 * rocket build and each disarm is reported to the decision map as a draw. Superweapons become
 * pending when the tech tree's event fills one of two slots through OnSuperWeaponUpdate, and Arm
 * empties a slot when it builds from it. When nothing can be built, Arm instead sets the expansion
 * or research current in the shared AISettings to 1 on a coin flip. Save and Load carry the slot
 * table, order queue, current order and decision map entry.
 */
using System;
using Models;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace AI
{
    public class DefenseMinister : Agent, ISaveLoad
    {
        /// <summary>
        /// Maps slots 0 and 1 to the superweapon type buildable there, with NONE meaning nothing is
        /// pending.
        /// </summary>
        private Dictionary<int, SuperWeaponTypes> SWAvailableToBuild;

        /// <summary>
        /// Calls Init itself, because the Agent constructor only stores the superior.
        /// </summary>
        public DefenseMinister(Agent superior) : base(superior)
        {
            Init();
        }

        /// <summary>
        /// Used by Load. Init does not run, so the instance has no accepted-order list, no tech
        /// tree and no event subscription.
        /// </summary>
        private DefenseMinister() : base(null)
        {
        }

        protected override void Init()
        {
            base.Init();
            // Only Arm and Disarm orders get past SetOrder.
            acceptedOrders = new List<Order.OrderType> {Order.OrderType.Arm, Order.OrderType.Disarm};
            // The subscription happens only if base.Init found a tech tree, which in turn needs an
            // alliance.
            if (techTree != null)
            {
                techTree.SuperWeaponUpdateEvent += OnSuperWeaponUpdate;
            }
            // Both slots start at NONE, so Arm builds no superweapon until the event fills a slot.
            SWAvailableToBuild = new Dictionary<int, SuperWeaponTypes>
            {
                {0, SuperWeaponTypes.NONE},
                {1, SuperWeaponTypes.NONE}
            };
        }

        public override void TearDown()
        {
            // Unsubscribes only when a tech tree exists, as Init subscribes. Resetting the slots to
            // NONE keeps a later reuse from building a stale superweapon.
            if (techTree != null)
            {
                techTree.SuperWeaponUpdateEvent -= OnSuperWeaponUpdate;
            }
            // Expects acceptedOrders to exist, as Init creates it.
            acceptedOrders.Clear();
            SWAvailableToBuild = new Dictionary<int, SuperWeaponTypes>
            {
                {0, SuperWeaponTypes.NONE},
                {1, SuperWeaponTypes.NONE}
            };
            // Runs last because the base nulls techTree, which the unsubscribe above still needs.
            base.TearDown();
        }

        public override void Act()
        {
            // Dispatches on the order type; any type other than Arm or Disarm goes to
            // OnCurrentActFailed.
            this.currentOrder = this.orderQueue.GetNextOrder();

            switch (currentOrder.Type)
            {
                case Order.OrderType.Arm:
                    Arm();
                    break;
                case Order.OrderType.Disarm:
                    Disarm();
                    break;
                default:
                    OnCurrentActFailed();
                    break;
            }
        }

        private void Arm()
        {
            // Works on a shuffled copy, so the first active nation able to build rockets is a
            // random pick and the alliance's own collection keeps its order.
            List<NationModel> nationsList = this.DME.Alliance.Nations.ToList();
            nationsList.Shuffle();
            NationModel n = null;
            foreach (var nation in nationsList)
            {
                if (nation.CurrentState == NationState.States.active && nation.CanBuildRockets)
                {
                    n = nation;
                    break;
                }
            }
            if (n != null)
            {
                // Stays -1 when no slot is filled. It becomes 0 when only slot 0 is filled, 1 when
                // only slot 1 is, and a random 0 or 1 when both are, where "filled" means the
                // value cast to int exceeds -1.
                int chosenSlot = -1;
                if ((int) SWAvailableToBuild[0] > -1 && SWAvailableToBuild[1] == SuperWeaponTypes.NONE)
                {
                    chosenSlot = 0;
                }
                else if (SWAvailableToBuild[0] == SuperWeaponTypes.NONE && (int) SWAvailableToBuild[1] > -1)
                {
                    chosenSlot = 1;
                }
                else if ((int) SWAvailableToBuild[0] > -1 && (int) SWAvailableToBuild[1] > -1)
                {
                    chosenSlot = GameModel.Random.Next(2);
                }

                // With a slot chosen, a build needs a draw below AI_BUILD_SUPERWEAPON_PROBABILITY.
                // The slot is then reset to NONE so the same superweapon is not built again. A
                // failed draw falls through to rocket building.
                if (chosenSlot >= 0 && GameModel.Random.NextDouble() < AISettings.AI_BUILD_SUPERWEAPON_PROBABILITY)
                {
                    this.DME.Alliance.SuperWeaponManager.BuildSuperWeaponForSlot(chosenSlot);
                    SWAvailableToBuild[chosenSlot] = SuperWeaponTypes.NONE;
                }
                else if (this.DME.NumRocketsOfType[0] < (int) UnityEngine.Mathf.Floor(DME.NumNations * AISettings.CRUISE_TO_NATION_FACTOR))
                {
                    // This branch is reached when the first NumRocketsOfType count is below half
                    // the nation count, rounded down: with 7 nations the limit is Floor(3.5) = 3,
                    // so counts 0 to 2 enter here. A nation without a cruise missile builds one
                    // first; otherwise ICBM and then IRBM are tried.
                    if (n.NumWeaponsOfType(Weapon.WeaponType.Cruise) == 0)
                    {
                        n.BuildRocket(this, Weapon.WeaponType.Cruise);
                        decisionMap.ReportDraw(DecisionMap.DrawType.BuildRocket, DME.Alliance);
                    }
                    else if (n.CanBuildRocketOfType(Weapon.WeaponType.ICBM))
                    {
                        n.BuildRocket(this, Weapon.WeaponType.ICBM);
                        decisionMap.ReportDraw(DecisionMap.DrawType.BuildRocket, DME.Alliance);
                    }
                    else if (n.CanBuildRocketOfType(Weapon.WeaponType.IRBM))
                    {
                        n.BuildRocket(this, Weapon.WeaponType.IRBM);
                        decisionMap.ReportDraw(DecisionMap.DrawType.BuildRocket, DME.Alliance);
                    }
                    else if (n.NumWeaponsOfType(Weapon.WeaponType.Cruise) > 1)
                    {
                        // Disarm chooses its own nation from a fresh shuffle, so the rocket it
                        // removes need not belong to n.
                        Disarm();
                    }
                    else if (GameModel.Random.NextDouble() < 0.5)
                    {
                        // Goes through the setter, which renormalizes every share in the shared
                        // AISettings.
                        this._aiSettings.ExpansionCurrent = 1;
                        this.OnCurrentActFailed();
                    }
                    else
                    {
                        this._aiSettings.ResearchCurrent = 1;
                        this.OnCurrentActFailed();
                    }
                }
                else
                {
                    // The first rocket count is already high enough, so the cruise step is skipped
                    // and ICBM, then IRBM, are tried.
                    if (n.CanBuildRocketOfType(Weapon.WeaponType.ICBM))
                    {
                        n.BuildRocket(this, Weapon.WeaponType.ICBM);
                        decisionMap.ReportDraw(DecisionMap.DrawType.BuildRocket, DME.Alliance);
                    }
                    else if (n.CanBuildRocketOfType(Weapon.WeaponType.IRBM))
                    {
                        n.BuildRocket(this, Weapon.WeaponType.IRBM);
                        decisionMap.ReportDraw(DecisionMap.DrawType.BuildRocket, DME.Alliance);
                    }
                    else if (n.NumWeaponsOfType(Weapon.WeaponType.Cruise) > 1)
                    {
                        Disarm();
                    }
                    else if (GameModel.Random.NextDouble() < 0.5)
                    {
                        this._aiSettings.ExpansionCurrent = 1;
                        this.OnCurrentActFailed();
                    }
                    else
                    {
                        this._aiSettings.ResearchCurrent = 1;
                        this.OnCurrentActFailed();
                    }
                }
            }
            else
            {
                // No active nation can build rockets, so this need shift is the only effect of the
                // Arm order.
                if (GameModel.Random.NextDouble() < 0.5)
                {
                    this._aiSettings.ExpansionCurrent = 1;
                    this.OnCurrentActFailed();
                }
                else
                {
                    this._aiSettings.ResearchCurrent = 1;
                    this.OnCurrentActFailed();
                }
            }
            return;
        }

        private void Disarm()
        {
            // Scans a shuffled copy of the nations. The first active nation with more than one
            // cruise missile ends the scan and loses a cruise missile; otherwise the active nation
            // with the most rockets is kept.
            List<NationModel> nationsList = this.DME.Alliance.Nations.ToList();
            nationsList.Shuffle();
            NationModel n = null;
            int SRvalue = 0;
            NationModel twoCruise = null;
            foreach (var nation in nationsList)
            {
                if (nation.CurrentState == NationState.States.active)
                {
                    if (nation.NumWeaponsOfType(Weapon.WeaponType.Cruise) > 1)
                    {
                        twoCruise = nation;
                        break;
                    }
                    // The test is strictly greater and SRvalue starts at 0, so a nation with no
                    // rockets is never picked, and on a tie the earlier nation in the shuffled
                    // order wins.
                    if (nation.TotalRockets > SRvalue)
                    {
                        SRvalue = nation.TotalRockets;
                        n = nation;
                    }
                }
            }

            if (twoCruise != null)
            {
                twoCruise.DisarmRocket(this, Weapon.WeaponType.Cruise);
                decisionMap.ReportDraw(DecisionMap.DrawType.Disarm, DME.Alliance);
            }
            else if (n != null)
            {
                // Removes one rocket per call, choosing ICBM first, then IRBM, then cruise.
                if (n.HasWeaponOfType(Weapon.WeaponType.ICBM))
                {
                    n.DisarmRocket(this, Weapon.WeaponType.ICBM);
                    decisionMap.ReportDraw(DecisionMap.DrawType.Disarm, DME.Alliance);
                }
                else if (n.HasWeaponOfType(Weapon.WeaponType.IRBM))
                {
                    n.DisarmRocket(this, Weapon.WeaponType.IRBM);
                    decisionMap.ReportDraw(DecisionMap.DrawType.Disarm, DME.Alliance);
                }
                else if (n.HasWeaponOfType(Weapon.WeaponType.Cruise))
                {
                    n.DisarmRocket(this, Weapon.WeaponType.Cruise);
                    decisionMap.ReportDraw(DecisionMap.DrawType.Disarm, DME.Alliance);
                }
                else
                {
                    OnCurrentActFailed();
                }
            }
            else
            {
                OnCurrentActFailed();
            }
            return;
        }

        /// <summary>
        /// Records a type only when the event reports it as buildable and the alliance capital is
        /// not destroyed; any other state leaves the slot unchanged. The slot index comes from
        /// e.WeaponSlot, and the indexer adds a new key if it is neither 0 nor 1.
        /// </summary>
        private void OnSuperWeaponUpdate(object sender, SuperWeaponUpdateArgs e)
        {
            if (e.WeaponState == TechTreeSuperWeapon.WeaponStates.CanBuild && this.alliance.Capital.Model.CurrentState != NationState.States.destroyed)
                SWAvailableToBuild[e.WeaponSlot] = e.WeaponType;
        }

        /// <summary>
        /// Shares rather than copies the slot dictionary with g, so a slot change in one shows in
        /// the other. This is an overload next to the Agent version, not an override.
        /// </summary>
        public void CopyFrom(DefenseMinister g)
        {
            base.CopyFrom(g);
            this.SWAvailableToBuild = g.SWAvailableToBuild;
        }

        #region loading and saving

        /// <summary>
        /// Restores the four saved values into an instance made with the private constructor.
        /// Alliance, tech tree, maps and accepted orders are not restored here.
        /// </summary>
        public object Load(SerializationInfo info)
        {
            return new DefenseMinister()
            {
                SWAvailableToBuild =
                    (Dictionary<int, SuperWeaponTypes>)
                        info.GetValue("SWAvailableToBuild", typeof (Dictionary<int, SuperWeaponTypes>)),
                orderQueue = (OrderQueue) info.GetValue("orderQueue", typeof (OrderQueue)),
                currentOrder = (Order) info.GetValue("currentOrder", typeof (Order)),
                _dme = (DecisionMapEntry) info.GetValue("_dme", typeof (DecisionMapEntry)),
            };
        }

        /// <summary>
        /// Writes under the same four keys that Load reads, so renaming one key on only one side
        /// breaks loading.
        /// </summary>
        public void Save(SerializationInfo info)
        {
            info.AddValue("SWAvailableToBuild", SWAvailableToBuild);
            info.AddValue("orderQueue", orderQueue);
            info.AddValue("currentOrder", currentOrder);
            info.AddValue("_dme", _dme);
        }

        #endregion
    }
}
