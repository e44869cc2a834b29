/*
 * Drives the HUD button for one of two super-weapon slots from the state that the player
 * alliance's tech tree reports for that slot. InitAndStart shows the button as Idle and subscribes
 * to the tech tree's SuperWeaponUpdateEvent. Updates for other slots are ignored, and each
 * accepted state becomes a sprite, an enabled or locked flag and a localized status label. Clicks
 * go to the alliance's SuperWeaponManager, which decides whether the button stays selected. Load
 * restores fields on whichever controller has the saved slot, and AfterLoad either redraws from
 * the tech tree or resumes a saved timer.
 */
using UnityEngine;
using System.Collections.Generic;
using AI;
using System;
using Localization;

public class SuperWeaponController : HUDButton, ISaveLoad
{
	public enum SWSlots{
		NOT_ASSIGNED=-1,
		SLOT_0,
		SLOT_1
	}
	
	/// <summary>
	/// Set by the first controller to run Awake. Later controllers, and repeated Awake calls from
	/// Load, leave it unchanged.
	/// </summary>
	private static SuperWeaponController _instance;
	/// <summary>
	/// Must be set on each button. SlotInt throws while the slot is NOT_ASSIGNED, and its 0 or 1
	/// indexes the manager's two-entry arrays.
	/// </summary>
	public SWSlots _slot = SWSlots.NOT_ASSIGNED;
	
	/// <summary>
	/// Becomes true only in the InUse state. OnClick uses it to tell a deployed weapon apart from a
	/// button that is merely disabled.
	/// </summary>
	private bool inUse;
	/// <summary>
	/// Set through StopOverride once research starts, so a later CanResearch update does not
	/// overwrite the researching label and unlocked state. Reset clears it.
	/// </summary>
	private bool _stopOverride=false;
	
	/// <summary>
	/// Written only by Load. AfterLoad treats any value above zero as a timer that was running when
	/// the game was saved.
	/// </summary>
	private float progress = 0f;
	
	public int SlotInt {
		get {
			if (_slot == SWSlots.NOT_ASSIGNED) {
				throw new System.Exception("you have to assign a slot to the HUD SW button");
			}
			return (int)_slot;
		}
	}
	
	public override void  Awake ()
	{
		if (_instance == null) {
			_instance = this;
		}
        base.Awake();
	}
	
	public SuperWeaponController Instance {
		get {
			return _instance;
		}
	}
	
	public override void InitAndStart()
	{
        base.InitAndStart();

        UpdateSuperButtonState(SuperWeaponTypes.NONE, TechTreeSuperWeapon.WeaponStates.Idle);
        // OnDestroy removes this handler and ignores any exception thrown while reaching the tech
        // tree.
        Shell.Instance.Game.GetPlayerAlliance().GetTechTree().SuperWeaponUpdateEvent += OnSuperWeaponUpdate;
	}

    public void OnDestroy()
    {
        try {
            Shell.Instance.Game.GetPlayerAlliance().GetTechTree().SuperWeaponUpdateEvent -= OnSuperWeaponUpdate;
        } catch (System.Exception) {
        }
    }
	
	public override void Reset ()
	{
        base.Reset();
        UpdateSuperButtonState(SuperWeaponTypes.NONE, TechTreeSuperWeapon.WeaponStates.Idle);
        _stopOverride = false;
	}
	
	protected override void OnClick()
	{
		// In CanUse, the manager disables the button and returns true, so selected becomes true. A
		// second click then lands here and aborts targeting.
		if(selected && !buttonEnabled && !inUse){
			AbortAction();
		}else{
			if (isButtonEnabled && !InProgress) {	
	            // The manager returns true only when it hands a CanUse weapon to player targeting.
	            // Starting a build returns false, so the button is not selected.
	            selected = Shell.Instance.Game.GetPlayerAlliance().SuperWeaponManager.OnSuperWeaponControllerClicked(SlotInt);
			}
		}
	}

	private void OnSuperWeaponUpdate(object sender, SuperWeaponUpdateArgs e)
	{
		// The tech tree raises this event for every slot.
		if (e.WeaponSlot == SlotInt) {
			UpdateSuperButtonState(e.WeaponType, e.WeaponState);
		}
	}
	
	public void SetButtonStatusLabel(string text) 
	{
		statusText.text = text;
		statusText.CheckOverset();
		statusText.Commit();
	}
	
	/// <summary>
	/// Empty, so the base class does not recompute the button. The tech tree states are its only
	/// driver.
	/// </summary>
	protected override void UpdateButtonState()
	{
		// do nothing
	}
	
	/// <summary>
	/// Signature matches ProgressbarMenuFinishedEvent. It refreshes the button from the state the
	/// tech tree reports for its slot's weapon, Idle and unassigned ones included.
	/// </summary>
	public void UpdateSuperButtonState(object sender, ProgressbarMenu.ProgressbarMenuFinishedArgs args)
	{
		TechTree tree = Shell.Instance.Game.GetPlayerAlliance().GetTechTree();
		SuperWeaponTypes type = Shell.Instance.Game.GetPlayerAlliance().SuperWeaponManager.GetAssignedTypeForSlot(SlotInt);
        TechTreeSuperWeapon.WeaponStates lastWeaponState = TechTreeSuperWeapon.WeaponStates.Idle;

        foreach (KeyValuePair<SuperWeaponTypes, TechTreeSuperWeapon> entry in tree.SuperWeapons) {
            // States compare by enum value. Every weapon on this slot whose state is at least the
            // highest seen so far redraws the button, so the last redraw shows the highest state.
            // The type always comes from the slot assignment, not from the entry.
            if (tree.SuperWeapons[entry.Key].WeaponState >= lastWeaponState && tree.SuperWeapons[entry.Key].WeaponSlot == SlotInt) {
                lastWeaponState = tree.SuperWeapons[entry.Key].WeaponState;
                UpdateSuperButtonState(type, lastWeaponState);
            }
        }
	}

	public override void DisableButtonCapitalDown()
	{
		SuperWeaponTypes type = Shell.Instance.Game.GetPlayerAlliance().SuperWeaponManager.GetAssignedTypeForSlot(SlotInt);
		UpdateSuperButtonState(type,TechTreeSuperWeapon.WeaponStates.CapitalDown);
	}
	
	/// <summary>
	/// Sprite names come from the type and the state. For example, type X in CanUse gives
	/// "X_CanUse". InUse changes only inUse and leaves the sprite and label as they were.
	/// </summary>
	private void UpdateSuperButtonState(SuperWeaponTypes weaponType, TechTreeSuperWeapon.WeaponStates weaponState)
	{
		switch (weaponState) {
		case TechTreeSuperWeapon.WeaponStates.CapitalDown:
			inUse = false;
			// The weapon keeps its CanBuild artwork but is disabled and locked.
			button.spriteId = button.GetSpriteIdByName(weaponType.ToString() + "_CanBuild");
			DisableButton();
			LockButton();
			SetButtonStatusLabel( LocalizationManager.getLocalizedString("14_SW_blocked", "---") );
			break;
		case TechTreeSuperWeapon.WeaponStates.Idle:
			inUse = false;
			button.spriteId = button.GetSpriteIdByName("Superweapon_Idle");
			DisableButton();
			LockButton();
			SetButtonStatusLabel(LocalizationManager.getLocalizedString("14_locked", "---"));
			break;
		case TechTreeSuperWeapon.WeaponStates.InUse:
			inUse = true;
			break;
		case TechTreeSuperWeapon.WeaponStates.CanResearch:
			// While _stopOverride is set, the researching label and unlocked state set by the
			// manager stay on screen.
			if (!_stopOverride) {
				inUse = false;
				button.spriteId = button.GetSpriteIdByName("Superweapon_Idle");
				DisableButton();
				LockButton();
				SetButtonStatusLabel(LocalizationManager.getLocalizedString("14_SW_unresearched", "---"));
			}
			break;
		case TechTreeSuperWeapon.WeaponStates.CanBuild:
			inUse = false;
			button.spriteId = button.GetSpriteIdByName(weaponType.ToString() + "_" + weaponState.ToString());
			EnableButton();
			UnlockButton();
			SetButtonStatusLabel(LocalizationManager.getLocalizedString("14_SW_ReadyBuild", "---"));
			break;
		case TechTreeSuperWeapon.WeaponStates.CanUse:
			inUse = false;
			button.spriteId = button.GetSpriteIdByName(weaponType.ToString() + "_" + weaponState.ToString());
			EnableButton();
			UnlockButton();
			SetButtonStatusLabel(LocalizationManager.getLocalizedString("14_ready", "---"));
			break;
		default:
			button.spriteId = button.GetSpriteIdByName("Superweapon_Idle");
			DisableButton();
			LockButton();
			SetButtonStatusLabel(LocalizationManager.getLocalizedString("14_locked", "---"));	
			break;
		}
	}

	public override void EnableButton()
	{
		// Even the CanBuild and CanUse states stay disabled when the alliance of the first
		// PlayerView found cannot launch super weapons.
		if (!GameObject.FindObjectOfType<PlayerView>().GetPlayerAlliance().CanLaunchSuperweapon) return;
		base.EnableButton();
	}

	public bool StopOverride { set { this._stopOverride = value; } }
	
	public void Save (System.Runtime.Serialization.SerializationInfo info)
	{
		info.AddValue("_stopOverride", this._stopOverride);	
		info.AddValue("statusText.text", this.statusText.text);	
		info.AddValue("_slot_int", (int)this._slot);	

		this.progressBar.Save(info);
	}
	
	public object Load ( System.Runtime.Serialization.SerializationInfo info)
	{
		// Every controller in the scene is checked, so one saved record restores only the
		// controller whose slot matches it. Awake runs again before the fields are restored.
		foreach (SuperWeaponController current in UnityEngine.Object.FindObjectsOfType<SuperWeaponController>()) {

			if (info.GetInt16("_slot_int") == current.SlotInt) {
							
				current.Awake();
				current._stopOverride = info.GetBoolean("_stopOverride");	
				current.SetButtonStatusLabel(info.GetString("statusText.text"));	
				current._slot = (SWSlots)info.GetInt16("_slot_int");	
				current.progress = (float)info.GetDouble("progress");	
				
			}
		}

		return null;
	}
	
	public override void AfterLoad ()
	{
		AI.TechTree tree = Shell.Instance.Game.GetPlayerAlliance().GetTechTree();
		SuperWeaponTypes type = Shell.Instance.Game.GetPlayerAlliance().SuperWeaponManager.GetAssignedTypeForSlot(SlotInt);
		TechTreeSuperWeapon.WeaponStates lastWeaponState = TechTreeSuperWeapon.WeaponStates.Idle;
		
		foreach (KeyValuePair<SuperWeaponTypes, TechTreeSuperWeapon> entry in tree.SuperWeapons) {
			// Like the event handler, this matches by slot, not by assigned type, and keeps the
			// highest state.
			if (tree.SuperWeapons[entry.Key].WeaponSlot == SlotInt && tree.SuperWeapons[entry.Key].WeaponState > lastWeaponState) {
				lastWeaponState = tree.SuperWeapons[entry.Key].WeaponState;
			}
		}
		
		// A timer was running. In CanResearch, the bar and the manager's research timer restart
		// from progress. Otherwise the manager's click path runs with duringLoad set, so it skips
		// the disabled-button check, and this handler redraws the button when the bar finishes.
		if (progress> 0f)
		{
			this.UnlockButton();
			if (lastWeaponState == TechTreeSuperWeapon.WeaponStates.CanResearch)
			{
				this.progressBar.DoCountown(Shell.Instance.Game.GetPlayerAlliance().SuperWeaponManager.GetProgressTime(SlotInt),this.progress);

				Shell.Instance.Game.GetPlayerAlliance().SuperWeaponManager.View.StartProgressDelayForSlot(SlotInt,progress);
			}else
			{
				Shell.Instance.Game.GetPlayerAlliance().SuperWeaponManager.OnSuperWeaponControllerClicked(SlotInt, this.progress, true);
				this.progressBar.ProgressbarMenuFinishedEvent += UpdateSuperButtonState;
			}
		} else
		{
			// With no saved timer, the button shows the highest state found above.
			this.UpdateSuperButtonState(type,lastWeaponState);
		}
	}
}
