/*
 * Models one nation on the map: its alliance, health, arsenal and action state, and drives its
 * view and materials from that state. Actions from players or agents (expand, research, build,
 * disarm, launch, intercept) set a busy state and start work on the view, and the matching On...
 * methods end them through CleanUpAction, which returns the nation to active or idle. Damage,
 * cobalt, dirty bomb and silo burner hits change state and visuals and notify the alliance. Every
 * ordinary state write goes through CurrentState, which while cobalt or dirtybomb is active only
 * records the new state in a memory field, and which also applies or lifts capital loss effects.
 * Save and Load write and restore fields by key and restart the running action with its saved
 * progress.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using FirstStrike.Alerts;

namespace Models
{
    /// <summary>
    /// Acts as the ISubject whose observer arrives through SetView, as an IMenuSwitcherRelaySender
    /// whose MenuSwitcherRelayEvent is registered with the game's relay in SetAlliance, and as an
    /// ISaveLoad through Save and Load.
    /// </summary>
    public class NationModel : ISubject, IMenuSwitcherRelaySender, ISaveLoad
    {
        public event EventHandler NationUpdateEvent;
        public event EventHandler NationDestroyedEvent;
        public event Action MaterialChanged;
        /// <summary>
        /// These are raised with an empty EventArgs and only when something has subscribed:
        /// CobaltHit, SiloBurnerHit and DirtyHit raise the impact events and SetAlliance raises
        /// AllianceAssignedEvent.
        /// </summary>
        public event EventHandler
            CobaltImpactEvent,
            SiloBurnerImpactEvent,
            DirtyImpactEvent,
            AllianceAssignedEvent;
        public event EventHandler<MenuSwitcherRelayArgs> MenuSwitcherRelayEvent;

        /// <summary>
        /// Most methods call the view without a null check, so SetView must run before them;
        /// viewTransform and graphicsManager are cached from this view at that time.
        /// </summary>
        private INationView view;
        private Transform viewTransform;

        // Components
        private NationArsenal arsenal;
        private NationHealth _health;
        private NationState state;
        /// <summary>
        /// NOT_SET means this nation holds no branch lock; Research sets a branch, and OnReseached
        /// and AbortResearching reset it to NOT_SET.
        /// </summary>
        private AI.TechTree.Branches currentlyResearching = AI.TechTree.Branches.NOT_SET;
        /// <summary>
        /// The state OnCobaltHitDone restores. CobaltHit stores the state held before the hit, and
        /// while cobalt is active the CurrentState setter writes any new state here, so a
        /// destruction during cobalt is kept until the hit ends.
        /// </summary>
        private NationState.States cobaltStateMemory;
        /// <summary>
        /// Receives any state written through CurrentState while dirtybomb is active, the same way
        /// cobaltStateMemory does for cobalt.
        /// </summary>
        private NationState.States dirtyStateMemory;

        // Variables
        private int _numExpansions;
        /// <summary>
        /// Raised by each successful RequestRocketLaunch; like _numExpansions it is zeroed when the
        /// nation is destroyed, and both are saved and loaded.
        /// </summary>
        private int _numAttacksOverall;
        /// <summary>
        /// True after RequestQuickDefend finds a rocket or aircraft in range whose target nation
        /// belongs to this nation's alliance; that case narrows the choice of target to such
        /// threats.
        /// </summary>
        private bool isAttackingPlayer;

        //Dependencies
        private IGraphicsManager graphicsManager;

        /// <summary>
        /// Both materials are chosen by UpdateMaterials and read through NationMaterial and
        /// OverlayMaterial, and MaterialChanged tells listeners to read them again.
        /// </summary>
        private Material _nationMaterial;
        private Material _overlayMaterial;
        private bool _isOverlayActive;

        private IMenuSwitcherRelay menuSwitcherRelay;
        /// <summary>
        /// While true, UpdateMaterials shows the burned overlay, or the destroyed overlay if the
        /// nation is destroyed, ahead of every other overlay; OnBurn and Reset clear it.
        /// </summary>
        public bool isBurning;

        // Capital City
        private bool isCapital;

        //Alliance Color

        public Color myAllianceColor;


        /// <summary>
        /// The components get a back reference to this model; the view and alliance are still
        /// unset, so SetView and SetAlliance must follow before display or alliance methods are
        /// used.
        /// </summary>
        public NationModel()
        {
            _health = new NationHealth(this);
            arsenal = new NationArsenal(this);
            state = new NationState(this);
        }

        /// <summary>
        /// Set by ExpandTo when the target was destroyed at the start of the expansion; it is saved
        /// and loaded with the nation.
        /// </summary>
        public bool ExpandOnDestroyed { get; set; }

        /// <summary>
        /// Gives the highlight overlay first place in UpdateMaterials, though burning still
        /// overrides it; RemoveAlliance, Reset and the deselect and neighbor methods clear it.
        /// </summary>
        public bool FlaggedForHighlighting { get; set; }

        #region getter

        public bool IsCapital
        {
            get
            {
                return isCapital;
            }
        }
        #endregion


        #region setter

        /// <summary>
        /// The explicit cast throws if the observer is not an INationView, while null passes
        /// through and leaves viewTransform and graphicsManager unchanged.
        /// </summary>
        public void SetView(IObserver view)
        {
            this.view = (INationView)view;

            if (this.view != null)
            {
                viewTransform = this.view.GetGameObjectTransform();
                graphicsManager = (view as INationView).GetGraphicsManager();
            }
        }

        /// <summary>
        /// The new alliance must not be null, because its events are subscribed right after
        /// assignment. Unsubscribing the old alliance first keeps a nation that changes sides from
        /// reacting to its former alliance's tech tree and collection updates.
        /// </summary>
        public void SetAlliance(AllianceModel alliance)
        {
            if (Alliance != null)
            {
                Alliance.NationCollectionUpdateEvent -= HandleNationCollectionUpdateEvent;
                Alliance.GetTechTree().TechTreeUpdateEvent -= HandleTechTreeUpdateEvent;
            }

            Alliance = alliance;

            Alliance.NationCollectionUpdateEvent += HandleNationCollectionUpdateEvent;
            Alliance.GetTechTree().TechTreeUpdateEvent += HandleTechTreeUpdateEvent;
            Alliance.GetGameModel().GetMenuSwitcherRelay().RegisterSender(this);

            if (AllianceAssignedEvent != null)
                AllianceAssignedEvent(this, new EventArgs());

            // Material and weapon bar depend on the alliance, so they are rebuilt once it is
            // stored.
            RefreshDisplay();
        }

        /// <summary>
        /// Requires an alliance, as it is dereferenced without a check. Stops any running cobalt
        /// coroutine on the view, drops the event subscriptions, empties the arsenal and hides the
        /// bar and progress display.
        /// </summary>
        public void RemoveAlliance()
        {
            view.StartCobaltCoroutineKiller();

            Alliance.GetTechTree().TechTreeUpdateEvent -= HandleTechTreeUpdateEvent;
            Alliance.NationCollectionUpdateEvent -= HandleNationCollectionUpdateEvent;
            Alliance = null;

            // A nation in an ordinary state becomes idle; destroyed stays destroyed, and cobalt
            // and dirtybomb keep running.
            if (CurrentState != NationState.States.destroyed && CurrentState != NationState.States.cobalt
                &&
                CurrentState != NationState.States.dirtybomb)
            {
                CurrentState = NationState.States.idle;
            }
            else if (CurrentState == NationState.States.cobalt && cobaltStateMemory != NationState.States.destroyed)
            {
                // A nation losing its alliance during cobalt should come back idle when the hit
                // ends, unless it was destroyed meanwhile, so only the remembered state is
                // changed.
                cobaltStateMemory = NationState.States.idle;
            }

            arsenal.Clear();

            view.HideBarAndProgress();
            UpdateWeaponBar();

            FlaggedForHighlighting = false;
        }

        /// <summary>
        /// Leaves the alliance, forces idle directly through the NationState (bypassing the
        /// CurrentState setter's redirect during cobalt or dirtybomb), and updates visuals before
        /// the components are dropped.
        /// </summary>
        public void Reset()
        {
            if (Alliance != null)
            {
                RemoveAlliance();
            }

            FlaggedForHighlighting = false;

            state.State = NationState.States.idle;
            UpdateMaterials();
            RefreshDisplay();

            UpdateWeaponBar();

            // After this point the CurrentState, Health, Arsenal and Alliance members dereference
            // null, so Reset must be the last call on this model until its components are created
            // again.
            _health = null;
            arsenal = null;
            state = null;
            isBurning = false;
            DestroyBurner();
            view.Reset();
        }

        /// <summary>
        /// Order matters only for visuals: materials first, then the weapon bar contents, then the
        /// bar itself when the player has unlocked it.
        /// </summary>
        public void RefreshDisplay()
        {
            UpdateMaterials();

            UpdateWeaponBar();
            ShowWeaponBar();
        }

        /// <summary>
        /// Idle, active and getaquired use the neutral material, which the graphics manager chooses
        /// from the alliance, possibly null; destroyed uses the destroy material; every other state
        /// falls through to the busy rules below.
        /// </summary>
        public void UpdateMaterials()
        {
            if (CurrentState == NationState.States.idle || CurrentState == NationState.States.active ||
                CurrentState == NationState.States.getaquired)
            {
                _nationMaterial = graphicsManager.NationNeutral(Alliance);
            }
            else if (CurrentState == NationState.States.destroyed)
            {
                _nationMaterial = graphicsManager.NationDestroy;
            }
            else
            {
                if (Alliance != null)
                {
                    // With the weapon display unlocked, researching and aquiring show the busy
                    // material. Otherwise only a human alliance gets it, so an AI nation in those
                    // cases keeps whatever material it had before.
                    if (Alliance.GetPlayer().IsWeaponDisplayUnlocked &&
                        (CurrentState == NationState.States.researching ||
                            CurrentState == NationState.States.aquiring))
                    {
                        _nationMaterial = graphicsManager.NationBusy(Alliance);
                    }
                    else
                    {
                        if (Alliance != null && Alliance.IsHuman)
                        {
                            _nationMaterial = graphicsManager.NationBusy(Alliance);
                        }
                    }
                }
                else
                {
                    _nationMaterial = graphicsManager.NationNeutral(Alliance);
                    Debug.Log("NULL Alliance");
                }
            }

            // Overlay priority is highlight, then cobalt, then dirtybomb, then burning, then
            // destroyed; with none of these the overlay is switched off.
            if (FlaggedForHighlighting)
            {
                _overlayMaterial = graphicsManager.OverlayHighlight;
                _isOverlayActive = true;
            }
            else if (CurrentState == NationState.States.cobalt)
            {
                _overlayMaterial = graphicsManager.OverlayCobalt;
                _isOverlayActive = true;
            }
            else if (CurrentState == NationState.States.dirtybomb)
            {
                _overlayMaterial = graphicsManager.OverlayDirty;
                _isOverlayActive = true;
            }
            else if (isBurning)
            {
                _overlayMaterial = graphicsManager.OverlayBurned;
                _isOverlayActive = true;
            }
            else if (CurrentState == NationState.States.destroyed)
            {
                _overlayMaterial = graphicsManager.OverlayDestroyed;
                _isOverlayActive = true;
            }
            else
            {
                _isOverlayActive = false;
            }

            // Burning then overrides the choice above, including the highlight: for example, a
            // burning, highlighted, non-destroyed nation ends with the burned overlay, and a
            // burning destroyed one with the destroyed overlay.
            if (isBurning && CurrentState != NationState.States.destroyed)
            {
                _overlayMaterial = graphicsManager.OverlayBurned;
                _isOverlayActive = true;
            }
            else if (isBurning && CurrentState == NationState.States.destroyed)
            {
                _overlayMaterial = graphicsManager.OverlayDestroyed;
                _isOverlayActive = true;
            }

            if (MaterialChanged != null)
                MaterialChanged();
        }

        /// <summary>
        /// The bar is shown only for an alliance whose player has unlocked the weapon display;
        /// nothing here hides it again.
        /// </summary>
        public void ShowWeaponBar()
        {
            if (Alliance != null && Alliance.GetPlayer().IsWeaponDisplayUnlocked)
            {
                view.ShowWeaponBar();
            }
        }

        public void UpdateWeaponBar()
        {
            view.UpdateWeaponBar();
        }

        public void SetOutlineActive()
        {
            view.SetOutline(true);
        }

        public void SetOutlineInactive()
        {
            view.SetOutline(false);
        }

        /// <summary>
        /// Asks the menu relay for a prospective impact alert only when a listener is attached,
        /// then lets the view show its own warning either way.
        /// </summary>
        public void ReceiveAttackWarning(Weapon weapon)
        {
            if (MenuSwitcherRelayEvent != null)
            {
                var args = new MenuSwitcherRelayArgs();
                args.Type = MenuSwitcherRelayArgs.RelayTypes.RequestAlert;
                args.Alert = new ProspectiveImpactAlert();
                MenuSwitcherRelayEvent(this, args);
            }

            view.ReceiveAttackWarning();
        }

        /// <summary>
        /// Does nothing once destroyed. Calls NationHealth.ReceiveDamage once per point, so a
        /// damage of 0 or less leaves health unchanged; for example, health 3 with damage 2 leaves
        /// 1, and damage 3 reaches 0 and destroys the nation.
        /// </summary>
        public void ReceiveDamage(int damage = 1)
        {
            if (CurrentState != NationState.States.destroyed)
            {
                for (int i = 0; i < damage; i++)
                {
                    _health.ReceiveDamage();
                }

                // On reaching zero, any research branch lock is released, the cobalt coroutine is
                // stopped, counters are zeroed, rings, expander, radial and progress bar are
                // removed, and the alliance loses the nation.
                if (_health.Health <= 0)
                {
                    AbortResearching();
                    view.StartCobaltCoroutineKiller();
                    // Assigning destroyed through the setter during cobalt or dirtybomb only
                    // writes the matching memory field, so the hit keeps running and ends in the
                    // destroyed state.
                    if (CurrentState != NationState.States.cobalt)
                    {
                        CurrentState = NationState.States.destroyed;
                    }
                    else
                    {
                        cobaltStateMemory = NationState.States.destroyed;
                    }

                    if (CurrentState != NationState.States.dirtybomb)
                    {
                        CurrentState = NationState.States.destroyed;
                    }
                    else
                    {
                        dirtyStateMemory = NationState.States.destroyed;
                    }

                    _numAttacksOverall = 0;
                    _numExpansions = 0;

                    DestroyRings();
                    DestroyExpander();
                    CloseRadial();
                    view.DeactivateProgressBar();
                    UpdateMaterials();

                    if (Alliance != null)
                    {
                        Alliance.LooseNation(this);
                    }
                }

                // Marks the alliance dirty after every non-fatal hit too, provided the nation
                // still has an alliance at this point.
                if (Alliance != null)
                {
                    Alliance.SetDirtyFlag();
                }
            }
        }

        /// <summary>
        /// Clears attack rings and expansion, then hands the burn wave's count, reach, origin and
        /// last-step flag to the view, which runs the burn.
        /// </summary>
        public void SiloBurnerHit(int currentBurnCount, int reach, INationView originNation, bool isLast)
        {
            DestroyRings();
            DestroyExpander();
            view.StartSiloBurn(currentBurnCount, reach, originNation, isLast);

            if (SiloBurnerImpactEvent != null)
                SiloBurnerImpactEvent(this, new EventArgs());
        }

        /// <summary>
        /// Aborts research and removes rings and expansion before switching to cobalt, so no branch
        /// lock or expansion survives the hit.
        /// </summary>
        public void CobaltHit()
        {
            AbortResearching();

            DestroyRings();
            DestroyExpander();

            // A second cobalt hit keeps the first remembered state instead of remembering cobalt
            // itself. If the nation is under dirtybomb, the setter below only records cobalt in
            // dirtyStateMemory and the state stays dirtybomb.
            if (CurrentState != NationState.States.cobalt)
            {
                cobaltStateMemory = CurrentState;
            }

            CurrentState = NationState.States.cobalt;
            view.CobaltHit();

            if (CobaltImpactEvent != null)
                CobaltImpactEvent(this, new EventArgs());
        }

        /// <summary>
        /// Ends a cobalt hit: a nation that was destroyed during it is given up by its alliance,
        /// and the remembered state becomes current again.
        /// </summary>
        public void OnCobaltHitDone()
        {
            if (cobaltStateMemory == NationState.States.destroyed && Alliance != null)
            {
                Alliance.LooseNation(this);
            }

            // Written straight to the NationState because the CurrentState setter, still seeing
            // cobalt, would only store the value back into cobaltStateMemory.
            state.State = cobaltStateMemory;
            UpdateMaterials();
            RefreshDisplay();

            if (Alliance != null)
            {
                Alliance.SetDirtyFlag();
            }
        }

        /// <summary>
        /// The alliance loses the nation at once, unlike cobalt, and no prior state is remembered;
        /// later writes through the setter go to dirtyStateMemory.
        /// </summary>
        public void DirtyHit()
        {
            AbortResearching();

            DestroyRings();
            DestroyExpander();

            if (Alliance != null)
            {
                Alliance.LooseNation(this);
            }

            CurrentState = NationState.States.dirtybomb;

            if (DirtyImpactEvent != null)
                DirtyImpactEvent(this, new EventArgs());
        }

        #endregion setter

        /// <summary>
        /// These ring, expander and burner methods only forward to the view.
        /// </summary>
        public void DisplayRings(bool regularattack)
        {
            view.DisplayRings(regularattack);
        }

        public void DisplayTridentRings(int circleIndex = 0)
        {
            view.DisplayTridentRings(circleIndex);
        }

        public void DestroyRings()
        {
            view.DestroyRings();
        }

        public void DestroyTridentRings()
        {
            view.DestroyTridentRings();
        }

        public void DestroyExpander()
        {
            view.DestroyExpander();
        }

        public void DestroyBurner()
        {
            view.DestroyBurner();
        }

        /// <summary>
        /// Setup and RefreshDisplay updates both redraw this nation; every other update type is
        /// ignored.
        /// </summary>
        private void HandleNationCollectionUpdateEvent(object sender, NationCollectionUpdateArgs e)
        {
            switch (e.Type)
            {
                case NationCollectionUpdateArgs.UpdateType.Setup:
                case NationCollectionUpdateArgs.UpdateType.RefreshDisplay:
                    RefreshDisplay();
                    break;
            }
        }

        public void SetCapitalStats(Transform emblem)
        {
            isCapital = true;
            Arsenal.AdditionalRocketCapacity = 1;
            // Doubles the current health, not the maximum. For example 3 becomes 6. A later
            // RecalculateMaxHealth raises it by half, so the bonus stays.
            NationHealth.Health *= 2;
            emblem.gameObject.SetActive(true);
            // The emblem is lifted 1.2 units along the direction from the world origin to the
            // nation and faces outward along it; for a nation at (0, 10, 0) it sits at (0, 11.2,
            // 0).
            Vector3 upVector = viewTransform.position.normalized;
            emblem.transform.position = viewTransform.position + upVector.normalized * 1.2f;
            emblem.rotation = Quaternion.LookRotation(upVector);
        }

        /// <summary>
        /// Capacity changes recompute the arsenal and show the bar, health changes recompute
        /// maximum health, and display refreshes redraw everything; other update types are ignored.
        /// </summary>
        private void HandleTechTreeUpdateEvent(object sender, AI.TechTreeUpdateArgs e)
        {
            switch (e.Type)
            {
                case AI.TechTreeUpdateArgs.UpdateTypes.RecalculateWeaponBarCapacity:
                    arsenal.RecalculateCapacity();
                    ShowWeaponBar();
                    break;
                case AI.TechTreeUpdateArgs.UpdateTypes.RecalculateMaxHealth:
                    _health.RecalculateMaxHealth();
                    break;
                case AI.TechTreeUpdateArgs.UpdateTypes.RefreshWeaponBarDisplay:
                    RefreshDisplay();
                    break;
            }
        }

        public bool HasWeaponOfType(Weapon.WeaponType type)
        {
            return arsenal.HasWeaponOfType(type);
        }

        public int TotalRockets
        {
            get
            {
                return arsenal.TotalRockets;
            }
        }

        public int NumWeaponsOfType(Weapon.WeaponType type)
        {
            return arsenal.NumWeaponsOfType(type);
        }

        public int NumExpansions
        {
            get
            {
                return _numExpansions;
            }
        }

        public int NumAttacksOverall
        {
            get
            {
                return _numAttacksOverall;
            }
        }

        /// <summary>
        /// The destroyed event carries null arguments and is raised only for a human alliance.
        /// </summary>
        private void CloseRadial()
        {
            if (Alliance != null && Alliance.IsHuman)
            {
                if (NationDestroyedEvent != null)
                    NationDestroyedEvent(this, null);
            }
        }

        /// <summary>
        /// Compares squared distances to avoid a square root: a target 30 units away gives 900,
        /// below 35 squared (1225), so it is in reach.
        /// </summary>
        public bool CheckAttackPossibilityTrident(Vector3 target)
        {
            float distance;

            distance = (target - viewTransform.position).sqrMagnitude;
            if (distance < Math.Pow(35f, 2f))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests distance bands from the outside in: beyond 95 units nothing reaches; beyond
        /// REACH_ICBM only an upgraded ICBM does; beyond REACH_IRBM an ICBM; beyond REACH_CRUISE an
        /// IRBM or ICBM; beyond 10 any of the three; within 10 units the answer is false.
        /// </summary>
        public bool CheckAttackPossibility(Vector3 target)
        {
            bool response = false;

            float distance;

            distance = (target - viewTransform.position).sqrMagnitude;

            if (distance > Math.Pow(95f, 2f))
            {
                response = false;
            }
            else if (distance > Math.Pow(AI.AISettings.REACH_ICBM, 2f))
            {
                // Only this band reads the tech tree, so only here does a missing alliance matter.
                if (Alliance == null)
                {
                    Debug.Log("NULL Alliance");
                    return false;
                }
                else if (Alliance.GetTechTree().Icbmupgrade && arsenal.HasWeaponOfType(Weapon.WeaponType.ICBM))
                {
                    response = true;
                }
            }
            else if (distance > Math.Pow(AI.AISettings.REACH_IRBM, 2f))
            {
                if (arsenal.HasWeaponOfType(Weapon.WeaponType.ICBM))
                {
                    response = true;
                }
            }
            else if (distance > Math.Pow(AI.AISettings.REACH_CRUISE, 2f))
            {
                if (arsenal.HasWeaponOfType(Weapon.WeaponType.IRBM))
                {
                    response = true;
                }
                else if (arsenal.HasWeaponOfType(Weapon.WeaponType.ICBM))
                {
                    response = true;
                }
            }
            else if (distance > Math.Pow(10f, 2f))
            {
                if (arsenal.HasWeaponOfType(Weapon.WeaponType.Cruise))
                {
                    response = true;
                }
                else if (arsenal.HasWeaponOfType(Weapon.WeaponType.IRBM))
                {
                    response = true;
                }
                else if (arsenal.HasWeaponOfType(Weapon.WeaponType.ICBM))
                {
                    response = true;
                }
            }

            return response;
        }

        /// <summary>
        /// Tests only the longest-range weapon held: with an ICBM in the arsenal, IRBM and cruise
        /// reach are never checked. An upgraded ICBM reaches below 98 units, and there is no
        /// minimum distance here.
        /// </summary>
        public bool CanReachLocation(Vector3 locationToReach)
        {
            bool canReach = false;
            float distance = (locationToReach - viewTransform.position).sqrMagnitude;

            if (arsenal.HasWeaponOfType(Weapon.WeaponType.ICBM))
            {
                if (Alliance.GetTechTree().Icbmupgrade && distance < Math.Pow(98f, 2))
                {
                    canReach = true;
                }
                else if (distance < Math.Pow(AI.AISettings.REACH_ICBM, 2))
                {
                    canReach = true;
                }
            }
            else if (arsenal.HasWeaponOfType(Weapon.WeaponType.IRBM))
            {
                if (distance < Math.Pow(AI.AISettings.REACH_IRBM, 2))
                {
                    canReach = true;
                }
            }
            else if (arsenal.HasWeaponOfType(Weapon.WeaponType.Cruise))
            {
                if (distance < Math.Pow(AI.AISettings.REACH_CRUISE, 2))
                {
                    canReach = true;
                }
            }

            return canReach;
        }

        public Weapon CheckForAttack()
        {
            return null;
        }

        /// <summary>
        /// Marks this nation for the highlight overlay and recomputes its materials.
        /// </summary>
        public void Select()
        {
            FlaggedForHighlighting = true;
            UpdateMaterials();
        }

        /// <summary>
        /// Moves the highlight from this nation to every neighbor that can be highlighted or was
        /// destroyed, and returns whether any neighbor was marked.
        /// </summary>
        public bool HighlightNeighbors()
        {
            bool response = false;

            FlaggedForHighlighting = false;
            NationModel nation = null;

            foreach (NationView n in state.AllNeighbors)
            {
                nation = n.GetModel();
                if (nation.CanBeHighlighted || nation.WasDestroyed)
                {
                    nation.FlaggedForHighlighting = true;
                    response = true;
                    nation.UpdateMaterials();
                }
            }

            UpdateMaterials();
            return response;
        }

        /// <summary>
        /// Clears the highlight on this nation and all neighbors; a null neighbor list is treated
        /// as empty.
        /// </summary>
        public void DeselectWithNeighbors()
        {
            FlaggedForHighlighting = false;
            NationModel neighbor = null;

            foreach (var nationView in state.AllNeighbors ?? Enumerable.Empty<NationView>())
            {
                neighbor = nationView.GetModel();

                neighbor.FlaggedForHighlighting = false;
                neighbor.UpdateMaterials();
            }
            UpdateMaterials();
        }

        /// <summary>
        /// Sets building before the alliance check, so a nation without an alliance returns early
        /// still in the building state.
        /// </summary>
        public void BuildRocket(AI.Agent agent, Weapon.WeaponType weaponType)
        {
            CurrentState = NationState.States.building;

            // Counts per weapon type, indexed by the enum value, so weaponType must cast to 0, 1
            // or 2.
            int[] numOfWeaponsToBuild = new int[3];
            numOfWeaponsToBuild[(int)weaponType]++;
            if (Alliance == null)
            {
                Debug.Log("NULL Alliance");
                return;
            }
            // dual cruise case
            if (weaponType == Weapon.WeaponType.Cruise &&
                Alliance.GetTechTree().Dualcruisebuild &&
                arsenal.TotalRockets + 1 < arsenal.TotalRocketCapacity)
            {
                // With the dual cruise upgrade a second cruise is queued when it still fits: 3
                // rockets and capacity 5 gives 4 < 5, so two are built; capacity 4 gives 4 < 4, so
                // only one.
                numOfWeaponsToBuild[(int)weaponType]++;
            }

            arsenal.NumOfWeaponsToBuild = numOfWeaponsToBuild;

            // Under dirtybomb the setter above only recorded building in memory, so this check
            // keeps the view from starting the build.
            if (CurrentState != NationState.States.destroyed && CurrentState != NationState.States.dirtybomb)
                View.BuildRocket(agent, weaponType);
        }

        public void OnRocketBuilt()
        {
            CleanUpAction();
        }

        /// <summary>
        /// Same flow as BuildRocket with a single weapon to remove and no alliance check; the view
        /// performs the disarm.
        /// </summary>
        public void DisarmRocket(AI.Agent agent, Weapon.WeaponType weaponType)
        {
            CurrentState = NationState.States.disarming;

            int[] numOfWeaponsToBuild = new int[3];
            numOfWeaponsToBuild[(int)weaponType]++;
            arsenal.NumOfWeaponsToDebuild = numOfWeaponsToBuild;

            if (CurrentState != NationState.States.destroyed && CurrentState != NationState.States.dirtybomb)
                view.DisarmRocket(agent, weaponType);
        }

        /// <summary>
        /// The arsenal reduction alert names the alliance, so a listener on the relay requires the
        /// nation to still have one.
        /// </summary>
        public void OnRocketDisarmed()
        {
            CleanUpAction();

            //emit spy report to menu switcher here
            if (MenuSwitcherRelayEvent != null)
            {
                var args = new MenuSwitcherRelayArgs();
                args.Type = MenuSwitcherRelayArgs.RelayTypes.RequestAlert;
                args.Alert = new ArsenalReductionAlert(Alliance.Name.ToString());
                MenuSwitcherRelayEvent(this, args);
            }
        }

        /// <summary>
        /// True only when this nation is active, the target is destroyed or idle, and the target is
        /// one of its neighbor models.
        /// </summary>
        public bool CanExpandTo(NationModel targetNation)
        {
            return (
                CurrentState == NationState.States.active &&
                (
                targetNation.CurrentState == NationState.States.destroyed ||
                targetNation.CurrentState == NationState.States.idle) &&
                AllNeighborModels.Contains(targetNation));
        }

        /// <summary>
        /// Checks only the target's state and that this nation is not destroyed or under dirtybomb,
        /// not adjacency. A refused request changes nothing and does not tell the agent. startWith
        /// is passed on to the view as the starting progress.
        /// </summary>
        public void ExpandTo(AI.Agent agent, NationModel targetNation, float startWith = 0)
        {
            bool request = false;

            if (targetNation.CurrentState == NationState.States.destroyed ||
                targetNation.CurrentState == NationState.States.idle)
            {
                if (CurrentState != NationState.States.destroyed && CurrentState != NationState.States.dirtybomb)
                {
                    request = true;
                }
            }

            if (request)
            {
                if (targetNation.CurrentState == NationState.States.destroyed)
                {
                    targetNation.ExpandOnDestroyed = true;
                }

                CurrentState = NationState.States.aquiring;
                view.ExpandTo(agent, targetNation, startWith);
                // The target is marked getaquired right away, so a second expansion attempt sees
                // it as taken and is rejected; the view has read its state to time the expansion.
                targetNation.CurrentState = NationState.States.getaquired;
            }
        }

        /// <summary>
        /// Counts the expansion, ends the action, and for a human alliance checks whether the new
        /// nation completes a continent.
        /// </summary>
        public void OnExpanded(NationModel targetNation)
        {
            _numExpansions++;
            CleanUpAction();

            if (Alliance != null && Alliance.IsHuman && targetNation != null)
            {
                UnlockManager.Instance.CheckContinentConquer(targetNation);
            }
        }

        /// <summary>
        /// A finished burn leaves the nation destroyed; CleanUpAction then keeps that state and
        /// only updates the bars and alliance.
        /// </summary>
        public void OnBurn(NationModel targetNation)
        {
            isBurning = false;
            CurrentState = NationState.States.destroyed;
            CleanUpAction();
        }

        /// <summary>
        /// Locking the branch on the alliance's tech tree keeps other nations from researching it
        /// at the same time; the branch is remembered so the lock can be released later.
        /// </summary>
        public void Research(AI.Agent agent, AI.TechTree.Branches branch, float startWith = 0)
        {
            CurrentState = NationState.States.researching;
            if (Alliance == null)
            {
                Debug.Log("NULL Alliance");
                return;
            }
            Alliance.GetTechTree().LockBranch(branch);
            currentlyResearching = branch;

            if (CurrentState != NationState.States.destroyed || CurrentState != NationState.States.dirtybomb)
                view.Research(agent, branch, startWith);
        }

        /// <summary>
        /// Resetting to NOT_SET means a later AbortResearching finds nothing to release.
        /// </summary>
        public void OnReseached()
        {
            if (Alliance != null && (int)currentlyResearching > 99)
            {
                Alliance.GetTechTree().ReleaseBranch(currentlyResearching);
            }
            currentlyResearching = AI.TechTree.Branches.NOT_SET;
            CleanUpAction();
        }

        /// <summary>
        /// Common end of every action: ordinary states return to active, or to idle without an
        /// alliance, while destroyed, cobalt and dirtybomb are left untouched.
        /// </summary>
        private void CleanUpAction()
        {
            if (CurrentState != NationState.States.destroyed && CurrentState != NationState.States.cobalt
                &&
                CurrentState != NationState.States.dirtybomb)
            {
                if (Alliance != null)
                {
                    CurrentState = NationState.States.active;
                }
                else
                {
                    CurrentState = NationState.States.idle;
                }
            }

            view.DeactivateProgressBar();
            view.UpdateWeaponBar();
            if (Alliance != null)
            {
                Alliance.SetDirtyFlag();
            }
        }

        /// <summary>
        /// Releases the lock only for a nation that is researching and still holds a branch.
        /// </summary>
        private void AbortResearching()
        {
            if (CurrentState == NationState.States.researching &&
                currentlyResearching != AI.TechTree.Branches.NOT_SET)
            {
                Alliance.GetTechTree().ReleaseBranch(currentlyResearching);
                currentlyResearching = AI.TechTree.Branches.NOT_SET;
            }
        }

        /// <summary>
        /// Picks a weapon from the true distance, not its square. Beyond REACH_ICBM only an
        /// upgraded ICBM below 98 units qualifies; nearer bands prefer the shortest-range weapon
        /// that reaches, so at a cruise distance a cruise is used before an IRBM or ICBM.
        /// </summary>
        public bool RequestRocketLaunch(AI.Agent agent, Vector3 target, NationModel targetNation)
        {
            bool response = false;
            Weapon.WeaponType type = Weapon.WeaponType.NONE;
            float distance = (target - view.GetGameObjectTransform().position).magnitude;

            if (distance > AI.AISettings.REACH_ICBM)
            {
                if (Alliance.GetTechTree().Icbmupgrade && arsenal.HasWeaponOfType(Weapon.WeaponType.ICBM))
                {
                    if (distance < 98)
                    {
                        type = Weapon.WeaponType.ICBM;
                    }
                }
            }
            else if (distance > AI.AISettings.REACH_IRBM)
            {
                if (arsenal.HasWeaponOfType(Weapon.WeaponType.ICBM))
                {
                    type = Weapon.WeaponType.ICBM;
                }
            }
            else if (distance > AI.AISettings.REACH_CRUISE)
            {
                if (arsenal.HasWeaponOfType(Weapon.WeaponType.IRBM))
                {
                    type = Weapon.WeaponType.IRBM;
                }
                else if (arsenal.HasWeaponOfType(Weapon.WeaponType.ICBM))
                {
                    type = Weapon.WeaponType.ICBM;
                }
            }
            else if (distance > 10)
            {
                if (arsenal.HasWeaponOfType(Weapon.WeaponType.Cruise))
                {
                    type = Weapon.WeaponType.Cruise;
                }
                else if (arsenal.HasWeaponOfType(Weapon.WeaponType.IRBM))
                {
                    type = Weapon.WeaponType.IRBM;
                }
                else if (arsenal.HasWeaponOfType(Weapon.WeaponType.ICBM))
                {
                    type = Weapon.WeaponType.ICBM;
                }
            }

            if (type == Weapon.WeaponType.NONE)
            {
                response = false;
            }
            else
            {
                // The launch takes the tech tree's upgrade for the chosen type; the view decides
                // whether it actually succeeds.
                response = view.RequestRocketLaunch(target, Alliance.GetTechTree().GetWeaponUpgrade(type), type, this, targetNation);
            }

            // A launch adds to the attack count and enters cooldown with the post-launch wait; a
            // failure tells the agent so it can move on.
            if (response)
            {
                _numAttacksOverall++;
                CurrentState = NationState.States.cooldown;
                view.WaitAfterLaunch(agent, AI.AISettings.WAIT_AFTER_LAUNCH_TIME);
            }
            else
            {
                if (agent != null)
                {
                    agent.OnCurrentActFailed();
                }
            }
            return response;
        }

        public void OnLaunched()
        {
            CleanUpAction();
        }

        /// <summary>
        /// Requires a cruise in stock and a live intercept target. Against a HyperSonic weapon,
        /// matched by exact type, a random draw below AI_HYPERSONIC_MISS_FACTOR fires a
        /// deliberately missing interceptor.
        /// </summary>
        public void RequestInterceptorLaunch(AI.Agent agent, Weapon weapon)
        {
            if (arsenal.HasWeaponOfType(Weapon.WeaponType.Cruise) && weapon.InterceptTargetGO != null)
            {
                if (weapon.GetType() == typeof(HyperSonic))
                {
                    if (GameModel.Random.NextDouble() < AI.AISettings.AI_HYPERSONIC_MISS_FACTOR)
                    {
                        GetRocketBase().FireInterceptRocketToMissTarget(weapon.InterceptTargetGO, Alliance.GetTechTree().Cruiseupgrade);
                    }
                    else
                    {
                        GetRocketBase().FireInterceptRocket(weapon.InterceptTargetGO, Alliance.GetTechTree().Cruiseupgrade);
                    }
                }
                else
                {
                    GetRocketBase().FireInterceptRocket(weapon.InterceptTargetGO, Alliance.GetTechTree().Cruiseupgrade);
                }

                // The target is flagged so no other nation spends an interceptor on it, and one
                // cruise is taken from the arsenal.
                weapon.FlagForInterception();
                arsenal.RemoveWeapon(Weapon.WeaponType.Cruise);
                CurrentState = NationState.States.cooldown;
                view.WaitAfterLaunch(agent, AI.AISettings.WAIT_AFTER_LAUNCH_TIME);
            }
            else
            {
                if (agent != null)
                {
                    agent.OnCurrentActFailed();
                }
            }
        }

        /// <summary>
        /// Without a cruise no interception is possible, so no scan is made. Otherwise returns true
        /// at the first rocket or aircraft within 42 units that is not already flagged for
        /// interception.
        /// </summary>
        public bool CheckForEnemyRocket()
        {
            if (arsenal.HasWeaponOfType(Weapon.WeaponType.Cruise))
            {
                // fixed this to use its own funtions, with fixed ranges (42)
                GameObject[] rockets = GameObject.FindGameObjectsWithTag("rocket");

                foreach (GameObject rocketGo in rockets)
                {
                    if ((rocketGo.transform.position - Transform.position).magnitude < 42)
                    {
                        NRocket rocket = rocketGo.GetComponent<NRocket>();

                        // Unity's Object bool conversion is false for a missing component, so
                        // untagged script objects are skipped.
                        if (rocket && !rocket.IsFlaggedForInterception)
                        {
                            // A dirty rocket counts until it lands, whatever its alliance; any
                            // other rocket counts only if it belongs to another alliance.
                            if (rocket.GetType() == typeof(DirtyRocket))
                            {
                                if (!rocket.landed)
                                {
                                    return true;
                                }
                            }
                            else if (rocket.alliance != Alliance)
                            {
                                return true;
                            }
                        }
                    }
                }


                GameObject[] aircrafts = GameObject.FindGameObjectsWithTag("air");

                foreach (GameObject aircraftGo in aircrafts)
                {
                    if ((aircraftGo.transform.position - Transform.position).magnitude < 42)
                    {
                        Aircraft air = aircraftGo.GetComponentInParent<Aircraft>();

                        if (air)
                        {
                            // Cloaked aircraft are ignored, as are friendly ones and those already
                            // being intercepted.
                            if (!air.IsFlaggedForInterception && air.alliance != Alliance && !air.cloacked)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            Debug.LogError("GO with air tag has no Aircraft Script");
                        }
                    }
                }

                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks for enemy Aircrafts &amp; Cruises to target for defending the Nation.
        /// 
        /// </summary>
        public void RequestQuickDefend()
        {
            // Picks the nearest enemy rocket or aircraft within 42 units and fires one interceptor
            // at it, passing no agent, so a failed launch reports to no one.
            isAttackingPlayer = false;

            GameObject target = null;
            var rockets = new List<KeyValuePair<GameObject, float>>();

            if (arsenal.HasWeaponOfType(Weapon.WeaponType.Cruise))
            {
                // fixed this to use its own funtions, with fixed ranges (42)
                GameObject[] rocketGOs = GameObject.FindGameObjectsWithTag("rocket");

                foreach (GameObject rocketGo in rocketGOs)
                {
                    if ((rocketGo.transform.position - Transform.position).magnitude < 42)
                    {
                        NRocket rocket = rocketGo.GetComponent<NRocket>();

                        // Rockets without an alliance are skipped here, unlike in
                        // CheckForEnemyRocket.
                        if (rocket && !rocket.IsFlaggedForInterception && rocket.alliance != null && rocket.alliance != Alliance)
                        {
                            rockets.Add(
                                new KeyValuePair<GameObject, float>(rocketGo,
                                (rocketGo.transform.position - view.GetGameObjectTransform().position).magnitude));


                            if (rocket.targetNation.Alliance != null && rocket.targetNation.Alliance == Alliance)
                            {
                                isAttackingPlayer = true;
                            }
                        }
                    }
                }

                var aircrafts = GetAircraftList(view.GetGameObjectTransform().position, true);

                Debug.Log("Bomberlist lenght: " + aircrafts.Count);

                // When any threat aims at this alliance, only those threats remain candidates;
                // rockets and aircraft aimed elsewhere or at free nations are dropped.
                if (isAttackingPlayer)
                {
                    for (int i = rockets.Count - 1; i >= 0; i--)
                    {
                        if (rockets[i].Key.GetComponent<NRocket>().targetNation.Alliance != null)
                        {
                            if (rockets[i].Key.GetComponent<NRocket>().targetNation.Alliance == Alliance)
                            {
                                continue;
                            }
                            else
                            {
                                rockets.RemoveAt(i);
                            }
                        }
                        else
                        {
                            rockets.RemoveAt(i);
                        }
                    }

                    for (int i = aircrafts.Count - 1; i >= 0; i--)
                    {
                        Aircraft air = aircrafts.Keys.ElementAt(i).GetComponentInParent<Aircraft>();
                        if (air == null || air.targetNation.Alliance == null || air.targetNation.Alliance != Alliance)
                        {
                            Debug.Log("Removing Bomber");

                            aircrafts.Remove(aircrafts.Keys.ElementAt(i));
                        }
                    }
                }

                rockets.Sort((KeyValuePair <GameObject, float> firstPair, KeyValuePair <GameObject, float> nextPair) =>
                    {
                        // sorts from lowest to highest
                        return firstPair.Value.CompareTo(nextPair.Value);
                    });

                List<KeyValuePair<GameObject, float>> aircraftList = aircrafts.ToList();

                aircraftList.Sort((KeyValuePair <GameObject, float> firstPair, KeyValuePair <GameObject, float> nextPair) =>
                    {
                        return firstPair.Value.CompareTo(nextPair.Value);
                    });

                // A rocket is the default target and an aircraft replaces it only when strictly
                // closer: a rocket at 20 and an aircraft at 15 gives the aircraft, while a tie
                // keeps the rocket.
                if (rockets.Count > 0)
                {
                    target = rockets[0].Key;
                }
                if (aircraftList.Count > 0)
                {
                    if (rockets.Count <= 0 || aircraftList[0].Value < rockets[0].Value)
                    {
                        target = aircraftList[0].Key;
                    }
                }

                if (target != null)
                {
                    // Aircraft tags can sit on child objects, so the Weapon is also looked up on
                    // the parents.
                    Weapon w = target.GetComponent<Weapon>();
                    if (w == null)
                    {
                        w = target.GetComponentInParent<Weapon>();
                    }
                    RequestInterceptorLaunch(null, w);
                }
                else
                {
                    Debug.Log("there are no more rockets to defend against");
                }
            }
        }

        /// <summary>
        /// Same scan as RequestQuickDefend uses, without touching isAttackingPlayer.
        /// </summary>
        public Dictionary<GameObject, float> GetAircrafts(Vector3 ownPosition)
        {
            return GetAircraftList(ownPosition, false);
        }

        /// <summary>
        /// Maps each tagged object within 42 units of the given position to its distance. Keys are
        /// the tagged objects themselves, each returned once by the tag search, so Add never meets
        /// a duplicate key.
        /// </summary>
        private Dictionary<GameObject, float> GetAircraftList(Vector3 ownPosition, bool setAttacking)
        {
            var aircrafts = GameObject.FindGameObjectsWithTag("air");

            var aircraftsInRange = new Dictionary<GameObject, float>();

            foreach (GameObject aircraftGo in aircrafts)
            {
                if ((aircraftGo.transform.position - ownPosition).magnitude < 42)
                {
                    var air = aircraftGo.GetComponentInParent<Aircraft>();
                    if (air != null)
                    {
                        if (!air.IsFlaggedForInterception && air.alliance != null && air.alliance != Alliance && !air.cloacked)
                        {
                            aircraftsInRange.Add(aircraftGo,
                                (aircraftGo.transform.position - ownPosition).magnitude);

                            if (setAttacking)
                            {
                                if (air.targetNation.Alliance != null && air.targetNation.Alliance == Alliance)
                                {
                                    isAttackingPlayer = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        Debug.Log("Aircraft tagged object has no Aircraft script");
                    }
                }
            }

            return aircraftsInRange;
        }

        #region getters

        public int Health
        {
            get { return _health.Health; }
        }

        public NationHealth NationHealth
        {
            get { return _health; }
        }

        public NationArsenal Arsenal
        {
            get { return arsenal; }
        }

        /// <summary>
        /// The setter runs its capital checks on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public NationState.States CurrentState
        {
            get { return state.State; }
            set
            {
                // While cobalt or dirtybomb is active a new value only goes to the matching memory
                // field, so the hit's end restores it; any real change also recomputes materials.
                if (value != state.State)
                {
                    if (state.State == NationState.States.cobalt)
                    {
                        cobaltStateMemory = value;
                    }
                    else if (state.State == NationState.States.dirtybomb)
                    {
                        dirtyStateMemory = value;
                    }
                    else
                    {
                        state.State = value;
                    }
                    UpdateMaterials();
                }
                else if (value == NationState.States.getaquired)
                {
                    Debug.LogWarning("Double Acquirement in Progress on " + NationName);
                }

                // With an alliance, the lookup replaces this value with the alliance's capital
                // view, or null if none is listed, so the comparisons below match only the listed
                // capital.
                NationView viewToBeTested = view as NationView;

                if (Alliance != null)
                {
                    AI.AISettings.CAPITAL_NATIONS.TryGetValue(Alliance.Name, out viewToBeTested);
                }

                // Losing the capital downgrades every super weapon of the alliance, disables the
                // super weapon buttons for a human player and fades the alliance emblem to half
                // alpha.
                if (value == NationState.States.destroyed)
                {
                    if (IsCapital && Alliance != null && viewToBeTested == view)
                    {
                        var tree = Alliance.GetTechTree();
                        foreach (var kvp in tree.SuperWeapons)
                        {
                            kvp.Value.DowngradeWeaponState(kvp.Value.WeaponSlot);
                        }

                        if (Alliance != null && Alliance.IsHuman)
                        {
                            SuperWeaponController[] swC = Component.FindObjectsOfType<SuperWeaponController>();
                            foreach (SuperWeaponController sw in swC)
                            {
                                sw.DisableButtonCapitalDown();
                            }
                        }

                        Color color = Alliance.GetEmblemTransform().gameObject.GetComponent<tk2dSprite>().color;
                        color.a = 0.5f;
                        Alliance.GetEmblemTransform().gameObject.GetComponent<tk2dSprite>().color = color;
                    }
                }
                else if (IsCapital && viewToBeTested == view)
                {
                    // Any other state on the capital re-enables the buttons and restores the
                    // emblem's full alpha.
                    if (Alliance != null && Alliance.IsHuman)
                    {
                        SuperWeaponController[] swC = Component.FindObjectsOfType<SuperWeaponController>();
                        // The buttons show their weapons' states again instead of the capital down;
                        // one with a running research or build is refreshed when it ends.
                        foreach (SuperWeaponController sw in swC)
                        {
                            if (!sw.InProgress) sw.UpdateSuperButtonState(this, new ProgressbarMenu.ProgressbarMenuFinishedArgs());
                        }
                    }

                    if (Alliance != null)
                    {
                        Color color = Alliance.GetEmblemTransform().gameObject.GetComponent<tk2dSprite>().color;
                        color.a = 1f;
                        Alliance.GetEmblemTransform().gameObject.GetComponent<tk2dSprite>().color = color;
                    }
                }
            }
        }

        public Vector3 Position
        {
            get
            {
                return viewTransform.position;
            }
        }

        public String NationName
        {
            get
            {
                return viewTransform.name;
            }
        }

        public Transform Transform
        {
            get { return view.GetGameObjectTransform(); }
        }

        /// <summary>
        /// The alliance is kept on the NationState rather than on this model.
        /// </summary>
        public AllianceModel Alliance
        {
            get { return state.Alliance; }
            set { state.Alliance = value; }
        }

        public RocketBase GetRocketBase()
        {
            return view.GetRocketBase();
        }

        public Material NationMaterial
        {
            get
            {
                return _nationMaterial;
            }
        }

        public Material OverlayMaterial
        {
            get { return _overlayMaterial; }
        }

        public List<NationView> AllNeighbors
        {
            get { return state.AllNeighbors; }
        }

        /// <summary>
        /// Builds a new list on each call from the neighbor views' models.
        /// </summary>
        public List<NationModel> AllNeighborModels
        {
            get
            {
                var response = new List<NationModel>(state.AllNeighbors.Count);

                foreach (NationView view in state.AllNeighbors)
                {
                    response.Add(view.GetModel());
                }

                return response;
            }
        }

        public UsedAlliances.AllianceName GetLegacyAllianceName()
        {
            return view.GetLegacyAllianceName();
        }

        public List<NationView> GetLegacyNeighborViews()
        {
            return view.GetLegacyNeighborViews();
        }

        public int[] GetLegacyNumOfWeapons()
        {
            return view.GetLegacyNumOfWeapons();
        }

        public bool CanBeHighlighted
        {
            get { return state.CanBeHighlighted; }
        }

        public bool IsOverlayActive
        {
            get { return _isOverlayActive; }
        }

        public bool WasDestroyed
        {
            get { return state.WasDestroyed; }
        }

        public bool WasCobaltized
        {
            get { return state.WasCobaltized; }
        }

        public bool CanBuildRockets
        {
            get { return arsenal.CanBuildRockets; }
        }

        public bool CanBuildRocketOfType(Weapon.WeaponType type)
        {
            return arsenal.CanBuildRocketOfType(type);
        }

        /// <summary>
        /// True when any neighbor is free and not being acquired, under cobalt or under dirtybomb,
        /// or when any neighbor is destroyed.
        /// </summary>
        public bool CanExpand
        {
            get
            {
                bool response = false;

                for (int i = 0; i < state.AllNeighbors.Count; i++)
                {
                    if (state.AllNeighbors[i].GetModel().Alliance == null &&
                        state.AllNeighbors[i].GetModel().CurrentState != NationState.States.getaquired &&
                        state.AllNeighbors[i].GetModel().CurrentState != NationState.States.cobalt &&
                        state.AllNeighbors[i].GetModel().CurrentState != NationState.States.dirtybomb)
                    {
                        response = true;
                    }
                    else if (state.AllNeighbors[i].GetModel().CurrentState == NationState.States.destroyed)
                    {
                        response = true;
                    }
                }
                return response;
            }
        }
        #endregion

        #region Save/Load
        /// <summary>
        /// Requires the view to be a NationView, since progress and burn data are read from it.
        /// Load reads these same keys, so names must match in both.
        /// </summary>
        public void Save(System.Runtime.Serialization.SerializationInfo info)
        {
            NationView saveView = (NationView)view;

            info.AddValue("name", NationName);

            info.AddValue("ExpandOnDestroyed", ExpandOnDestroyed);
            info.AddValue("_numExpansions", _numExpansions);
            info.AddValue("_numAttacksOverall", _numAttacksOverall);
            info.AddValue("FlaggedForHighlighting", FlaggedForHighlighting);
            info.AddValue("isAttackingPlayer", isAttackingPlayer);
            info.AddValue("_isOverlayActive", _isOverlayActive);

            // A free nation is saved with the NOTSET alliance so Load finds no alliance and leaves
            // it free.
            if (Alliance != null)
            {
                info.AddValue("Alliance", Alliance.Name);
                info.AddValue("AllianceLocName", Alliance.LocName);
            }
            else
            {
                info.AddValue("Alliance", UsedAlliances.AllianceName.NOTSET);
                info.AddValue("AllianceLocName", "free Nation");
            }

            info.AddValue("state", state.State);
            info.AddValue("cobaltStateMemory", cobaltStateMemory);

            info.AddValue("_health", _health.Health);

            arsenal.Save(info);

            info.AddValue("progress", saveView.Progress);
            // Each busy state adds the data its restart needs: the expansion target name, the
            // researched branch, or the weapon type; cooldown needs only the progress.
            switch (state.State)
            {
                case NationState.States.aquiring:
                    info.AddValue("expansionTarget", saveView.ExpansionTargetName);
                    break;
                case NationState.States.researching:
                    info.AddValue("currentlyResearching", currentlyResearching);
                    break;
                case NationState.States.cooldown:
                    break;
                case NationState.States.building:
                case NationState.States.disarming:
                    info.AddValue("WeaponTypeToBuildOrDisarm", saveView.WeaponTypeToBuildOrDisarm);
                    break;

            }

            // Burn timers and the list of nations still to burn are written only while burning,
            // and Load reads them only then.
            info.AddValue("isBurning", isBurning);
            if (isBurning)
            {
                info.AddValue("view.burnWaiting", saveView.burnWaiting);
                info.AddValue("view.currentBurningTimer", saveView.currentBurningTimer);
                info.AddValue("view.currentSiloBurnCount", saveView.currentSiloBurnCount);
                info.AddValue("view.siloMaxBurnCount", saveView.siloMaxBurnCount);
                SaveLoadUtil.WriteNationNamesList(saveView.nextBurnNations, info, "nextBurnNations");
            }
        }

        /// <summary>
        /// Restores into the scene nation with the saved name and returns it, not this instance. A
        /// name with no matching view makes nationView null and the next line throws.
        /// </summary>
        public object Load(System.Runtime.Serialization.SerializationInfo info)
        {
            NationModel nation = null;

            string nationName = info.GetString("name");

            var nationView = GameModel.UnityNationViews.FirstOrDefault(n => n.GetModel().NationName == nationName);

            nation = nationView.GetModel();

            // The current alliance gives up the nation before the saved one acquires it, so it is
            // never held by two alliances.
            if (nation.Alliance != null)
            {
                nation.Alliance.LooseNation(nation);
            }

            UsedAlliances.AllianceName allianceName =
                (UsedAlliances.AllianceName)info.GetValue("Alliance", typeof(UsedAlliances.AllianceName));
            AllianceModel alliance = SaveLoadUtil.GetAllianceByName(allianceName);

            if (alliance != null)
            {
                alliance.AcquireNation(nation);
                nation.SetAlliance(alliance);
            }
            else
            {
                nation.Alliance = null;
            }

            nation.ExpandOnDestroyed = (bool)info.GetValue("ExpandOnDestroyed", typeof(bool));
            nation._numExpansions = (int)info.GetValue("_numExpansions", typeof(int));
            nation._numAttacksOverall = (int)info.GetValue("_numAttacksOverall", typeof(int));
            nation.FlaggedForHighlighting = (bool)info.GetValue("FlaggedForHighlighting", typeof(bool));
            nation.isAttackingPlayer = (bool)info.GetValue("isAttackingPlayer", typeof(bool));
            nation._isOverlayActive = (bool)info.GetValue("_isOverlayActive", typeof(bool));

            nation.arsenal.Load(info);

            // State, memory and health are written directly, skipping the setter's redirect,
            // material update and capital handling; afterLoad redraws later.
            nation.state.State = (NationState.States)info.GetValue("state", typeof(NationState.States));
            nation.cobaltStateMemory = (NationState.States)info.GetValue("cobaltStateMemory", typeof(NationState.States));
            nation._health.Health = (int)info.GetValue("_health", typeof(int));

            // Only nations with an alliance restart a running action, each resumed from its saved
            // progress with an agent from the matching minister.
            if (nation.Alliance != null)
            {
                float saveLoadProgress = (float)info.GetValue("progress", typeof(float));
                switch (nation.state.State)
                {
                    // Expansions are queued by name rather than started here, so the target is
                    // looked up only from the stored target name.
                    case NationState.States.aquiring:
                        SaveLoadMetaInfo.expansions.Add(new SaveLoadMetaInfo.ExpansionInfo(nation.NationName,
                            info.GetString("expansionTarget"), saveLoadProgress));
                        break;
                    // Research goes through Research, which locks the branch again and restores
                    // the researching state.
                    case NationState.States.researching:
                        AI.Agent agent =
                            SaveLoadUtil.getAgent(nation, AI.Subcommandante.Ministers.RESEARCH);
                        nation.Research(agent,
                            (AI.TechTree.Branches)info.GetValue("currentlyResearching", typeof(AI.TechTree.Branches))
                            , saveLoadProgress);
                        break;
                    case NationState.States.cooldown:
                        agent =
                            SaveLoadUtil.getAgent(nation, AI.Subcommandante.Ministers.DEFENSE);
                        nation.view.WaitAfterLaunch(agent, AI.AISettings.WAIT_AFTER_LAUNCH_TIME, saveLoadProgress);
                        break;
                    case NationState.States.building:
                        agent =
                            SaveLoadUtil.getAgent(nation, AI.Subcommandante.Ministers.DEFENSE);
                        nation.view.BuildRocket(agent,
                            (Weapon.WeaponType)info.GetValue("WeaponTypeToBuildOrDisarm", typeof(Weapon.WeaponType)),
                            saveLoadProgress);
                        break;
                    case NationState.States.disarming:
                        agent =
                            SaveLoadUtil.getAgent(nation, AI.Subcommandante.Ministers.DEFENSE);
                        nation.view.DisarmRocket(agent,
                            (
                                Weapon.WeaponType)info.GetValue("WeaponTypeToBuildOrDisarm", typeof(Weapon.WeaponType)),
                            saveLoadProgress);
                        break;
                }
            }

            // Burn state is restored onto the view, which is told to resume burning after the
            // load.
            nation.isBurning = (bool)info.GetValue("isBurning", typeof(bool));
            if (nation.isBurning)
            {
                NationView loadView = (NationView)nation.view;
                loadView.burnWaiting = (float)info.GetValue("view.burnWaiting", typeof(float));
                loadView.currentBurningTimer = (float)info.GetValue("view.currentBurningTimer", typeof(float));
                loadView.currentSiloBurnCount = (int)info.GetValue("view.currentSiloBurnCount", typeof(int));
                loadView.siloMaxBurnCount = (int)info.GetValue("view.siloMaxBurnCount", typeof(int));
                loadView.nextBurnNations = SaveLoadUtil.GetNationByNameList(info, "nextBurnNations");
                loadView.startBurningAfterLoad = true;
            }
            // Redrawing waits for the load-done event so that every nation and alliance is
            // restored first.
            SaveLoad.LoadingDoneEvent += nation.afterLoad;
            return nation;
        }

        /// <summary>
        /// Rebuilds materials and the weapon bar from the loaded state.
        /// </summary>
        public void afterLoad(object sender, EventArgs args)
        {
            RefreshDisplay();
        }

        #endregion

        public INationView View
        {
            get
            {
                return view;
            }
        }
    }
}
