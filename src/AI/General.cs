/*
 * Drives one alliance's military AI. Act takes the next order from the queue and runs attack,
 * defend, auto-defend, first-strike or counter-strike handling. Each handler either issues
 * launches through nations or the superior Subcommandante, or reports failure through
 * OnCurrentActFailed. Superweapons become usable when the tech tree's SuperWeaponUpdateEvent fills
 * one of the two slots in SWAvailableToUse. Attack and CheckForDefensiveSuperWeapon spend a slot,
 * confirm the use with the alliance's SuperWeaponManager and reset the slot to NONE. Actions that
 * go through are reported to the decision map with ReportDraw.
 */
using Models;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;
using System.Runtime.Serialization;
using System.Linq;

namespace AI
{
    public class General : Agent, ISaveLoad
    {
        /// <summary>
        /// This Dict holds any SW Researched and can be used - but are not used yet!
        /// </summary>
        Dictionary<int, SuperWeaponTypes> SWAvailableToUse;

        public General(Agent superior) : base(superior)
        {
            Init();
        }

        /// <summary>
        /// Called only by Load. It skips Init, so the loaded instance has no tech tree
        /// subscription, and its slots come from the saved data.
        /// </summary>
        private General() : base(null) { }

        protected override void Init()
        {
            base.Init();
            acceptedOrders = new List<Order.OrderType>()
            {
                Order.OrderType.Attack,
                Order.OrderType.Defend,
                Order.OrderType.CounterStrike,
                Order.OrderType.FirstStrike,
                Order.OrderType.AutoDefend,
            };

            // Without a tech tree nothing subscribes, so the slots change only through Load or
            // CopyFrom and otherwise stay NONE.
            if (techTree != null) techTree.SuperWeaponUpdateEvent += new System.EventHandler<SuperWeaponUpdateArgs>(OnSuperWeaponUpdate);

            // Keys 0 and 1 must exist before Attack, CheckForDefensiveSuperWeapon and
            // GetDefensiveSuperWeaponSlot index them, because reading a missing key throws.
            SWAvailableToUse = new Dictionary<int, SuperWeaponTypes>() { { 0, SuperWeaponTypes.NONE }, { 1, SuperWeaponTypes.NONE } };

        }

        public override void TearDown()
        {
            // Removal works with a fresh delegate because delegates on the same method and target
            // compare equal. Like Init, TearDown skips it without a tech tree.
            if (techTree != null) techTree.SuperWeaponUpdateEvent -= new System.EventHandler<SuperWeaponUpdateArgs>(OnSuperWeaponUpdate);
            acceptedOrders.Clear();
            // Resets the slots so a reused instance starts with no superweapon pending.
            SWAvailableToUse = new Dictionary<int, SuperWeaponTypes>() { { 0, SuperWeaponTypes.NONE }, { 1, SuperWeaponTypes.NONE } };
            base.TearDown();
        }
        
        // ============================ Decision Methods ===============
        public override void Act()
        {
            // An empty queue returns a new order of type None, which falls to the default branch
            // and counts as a failed act.
            currentOrder = orderQueue.GetNextOrder();

            switch (currentOrder.Type)
            {
                case Order.OrderType.Attack:
                    Attack();
                    break;

                case Order.OrderType.Defend:
                    Defend();
                    break;
                case Order.OrderType.AutoDefend:
                    // AutoDefend uses the nation and the weapon carried on the order itself, not
                    // state held by the General.
                    AutoDefend(currentOrder.nationInNeed, currentOrder.attackingWeapon);
                    break;

                case Order.OrderType.CounterStrike:
                    CounterStrike();
                    break;

                case Order.OrderType.FirstStrike:
                    FirstStrike();
                    break;

                default:
                    OnCurrentActFailed();
                    break;
            }
        }

        private void Attack()
        {
            // FocusOn may be null for orders built without a focus. A null result means no enemy
            // nation is known, and the else branch fails the act.
            NationModel attackNation = decisionMap.GetEnemyNationToAttack(alliance, currentOrder.FocusOn);

            if (attackNation != null)
            {
                // A slot counts as usable when its value cast to int is above -1. If one slot is
                // usable and the other is NONE, the usable one is taken. If both are usable, one
                // is picked at random. Otherwise the value stays -1.
                int usableSWSlot = -1;

                //check both super weapon slots
                if ((int)SWAvailableToUse[0] > -1 && SWAvailableToUse[1] == SuperWeaponTypes.NONE)
                    usableSWSlot = 0;
                else if ((int)SWAvailableToUse[1] > -1 && SWAvailableToUse[0] == SuperWeaponTypes.NONE)
                    usableSWSlot = 1;
                else if ((int)SWAvailableToUse[0] > -1 && (int)SWAvailableToUse[1] > -1)
                    usableSWSlot = GameModel.Random.Next(2);

                
                // Iron Dome is never fired from here; it is only spent defensively in
                // CheckForDefensiveSuperWeapon. The random draw against
                // AI_USE_SUPERWEAPON_PROBABILITY and the alliance's launch permission must also
                // pass.
                if (usableSWSlot >= 0 && SWAvailableToUse[usableSWSlot] != SuperWeaponTypes.IRONDOME //DefMod has taken over for Iron Dome
                    && GameModel.Random.NextDouble() < AISettings.AI_USE_SUPERWEAPON_PROBABILITY && alliance.CanLaunchSuperweapon)
                {
                    bool swUsed = false;
                    // Any type except Trident goes through this single-target request. A Satellite
                    // is only requested when CanUseSatellite allows it; otherwise swUsed stays
                    // false and the slot is kept for later.
                    if (SWAvailableToUse[usableSWSlot] != SuperWeaponTypes.TRIDENT && (SWAvailableToUse[usableSWSlot] != SuperWeaponTypes.SATELLITE || CanUseSatellite())){
                        ((Subcommandante)superior).RequestSuperWeapon(SWAvailableToUse[usableSWSlot], attackNation.Position, attackNation, alliance);
                        swUsed = true;
                    }
                       
                    
                    if (SWAvailableToUse[usableSWSlot] == SuperWeaponTypes.TRIDENT)
                    {
                        // Each target point is pushed 2 units outward along the direction from the
                        // origin. For example, a position of (3,4,0) normalizes to (0.6,0.8,0) and
                        // becomes (4.2,5.6,0). The Trident request gets three such points.
                        Vector3[] posToUse = new Vector3[3];
                        posToUse[0] = attackNation.Position + (attackNation.Position.normalized * 2);//still attack the nation in question, regardless of if it has neighbors.
                        // If there are no neighbours, all three points fall on the attacked
                        // nation. With one neighbour, that neighbour takes two of the three
                        // points.
                        if (attackNation.GetLegacyNeighborViews().Count >= 2)//if the nation has at least two neighbors
                        {
                            posToUse[1] = attackNation.GetLegacyNeighborViews()[0].GetModel().Position + attackNation.GetLegacyNeighborViews()[0].GetModel().Position.normalized * 2;
                            posToUse[2] = attackNation.GetLegacyNeighborViews()[1].GetModel().Position + attackNation.GetLegacyNeighborViews()[1].GetModel().Position.normalized * 2;
                        }
                        else if (attackNation.GetLegacyNeighborViews().Count >= 1)//if the nation only has one neighbor
                        {
                            posToUse[1] = attackNation.GetLegacyNeighborViews()[0].GetModel().Position + attackNation.GetLegacyNeighborViews()[0].GetModel().Position.normalized * 2;
                            posToUse[2] = attackNation.GetLegacyNeighborViews()[0].GetModel().Position + attackNation.GetLegacyNeighborViews()[0].GetModel().Position.normalized * 2;
                        }
                        else
                        {
                            posToUse[1] = attackNation.Position + (attackNation.Position.normalized * 2);
                            posToUse[2] = attackNation.Position + (attackNation.Position.normalized * 2);
                        }
                        ((Subcommandante)superior).RequestSuperWeapon(SWAvailableToUse[usableSWSlot], posToUse, attackNation, alliance);
                        swUsed = true;
                    }

                    // Escalation is weighted by type. The loop reports one SuperWeaponUse draw per
                    // unit of severity in SEVERITY_OF_SUPERWEAPON_USE_IN_DM, so a severity of 3
                    // records three draws.
                    if (SWAvailableToUse[usableSWSlot] != SuperWeaponTypes.NONE && swUsed && SWAvailableToUse[usableSWSlot] != SuperWeaponTypes.IRONDOME)
                    {
                        for (int i= 0; i < AISettings.SEVERITY_OF_SUPERWEAPON_USE_IN_DM[SWAvailableToUse[usableSWSlot]]; i++)
                            decisionMap.ReportDraw(DecisionMap.DrawType.SuperWeaponUse, DME.Alliance, attackNation.Alliance);
                    }

                    // Confirming and then clearing the slot keeps the same superweapon from firing
                    // twice. The slot is only refilled when OnSuperWeaponUpdate reports CanUse
                    // again.
                    if (swUsed)
                    {
                        //confirm use
                        alliance.SuperWeaponManager.ConfirmSuperWeaponUse(usableSWSlot);
                        //clear to use
                        SWAvailableToUse[usableSWSlot] = SuperWeaponTypes.NONE;
                    }
                    
                }
                else
                {
                    // choose random
                    List<NationModel> nations = DME.Alliance.Nations.ToList();
                    // ToList makes a separate list, so shuffling picks a random launcher without
                    // reordering the alliance's own nation list.
                    nations.Shuffle();
                    foreach (NationModel n in nations)
                    {
                        if (n.CurrentState == NationState.States.active)
                        {
                            float dist = (attackNation.Position - n.Position).sqrMagnitude;
                            // Distances are compared squared to avoid a square root: 5776 is 76²,
                            // 2704 is 52² and 1225 is 35². Nations more than 76 units away never
                            // launch.
                            if (dist > 5776f)
                                continue;

                            // Beyond 52 only an ICBM is sent, between 35 and 52 an ICBM or IRBM,
                            // and within 35 any of cruise, ICBM or IRBM. The first matching nation
                            // launches and the method returns; a nation without one goes on to the next.
                            if (dist > 2704f && n.HasWeaponOfType(Weapon.WeaponType.ICBM))
                            {
                                n.RequestRocketLaunch(this, attackNation.Position, attackNation);
                                decisionMap.ReportDraw(DecisionMap.DrawType.Attack, DME.Alliance, attackNation.Alliance);
                                return;
                            }

                            if (dist > 1225f && dist <= 2704f)
                            {
                                if (n.HasWeaponOfType(Weapon.WeaponType.ICBM) || n.HasWeaponOfType(Weapon.WeaponType.IRBM))
                                {
                                    n.RequestRocketLaunch(this, attackNation.Position, attackNation);
                                    decisionMap.ReportDraw(DecisionMap.DrawType.Attack, DME.Alliance, attackNation.Alliance);
                                    return;
                                }
                            }

                            if (dist <= 1225f && (n.HasWeaponOfType(Weapon.WeaponType.Cruise) || n.HasWeaponOfType(Weapon.WeaponType.ICBM)
                            || n.HasWeaponOfType(Weapon.WeaponType.IRBM)))
                            {
                                n.RequestRocketLaunch(this, attackNation.Position, attackNation);
                                decisionMap.ReportDraw(DecisionMap.DrawType.Attack, DME.Alliance, attackNation.Alliance);
                                return;
                            }
                        }
                    }
                }

                //for now
                _aiSettings.ArmCurrent = 1f;
                // This point is reached both after a superweapon request and when no nation in
                // range had a suitable missile. Both cases raise ArmCurrent and report the act as
                // failed.
                OnCurrentActFailed();
            }
            else
            {
                // no nations in other alliances known
                OnCurrentActFailed();
            }
        }



        /// <summary>
        /// Runs the same interception logic directly, without going through the order queue or Act.
        /// </summary>
        public void PlayerAutoDefend(NationModel nation, Weapon weapon)
        {
            AutoDefend(nation, weapon);
        }

        public void CheckForDefensiveSuperWeapon()
        {
            int slot = GetDefensiveSuperWeaponSlot();
            // The Iron Dome slot is spent only while the rocket map shows at least one rocket
            // attacking this alliance, so an idle dome stays available.
            if (slot >= 0 && rocketMap.NumRocketsAttacking(alliance) >= 1)
            {
                ((Subcommandante)superior).RequestDefensiveSuperWeapon(SWAvailableToUse[slot], alliance);
                //confirm use
                alliance.SuperWeaponManager.ConfirmSuperWeaponUse(slot);
                //clear to use
                SWAvailableToUse[slot] = SuperWeaponTypes.NONE;
            }
                
        }

        private void AutoDefend(NationModel theAttackedOne, Weapon theAttackingWeapon)
        {
            // A weapon already flagged for interception gets no second interceptor, and a landed
            // dirty rocket is no longer a target.
            if (theAttackingWeapon.IsFlaggedForInterception)//cant kill something twice...
                return;

            if (theAttackingWeapon.GetType() == typeof(DirtyRocket) && ((NRocket)theAttackingWeapon).landed)
                return;

            theAttackedOne.RequestInterceptorLaunch(this, theAttackingWeapon);
            // The exact type is compared, so only HyperSonic itself matches, not types derived
            // from it.
            if (theAttackingWeapon.GetType() == typeof(HyperSonic))
            {
                rocketMap.RemoveRocket(theAttackingWeapon);
                decisionMap.ReportDraw(DecisionMap.DrawType.Defend, DME.Alliance);
            }
            // Hypersonic weapons and aircraft are taken off the rocket map and counted as a Defend
            // draw right after the interceptor request. Other weapons stay in the map.
            if (theAttackingWeapon.IsAirCraft)
            {
                rocketMap.RemoveRocket(theAttackingWeapon);
                decisionMap.ReportDraw(DecisionMap.DrawType.Defend, DME.Alliance);
            }

        }

        private void Defend()
        {

            CheckForDefensiveSuperWeapon();

            Weapon testrocket = null;
            // Rockets take precedence. The entry's aircraft is used only when it holds no rocket.
            RocketMapEntry rme = rocketMap.GetNearestRocket(DME.Alliance);


            if (rme != null)
            {
                testrocket = rme.ReturnRocket;
                if (testrocket == null)
                {// find next aircraft
                    testrocket = rme.ReturnAircraft;
                }
            }
                    
            
            if (testrocket != null)
            {
                // get nation which can respond to an attack at the target a) with that weapon type b) with a nation which is really close to it.
                List<NationModel> respondingNations = DME.Alliance.Nations.FindAll(e => e.HasWeaponOfType(Weapon.WeaponType.Cruise));
                // Sorts cruise-capable nations by squared distance to the rocket's target, nearest
                // first. For example, nations 10 and 30 units away compare as 100 and 900.
                respondingNations.Sort((n1, n2) => (n1.Position - testrocket.target).sqrMagnitude.CompareTo((n2.Position - testrocket.target).sqrMagnitude));
                NationModel respNat = null;
                foreach (NationModel n in respondingNations)
                {
                    if (n.CurrentState == NationState.States.active)
                    {
                        respNat = n;
                        break;
                    }
                }
                if (respNat != null)
                {
                    // The interceptor is launched only if the nearest active cruise nation is
                    // within 42 units (1764 squared) of the target. Otherwise only a warning is
                    // logged, and the act is neither reported nor failed.
                    if ((respNat.Position - testrocket.target).sqrMagnitude <= Mathf.Pow(42f, 2))
                    {
                        respNat.RequestInterceptorLaunch(this, testrocket);
                        rocketMap.RemoveRocket(testrocket);
                        decisionMap.ReportDraw(DecisionMap.DrawType.Defend, DME.Alliance);
                    }
                    else
                        Debug.LogWarning("nearest nation which has current ability to intercept is too far away. good luck");
                }
                else
                {
                    // go attack the other guy
                    if (GameModel.Random.NextDouble() < 0.5)
                    {
                        // With no active cruise-capable nation, half the time a High attack order
                        // focused on the rocket's alliance is set. Act then takes the next order
                        // from the queue.
                        Order O = new Order(Order.OrderType.Attack, Order.OrderPrio.High);
                        O.FocusOn = testrocket.alliance;
                        SetOrder(O);
                        Act();//ACT
                    }
                    else
                    {
                        // really bad, rocket hits and there's nothing we can do.
                        OnCurrentActFailed();
                    }
                }
            }
            else
            {
                OnCurrentActFailed();
            }
        }

        public void FirstStrike()
        {
            // Uses the same target choice as Attack. The strike itself is delegated to the
            // superior, and the decision map records a FirstStrike draw.
            NationModel attackNation = decisionMap.GetEnemyNationToAttack(alliance, currentOrder.FocusOn);

            if (attackNation != null)
            {
                Vector3 posMi = attackNation.Position;

                ((Subcommandante)superior).RequestFirstStrike(attackNation);

                decisionMap.ReportDraw(DecisionMap.DrawType.FirstStrike, DME.Alliance, attackNation.Alliance);
            }
            else
            {
                OnCurrentActFailed();
            }
        }

        public void CounterStrike()
        {
            // Reacts only with probability AI_COUNTERSTRIKE_REACTION_PROB. In that case it runs
            // CounterStrikeExec after AI_COUNTERSTRIKE_REACTION_TIME through Shell's delayed call.
            if (GameModel.Random.NextDouble() < AISettings.AI_COUNTERSTRIKE_REACTION_PROB)
				Shell.Instance.CallDelayed (CounterStrikeExec, AISettings.AI_COUNTERSTRIKE_REACTION_TIME);
			else
				OnCurrentActFailed ();
        }

		public void CounterStrikeExec()
		{
			// The superior's field is read and then cleared, so one recorded first strike is
			// answered at most once.
			AllianceModel attackingAlliance = ((Subcommandante)superior).firstStrikeAttackingAlliance;
			((Subcommandante)superior).firstStrikeAttackingAlliance = null;

			if (attackingAlliance != null)
			{
				try
				{
					// if few nations: give fairness, as long as the attacking alliance is attacked..
					if (attackingAlliance.Nations.Count / (float)DME.Alliance.Nations.Count < 0.2f)
					{
						// Taken when the attacker has under a fifth as many nations as this
						// alliance; for example, 1 against 10 gives 0.1. The General then attacks
						// that alliance through Attack instead of requesting a counter-strike.
						currentOrder = new Order(Order.OrderType.Attack, Order.OrderPrio.High);
						currentOrder.FocusOn = attackingAlliance;
						Attack();
					}
					else
					{
						// get the nation that really attacked!
						List<NationModel> nations = attackingAlliance.Nations;
						// The attacker's own nation list is shuffled in place here, with no copy
						// made.
						nations.Shuffle();

						if (nations.Count > 0)
						{
							NationModel attackNation = null;
							// Prefers a nation whose Alliance is still the attacker. If none is,
							// the first nation in the shuffled list is used.
							attackNation = nations.FirstOrDefault(n => n.Alliance == attackingAlliance);
							if (attackNation == null) attackNation = nations.First();

							((Subcommandante)superior).RequestCounterStrike(attackNation);

							decisionMap.ReportDraw(DecisionMap.DrawType.CounterStrike, DME.Alliance);
						}
						else
							OnCurrentActFailed();
					}
				}
				catch (System.NullReferenceException)
				{
					// Any null reference along the way, such as a missing alliance list, ends the
					// act as failed.
					OnCurrentActFailed();
				}
			}
			else
				OnCurrentActFailed();
		}

        // updates available SW useage
        private void OnSuperWeaponUpdate(object sender, SuperWeaponUpdateArgs e)
        {
            // Only the CanUse state fills a slot. Other states leave the slot as it was.
            if (e.WeaponState == TechTreeSuperWeapon.WeaponStates.CanUse)
                SWAvailableToUse[e.WeaponSlot] = e.WeaponType;
        }

        public int GetDefensiveSuperWeaponSlot()
        {
            int slot = -1;
            // Slot 0 is preferred when both slots hold Iron Dome. The result is -1 when neither
            // does.
            if (SWAvailableToUse[0] == SuperWeaponTypes.IRONDOME) slot = 0;
            else if (SWAvailableToUse[1] == SuperWeaponTypes.IRONDOME) slot = 1;

            return slot;
        }

        bool CanUseSatellite()
        {
            // With no satellite registered under the alliance's name, use is allowed. Otherwise
            // the satellite must not hit its own alliance and must hit something.
            if (Satellite.SatelliteList == null || !(Satellite.SatelliteList.ContainsKey(alliance.Name)))
                return true;
            Satellite sat = null;
            Satellite.SatelliteList.TryGetValue(alliance.Name, out sat);
            if (sat != null && !sat.WillHitOwnAlliance() && sat.WillHitAnything())
                return true;
            return false;
        }

        // ============================ SAVE / LOAD ===============
        #region SAVE/LOAD
        public void CopyFrom(General g)
        {
            base.CopyFrom(g);
            // Assigns g's dictionary itself, so both Generals share and change the same slot table
            // afterwards.
            SWAvailableToUse = g.SWAvailableToUse;
        }

        public object Load(SerializationInfo info)
        {
            General g = new General();
            // The keys must match those written in Save. techTree and acceptedOrders are not
            // restored here.
            g.SWAvailableToUse = (Dictionary<int, SuperWeaponTypes>)info.GetValue("SWAvailableToUse", typeof(Dictionary<int, SuperWeaponTypes>));
            g.orderQueue = (OrderQueue)info.GetValue("orderQueue", typeof(OrderQueue));
            g.currentOrder = (Order)info.GetValue("currentOrder", typeof(Order));
            g._dme = (DecisionMapEntry)info.GetValue("_dme", typeof(DecisionMapEntry));
            return g;
        }

        public void Save(SerializationInfo info)
        {
            // Writes the four keys that Load reads back.
            info.AddValue("SWAvailableToUse", SWAvailableToUse);
            info.AddValue("orderQueue", orderQueue);
            info.AddValue("currentOrder", currentOrder);
            info.AddValue("_dme", _dme);
        }
        #endregion
    }
}
