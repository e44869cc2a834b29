/*
 * Holds the human player's current set of selected nations plus ten stored slots, and fans each
 * command or query out to the selected nations. Static input events select the whole alliance or
 * move the selection to and from slots. Nation destruction events remove nations as they die.
 * Queries OR over the members, most of them counting only active nations, and commands go either
 * to every active member or to the first one that qualifies. Save and Load persist the slots by
 * nation name under the keys slot_0 to slot_9.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Runtime.Serialization;

using Controllers;
using Localization;
using Models;
using AI;

namespace Models
{
    public class NationSelection : ISaveLoad
    {
        HumanPlayerController controller;
        FirstStrikeGlobe firstStrikeGlobe;
        /// <summary>
        /// The live selection. It stays null until the first AddNation or PullFromSlot, and every
        /// member treats null as an empty selection.
        /// </summary>
        List<NationModel> currentSelection;
        /// <summary>
        /// Slots 0 to maxSlot inclusive, which makes ten lists, shown to the user as 1 to 10.
        /// </summary>
        List<List<NationModel>> selectionStore;
        public const int maxSlot = 9;
        public NationSelection(HumanPlayerController controller, FirstStrikeGlobe firstStrikeGlobe)
        {
            this.controller = controller;
            this.firstStrikeGlobe = firstStrikeGlobe;
            selectionStore = new List<List<NationModel>>();
            for (int i = 0; i <= maxSlot; ++i)
            {
                selectionStore.Add(new List<NationModel>());
            }
            // Slot and select-all input reaches this object through these static events.
            InputManager.OnGetMultiSelect += onGetMultiSelect;
            InputManager.OnSetMultiSelect += onSetMultiSelect;
            InputManager.OnMultiSelectAll += InputManager_OnMultiSelectAll;
        }

        public event Action SelectionChanged;

        void InputManager_OnMultiSelectAll(object sender, EventArgs<bool> e)
        {
            // Clear raises SelectionChanged once, and the end of this handler raises it again
            // after the alliance's nations are added. AddNation skips members that are not idle or
            // active.
            Clear();

            foreach (var n in Alliance.Nations)
                AddNation(n);

            if (SelectionChanged != null) SelectionChanged();
        }

        public AllianceModel Alliance
        {
            get { return this.controller.GetHumanPlayer().Alliance; }
        }
        public void PullFromSlot(int slot)
        {
            // Out-of-range slots are clamped, so 12 becomes 9 and -3 becomes 0.
            slot = Math.Max(Math.Min(slot, maxSlot), 0);
            Clear();

            // A new list without destroyed nations, so later edits to the live selection leave the
            // stored slot unchanged. Nations taken this way skip AddNation's idle/active filter.
            currentSelection = new List<NationModel> (selectionStore[slot].Where(n => n.CurrentState != NationState.States.destroyed));
            foreach (var n in currentSelection) { n.NationDestroyedEvent += OnNationDestroyed; }

            if (SelectionChanged != null) SelectionChanged();

            if (currentSelection.Count > 0)
            {
                // slot + 1 is shown, so slot 0 is displayed as 1.
                OrbitLocations.Instance.StartCoroutine(OrbitLocations.Instance.ShowInfo(LocalizationManager.getLocalizedString("FLASH_SELECTION_GET", "get selection: ") + (slot + 1), null, 0.02f));
                Select();
            }
        }
        public void PushToSlot(int slot)
        {
            slot = Math.Max(Math.Min(slot, maxSlot), 0);
            if (currentSelection != null && currentSelection.Count > 0)
            {
                // The live list itself is stored, not a copy. Nations added or removed afterwards
                // also change this slot until Clear or PullFromSlot replaces currentSelection. A
                // null or empty selection leaves the slot untouched.
                selectionStore[slot] = currentSelection;
                OrbitLocations.Instance.StartCoroutine(OrbitLocations.Instance.ShowInfo(LocalizationManager.getLocalizedString("FLASH_SELECTION_SET", "set selection: ") + (slot + 1), null, 0.02f));
            }
        }
        public void AddNation(NationModel nation)
        {
            if (currentSelection == null) currentSelection = new List<NationModel>();
            if (nation == null) return;
            // Only idle or active nations are admitted, and others are ignored. There is no
            // duplicate check, so adding a nation twice stores it and subscribes its handler
            // twice. SelectionChanged is not raised here.
            if (nation.CurrentState == NationState.States.idle || nation.CurrentState == NationState.States.active)
            {
                currentSelection.Add(nation);
                nation.Select();
                nation.NationDestroyedEvent += OnNationDestroyed;
            }
        }
        void OnNationDestroyed(object sender, System.EventArgs e)
        {
            // sender is the destroyed nation; RemoveNation drops its entry and unsubscribes the
            // handler.
            NationModel nm = sender as NationModel;
            this.RemoveNation(nm);
        }
        public int Count { get { return currentSelection == null ? 0 : currentSelection.Count; } }
        public void RemoveNation(NationModel nation)
        {
            if (currentSelection == null) return;
            // List.Remove takes out only the first matching entry.
            currentSelection.Remove(nation);
            nation.NationDestroyedEvent -= OnNationDestroyed;
            nation.DestroyRings();
            nation.DeselectWithNeighbors();
            if (SelectionChanged != null) SelectionChanged();
        }
        public void Clear()
        {
            if (currentSelection == null) return;
            // Deselection and ring removal walk the old list, so they must run before the list is
            // replaced.
            DeselectWithNeighbors();
            DestroyRings();
            foreach (var n in currentSelection) n.NationDestroyedEvent -= OnNationDestroyed;
            currentSelection = new List<NationModel>();
            if (SelectionChanged != null) SelectionChanged();
        }
        public bool ContainsNation(NationModel nation)
        {
            if (currentSelection == null) return false;
            return currentSelection.Contains(nation);
        }

        public void DisplayRings(bool regularattack)
        {
            if (currentSelection == null) return;
            foreach (var n in currentSelection) n.DisplayRings(regularattack);
        }

        public void DestroyRings()
        {
            if (currentSelection == null) return;
            foreach (var n in currentSelection)n.DestroyRings();
        }

        public bool HighlightNeighbors()
        {
            if (currentSelection == null) return false;
            bool r = false;
            // |= does not short-circuit, so HighlightNeighbors runs on every active member even
            // after one has returned true; the && skips the call for inactive members.
            foreach (var n in currentSelection) r |= (n.CurrentState == NationState.States.active && n.HighlightNeighbors());
            return r;
        }

        public bool HasWeaponOfType(Weapon.WeaponType wt)
        {
            if (currentSelection == null) return false;
            bool r = false;
            // Unlike most queries here, this one counts members in any state.
            foreach (var n in currentSelection) r |= n.HasWeaponOfType(wt);
            return r;
        }

        public void BuildRocket(Weapon.WeaponType wt)
        {
            if (currentSelection == null) return;
            // Every active member that can build this type starts one.
            foreach (var n in currentSelection) if (n.CurrentState == NationState.States.active && n.CanBuildRocketOfType(wt)) n.BuildRocket(null, wt);
        }

        public void Research(TechTree.Branches branch)
        {
            if (currentSelection == null) return;
            // Only the first active member starts research; the return ends the loop right after
            // it.
            foreach (var n in currentSelection) if (n.CurrentState == NationState.States.active) { n.Research(null, branch, 0f); return; }
        }

        public void DisarmRocket(Weapon.WeaponType wt)
        {
            if (currentSelection == null) return;
            foreach (var n in currentSelection) if (n.CurrentState == NationState.States.active && n.HasWeaponOfType(wt)) n.DisarmRocket(null, wt);
        }
        public void ExpandTo(NationModel targetNation)
        {
            if (currentSelection == null) return;
            foreach (var n in currentSelection)
            {
                // Only the first active member able to reach the target expands, and break stops
                // any further orders.
                if (n.CurrentState == NationState.States.active && n.CanExpandTo(targetNation))
                {
                    this.controller.GetHumanPlayer().ExpandTo(n, targetNation);
                    this.controller.GetHumanPlayer().ReportPlayerAction(PlayerView.Command.readyexpand);
                    break;
                }
            }
        }
        /// <summary>
        /// Enemy neighbours of all active selected nations, with duplicates removed through a
        /// HashSet. A null selection gives an empty list.
        /// </summary>
        public List<NationView> AllNeighbors
        {
            get
            {
                var helper = new List<NationView>();
                if (currentSelection == null) return helper;

                foreach (var n in this.currentSelection)
                    if (n.CurrentState == NationState.States.active)
                        helper.AddRange(n.AllNeighbors.Where(v => v.Model.Alliance != controller.GetHumanPlayer().Alliance));
                return new HashSet<NationView>(helper).ToList<NationView>();
            }
        }
        public void DeselectWithNeighbors()
        {
            if (currentSelection == null) return;
            foreach (var n in currentSelection) n.DeselectWithNeighbors();
        }
        public void Select()
        {
            if (currentSelection == null) return;
            foreach (var m in currentSelection)
            {
                // The selected action is reported once per member, so a three-nation selection
                // reports it three times.
                m.Select();
                controller.GetHumanPlayer().ReportPlayerAction(PlayerView.Command.selected);
            }
        }
        public int TotalRockets
        {
            get
            {
                if (currentSelection == null) return 0;
                int res = 0;
                // Only active members count. For example, active nations with 3 and 2 rockets and
                // a building nation with 4 give 5.
                foreach (var n in currentSelection) if (n.CurrentState == NationState.States.active) res += n.TotalRockets;
                return res;
            }
        }
        public bool CanExpand
        {
            get
            {
                if (currentSelection == null) return false;
                bool r = false;
                foreach (var n in currentSelection) r |= (n.CurrentState == NationState.States.active && n.CanExpand);
                return r;
            }
        }
        public bool CanBuildRockets
        {
            get
            {
                if (currentSelection == null) return false;
                bool r = false;
                foreach (var n in currentSelection) r |= (n.CurrentState == NationState.States.active && n.CanBuildRockets);
                return r;
            }
        }
        public bool CanBuildRocketOfType(Weapon.WeaponType wt)
        {
            if (currentSelection == null) return false;
            bool r = false;
            foreach (var n in currentSelection) r |= (n.CurrentState == NationState.States.active && n.CanBuildRocketOfType(wt));
            return r;
        }
        public bool HasNationsWithState(Models.NationState.States nt)
        {
            if (currentSelection == null) return false;
            bool r = false;
            // Counts members in any state: true when at least one is in nt.
            foreach (var n in currentSelection) r |= (n.CurrentState == nt);
            return r;
        }
        public bool CheckForEnemyRocket()
        {
            if (currentSelection == null) return false;
            bool r = false;
            foreach (var n in currentSelection) r |= (n.CurrentState == NationState.States.active && n.CheckForEnemyRocket());
            return r;
        }
        public bool CheckAttackPossibility(Vector3 point)
        {
            if (currentSelection == null) return false;
            bool r = false;
            foreach (var n in currentSelection) r |= (n.CurrentState == NationState.States.active && n.CheckAttackPossibility(point));
            return r;
        }

        public void DrawATarget(Vector3 point)
        {
            if (currentSelection == null) return;
            // A target is drawn for every member, whatever its state.
            foreach (var n in currentSelection) this.firstStrikeGlobe.DrawATarget(point, n);
        }
        /// <summary>
        /// Position of the most recently added nation, or zero when the selection is null or empty.
        /// </summary>
        public Vector3 Position { get { return currentSelection == null || currentSelection.Count == 0 ? Vector3.zero : currentSelection.Last().Position; } }

        public void RequestInterceptorLaunch(Weapon weapon)
        {
            if (currentSelection == null) return;
            foreach (var n in currentSelection)
            {
                if (n.CurrentState == NationState.States.active)
                {
                    // Each active member gets its own launch request and readyattack report.
                    controller.GetHumanPlayer().RequestInterceptorLaunch(n, weapon);
                    controller.GetHumanPlayer().ReportPlayerAction(PlayerView.Command.readyattack);
                }
            }
        }
        public void RequestRocketLaunch(Vector3 hitPoint, NationModel hitnation)
        {
            if (currentSelection == null) return;
            foreach (var n in currentSelection) if (n.CurrentState == NationState.States.active) controller.GetHumanPlayer().RequestRocketLaunch(n, hitPoint, hitnation);
        }
        public void RequestQuickDefend()
        {
            if (currentSelection == null) return;
            foreach (var n in currentSelection) if (n.CurrentState == NationState.States.active) controller.GetHumanPlayer().RequestQuickDefend(n);
        }

        private void onGetMultiSelect(object sender, EventArgs<int> slot)
        {
            PullFromSlot(slot.Value);
        }
        private void onSetMultiSelect(object sender, EventArgs<int> slot)
        {
            PushToSlot(slot.Value);
        }

        public object Load (System.Runtime.Serialization.SerializationInfo info)
        {
            // Load does not fill this instance. It fetches the NationSelection held by the scene's
            // PlayerView, replaces its ten slots and returns that object.
            NationSelection ret = UnityEngine.Object.FindObjectOfType<PlayerView>().nationSelection;
            for (int i = 0; i <= NationSelection.maxSlot; i++)
            {
                // The keys must match the ones Save writes below.
                ret.selectionStore[i] = info.GetNationByNameList("slot_" + i);
            }
            return ret;
        }
        public void Save(System.Runtime.Serialization.SerializationInfo info)
        {
            for (int i = 0; i <= NationSelection.maxSlot; i++)
            {
                info.WriteNationNamesList(selectionStore[i], "slot_" + i);
            }
        }
    }
}
