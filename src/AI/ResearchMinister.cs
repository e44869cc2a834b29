/*
 * Runs the alliance's research AI. Act accepts only Research orders. Research either starts one of
 * up to two superweapons that the tech tree has offered, or researches a tech branch through a
 * random active nation. Superweapon offers arrive through SuperWeaponUpdateEvent into two slots.
 * Once two superweapons have been started, the handler unsubscribes. When the tech tree is full,
 * the research settings drop to zero.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Linq;
using Models;

namespace AI
{
    public class ResearchMinister : Agent, ISaveLoad
    {
        /// <summary>
        /// This Dict holds all SW which are researchable.
        /// </summary>
        Dictionary<int, SuperWeaponTypes> SWAvailableToResearch;

        /// <summary>
        /// Count of researched superweapons.
        /// If all possible superweapons are researched unregister from tech tree event
        /// </summary>
        int numSuperweaponsResearched = 0;

        public ResearchMinister(Agent superior) : base(superior)
        {
            Init();
        }

        /// <summary>
        /// Used by Load; it skips Init and the event subscription.
        /// </summary>
        private ResearchMinister() : base(null) { }

        protected override void Init()
        {
            base.Init();
            acceptedOrders = new List<Order.OrderType>()
            {
                Order.OrderType.Research
            };

            if (techTree != null) techTree.SuperWeaponUpdateEvent += new System.EventHandler<SuperWeaponUpdateArgs>(OnSuperWeaponUpdate);

            SWAvailableToResearch = new Dictionary<int, SuperWeaponTypes>() { { 0, SuperWeaponTypes.NONE }, { 1, SuperWeaponTypes.NONE } };
        }

        public override void TearDown()
        {
            // Removing a handler that is no longer subscribed, for example after two superweapons
            // have been started, leaves the event unchanged.
            techTree.SuperWeaponUpdateEvent -= new System.EventHandler<SuperWeaponUpdateArgs>(OnSuperWeaponUpdate);
            acceptedOrders.Clear();
            SWAvailableToResearch = new Dictionary<int, SuperWeaponTypes>() { { 0, SuperWeaponTypes.NONE }, { 1, SuperWeaponTypes.NONE } };
            base.TearDown();
        }

        // ============================ Decision Methods ===============
        public override void Act()
        {
            currentOrder = orderQueue.GetNextOrder();

            switch (currentOrder.Type)
            {
                case Order.OrderType.Research:
                    Research();
                    break;

                default:
                    OnCurrentActFailed();
                    break;
            }
        }

        public void Research()
        {
            // check if can still research
            if (techTree.IsFull)
            {
                // Setting both research values to 0 stops further Research orders from being worth
                // choosing once nothing is left to research.
                _aiSettings.ResearchNeed = 0f;
                _aiSettings.ResearchCurrent = 0f;
                OnCurrentActFailed();
                return;
            }

            // ToList copies the alliance's nations, so shuffling picks a random researcher without
            // reordering the alliance.
            List<NationModel> nations = DME.Alliance.Nations.ToList();
            nations.Shuffle();

            NationModel validModel = null;
            foreach (NationModel n in nations)
            {
                if (n.CurrentState == NationState.States.active)
                {
                    validModel = n;
                    break;
                }
            }

            if (validModel != null)
            {
                int usableSWSlot = -1;
                // Same slot choice as the General: take the single usable slot, or pick randomly
                // when both are above -1.
                if ((int)SWAvailableToResearch[0] > -1 && SWAvailableToResearch[1] == SuperWeaponTypes.NONE)
                    usableSWSlot = 0;
                else if ((int)SWAvailableToResearch[1] > -1 && SWAvailableToResearch[0] == SuperWeaponTypes.NONE)
                    usableSWSlot = 1;
                else if ((int)SWAvailableToResearch[0] > -1 && (int)SWAvailableToResearch[1] > -1)
                    usableSWSlot = GameModel.Random.Next(2);

                if (usableSWSlot >= 0 && GameModel.Random.NextDouble() < AISettings.AI_RESEARCH_SUPERWEAPON_PROBABILTY)
                {
                    SuperWeaponTypes typeToResearch = SWAvailableToResearch[usableSWSlot];
                    DME.Alliance.SuperWeaponManager.ResearchSuperWeapon(usableSWSlot, typeToResearch);

                    // The alert's name comes from a localization key built from the lowercase type
                    // name. For example, IRONDOME gives "irondome_short", and "---" is used when
                    // no translation is found.
                    Shell.Instance.Menuswitcher.RequestAlert(
                        new FirstStrike.Alerts.SuperWeaponResearchInProgressAlert(alliance.LocName, Localization.LocalizationManager.getLocalizedString(typeToResearch.ToString().ToLower() + "_short", "---")));

                    // Clearing the slot stops the same superweapon from being started twice. The
                    // counter of 2 matches the two slots, after which the tech tree events stop.
                    SWAvailableToResearch[usableSWSlot] = SuperWeaponTypes.NONE;
                    numSuperweaponsResearched++;
                    if (numSuperweaponsResearched == 2) techTree.SuperWeaponUpdateEvent -= new System.EventHandler<SuperWeaponUpdateArgs>(OnSuperWeaponUpdate);
                }
                else
                {
                    // Random.Next(0, 4) gives 0 to 3. While the missile branch is below level 3,
                    // half of these picks are replaced by MISSILE.
                    TechTree.Branches branch = TechTree.GetBranchEnumByInt(GameModel.Random.Next(0, 4));
                    if (techTree.GetLevel(TechTree.Branches.MISSILE) < 3)
                    {
                        if (GameModel.Random.NextDouble() < 0.5)
                            branch = TechTree.Branches.MISSILE;
                    }
                    validModel.Research(this, branch);
                }

                // Reached after either a superweapon or a branch research, so both paths count as
                // a Research draw.
                decisionMap.ReportDraw(DecisionMap.DrawType.Research, DME.Alliance);
            }
            else
            {
                OnCurrentActFailed();
            }
        }

        // updates available SW useage
        private void OnSuperWeaponUpdate(object sender, SuperWeaponUpdateArgs e)
        {
            // The slot is taken only for CanResearch offers whose type casts to above -1 and
            // differs from what the slot holds, so repeated events for the same offer change
            // nothing.
            if (e.WeaponState == TechTreeSuperWeapon.WeaponStates.CanResearch && (int)e.WeaponType > -1 && SWAvailableToResearch[e.WeaponSlot] != e.WeaponType)
                SWAvailableToResearch[e.WeaponSlot] = e.WeaponType;
        }

        // ============================ SAVE / LOAD ===============
        #region SAVE/LOAD
        public void CopyFrom(ResearchMinister g)
        {
            base.CopyFrom(g);
            // Assigns the other instance's dictionary itself, so both share one slot table.
            // numSuperweaponsResearched is not copied.
            SWAvailableToResearch = g.SWAvailableToResearch;
        }

        public object Load(SerializationInfo info)
        {
            ResearchMinister rm = new ResearchMinister();
            // The keys match Save. The count of researched superweapons is not stored and starts
            // at 0 again.
            rm.SWAvailableToResearch = (Dictionary<int, SuperWeaponTypes>)info.GetValue("SWAvailableToResearch", typeof(Dictionary<int, SuperWeaponTypes>));
            rm.orderQueue = (OrderQueue)info.GetValue("orderQueue", typeof(OrderQueue));
            rm.currentOrder = (Order)info.GetValue("currentOrder", typeof(Order));
            rm._dme = (DecisionMapEntry)info.GetValue("_dme", typeof(DecisionMapEntry));
            return rm;
        }

        public void Save(SerializationInfo info)
        {
            info.AddValue("SWAvailableToResearch", SWAvailableToResearch);
            info.AddValue("orderQueue", orderQueue);
            info.AddValue("currentOrder", currentOrder);
            info.AddValue("_dme", _dme);
        }
        #endregion
    }
}
