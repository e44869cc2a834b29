/*
 * Base class for AI agents linked to a superior, holding the shared state they work with:
 * settings, decision map, rocket map, decision map entry, alliance and tech tree, plus each
 * agent's own order queue. Init either creates fresh settings and takes the DecisionMap and
 * RocketMap singletons, or borrows every shared reference from the superior, so a chain of agents
 * shares one AISettings. SetOrder filters incoming orders against a list each subclass fills, and
 * subclasses process them in Act.
 */
using System;
using UnityEngine;
using Models;
using System.Collections.Generic;

namespace AI
{
    public class Agent
    {
        protected Agent superior;
        protected OrderQueue orderQueue;
        protected Order currentOrder;
        protected AISettings _aiSettings;
        protected List<Order.OrderType> acceptedOrders;
        protected DecisionMap decisionMap;
        protected DecisionMapEntry _dme;
        protected RocketMap rocketMap;
        protected AllianceModel alliance;
        protected IGameModel game;
        protected TechTree techTree;

        public Agent(Agent superior = null)
        {
            this.superior = superior;
        }

        ~Agent()
        {
        }

        /// <summary>
        /// Copies references, so both agents then share one order queue, one current order and one
        /// settings object.
        /// </summary>
        protected virtual void CopyFrom(Agent a)
        {
            this.currentOrder = a.currentOrder;
            this.orderQueue = a.orderQueue;
            this._aiSettings = a._aiSettings;
            this._dme = a._dme;
        }

        /// <summary>
        /// Needs a superior whose alliance is set, because GetTechTree is called on it without a
        /// null check.
        /// </summary>
        public void ReInit()
        {
            this._aiSettings = this.superior._aiSettings;
            this.decisionMap = this.superior.decisionMap;
            this.rocketMap = this.superior.rocketMap;
            this._dme = this.superior.DME;
            this.alliance = this.superior.alliance;
            this.techTree = this.alliance.GetTechTree();
        }

        /// <summary>
        /// Without a superior, alliance and _dme are not assigned here, so the tech tree is fetched
        /// only if Alliance was set beforehand.
        /// </summary>
        protected virtual void Init()
        {
            if (this.superior == null)
            {
                this._aiSettings = new AISettings();
                this.decisionMap = DecisionMap.Instance;
                this.rocketMap = RocketMap.Instance;
            }
            else
            {
                this._aiSettings = this.superior._aiSettings;
                this.decisionMap = this.superior.decisionMap;
                this.rocketMap = this.superior.rocketMap;
                this._dme = this.superior.DME;
                this.alliance = this.superior.alliance;
            }
            if (this.alliance != null)
            {
                this.techTree = this.alliance.GetTechTree();
            }
            this.orderQueue = new OrderQueue();
        }

        /// <summary>
        /// superior and _aiSettings are kept, so settings shared along the chain stay intact.
        /// </summary>
        public virtual void TearDown()
        {
            if (this.orderQueue != null)
            {
                this.orderQueue.Clear();
            }
            this.orderQueue = null;
            this.techTree = null;
            this.decisionMap = null;
            this.rocketMap = null;
            this._dme = null;
            this.alliance = null;
        }


        /// <summary>
        /// Orders whose type is not in acceptedOrders are dropped without notice. Both
        /// acceptedOrders and orderQueue must already exist, as set up by the subclass and Init.
        /// </summary>
        public void SetOrder(Order order)
        {
            if (this.acceptedOrders.Contains(order.Type))
                this.orderQueue.InsertOrder(order);
        }

        public virtual void Act()
        {
           
        }

        public void OnCurrentActFailed()
        {
           
        }

        public Agent Superior
        {
            set { this.superior = value; }
        }
        public AllianceModel Alliance
        {
            set { alliance = value; }
        }
        public TechTree TechTree{
            get { return this.techTree; }
            set { this.techTree = value; }
        }

        public AISettings SettingsFromAI
        {
            get { return _aiSettings; }
        }
        public DecisionMapEntry DME
        {
            get { return _dme; }
        }
    }
}
