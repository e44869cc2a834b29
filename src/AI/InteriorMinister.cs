/*
 * Runs the alliance's territorial and diplomatic AI. Act accepts only Expand orders, and a random
 * draw against AI_NAP_EXPAND_VS_NAP_FACTOR chooses between two actions. Expand grows into a
 * neighbouring nation that has no alliance. BuildUpNAP tries a non-aggression pact with an
 * alliance the decision map rates as similarly armed. When nothing can be expanded, the arm and
 * attack settings are raised so other actions get chosen. Save and Load persist only the order
 * queue, the current order and the decision map entry.
 */
using Models;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization;
using System.Linq;

namespace AI
{
    public class InteriorMinister : Agent, ISaveLoad
    {
        public InteriorMinister(Agent superior) : base(superior)
        {
            Init();
        }

        /// <summary>
        /// Used by Load; it bypasses Init.
        /// </summary>
        private InteriorMinister() : base(null) { }

        protected override void Init()
        {
            base.Init();
            acceptedOrders = new List<Order.OrderType>()
            {
                Order.OrderType.Expand,
            };
        }

        public override void TearDown()
        {
            acceptedOrders.Clear();
            base.TearDown();
        }

        // ============================ Decision Methods ===============
        public override void Act()
        {
            currentOrder = orderQueue.GetNextOrder();
            switch (currentOrder.Type)
            {
                case Order.OrderType.Expand:
                    // For example, a factor of 0.7 sends about 70 percent of Expand orders to
                    // Expand and the rest to BuildUpNAP.
                    if (GameModel.Random.NextDouble() < AISettings.AI_NAP_EXPAND_VS_NAP_FACTOR)
                        Expand();
                    else
                        BuildUpNAP();
                    break;

                default:
                    OnCurrentActFailed();
                    break;
            }
        }

        public void Expand()
        {
            // expand an alive nation to an unoccupied spot
            List<NationModel> nations = ((Subcommandante)superior).DME.Alliance.Nations.ToList();
            // The nations come from the superior's DME through a cast to Subcommandante. ToList
            // gives a separate list, so the shuffle leaves the alliance's order intact.
            nations.Shuffle();


            NationModel expandNation = null;
            // The first active nation in random order that borders an idle or destroyed nation of
            // no alliance is picked to expand.
            foreach (NationModel n in nations)
            {
                if (n.CurrentState == NationState.States.active)
                {
                    NationModel neighborModel = null;
                    foreach (NationView neighbor in n.AllNeighbors)
                    {
                        neighborModel = neighbor.GetModel();
                        if (neighborModel.Alliance == null && (neighborModel.CurrentState == NationState.States.idle || neighborModel.CurrentState == NationState.States.destroyed))
                        {
                            expandNation = n;
                            break;
                        }
                    }
                    if (expandNation != null)
                        break;
                }
            }

            if (expandNation != null)
            {
                // This shuffles the nation's own neighbour list in place. The search above found such
                // a neighbour, so a target is found.
                List<NationView> neighbors = expandNation.AllNeighbors;
                neighbors.Shuffle();

                // The search already found a qualifying neighbour, so this count check and the
                // null checks below act as guards.
                if (neighbors.Count > 0)
                {
                    NationView firstNeutralNeighbor = neighbors.FirstOrDefault(n => n.GetModel().Alliance == null 
                                                                                && (n.GetModel().CurrentState == NationState.States.idle 
                                                                                || n.GetModel().CurrentState == NationState.States.destroyed));
                    if (firstNeutralNeighbor != null)
                    {
                        NationModel target = firstNeutralNeighbor.GetModel();
                        if (target != null)
                        {
                            // The expansion runs through the expanding nation and is then counted
                            // as an Expand draw.
                            expandNation.ExpandTo(this, target);
                            decisionMap.ReportDraw(DecisionMap.DrawType.Expand, DME.Alliance);
                        }
                        else
                            OnCurrentActFailed();
                    }
                    else
                        OnCurrentActFailed();
                }
                else
                {
                    // An empty neighbour list raises only the attack setting before failing.
                    _aiSettings.AttackCurrent = 1f;
                    OnCurrentActFailed();
                }
            }
            else
            {
                // When no active nation borders a free nation, both the arm and attack settings
                // are set to 1, pushing the AI toward military actions.
                _aiSettings.ArmCurrent = 1f;
                _aiSettings.AttackCurrent = 1f;
                OnCurrentActFailed();
            }
        }

        public void BuildUpNAP()
        {
            AllianceModel eAlliance = decisionMap.GetSimilarArmedNation(alliance);
            if (eAlliance != null)
            {
                // A pact request neither reports a draw nor fails the act. Failure happens only
                // when no similarly armed alliance is found.
                NAP.NAPManager2.Instance.TryNAPRequest(alliance, eAlliance);
            }
            else
            {
                OnCurrentActFailed();
            }
        }

        // ============================ SAVE / LOAD ===============
        #region SAVE/LOAD
        public void CopyFrom(InteriorMinister g)
        {
            base.CopyFrom(g);
        }

        public object Load(SerializationInfo info)
        {
            // Restores the same three keys that Save writes.
            InteriorMinister im = new InteriorMinister();
            im.orderQueue = (OrderQueue)info.GetValue("orderQueue", typeof(OrderQueue));
            im.currentOrder = (Order)info.GetValue("currentOrder", typeof(Order));
            im._dme = (DecisionMapEntry)info.GetValue("_dme", typeof(DecisionMapEntry));
            return im;
        }

        public void Save(SerializationInfo info)
        {
            info.AddValue("orderQueue", orderQueue);
            info.AddValue("currentOrder", currentOrder);
            info.AddValue("_dme", _dme);
        }
        #endregion
    }
}
