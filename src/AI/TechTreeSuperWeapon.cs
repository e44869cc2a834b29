/*
 * Tracks one super weapon of an alliance through a state ladder from Idle to CanResearch, CanBuild
 * and CanUse, with InUse set and cleared from outside. CheckTree lifts it out of Idle once both
 * branches required for its slot reach level 5. Every state change is reported through its
 * TechTree's TriggerSuperWeaponStateChange. Save stores type, state, slot, requirements and the
 * owning alliance's name so Load can rebuild the weapon and reattach it.
 */
using UnityEngine;
using System.Collections.Generic;
using Models;
using System.Runtime.Serialization;

namespace AI{
	public class TechTreeSuperWeapon : ISaveLoad{

		/// <summary>
		/// Declaration order matters: states are compared with &lt; to tell stages apart.
		/// </summary>
		public enum WeaponStates {
			Idle,
			CanResearch,
			CanBuild,
			CanUse,
			InUse,
			CapitalDown
		}


		private SuperWeaponTypes _weaponType;
		private WeaponStates _weaponState;
		private int _weaponSlot;

		private TechTree techTree;
		
		/// <summary>
		/// Slot 0 needs RECON and EFFICIENCY at level 5; slot 1 needs MISSILE and NATION.
		/// </summary>
		private Dictionary<int, TechTree.Branches[]> requirements = new Dictionary<int, TechTree.Branches[]> {
																		{0, new TechTree.Branches[] {TechTree.Branches.RECON, TechTree.Branches.EFFICIENCY}},
																		{1, new TechTree.Branches[] {TechTree.Branches.MISSILE, TechTree.Branches.NATION}}
																	 };

		public TechTreeSuperWeapon(SuperWeaponTypes weaponType, TechTree techTree, int weaponSlot) {
			if (weaponType == SuperWeaponTypes.NONE)
				throw new System.ArgumentException("Can not create TechTreeSuperWeapon with WeaponTypes.NONE as weaponType");
			this._weaponType = weaponType;
			this._weaponState = WeaponStates.Idle;
			this._weaponSlot = weaponSlot;
			this.techTree = techTree;
		}

		/// <summary>
		/// Advances one stage and stops at CanUse, so InUse and CapitalDown are never reached this
		/// way; the event fires only on a real change.
		/// </summary>
		public void UpgradeWeaponState(int slotInt) {
			Debug.Log ("Trying to upgrade");
			if (_weaponState < WeaponStates.CanUse) {
				Debug.Log("Upgraded");
				_weaponState ++;
				techTree.TriggerSuperWeaponStateChange(this, slotInt);
			}
		}

		public void DowngradeWeaponState(int slotInt) {
			if (_weaponState == WeaponStates.CanUse) {
				_weaponState = WeaponStates.CanBuild;
				techTree.TriggerSuperWeaponStateChange(this, slotInt);
			}
		}

		public void SetWeaponInUse(int slotInt) {
			_weaponState = WeaponStates.InUse;
			techTree.TriggerSuperWeaponStateChange(this, slotInt);
		}

		public void UnsetWeaponInUse(int slotInt) {
			_weaponState = WeaponStates.CanUse;
			techTree.TriggerSuperWeaponStateChange(this, slotInt);
		}

		/// <summary>
		/// Only an Idle weapon checks; any required branch below 5 keeps it Idle.
		/// </summary>
		public void CheckTree() {
			if (_weaponState == WeaponStates.Idle) {
				bool upgradeWeapon = true;
				foreach (TechTree.Branches branch in requirements[_weaponSlot]) {
					if (techTree.GetLevel(branch) < 5) {
						upgradeWeapon = false;
						break;
					}
				}

				if (upgradeWeapon) {
					UpgradeWeaponState(_weaponSlot);
				}
			}
		}
		
		// State Check Functions
		public SuperWeaponTypes WeaponType { get { return _weaponType; } }
		public WeaponStates WeaponState { get { return _weaponState; } }
		public TechTree TechTree { get { return techTree; } set { techTree = value; } }
		public int WeaponSlot { get { return _weaponSlot; } }

		/// <summary>
		/// Detaches the weapon completely; slot -1 has no requirements entry.
		/// </summary>
		public void Reset() {
			_weaponType = SuperWeaponTypes.NONE;
			_weaponState = WeaponStates.Idle;
			_weaponSlot = -1;
			techTree = null;
		}

		public object Load(SerializationInfo info) {
			AllianceModel        alliance     = SaveLoadUtil.GetAllianceByName(info, "alliance");
			
			// The weapon is built with a null tree, then linked below to the tree of the alliance
			// named in the save.
			TechTreeSuperWeapon sw = new TechTreeSuperWeapon((SuperWeaponTypes)info.GetValue("_weaponType", typeof(SuperWeaponTypes)), null, (int)info.GetValue("_weaponSlot", typeof(int)));
			
			sw.requirements = (Dictionary<int, TechTree.Branches[]>)info.GetValue("requirements", typeof(Dictionary<int, TechTree.Branches[]>));

			sw._weaponState = (WeaponStates)info.GetValue("_weaponState", typeof(WeaponStates)); 
			sw._weaponType = (SuperWeaponTypes)info.GetValue("_weaponType", typeof(SuperWeaponTypes));
			sw._weaponSlot = (int)info.GetValue("_weaponSlot", typeof(int));

			sw.techTree = alliance.GetTechTree ();
		 
			return sw;
		}

		public void Save(SerializationInfo info) {
			info.AddValue("requirements", requirements);
			
			info.AddValue("_weaponType", _weaponType);
			info.AddValue("_weaponState", _weaponState);
			info.AddValue("_weaponSlot", _weaponSlot);

			// Needs a linked tree, since the alliance name is read through it.
			info.AddValue ("alliance", techTree.GetAlliance().Name);
		}
	} // class TechTreeSuperWeapon
}
