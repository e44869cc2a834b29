/*
 * Declares the game's named InControl actions and builds a set with default keyboard keys and
 * rules for rebinding. The constructor creates every action. CreateWithDefaultBindings then gives
 * each action a default key, limits what listening for a new binding may accept, and hooks
 * callbacks for found, added and rejected bindings. The found-binding callback also ties the set
 * to ControlsMapping's saved bindings, its static mapping flag and the labels of each
 * ControlsMapping in the scene.
 */
using InControl;
using UnityEngine;

// An InputActionSet is just a container for a bunch of actions.
public class InputSet : PlayerActionSet {

    // Should this be in it's own InputSet.  IHMO no as the distinction between this an something like rotate is not that great.
    public PlayerAction Pause;
    public PlayerAction FastForward;
	/// <summary>
	/// Two super weapon slots, bound by default to U and I.
	/// </summary>
	public PlayerAction SuperWeapon0;
	public PlayerAction SuperWeapon1;
    public PlayerAction FirstStrike;
    public PlayerAction Scan;
    public PlayerAction Diplomacy;
    public PlayerAction BuildCruise;
    public PlayerAction BuildIRBM;
	public PlayerAction BuildICBM;
    public PlayerAction Debuild;
    public PlayerAction Research;
	public PlayerAction Expand;
    public PlayerAction Attack;
    public PlayerAction QuickDefend;
    /// <summary>
    /// The globe quick-turns default to J for left and K for right.
    /// </summary>
    public PlayerAction QuickGlobeTurnLeft;
    public PlayerAction QuickGlobeTurnRight;
    /// <summary>
    /// Each LocationN field gets as its default the number key with the same digit, from Key0 to
    /// Key9.
    /// </summary>
    public PlayerAction Location1;
    public PlayerAction Location2;
    public PlayerAction Location3;
    public PlayerAction Location4;
    public PlayerAction Location5;
    public PlayerAction Location6;
    public PlayerAction Location7;
    public PlayerAction Location8;
    public PlayerAction Location9;
	public PlayerAction Location0;
    /// <summary>
    /// The MultiSelect fields follow the function-key row: MultiSelect0 is labelled #1 and bound to
    /// F1, and so on up to MultiSelect9, which is labelled #0 and bound to F10.
    /// </summary>
    public PlayerAction MultiSelect1;
    public PlayerAction MultiSelect2;
    public PlayerAction MultiSelect3;
    public PlayerAction MultiSelect4;
    public PlayerAction MultiSelect5;
    public PlayerAction MultiSelect6;
    public PlayerAction MultiSelect7;
    public PlayerAction MultiSelect8;
    public PlayerAction MultiSelect9;
	public PlayerAction MultiSelect0;
	/// <summary>
	/// Its default is Control with A, the same key that Attack uses on its own.
	/// </summary>
	public PlayerAction MultiSelectAll;
    public PlayerAction Back;

    /// <summary>
    /// Every field has to be created here, because CreateWithDefaultBindings calls
    /// AddDefaultBinding on each one and an unset field would throw a NullReferenceException.
    /// </summary>
    public InputSet() {

        Pause = CreatePlayerAction("Pause");
        FastForward = CreatePlayerAction("Fast Forward");
        SuperWeapon0 = CreatePlayerAction("Super Weapon Slot #0");
        SuperWeapon1 = CreatePlayerAction("Super Weapon Slot #1");
        FirstStrike = CreatePlayerAction("First Strike");
        Scan = CreatePlayerAction("Scan");
        Diplomacy = CreatePlayerAction("Diplomacy");
        BuildCruise = CreatePlayerAction("Build Cruise");
        BuildIRBM = CreatePlayerAction("Build IRBM");
        BuildICBM = CreatePlayerAction("Build ICBM");
        Debuild = CreatePlayerAction("Debuild");
        Research = CreatePlayerAction("Research");
        Expand = CreatePlayerAction("Expand");
        Attack = CreatePlayerAction("Attack");
        QuickDefend = CreatePlayerAction("Quick Defend");
        QuickGlobeTurnLeft = CreatePlayerAction("Quick-turn Left");
        QuickGlobeTurnRight = CreatePlayerAction("Quick-turn Right");
        Location0 = CreatePlayerAction("Location Shortcut #1");
        Location1 = CreatePlayerAction("Location Shortcut #2");
        Location2 = CreatePlayerAction("Location Shortcut #3");
        Location3 = CreatePlayerAction("Location Shortcut #4");
        Location4 = CreatePlayerAction("Location Shortcut #5");
        Location5 = CreatePlayerAction("Location Shortcut #6");
        Location6 = CreatePlayerAction("Location Shortcut #7");
        Location7 = CreatePlayerAction("Location Shortcut #8");
        Location8 = CreatePlayerAction("Location Shortcut #9");
		Location9 = CreatePlayerAction("Location Shortcut #0");
        MultiSelect0 = CreatePlayerAction("MultiSelect Shortcut #1");
        MultiSelect1 = CreatePlayerAction("MultiSelect Shortcut #2");
        MultiSelect2 = CreatePlayerAction("MultiSelect Shortcut #3");
        MultiSelect3 = CreatePlayerAction("MultiSelect Shortcut #4");
        MultiSelect4 = CreatePlayerAction("MultiSelect Shortcut #5");
        MultiSelect5 = CreatePlayerAction("MultiSelect Shortcut #6");
        MultiSelect6 = CreatePlayerAction("MultiSelect Shortcut #7");
        MultiSelect7 = CreatePlayerAction("MultiSelect Shortcut #8");
        MultiSelect8 = CreatePlayerAction("MultiSelect Shortcut #9");
		MultiSelect9 = CreatePlayerAction("MultiSelect Shortcut #0");
		MultiSelectAll = CreatePlayerAction("MultiSelect Shortcut All");
        Back = CreatePlayerAction("Back");

        
    }

     /// <summary>
     /// Each call builds and returns a new set, so every caller gets its own actions, default keys
     /// and listen callbacks.
     /// </summary>
     public static InputSet CreateWithDefaultBindings() {
        
        var inputSet = new InputSet();
        
        // Each action gets exactly one default binding here, and only MultiSelectAll's default is
        // a two-key combination.
        inputSet.Pause.AddDefaultBinding( Key.P );
        inputSet.FastForward.AddDefaultBinding( Key.F );
        inputSet.FirstStrike.AddDefaultBinding( Key.Z );
        inputSet.SuperWeapon0.AddDefaultBinding( Key.U );
        inputSet.SuperWeapon1.AddDefaultBinding( Key.I );
        inputSet.Scan.AddDefaultBinding( Key.O );
        inputSet.Diplomacy.AddDefaultBinding( Key.N );
        inputSet.BuildCruise.AddDefaultBinding( Key.C );
        inputSet.BuildIRBM.AddDefaultBinding( Key.L );
        inputSet.BuildICBM.AddDefaultBinding( Key.G );
        inputSet.Debuild.AddDefaultBinding( Key.D );
        inputSet.Research.AddDefaultBinding( Key.R );
        inputSet.Expand.AddDefaultBinding( Key.E );
        inputSet.Attack.AddDefaultBinding( Key.A );
        inputSet.QuickDefend.AddDefaultBinding( Key.X );
        inputSet.QuickGlobeTurnLeft.AddDefaultBinding( Key.J );
        inputSet.QuickGlobeTurnRight.AddDefaultBinding( Key.K );
        inputSet.Location0.AddDefaultBinding( Key.Key0 );
        inputSet.Location1.AddDefaultBinding( Key.Key1 );
        inputSet.Location2.AddDefaultBinding( Key.Key2 );
        inputSet.Location3.AddDefaultBinding( Key.Key3 );
        inputSet.Location4.AddDefaultBinding( Key.Key4 );
        inputSet.Location5.AddDefaultBinding( Key.Key5 );
        inputSet.Location6.AddDefaultBinding( Key.Key6 );
        inputSet.Location7.AddDefaultBinding( Key.Key7 );
        inputSet.Location8.AddDefaultBinding( Key.Key8 );
        inputSet.Location9.AddDefaultBinding( Key.Key9 );
	    inputSet.MultiSelect0.AddDefaultBinding( Key.F1 );
        inputSet.MultiSelect1.AddDefaultBinding( Key.F2 );
        inputSet.MultiSelect2.AddDefaultBinding( Key.F3 );
        inputSet.MultiSelect3.AddDefaultBinding( Key.F4 );
        inputSet.MultiSelect4.AddDefaultBinding( Key.F5 );
        inputSet.MultiSelect5.AddDefaultBinding( Key.F6 );
        inputSet.MultiSelect6.AddDefaultBinding( Key.F7 );
        inputSet.MultiSelect7.AddDefaultBinding( Key.F8 );
        inputSet.MultiSelect8.AddDefaultBinding( Key.F9 );
        inputSet.MultiSelect9.AddDefaultBinding( Key.F10 );
        inputSet.MultiSelectAll.AddDefaultBinding( Key.A, Key.Control );
        inputSet.Back.AddDefaultBinding( Key.Escape );


		// These options govern listening for a new binding: controllers InControl does not
		// recognise are included, mouse buttons are left out, an action may hold one binding and
		// one per device type, and a binding already used by another action in this set is not
		// allowed.
		inputSet.ListenOptions.IncludeUnknownControllers = true;
		inputSet.ListenOptions.MaxAllowedBindings = 1;
		inputSet.ListenOptions.AllowDuplicateBindingsPerSet = false;
		inputSet.ListenOptions.MaxAllowedBindingsPerType = 1;
		inputSet.ListenOptions.IncludeMouseButtons = false;
		
		// The function here returns true if the given binding
		// should be rejected.
		// Here we reject the default binding if it is so bound.
		inputSet.ListenOptions.OnBindingFound = (action, binding) => {
			// Escape cancels remapping. Listening stops, the bindings from before the rebind come
			// back, the shared mapping flag is cleared and every ControlsMapping redraws its labels.
			// Returning false keeps Escape from being stored as the new binding.
			if (binding == new KeyBindingSource( Key.Escape )) {
				action.StopListeningForBinding();
				// ControlsMapping.boundControls has to hold the bindings saved before listening
				// began, or Load has nothing to bring back.
				inputSet.Load(ControlsMapping.boundControls);
                ControlsMapping.mapping = false;
                // This scene-wide search runs only when Escape cancels a rebind.
                ControlsMapping[] cmapping = GameObject.FindObjectsOfType<ControlsMapping>();
                foreach (ControlsMapping cm in cmapping)
                {
                    cm.ResetBindingDisplays();
                }
				return false;
			}
			// Any other input found is passed on, so the options set above decide whether it is
			// added or rejected.
			return true;
		};

		// Both handlers only log; an added binding is shown by its device name and binding name.
		inputSet.ListenOptions.OnBindingAdded += (action, binding) => {
			Debug.Log ("Binding added... " + binding.DeviceName + ": " + binding.Name);
		};

		inputSet.ListenOptions.OnBindingRejected += (action, binding, reason) => {
			Debug.Log("Binding rejected... " + reason);
		};

        return inputSet;
    }

}
