/*
 * Reads the keyboard bindings every frame and turns presses into static events that other code
 * subscribes to. Awake builds the InputSet from defaults, then loads any bindings saved under the
 * mappedControls key. Game state callbacks toggle processKeys, which gates all gameplay actions in
 * ProcessInputUpdate, while Pause and Back are checked in every Update regardless of state.
 * Command events fire once per press with true, location events report a float value on each held
 * frame and on release, and the numbered multi-select keys raise a set or a get event depending on
 * Shift.
 */
using System;
using UnityEngine;
using InControl;

using Models;

public class InputManager : GameStatusListenerMonoBehaviour
{  	
	/// <summary>
	/// ControlsMapping rebinds, saves and loads through this field; Awake replaces whatever it held
	/// before.
	/// </summary>
	public InputSet KeyboardController;
	
	/// <summary>
	/// These events are static, so listeners subscribe without a reference to this component, and a
	/// static event keeps each subscriber reachable until it unsubscribes. Every raise checks for
	/// null first, because an event with no subscribers is null.
	/// </summary>
	public static event EventHandler<EventArgs<bool>> OnPause;
	public static event EventHandler<EventArgs<bool>> OnFastForward;
	public static event EventHandler<EventArgs<bool>> OnSuperWeapon0;
	public static event EventHandler<EventArgs<bool>> OnSuperWeapon1;
	public static event EventHandler<EventArgs<bool>> OnFirstStrike;
	public static event EventHandler<EventArgs<bool>> OnScan;
	public static event EventHandler<EventArgs<bool>> OnDiplomacy;
	public static event EventHandler<EventArgs<bool>> OnBuildCruise;
	public static event EventHandler<EventArgs<bool>> OnBuildIRBM;
	public static event EventHandler<EventArgs<bool>> OnBuildICBM;
	public static event EventHandler<EventArgs<bool>> OnDebuild;
	public static event EventHandler<EventArgs<bool>> OnResearch;
	public static event EventHandler<EventArgs<bool>> OnExpand;
	public static event EventHandler<EventArgs<bool>> OnAttack;
	public static event EventHandler<EventArgs<bool>> OnQuickDefend;
	public static event EventHandler<EventArgs<bool>> OnQuickGlobeTurnLeft;
	public static event EventHandler<EventArgs<bool>> OnQuickGlobeTurnRight;
	/// <summary>
	/// Location events carry the action's float Value instead of a bool, so listeners can tell a
	/// held key from its release.
	/// </summary>
	public static event EventHandler<EventArgs<float>> OnLocation1;
	public static event EventHandler<EventArgs<float>> OnLocation2;
	public static event EventHandler<EventArgs<float>> OnLocation3;
	public static event EventHandler<EventArgs<float>> OnLocation4;
	public static event EventHandler<EventArgs<float>> OnLocation5;
	public static event EventHandler<EventArgs<float>> OnLocation6;
	public static event EventHandler<EventArgs<float>> OnLocation7;
	public static event EventHandler<EventArgs<float>> OnLocation8;
	public static event EventHandler<EventArgs<float>> OnLocation9;
	public static event EventHandler<EventArgs<float>> OnLocation0;
	/// <summary>
	/// Both carry the slot number 0 to 9; which one fires is chosen in MultiSelect or
	/// MultiSelectTouch.
	/// </summary>
	public static event EventHandler<EventArgs<int>> OnSetMultiSelect;
	public static event EventHandler<EventArgs<int>> OnGetMultiSelect;
	public static event EventHandler<EventArgs<bool>> OnMultiSelectAll;
	public static event EventHandler<EventArgs<bool>> OnBack;
	public static event EventHandler<EventArgs<PlayerAction >> OnLocationPressing;
	
	/// <summary>
	/// Only read and cleared here: when true, the next MultiSelectTouch raises OnSetMultiSelect and
	/// then resets it, so it covers a single touch.
	/// </summary>
	public static bool logPressed = false;
	
	/// <summary>
	/// False until the game is started or resumed; while false, ProcessInputUpdate is skipped
	/// entirely.
	/// </summary>
	private bool processKeys;
	
	public void Awake()
	{
		// Bindings start as defaults, overwritten by those ControlsMapping saved in PlayerPrefs.
		KeyboardController = InputSet.CreateWithDefaultBindings();
		if (PlayerPrefs.HasKey("mappedControls"))
		{
			KeyboardController.Load(PlayerPrefs.GetString("mappedControls"));
		}
		// Removed again in OnDestroy, since a static event would otherwise keep calling a
		// destroyed component.
		InControl.InputManager.OnSetup += OnSetup;
		Debug.Log("InputManager setup");
	}
	
	private void Start()
	{
		// Registered in Start, after Awake has built KeyboardController, and undone in OnDestroy.
		SetupGameStatusListener();
	}
	
	/// <summary>
	/// Init, Paused, Stopped and Reset all turn processing off; only Started and Resumed turn it
	/// on.
	/// </summary>
	public override void HandleGameStateInit ()
	{
		processKeys = false;
	}
	
	public override void HandleGameStateStarted ()
	{
		processKeys = true;
	}
	
	public override void HandleGameStatePaused ()
	{
		processKeys = false;
	}
	
	public override void HandleGameStateResumed ()
	{
		processKeys = true;
	}
	
	public override void HandleGameStateStopped ()
	{
		processKeys = false;
	}
	
	public override void HandleGameStateReset ()
	{
		processKeys = false;
	}
	
	public void OnDestroy()
	{
		InControl.InputManager.OnSetup -= OnSetup;
		TearDownGameStatusListener();
	}
	
	/// <summary>
	/// Update is called once per frame.
	/// </summary>
	void Update()
	{
		if(processKeys)
		{	
			ProcessInputUpdate(KeyboardController);
		}
		
		// Checked outside the processKeys gate, so Pause and Back still raise events while the
		// game is paused, stopped or not yet started.
		if (KeyboardController.Pause.WasPressed && OnPause != null)
		{
			OnPause(this, new EventArgs<bool>(true));
		}
		
		if (KeyboardController.Back.WasPressed && OnBack != null)
		{
			OnBack(this, new EventArgs<bool>(true));
		}
	}
	
	void OnSetup()
	{
	}
	
	void SetupUIControls()
	{
	}
	
	void ProcessInputUpdate(InputSet pisc)
	{
		// The MultiSelectAll.IsPressed == false test suppresses each command while the
		// multi-select-all key is held, so pressing a command key in combination with it raises no
		// command event. The globe turns, locations and multi-select slots below are not
		// suppressed this way.
		if (pisc.FastForward.WasPressed && pisc.MultiSelectAll.IsPressed == false && OnFastForward != null)
		{
			OnFastForward(this, new EventArgs<bool>(true));
		}

		if (pisc.SuperWeapon0.WasPressed && pisc.MultiSelectAll.IsPressed == false && OnSuperWeapon0 != null)
		{
			OnSuperWeapon0(this, new EventArgs<bool>(true));
		}

		if (pisc.SuperWeapon1.WasPressed && pisc.MultiSelectAll.IsPressed == false && OnSuperWeapon1 != null)
		{
			OnSuperWeapon1(this, new EventArgs<bool>(true));
		}

		if (pisc.FirstStrike.WasPressed && pisc.MultiSelectAll.IsPressed == false && OnFirstStrike != null)
		{
			OnFirstStrike(this, new EventArgs<bool>(true));
		}
		
		if (pisc.Scan.WasPressed && pisc.MultiSelectAll.IsPressed == false && OnScan != null)
		{
			OnScan(this, new EventArgs<bool>(true));
		}
		
		if (pisc.Diplomacy.WasPressed && pisc.MultiSelectAll.IsPressed == false && OnDiplomacy != null)
		{
			OnDiplomacy(this, new EventArgs<bool>(true));
		}
		
		if (pisc.BuildCruise.WasPressed && pisc.MultiSelectAll.IsPressed == false && OnBuildCruise != null)
		{
			OnBuildCruise(this, new EventArgs<bool>(true));
		}
		
		if (pisc.BuildIRBM.WasPressed && pisc.MultiSelectAll.IsPressed == false && OnBuildIRBM != null)
		{
			OnBuildIRBM(this, new EventArgs<bool>(true));
		}
		
		if (pisc.BuildICBM.WasPressed && pisc.MultiSelectAll.IsPressed == false && OnBuildICBM != null)
		{
			OnBuildICBM(this, new EventArgs<bool>(true));
		}

		if (pisc.Debuild.WasPressed && pisc.MultiSelectAll.IsPressed == false && OnDebuild != null)
		{
			OnDebuild(this, new EventArgs<bool>(true));
		}
		
		if (pisc.Research.WasPressed && pisc.MultiSelectAll.IsPressed == false && OnResearch != null)
		{
			OnResearch(this, new EventArgs<bool>(true));
		}
		
		if (pisc.Expand.WasPressed && pisc.MultiSelectAll.IsPressed == false && OnExpand != null)
		{
			OnExpand(this, new EventArgs<bool>(true));
		}
		
		if (pisc.Attack.WasPressed && pisc.MultiSelectAll.IsPressed == false && OnAttack != null)
		{
			OnAttack(this, new EventArgs<bool>(true));
		}

		if (pisc.QuickDefend.WasPressed && pisc.MultiSelectAll.IsPressed == false && OnQuickDefend != null)
		{
			OnQuickDefend(this, new EventArgs<bool>(true));
		}
		
		if (pisc.QuickGlobeTurnLeft.WasPressed && OnQuickGlobeTurnLeft != null)
		{
			OnQuickGlobeTurnLeft(this, new EventArgs<bool>(true));
		}
		
		if (pisc.QuickGlobeTurnRight.WasPressed && OnQuickGlobeTurnRight != null)
		{
			OnQuickGlobeTurnRight(this, new EventArgs<bool>(true));
		}
		
		// IsPressed or WasReleased raises the event on every frame the key is held and once more
		// on the frame it is let go, with that frame's Value; a key held for three frames gives
		// three events, plus one on release.
		if (pisc.Location0.IsPressed || pisc.Location0.WasReleased)
		{
			if (OnLocation0 != null)
			{
				OnLocation0(this, new EventArgs<float>(pisc.Location0.Value));
			}
		}

		if (pisc.Location1.IsPressed || pisc.Location1.WasReleased)
		{
			if (OnLocation1 != null)
			{
				OnLocation1(this, new EventArgs<float>(pisc.Location1.Value));
			}
		}
		
		if (pisc.Location2.IsPressed || pisc.Location2.WasReleased)
		{
			if (OnLocation2 != null)
			{
				OnLocation2(this, new EventArgs<float>(pisc.Location2.Value));
			}
		}
		
		if (pisc.Location3.IsPressed || pisc.Location3.WasReleased)
		{
			if (OnLocation3 != null)
			{
				OnLocation3(this, new EventArgs<float>(pisc.Location3.Value));
			}
		}
		
		if (pisc.Location4.IsPressed || pisc.Location4.WasReleased)
		{
			if (OnLocation4 != null)
			{
				OnLocation4(this, new EventArgs<float>(pisc.Location4.Value));
			}
		}
		
		if (pisc.Location5.IsPressed || pisc.Location5.WasReleased)
		{
			if (OnLocation5 != null)
			{
				OnLocation5(this, new EventArgs<float>(pisc.Location5.Value));
			}
		}
		
		if (pisc.Location6.IsPressed || pisc.Location6.WasReleased)
		{
			if (OnLocation6 != null)
			{
				OnLocation6(this, new EventArgs<float>(pisc.Location6.Value));
			}
		}
		
		if (pisc.Location7.IsPressed || pisc.Location7.WasReleased)
		{
			if (OnLocation7 != null)
			{
				OnLocation7(this, new EventArgs<float>(pisc.Location7.Value));
			}
		}
		
		if (pisc.Location8.IsPressed || pisc.Location8.WasReleased)
		{
			if (OnLocation8 != null)
			{
				OnLocation8(this, new EventArgs<float>(pisc.Location8.Value));
			}
		}
		
		if (pisc.Location9.IsPressed || pisc.Location9.WasReleased)
		{
			if (OnLocation9 != null)
			{
				OnLocation9(this, new EventArgs<float>(pisc.Location9.Value));
			}
		}

		// No null check is needed here because MultiSelect checks each event before raising it.
		if (pisc.MultiSelect0.WasPressed)
		{
			MultiSelect(0);
		}
		
		if (pisc.MultiSelect1.WasPressed)
		{
			MultiSelect(1);
		}
		
		if (pisc.MultiSelect2.WasPressed)
		{
			MultiSelect(2);
		}
		
		if (pisc.MultiSelect3.WasPressed)
		{
			MultiSelect(3);
		}
		
		if (pisc.MultiSelect4.WasPressed)
		{
			MultiSelect(4);
		}

		if (pisc.MultiSelect5.WasPressed)
		{
			MultiSelect(5);
		}
		
		if (pisc.MultiSelect6.WasPressed)
		{
			MultiSelect(6);
		}
		
		if (pisc.MultiSelect7.WasPressed)
		{
			MultiSelect(7);
		}
		
		if (pisc.MultiSelect8.WasPressed)
		{
			MultiSelect(8);
		}
		
		if (pisc.MultiSelect9.WasPressed)
		{
			MultiSelect(9);
		}
		
		// In the frame this key goes down it also counts as IsPressed, so command keys pressed in
		// that same frame were already suppressed above.
		if(pisc.MultiSelectAll.WasPressed && OnMultiSelectAll != null)
		{
			OnMultiSelectAll(this, new EventArgs<bool>(true));
		}
	}
	
	/// <summary>
	/// Resets only the in-memory bindings; the mappedControls entry in PlayerPrefs stays, so Awake
	/// loads the saved bindings again the next time it runs. ControlsMapping.ResetBinding also
	/// deletes that key.
	/// </summary>
	public void ResetAllBindings()
	{
		KeyboardController.Reset();
	}
	
	void MultiSelect(int slot)
	{
		// Either Shift key held raises OnSetMultiSelect for the slot; otherwise OnGetMultiSelect
		// is raised.
		if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
		{
			if (OnSetMultiSelect != null)
			{
				OnSetMultiSelect(this, new EventArgs<int>(slot));
			}
		}
		else
		{
			if (OnGetMultiSelect != null)
			{
				OnGetMultiSelect(this, new EventArgs<int>(slot));
			}
		}
	}
	
	/// <summary>
	/// Touch counterpart of MultiSelect: logPressed takes the place of Shift, and the sender is
	/// null because the method is static.
	/// </summary>
	public static void MultiSelectTouch(int slot)
	{
		if (logPressed)
		{
			if (OnSetMultiSelect != null)
			{
				OnSetMultiSelect(null, new EventArgs<int>(slot));
			}
			// Cleared after one set, so the following touch raises OnGetMultiSelect unless
			// logPressed is set again.
			logPressed = false;
		}
		else
		{
			if (OnGetMultiSelect != null)
			{
				OnGetMultiSelect(null, new EventArgs<int>(slot));
			}
		}
	}
}
