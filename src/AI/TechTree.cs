/*
 * Tracks one alliance's research progress across four branches, each levelled from 0 to 5, and
 * turns every new level into changed timings, capacities, unlocks or UI events. UpdateResearch
 * raises a level and hands it to ApplyResearch. ApplyResearch changes the shared stat fields,
 * releases the branch lock and runs CheckTree, which lets both super weapons advance once a branch
 * reaches 5. Super weapons are chosen when the game state starts, and their state changes come
 * back through SuperWeaponUpdateEvent. Save writes every field; Load copies them into the
 * alliance's existing tree, and afterLoad re-raises the capacity event.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Models;
using System;
using FirstStrike.Player;
using System.Runtime.Serialization;


namespace AI{
	/// <summary>
	/// The getters below expose fields that Init seeds, ApplyResearch changes and Load overwrites;
	/// TechTreeUpdateEvent tells listeners to refresh capacity, health, fog or HUD.
	/// </summary>
	public class TechTree : Models.GameStatusListener, ISaveLoad{
		
		public enum Branches{				//costs							or 				develops
			MISSILE = 0,					//research			->			build resources
			NATION = 1,						//money				->			nation features
			RECON = 2,						//recon			->			intelligence
			EFFICIENCY = 3,					//nation features	->			efficiency
			NOT_SET = 99
		}

		/// <summary>
		/// Holds the current level, 0 to 5, per branch, indexed by the enum's int value; NOT_SET
		/// (99) lies outside the four slots and must never be used as an index.
		/// </summary>
		private int[] _tree;				//by each index of an enum value

		/// <summary>
		/// True while a branch is locked by LockBranch; ApplyResearch clears it after a level is
		/// applied, so BranchIsAvailable is false between those two calls.
		/// </summary>
		private bool[] branchLock;

		private float _timeToAquire;
		/// <summary>
		/// Build seconds per rocket, indexed by the int value of Weapon.WeaponType;
		/// GetTimeToBuildRocket accepts only indices below 3.
		/// </summary>
		private float[] _timeToBuildRocket;
		private float _timeToDestroy;
		private float _timeToResearch;
		private float _timeScaleInMenu;
		private int _maxRocketCapacity;
		private int _maxHealth;
	 
		private bool _drawtargetlines;
		private bool _dualcruisebuild;

		//Missile Unlocks

		private bool _icbmunlock;
		private bool _irbmunlock;
		
		//Missile Upgrades

		private bool _cruiseupgrade;
		private bool _icbmupgrade;
		private bool _irbmupgrade;

		private bool _attackWarningsEnabled;
		private bool _autoDefenseEnabled;


		
		/// <summary>
		/// Holds two entries after SetChosenSuperWeapons, keyed by type, one for slot 0 and one for
		/// slot 1.
		/// </summary>
		private Dictionary<SuperWeaponTypes, TechTreeSuperWeapon> _superWeapons;


		private Models.AllianceModel alliance;
		
		public TechTree(Models.AllianceModel alliance) {
			this.alliance = alliance;

 			Init ();
		}
		
		/// <summary>
		/// Puts every stat back to its starting value; levels and locks start at 0 and false
		/// because the arrays are new.
		/// </summary>
		private void Init() {
			_tree = new int[4];
			branchLock = new bool[4];
			
			_timeToAquire = 25.0f;
			// One entry per rocket type; research multiplies these in place, so successive
			// reductions compound.
			_timeToBuildRocket = new float[] { 8f, 16f, 32f };
			_timeToDestroy = 4.0f;
			_timeToResearch = 35.0f;
			_timeScaleInMenu = 0.25f;
			_maxRocketCapacity = 2;
			_maxHealth = AISettings.MAX_HEALTH;
			
			_drawtargetlines = false;
			_dualcruisebuild = false;
			
			//Missile Unlocks
			
			_icbmunlock = false;
			_irbmunlock = false;
			
			//Missile Upgrades
			
			_cruiseupgrade = false;
			_icbmupgrade = false;
			_irbmupgrade = false;

			_attackWarningsEnabled = false;
			_autoDefenseEnabled = false;

			_isFull = false;

			// Existing super weapons are detached and dropped so SetChosenSuperWeapons, which
			// throws on a non-empty dictionary outside loading, can run again after Reset.
			if (_superWeapons != null) {
				foreach(KeyValuePair<SuperWeaponTypes, TechTreeSuperWeapon> sw in _superWeapons) {
					sw.Value.Reset();
				}
				_superWeapons.Clear();
			} else {
				_superWeapons = new Dictionary<SuperWeaponTypes, TechTreeSuperWeapon>();
			}
		}
		
		public void Reset() {
			Init ();
		}
		/// <summary>
		/// Runs when the game starts: picks the two super weapons, then asks the human player's UI
		/// to recalculate weapon bar capacity from MaxRocketCapacity.
		/// </summary>
		protected override void HandleGameStateStarted() {
			
			SetChosenSuperWeapons();

			if (alliance.IsHuman) {
				if (TechTreeUpdateEvent != null) {
					TechTreeUpdateArgs args = new TechTreeUpdateArgs();
					args.Type = TechTreeUpdateArgs.UpdateTypes.RecalculateWeaponBarCapacity;
					TechTreeUpdateEvent.Invoke(this, args);
				}
			}
			
		}

		public event EventHandler<SuperWeaponUpdateArgs> SuperWeaponUpdateEvent;
		public event EventHandler<TechTreeUpdateArgs> TechTreeUpdateEvent;
		
		/// <summary>
		/// Applies the one-time effect of reaching the given level in a branch; each level must be
		/// passed once and in order, since multiplications compound and nothing here undoes a flag.
		/// </summary>
		private void ApplyResearch(Branches branch, int level) {
			switch(branch){
			case Branches.MISSILE:
				switch(level){
				case 1:
					_irbmunlock = true;
					break;
				
				case 2:
					_cruiseupgrade = true;
					// This cuts the cruise build time by a third, on top of any efficiency
					// reductions; for example, an 8-second entry becomes 5.28 seconds.
					_timeToBuildRocket[(int)Weapon.WeaponType.Cruise] = (_timeToBuildRocket[(int)Weapon.WeaponType.Cruise]* 0.66f);
					break;				
				
				case 3:
					_icbmunlock = true;
					break;
				
				case 4:
					_icbmupgrade = true;
					break;
				
				case 5:
					_irbmupgrade = true;
					break;
				  }
				break;
			
			case Branches.NATION:
				switch(level){
				case 1:
					// Capacity is set outright, not incremented, so levels 1, 2 and 4 give 3, 4
					// and 5 rockets from a starting 2.
					_maxRocketCapacity = 3;

					if (TechTreeUpdateEvent != null) {
						TechTreeUpdateArgs args = new TechTreeUpdateArgs();
						args.Type = TechTreeUpdateArgs.UpdateTypes.RecalculateWeaponBarCapacity;
						TechTreeUpdateEvent.Invoke(this, args);
					}
					break;

				case 2:
					_maxRocketCapacity = 4;

					if (TechTreeUpdateEvent != null) {
						TechTreeUpdateArgs args = new TechTreeUpdateArgs();
						args.Type = TechTreeUpdateArgs.UpdateTypes.RecalculateWeaponBarCapacity;
						TechTreeUpdateEvent.Invoke(this, args);
					}
					break;
				
				case 3:
					// With the default of 25 seconds, this yields 16.5.
					_timeToAquire = (_timeToAquire* 0.66f);
					break;
				
				case 4:
					_maxRocketCapacity = 5;
					// Unlike levels 1 and 2, this capacity event fires only for human alliances.
					if (TechTreeUpdateEvent != null && alliance.IsHuman) {
						TechTreeUpdateArgs args = new TechTreeUpdateArgs();
						args.Type = TechTreeUpdateArgs.UpdateTypes.RecalculateWeaponBarCapacity;
						TechTreeUpdateEvent.Invoke(this, args);
					}
					break;
				
				case 5:
					// The result is rounded to the nearest int; for example, a max health of 100
					// becomes 150.
					_maxHealth = Mathf.RoundToInt(_maxHealth * 1.50f);
					if (TechTreeUpdateEvent != null) {
						TechTreeUpdateArgs args = new TechTreeUpdateArgs();
						args.Type = TechTreeUpdateArgs.UpdateTypes.RecalculateMaxHealth;
						TechTreeUpdateEvent.Invoke(this, args);
					}
					break;
					
				}
				break;

		
			case Branches.RECON:
				// AI alliances still gain RECON levels through UpdateResearch, but none of these
				// effects apply to them, including the attack warning and target line flags.
				if(alliance.IsHuman){
					switch(level){
					case 1:
						if (TechTreeUpdateEvent != null) {
							TechTreeUpdateArgs args = new TechTreeUpdateArgs();
							args.Type = TechTreeUpdateArgs.UpdateTypes.FogOfWarEnd;
							TechTreeUpdateEvent.Invoke(this, args);
						}
						break;

					case 2:
						if (TechTreeUpdateEvent != null) {
							TechTreeUpdateArgs args = new TechTreeUpdateArgs();
							args.Type = TechTreeUpdateArgs.UpdateTypes.HUDHighlightAvailable;
							TechTreeUpdateEvent.Invoke(this, args);
						}
						break;
					
					case 3:
						_attackWarningsEnabled = true;
						break;
					
					case 4:
						if (TechTreeUpdateEvent != null) {
							TechTreeUpdateArgs args = new TechTreeUpdateArgs();
							args.Type = TechTreeUpdateArgs.UpdateTypes.GlobalUnlockWeaponDisplay;
							TechTreeUpdateEvent.Invoke(this, args);
						}
						break;
						
					case 5:
						_drawtargetlines = true;
						break;

					}
				}
				break;
			case Branches.EFFICIENCY:
				switch(level){
				case 1:
					// Every rocket build time drops by 20 percent. With level 4's further 25
					// percent, the combined factor is 0.8 × 0.75 = 0.6, so a 16-second entry ends
					// at 9.6 seconds.
					_timeToBuildRocket[(int)Weapon.WeaponType.Cruise] = (_timeToBuildRocket[(int)Weapon.WeaponType.Cruise]* (1.0f - 0.20f));
					_timeToBuildRocket[(int)Weapon.WeaponType.IRBM] = (_timeToBuildRocket[(int)Weapon.WeaponType.IRBM]* (1.0f - 0.20f));
					_timeToBuildRocket[(int)Weapon.WeaponType.ICBM] = (_timeToBuildRocket[(int)Weapon.WeaponType.ICBM]* (1.0f - 0.20f));
					break;
				
				case 2:
					// Replaces the 0.25 default rather than scaling it.
					_timeScaleInMenu = 0.10f;
					break;
				
				case 3:
					_dualcruisebuild = true;
					break;
				
				case 4:
					_timeToBuildRocket[(int)Weapon.WeaponType.Cruise] = (_timeToBuildRocket[(int)Weapon.WeaponType.Cruise]* (1.0f - 0.25f));
					_timeToBuildRocket[(int)Weapon.WeaponType.IRBM] = (_timeToBuildRocket[(int)Weapon.WeaponType.IRBM]* (1.0f - 0.25f));
					_timeToBuildRocket[(int)Weapon.WeaponType.ICBM] = (_timeToBuildRocket[(int)Weapon.WeaponType.ICBM]* (1.0f - 0.25f));
					break;
				
				case 5:
					_autoDefenseEnabled = true;
					break;
					
				}

				break;
			}
			
			// Clears any lock LockBranch took on this branch, then checks whether a completed
			// branch unlocks super weapon research.
			ReleaseBranch(branch);
			CheckTree(branch);
		}

		/// <summary>
		/// Subscribes this tree to status changes of the alliance's game model through the base
		/// listener; TearDownGameModelHandlers undoes it.
		/// </summary>
		public void SetUpGameModelHandlers() {
			IGameModel knownGameModel = alliance.GetGameModel();
			SetupGameStatusListener(knownGameModel);
		}

		public void TearDownGameModelHandlers() {
			TearDownGameStatusListener();
		}

		
		/// <summary>
		/// Raises each real branch one level at a time until it reaches techTreeStart at that
		/// branch's int index, so every intermediate level's effect and event is applied as in
		/// play. The array needs at least four entries, and a target of 0 or less leaves the branch
		/// unchanged.
		/// </summary>
		public void FastForwardLevelsTo(int[] techTreeStart){
			foreach(Branches branch in System.Enum.GetValues(typeof(Branches))){
				if(branch != Branches.NOT_SET){
					while(_tree[(int)branch] <	techTreeStart[(int)branch]){
						UpdateResearch(GetBranchEnumByInt((int)branch));
					}
				}
			}
		}
		
		//when a military structure is completed
		public void UpdateResearch(Branches branch) {

			// Levels cap at 5: a branch already at 5 is ignored, so its effects are not applied
			// twice.
			if (_tree[(int)branch] < 5){
				_tree [(int)branch] = Math.Min (_tree [(int)branch] + 1, 5);
				
				ApplyResearch(branch, _tree[(int)branch]);
			}

		}
		
		/// <summary>
		/// Marks a branch as busy; ApplyResearch releases it when the next level lands.
		/// </summary>
		public void LockBranch(Branches branch) {
			branchLock[(int)branch] = true;
		}
		
		public void ReleaseBranch(Branches branch) {
			branchLock[(int)branch] = false;
		}
		
		public bool BranchIsAvailable(Branches branch) {
			return !branchLock[(int)branch];
		}
		
		public int GetLevel(Branches branch) {
			return _tree[(int)branch];
		}


		/// <summary>
		/// Chooses the alliance's two super weapons. The human takes both from PlayerSelection. The
		/// AI, with probability AI_SELECT_OWN_SUPERWEAPON_PROBABILITY, takes its alliance's mapped
		/// weapon for slot 0, otherwise a random one, then requests a random slot 1 type, passing
		/// in the slot 0 choice.
		/// </summary>
		private void SetChosenSuperWeapons() {
			System.Random rand = new System.Random();
			// A second assignment is an error except while a save is loading.
			if (_superWeapons.Count != 0 && SaveLoad.state != SaveLoad.States.loading) {
				throw new Exception("Tying to assing superweapons although already assigned (count is "+_superWeapons.Count+")");
			}

			// These NONE placeholders must both be replaced: the TechTreeSuperWeapon constructor
			// rejects NONE, and Dictionary.Add throws if both slots hold the same type.
			SuperWeaponTypes[] waponList = new SuperWeaponTypes[2] { SuperWeaponTypes.NONE, SuperWeaponTypes.NONE };

			_superWeapons = new Dictionary<SuperWeaponTypes, TechTreeSuperWeapon>();
			

			if (alliance.IsHuman) {
				waponList[0] = PlayerSelection.Instance.ChosenWeapons[0];
				waponList[1] = PlayerSelection.Instance.ChosenWeapons[1];
				// Removes the chosen types from the per-slot lists in UsedAlliances, as the AI
				// path does for its mapped slot 0 pick.
				UsedAlliances.GetInstance().RemoveSWTypeFromListForSlot(0, waponList[0]);
				UsedAlliances.GetInstance().RemoveSWTypeFromListForSlot(1, waponList[1]);
			} else {

				if (rand.NextDouble() <= AISettings.AI_SELECT_OWN_SUPERWEAPON_PROBABILITY) {
					waponList[0] = UsedAlliances.SuperWeaponAllianceMapping[alliance.Name];
					UsedAlliances.GetInstance().RemoveSWTypeFromListForSlot(0, waponList[0]);
				} else {
					waponList[0] = UsedAlliances.GetInstance().GetRandomSWTypeForSlot(0, SuperWeaponTypes.NONE);
				}
				waponList[1] = UsedAlliances.GetInstance().GetRandomSWTypeForSlot(1, waponList[0]);
			}

			_superWeapons.Add(waponList[0], new TechTreeSuperWeapon(waponList[0], this, 0));
			_superWeapons.Add(waponList[1], new TechTreeSuperWeapon(waponList[1], this, 1));
		}

		/// <summary>
		/// Falls back to Idle with a warning for a type this alliance does not own, instead of
		/// throwing.
		/// </summary>
		public TechTreeSuperWeapon.WeaponStates GetSuperWeaponState(SuperWeaponTypes weaponType) {
			try {
				return _superWeapons[weaponType].WeaponState;
			} catch (KeyNotFoundException) {
				Debug.LogWarning("Key " + weaponType + " is not existing in _superWeapons. Should never be called.");
				return TechTreeSuperWeapon.WeaponStates.Idle;
			}
		}

		/// <summary>
		/// Research succeeds only from CanResearch and moves the weapon to CanBuild; unlike
		/// GetSuperWeaponState, an unknown type throws KeyNotFoundException.
		/// </summary>
		public void OnResearchedSuperWeapon(SuperWeaponTypes weaponType, int slotInt) {
			if (_superWeapons[weaponType].WeaponState == TechTreeSuperWeapon.WeaponStates.CanResearch) {
				_superWeapons[weaponType].UpgradeWeaponState(slotInt);
			} else {
				Debug.Log("cann not research super weapon");
			}
		}

		/// <summary>
		/// Building succeeds only from CanBuild and advances the weapon to CanUse.
		/// </summary>
		public void OnBuiltSuperWeapon(SuperWeaponTypes weaponType, int slotInt) {
			if (_superWeapons[weaponType].WeaponState == TechTreeSuperWeapon.WeaponStates.CanBuild) {
				_superWeapons[weaponType].UpgradeWeaponState(slotInt);
			} else {
				Debug.Log("cann not build super weapon");
			}
		}

		/// <summary>
		/// Use succeeds only from CanUse and returns the weapon to CanBuild, so it must be built
		/// again before its next use.
		/// </summary>
		public void OnUsedSuperWeapon(SuperWeaponTypes weaponType, int slotInt) {
			if (_superWeapons[weaponType].WeaponState == TechTreeSuperWeapon.WeaponStates.CanUse) {
				_superWeapons[weaponType].DowngradeWeaponState(slotInt);
			} else {
				Debug.Log("cann not use super weapon");
			}
		}

		/// <summary>
		/// Sets InUse whatever the current state is.
		/// </summary>
		public void OnSuperWeaponInUse(SuperWeaponTypes weaponType, int slotInt) {
			_superWeapons[weaponType].SetWeaponInUse(slotInt);
		}

		/// <summary>
		/// Acts only when the updated branch has just reached 5. It relinks any weapon with no tree
		/// reference, lets each still-Idle weapon test its own requirements, and counts weapons
		/// already at CanResearch or beyond. A weapon that its own CheckTree advances in this pass
		/// is not counted until a later call.
		/// </summary>
		private void CheckTree(Branches lastBranchUpdated) {
			if (GetLevel(lastBranchUpdated) == 5) {
				int weapons = 0;
				foreach (KeyValuePair<SuperWeaponTypes, TechTreeSuperWeapon> sw in _superWeapons) {
					if (sw.Value.TechTree == null) {
						sw.Value.TechTree = this;
					}
					if (sw.Value.WeaponState < TechTreeSuperWeapon.WeaponStates.CanResearch) {
						sw.Value.CheckTree();
					} else {
						weapons++;
					}
				}

				// Four branches at 5 each sum to 20, so this needs every branch maxed and both
				// weapons at CanResearch or later.
				if (_tree.Sum() >= 20 && weapons == 2) {
					_isFull = true;
				}
			}
		}

		/// <summary>
		/// TechTreeSuperWeapon calls this after each state change to forward the new type, state
		/// and slot to SuperWeaponUpdateEvent subscribers.
		/// </summary>
		public void TriggerSuperWeaponStateChange(TechTreeSuperWeapon ttSuperWeapon, int slotInt) {
			if (SuperWeaponUpdateEvent != null) {
				SuperWeaponUpdateArgs args = new SuperWeaponUpdateArgs();
				args.WeaponType = ttSuperWeapon.WeaponType;
				args.WeaponState = ttSuperWeapon.WeaponState;
				args.WeaponSlot = slotInt;
				SuperWeaponUpdateEvent.Invoke(this, args);
			}
		}

		public float TimeToAquire {
			get { return _timeToAquire; }
		}
		
		/// <summary>
		/// Only the three rocket types stored in the array are valid; any type whose int value is 3
		/// or more throws.
		/// </summary>
		public float GetTimeToBuildRocket(Weapon.WeaponType type) {
			if((int)type < 3){
				return _timeToBuildRocket[(int)type];
			}
			throw new Exception("can not get build time from techtree for weapon " + type);
		}

		public float TimeToDestroy {
			get { return _timeToDestroy; }
		}
		
		public float TimeToResearch {
			get { return _timeToResearch; }
		}

		public float TimeScaleInMenu {
			get { return _timeScaleInMenu; }
		}

		public int MaxRocketCapacity {
			get { return _maxRocketCapacity; }
		}

		public int MaxHealth {
			get { return _maxHealth; }
		}
		
		public bool Drawtargetlines {
			get { return _drawtargetlines; }
		}
		
		public bool Dualcruisebuild {
			get { return _dualcruisebuild; }
		}

		/// <summary>
		/// Types other than the three rocket types report no upgrade.
		/// </summary>
		public bool GetWeaponUpgrade(Weapon.WeaponType weaponType) {
			switch (weaponType) {
				case Weapon.WeaponType.Cruise:
					return _cruiseupgrade;
				
				case Weapon.WeaponType.IRBM:
					return _irbmupgrade;
				
				case Weapon.WeaponType.ICBM:
					return _icbmupgrade;
				
				default:
					return false;
			}
		}
		
		//Missile Unlocks

		public bool Icbmunlock {
			get { return _icbmunlock; }
		}

		public bool Irbmunlock {
			get { return _irbmunlock; }
		}
		
		//Missile Upgrades
		
		public bool Cruiseupgrade {
			get { return _cruiseupgrade; }
		}
		
		public bool Icbmupgrade {
			get { return _icbmupgrade; }
		}
		
		public bool Irbmupgrade {
			get { return _irbmupgrade; }
		}

		public bool AttackWarningsEnabled {
			get { return _attackWarningsEnabled; }
		}

		public bool AutoDefenseEnabled {
			get { return _autoDefenseEnabled; }
		}

		/// <summary>
		/// CheckTree sets this once the whole tree and both super weapons are through; Init clears
		/// it.
		/// </summary>
		private bool _isFull;
		public bool IsFull {
			get { return _isFull;}
		}

		public Dictionary<SuperWeaponTypes, TechTreeSuperWeapon> SuperWeapons {
			get { return _superWeapons; }
		}

		public AllianceModel GetAlliance() {
			return alliance;
		}

		/// <summary>
		/// Casts without a range check, so ints outside the enum produce undeclared values.
		/// </summary>
		public static Branches GetBranchEnumByInt(int branch) {
			return (Branches)System.Enum.ToObject(typeof(Branches), branch); 
		}
		/// <summary>
		/// Writes every stat under its field name, plus the alliance by name so Load can find the
		/// owning tree again.
		/// </summary>
		public void Save (SerializationInfo info){
			info.AddValue ("_tree", _tree);
			info.AddValue ("branchLock", branchLock);

			info.AddValue ("_timeToAquire", _timeToAquire);
			info.AddValue ("_timeToDestroy", _timeToDestroy);

			info.AddValue ("_timeToBuildRocket", _timeToBuildRocket);
			info.AddValue ("_timeToResearch", _timeToResearch);
			info.AddValue ("_timeScaleInMenu", _timeScaleInMenu);
			info.AddValue ("_maxRocketCapacity", _maxRocketCapacity);
			info.AddValue ("_maxHealth", _maxHealth);
				
			info.AddValue ("_drawtargetlines", _drawtargetlines);
			info.AddValue ("_dualcruisebuild", _dualcruisebuild);

				//Missile Unlocks

			info.AddValue ("_icbmunlock", _icbmunlock);
			info.AddValue ("_irbmunlock", _irbmunlock);
			
				//Missile Upgrades

			info.AddValue ("_cruiseupgrade", _cruiseupgrade);
			info.AddValue ("_icbmupgrade", _icbmupgrade);
			info.AddValue ("_irbmupgrade", _irbmupgrade);

			info.AddValue ("_attackWarningsEnabled", _attackWarningsEnabled);
			info.AddValue ("_autoDefenseEnabled", _autoDefenseEnabled);

			info.AddValue ("_isFull", _isFull);
			
			info.AddValue ("_superWeapons", _superWeapons);

			SaveLoadUtil.WriteAllianceName (alliance, info, "alliance");

		}

		/// <summary>
		/// Builds no new TechTree: it looks up the alliance written by Save, overwrites that
		/// alliance's existing tree field by field and returns it, so the alliance's reference
		/// stays valid.
		/// </summary>
		public object Load (SerializationInfo info){

			AllianceModel alliance     = SaveLoadUtil.GetAllianceByName(info, "alliance");
			TechTree tree = alliance.GetTechTree ();
			

			tree._tree = (int[])info.GetValue("_tree", typeof(int[]));
			tree.branchLock = (bool[])info.GetValue("branchLock", typeof(bool[]));
			
			tree._timeToAquire = (float)info.GetValue("_timeToAquire", typeof(float));
			tree._timeToDestroy = (float)info.GetValue("_timeToDestroy", typeof(float));
			
			tree._timeToBuildRocket = (float[])info.GetValue("_timeToBuildRocket", typeof(float[]));
			tree._timeToResearch = (float)info.GetValue("_timeToResearch", typeof(float));
			tree._timeScaleInMenu = (float)info.GetValue("_timeScaleInMenu", typeof(float));
			tree._maxRocketCapacity = (int)info.GetValue("_maxRocketCapacity", typeof(int));
			tree._maxHealth = (int)info.GetValue("_maxHealth", typeof(int));
			
			tree._drawtargetlines = (bool)info.GetValue("_drawtargetlines", typeof(bool));
			tree._dualcruisebuild = (bool)info.GetValue("_dualcruisebuild", typeof(bool));
	
			//Missile Unlocks
	
			tree._icbmunlock = (bool)info.GetValue("_icbmunlock", typeof(bool));
			tree._irbmunlock = (bool)info.GetValue("_irbmunlock", typeof(bool));
			
			//Missile Upgrades
	
			tree._cruiseupgrade = (bool)info.GetValue("_cruiseupgrade", typeof(bool));
			tree._icbmupgrade = (bool)info.GetValue("_icbmupgrade", typeof(bool));
			tree._irbmupgrade = (bool)info.GetValue("_irbmupgrade", typeof(bool));

			tree._attackWarningsEnabled = (bool)info.GetValue("_attackWarningsEnabled", typeof(bool));
			tree._autoDefenseEnabled = (bool)info.GetValue("_autoDefenseEnabled", typeof(bool));
			
			tree._isFull = (bool)info.GetValue("_isFull", typeof(bool));

			tree._superWeapons = (Dictionary<SuperWeaponTypes, TechTreeSuperWeapon>)info.GetValue("_superWeapons", typeof(Dictionary<SuperWeaponTypes, TechTreeSuperWeapon>));
			// Points every restored super weapon back to this tree so their state changes and
			// requirement checks reach it.
			foreach( TechTreeSuperWeapon sw in tree._superWeapons.Values){
				sw.TechTree = tree;
			}
			tree.alliance=alliance;
			return tree;

		}

		/// <summary>
		/// Re-raises the weapon bar capacity event for the human after loading, because Load sets
		/// MaxRocketCapacity without notifying listeners.
		/// </summary>
		public void afterLoad(){
			if (alliance.IsHuman) {
					if (TechTreeUpdateEvent != null) {
						TechTreeUpdateArgs args = new TechTreeUpdateArgs();
						args.Type = TechTreeUpdateArgs.UpdateTypes.RecalculateWeaponBarCapacity;
						TechTreeUpdateEvent.Invoke(this, args);
					}
				}
		}

	}


	/// <summary>
	/// Payload of SuperWeaponUpdateEvent: the weapon's type, its new state and the slot it
	/// occupies.
	/// </summary>
	public class SuperWeaponUpdateArgs : EventArgs {
		public SuperWeaponUpdateArgs() { }
		public SuperWeaponTypes WeaponType { get; set; }
		public TechTreeSuperWeapon.WeaponStates WeaponState { get; set; }
		public int WeaponSlot { get; set; }
	}

	/// <summary>
	/// Payload of TechTreeUpdateEvent; Type names the refresh that listeners should perform.
	/// </summary>
	public class TechTreeUpdateArgs : EventArgs {
		public TechTreeUpdateArgs() { }
		public UpdateTypes Type { get; set; }
		public enum UpdateTypes {
			NONE,
			FogOfWarEnd,
			HUDHighlightAvailable,
			RecalculateWeaponBarCapacity,
			RecalculateMaxHealth,
			GlobalUnlockWeaponDisplay,
			RefreshWeaponBarDisplay
		}
	}
}
