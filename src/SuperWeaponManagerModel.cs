/*
 * Tracks which super-weapon type each of an alliance's two slots holds, and moves research, build
 * and use forward through the alliance's TechTree. It tells an ISuperWeaponManagerView what to
 * show. SetView must come before Init: Init calls Reset, which uses the view to stop timers and
 * lock both buttons, and Reset clears techTree, which Init then sets. ResearchSuperWeapon assigns
 * a type and starts a timer. When a timer ends, the view calls OnProgressDone, which advances the
 * tech tree one step from its current state. Save writes assignments, alliance name and isHuman.
 * Load only queues them, and afterLoad applies one queued entry to the alliance it names.
 */
using UnityEngine;
using AI;
using Models;
using Localization;

public class SuperWeaponManagerModel : ISubject, ISaveLoad
{
	private ISuperWeaponManagerView view;
	/// <summary>
	/// Two entries indexed by slot. NONE marks a free slot, and Reset refills both entries with
	/// NONE.
	/// </summary>
	private SuperWeaponTypes[] _assignedTypes;
	private TechTree techTree;
	private bool isHuman;
	
	public void SetView (IObserver view)
	{
		this.view = (ISuperWeaponManagerView)view;
	}

	public void Init(TechTree techTree)
	{
		Reset();

		this.techTree = techTree;
	}
	
	public void Reset ()
	{
		view.StartCoroutineKiller();
		_assignedTypes = new SuperWeaponTypes[2] {SuperWeaponTypes.NONE, SuperWeaponTypes.NONE} ;
		view.LockHudButton(0);
		view.LockHudButton(1);
		view.DisableHudButton(0);
		view.DisableHudButton(1);
		techTree = null;
		isHuman = false;
	}

	public void BuildSuperWeaponForSlot(int slotInt) {
		OnSuperWeaponControllerClicked(slotInt);
	}
	
	public void ResearchSuperWeapon(int slotInt, SuperWeaponTypes weaponType)
	{
		// A slot can be assigned only once between resets; a second assignment throws.
		if (_assignedTypes[slotInt] == SuperWeaponTypes.NONE) {
			_assignedTypes[slotInt] = weaponType;
			// The timer starts for every alliance, but HUD changes happen only when the tech
			// tree's alliance is human.
			view.StartProgressDelayForSlot(slotInt);
			if (techTree.GetAlliance().IsHuman)
			{ 
				view.UnlockHudButton(slotInt);
				view.ShowHudProgressbar(slotInt, GetProgressTime(slotInt));			
				view.SetHudButtonStatusLabel(slotInt, LocalizationManager.getLocalizedString("14_researching", "---"));	
				view.PreventControllerFromOverrideForSlot(slotInt);
			}
		}else{
			throw new System.Exception("Trying to reassing a SuperWeapon");
		}
	}

	public bool OnSuperWeaponControllerClicked(int slotInt, float startWith = 0f, bool duringLoad = false)
	{
        bool attackAction = false;

        // Any open radial menu is closed and its pending command aborted before the click is
        // handled.
        if(Shell.Instance.Radialmaster.MenuActive) {
           Shell.Instance.Radialmaster.EndMenu();
           GameObject.FindObjectOfType<PlayerView>().AbortCommand();
           Debug.Log("Closing RadialMenu");
        }

		// The player's HUD button gates only the player's clicks. During load the button may still
		// be disabled, so the check is skipped to let the saved timer resume.
		if (techTree.GetAlliance().IsHuman && !view.IsHudButtonEnabledForSlot(slotInt) && !duringLoad)
		{
			return false;
		}

		// The build timer starts at startWith. For example, startWith 12 with a build time of 40
		// runs about 28 more seconds. When it ends, OnProgressDone calls OnBuiltSuperWeapon.
		if (techTree.GetSuperWeaponState(_assignedTypes[slotInt]) == TechTreeSuperWeapon.WeaponStates.CanBuild){ 

            view.StartProgressDelayForSlot(slotInt, startWith);
            if (techTree.GetAlliance().IsHuman)
            {
                view.ShowHudProgressbar(slotInt, GetProgressTime(slotInt), startWith);
                view.SetHudButtonStatusLabel(slotInt, LocalizationManager.getLocalizedString("14_building", "---"));
            }

        } else if (techTree.GetSuperWeaponState(_assignedTypes[slotInt]) == TechTreeSuperWeapon.WeaponStates.CanUse){
            if (techTree.GetAlliance().IsHuman)
            {
                GameObject.Find("Player1Control").GetComponent<PlayerView>().SelectSuperWeapon(slotInt);
                view.DisableHudButton(slotInt);
                attackAction = true;
            }
        }
        return attackAction;
    }
	
	public void ConfirmSuperWeaponUse(int slotInt)
	{
		// One-shot weapons are finished at once through OnProgressDone. The three reusable types
		// are instead marked in use by ConfirmReusableWeaponUse.
		if (_assignedTypes[slotInt] != SuperWeaponTypes.STEALTHBOMBER &&
			_assignedTypes[slotInt] != SuperWeaponTypes.INFILTRATORS &&
			_assignedTypes[slotInt] != SuperWeaponTypes.SATELLITE)
		{
			OnProgressDone(slotInt);
		}
	}

	public void ConfirmReusableWeaponUse(int slotInt) 
	{
		SuperWeaponTypes type = this.GetAssignedTypeForSlot(slotInt);
		if (_assignedTypes[slotInt] == SuperWeaponTypes.STEALTHBOMBER ||
			_assignedTypes[slotInt] == SuperWeaponTypes.INFILTRATORS ||
			_assignedTypes[slotInt] == SuperWeaponTypes.SATELLITE )
		{
			techTree.OnSuperWeaponInUse(type, slotInt);
		}
	}
	
	public void AbortSuperWeaponUse(int slotInt)
	{
		if (techTree.GetAlliance().IsHuman)
		{
			TechTreeSuperWeapon.WeaponStates state = techTree.GetSuperWeaponState(_assignedTypes[slotInt]);
			switch ( state ) {
				case TechTreeSuperWeapon.WeaponStates.CanUse:
					view.EnableHudButtonForSlot(slotInt);
					break;
			}
		}
	}
	
	public void ConfirmReuseableHomecoming(SuperWeaponTypes swType)
	{
		// swType must be assigned to a slot, because the slot found here indexes _assignedTypes
		// directly.
		int slotInt = this.GetAssignedSlotForType(swType);
		if (_assignedTypes[slotInt] == SuperWeaponTypes.STEALTHBOMBER ||
			_assignedTypes[slotInt] == SuperWeaponTypes.INFILTRATORS ||
			_assignedTypes[slotInt] == SuperWeaponTypes.SATELLITE )
		{
			TechTreeSuperWeapon weapon;
			techTree.SuperWeapons.TryGetValue(swType, out weapon);
			// The weapon leaves the in-use state first, so the state-change event and the
			// re-enabled button both see it as available again.
			if (weapon != null)	weapon.UnsetWeaponInUse(slotInt);
			
			// notify anyone who's interested
			techTree.TriggerSuperWeaponStateChange(techTree.SuperWeapons[_assignedTypes[slotInt]], slotInt);
			
			// update gui
			if (techTree.GetAlliance().IsHuman) view.EnableHudButtonForSlot(slotInt);
		}
	}
	
	public void ConfirmReuseableDestroyed(SuperWeaponTypes swType)
	{
		int slotInt = this.GetAssignedSlotForType(swType);
		if (_assignedTypes[slotInt] == SuperWeaponTypes.STEALTHBOMBER ||
			_assignedTypes[slotInt] == SuperWeaponTypes.INFILTRATORS ||
			_assignedTypes[slotInt] == SuperWeaponTypes.SATELLITE )
		{
		
		// shortcut for OnBuilt (like in ConfirmSuperWeaponUse)
		OnProgressDone(slotInt);
	
		}
	}
	
	public void OnProgressDone(int slotInt)
	{
		bool gui_update = false;
		
		// Each state advances one step: research, then build, then use. Idle throws, and InUse or
		// CapitalDown change nothing and leave gui_update false.
		switch (techTree.GetSuperWeaponState(_assignedTypes[slotInt])) {
		case TechTreeSuperWeapon.WeaponStates.Idle:
			throw new System.Exception("SuperWeaponManager::OnProgressDone with State Idle. Should never happen");	
		case TechTreeSuperWeapon.WeaponStates.CanResearch:
			techTree.OnResearchedSuperWeapon(_assignedTypes[slotInt], slotInt);
			gui_update = true;

			break;
		case TechTreeSuperWeapon.WeaponStates.CanBuild:
			techTree.OnBuiltSuperWeapon(_assignedTypes[slotInt], slotInt);
			gui_update = true;

			break;
		case TechTreeSuperWeapon.WeaponStates.CanUse:
			techTree.OnUsedSuperWeapon(_assignedTypes[slotInt], slotInt);
			gui_update = true;

			break;
		}
		
		TechTreeSuperWeapon weapon;
		techTree.SuperWeapons.TryGetValue(_assignedTypes[slotInt], out weapon);
		// The weapon is read after the step, so the human's button is re-enabled only when the new
		// state is not InUse.
		if (weapon.WeaponState != TechTreeSuperWeapon.WeaponStates.InUse && gui_update && techTree.GetAlliance().IsHuman) 
			view.EnableHudButtonForSlot(slotInt);
	}
	
	public float GetProgressTime(int slotInt)
	{
	    // Research and build times come from the AISettings tables by type. Any other state falls
	    // back to 30 seconds and logs a warning.
	    if (techTree.GetSuperWeaponState(_assignedTypes[slotInt]) == TechTreeSuperWeapon.WeaponStates.CanResearch)
		{
			return AISettings.TIME_TO_RESEARCH_SUPERWEAPON[_assignedTypes[slotInt]];
		}else if (techTree.GetSuperWeaponState(_assignedTypes[slotInt]) == TechTreeSuperWeapon.WeaponStates.CanBuild) {
			return AISettings.TIME_TO_BUILD_SUPERWEAPON[_assignedTypes[slotInt]];
		}
		
		Debug.LogWarning("Warning! SuperWeaponManager::GetProgressTime falling back to default [30 sec]");
		return 30f;
	}
	
	public SuperWeaponTypes GetAssignedTypeForSlot(int slotInt)
	{
		return _assignedTypes[slotInt];
	}
	
	private int GetAssignedSlotForType(SuperWeaponTypes swType)
	{
		// Returns the first slot holding swType, or -1 when none does.
		for(int i = 0; i < _assignedTypes.Length; i++)
		{
			if(_assignedTypes[i].Equals(swType))
				return i;
		}
		return -1;
	}

	public void SetAsHuman(){
		isHuman = true;
	}

	public bool IsHuman {
		get {
			return isHuman;
		}
	}

	public ISuperWeaponManagerView View {
		get {
			return view;
		}
	}
	
	/// <summary>
	/// Leaves this instance unchanged. It builds an SWMMInfo and appends it to
	/// SaveLoadMetaInfo.swmms for later use by afterLoad.
	/// </summary>
	public object Load ( System.Runtime.Serialization.SerializationInfo info)
	{
		SaveLoadMetaInfo.SWMMInfo swmmInfo = new SaveLoadMetaInfo.SWMMInfo();
		
		swmmInfo.alliance =  (UsedAlliances.AllianceName) info.GetValue("allianceName", typeof(UsedAlliances.AllianceName));
		
		swmmInfo.isHuman = info.GetBoolean("isHuman");
		swmmInfo.swts =  (SuperWeaponTypes[]) info.GetValue("_assignedTypes", typeof(SuperWeaponTypes[]));

		SaveLoadMetaInfo.swmms.Add(swmmInfo);
		
		return null;
	}
	
	public void afterLoad (SaveLoadMetaInfo.SWMMInfo info)
	{
		// Looks up the named alliance's own model and writes to it, so the instance this is called
		// on does not matter.
		AllianceModel currentAlliance = SaveLoadUtil.GetAllianceByName(info.alliance);
		
		SuperWeaponManagerModel currentModel = currentAlliance.SuperWeaponManager;
		currentModel._assignedTypes = info.swts;			
		
		currentModel.techTree = currentAlliance.GetTechTree();
		currentModel.isHuman = info.isHuman;
		
	}
	
	public void Save (System.Runtime.Serialization.SerializationInfo info)
	{
		info.AddValue("_assignedTypes", this._assignedTypes);
		// Needs techTree, so Init must have run before saving.
		info.AddValue("allianceName", this.techTree.GetAlliance().Name);
		
		info.AddValue("isHuman", this.isHuman);
	}
}
