/*
 * Turns mouse and touch input on the globe into player commands through a small state machine kept
 * in selectedcommand. Tapping one of the player's own nations fills nationSelection and opens the
 * radial menu. Radial buttons reach the public Select and Request methods by reflection in
 * OnTK2DClick, and those move the machine into an aiming state. While aiming, a press places
 * marker animations and target lines, and a later release either fires through the human player's
 * controller or cancels. CleanUpRequest returns everything to Command.none, opening the radial
 * slows game time until HideRadial restores it, and Update ignores all input while paused.
 */
using System;
using System.Linq;
using AI;
using Controllers;
using FirstStrike.Player;
using Models;
using UnityEngine;

/// <summary>
/// Game start, stop and reset arrive through the GameStatusListenerMonoBehaviour overrides at the
/// end of the class; Start registers for them with SetupGameStatusListener.
/// </summary>
public class PlayerView : GameStatusListenerMonoBehaviour, IPlayerView, IObserver
{
    /// <summary>
    /// States of the input machine: none is idle, selected means the radial is open for the current
    /// selection, and each ready value waits for a tap that gives that command its target.
    /// </summary>
    public enum Command { none, selected, readyattack, readyexpand, readybuild, readyresearch, readydestroy, readyfirststrike, readysuperweapon }

    /// <summary>
    /// paused starts true, so Update does nothing until SetPause(false) or TogglePause is called.
    /// </summary>
    public bool Paused { get { return paused; } }
    public Menuswitcher MenuSwitcher { get { return menuswitcher; } }
    public HumanPlayerController Controller { get { return controller; } }

    /// <summary>
    /// Mask for every camera ray in Update; only the second ray toward the globe centre on super
    /// weapon release runs without it.
    /// </summary>
    public LayerMask RaycastLayerMask;

    public Material playermats;
    public NationSelection nationSelection;
    public NationModel secondnation;

    /// <summary>
    /// Set by the Select methods, so the mouse release in the frame a command was chosen is not
    /// taken as a map tap; Update clears it right after its release check.
    /// </summary>
    public bool sameframe = false;

    /// <summary>
    /// When true, taps add nations to the selection as if Ctrl or Command were held.
    /// </summary>
    public bool multiSelectionMode = false;

    /// <summary>
    /// Current state of the input machine; most methods below read it or reset it.
    /// </summary>
    public Command selectedcommand;

    public Transform fingeranimator;
    public Animation fingeranimation;
    public Animation firststrikeanimation;
    public Animation[] superanimations;
    public Transform radialmenu;
    /// <summary>
    /// True when a release came while the aim animation was still playing; that release fired
    /// nothing, and the next press takes the buffered branch.
    /// </summary>
    public bool castisbufered;
    /// <summary>
    /// Colliders of the aiming markers; each release and each cleanup switches them off.
    /// </summary>
    public Collider attacksphere;
    public Collider firststrikesphere;
    public Collider supersphere;
    public Collider supersphere2;
    public Collider supersphere3;
    /// <summary>
    /// Centre of the three trident markers, written only when a trident shot fires.
    /// </summary>
    private Vector3 averageHitPoint;

    /// <summary>
    /// Super weapon slot reserved by SelectSuperWeapon; -1 means none, and CleanUpRequest aborts
    /// the slot when it is 0 or more.
    /// </summary>
    private int readysuperweaponSlotInt = -1;
    public radialmaster radialscript;
    Menuswitcher menuswitcher;

    public LookUpTextureColor colorLook;
    public Renderer fogofwarmesh;

    public tk2dUIItem[] wiredButtons;

    public FirstStrikeGlobe firstStrikeGlobe;
    public SoundMachine sm;

    /// <summary>
    /// Frame and scaled-time counters and the bracket flags drive the timed tutorials in Update;
    /// they stop changing once tutorialsaredone is set.
    /// </summary>
    public int framecounter = 0;
    public bool tutorialsaredone = false;
    public float timecounter = 0f;
    public bool bracket1done = false;
    public bool bracket2done = false;
    public bool bracket3done = false;
    public bool firsttimefirststrike = false;
    /// <summary>
    /// While true, both the press and the release handling in Update are skipped.
    /// </summary>
    public bool draged = false;

    GameModel gameModel;
    private bool paused = true;

    private float timebevorepause = 1f;

    /// <summary>
    /// Scaled seconds since the radial was last refreshed while in Command.selected.
    /// </summary>
    private float refreshTimer = 0;

	/// <summary>
	/// Scaled seconds played while unpaused; HandleGameStateReset sets it back to zero.
	/// </summary>
	public float totaltime = 0;
    /// <summary>
    /// The first-strike HUD button, found in Start; it is re-enabled on cancel and shows its
    /// cooldown after a first strike.
    /// </summary>
    private IHUDButton hudButton;
    private HumanPlayerController controller;

    /// <summary>
    /// Number of trident markers placed so far; three are needed before a trident release fires.
    /// </summary>
    [HideInInspector]
    public int selectedTargetCount = 0;

    /// <summary>
    /// Nation whose trident rings are shown; it is chosen from the first trident target and later
    /// targets are checked against it.
    /// </summary>
    private NationModel ringNation;
    /// <summary>
    /// Set when the last aim was rejected; on super weapon release it buffers a trident shot
    /// instead of firing.
    /// </summary>
    private bool tridentDenied = false;
    
    /// <summary>
    /// Each enable adds the click handler to every wired button and looks up the controller by
    /// object name, which Start needs for NationSelection.
    /// </summary>
    void OnEnable()
    {
        foreach (tk2dUIItem item in wiredButtons)
        {
            item.OnClickUIItem += OnTK2DClick;
        }
        controller = GameObject.Find("Player1Control").GetComponent<HumanPlayerController>();
    }

    /// <summary>
    /// Removes the same handlers, so re-enabling does not add a second handler and run every click
    /// twice.
    /// </summary>
    void OnDisable()
    {
        foreach (tk2dUIItem item in wiredButtons)
        {
            item.OnClickUIItem -= OnTK2DClick;
        }
        controller = null;
    }

	// Use this for initialization
	void Start ()
	{
	    // All references come from the Shell singleton and scene lookups; controller is already
	    // set because OnEnable runs before Start.
	    SetupGameStatusListener();
		menuswitcher = Shell.Instance.Menuswitcher;
		gameModel = Shell.Instance.Game;
        hudButton = GameObject.Find("Do_NewFirstStrike_").GetComponent<FirstStrikeController>();
        radialscript=Shell.Instance.Radialmaster;
        radialmenu = Shell.Instance.Radialmenu.transform;
	    // nationSelection is created here, so methods that touch it before Start meet null;
	    // CleanUpRequest checks for that.
	    nationSelection = new NationSelection(controller, firstStrikeGlobe);
	    nationSelection.SelectionChanged += NationSelection_SelectionChanged;
	}

    /// <summary>
    /// Every change to the selection closes the radial first; if anything is still selected the
    /// radial is reopened, refreshed and the camera orbit turned to the selection.
    /// </summary>
    void NationSelection_SelectionChanged()
    {
        HideRadial();
        if (nationSelection.Count > 0)
        {
            ShowRadial();
            RefreshingRadial();
            OrbitLocations.Instance.RotateTo(nationSelection.Position);
        }
    }

    /// <summary>
    /// Plays the "nothing4" clip on one of the three super weapon markers; the index wraps by 3, so
    /// index 4 uses marker 1.
    /// </summary>
    void playSuperAnimation(int index)
    {
        superanimations[index%3].Play("nothing4");
        // Dividing by Time.timeScale keeps the clip at 1.5 in real time; at timeScale 0.5 the
        // speed becomes 3.
        superanimations[index % 3].GetComponent<Animation>()["nothing4"].speed = 1.5f / Time.timeScale;
    }

	// Update is called once per frame
    void Update()
    {
        // All input handling and the tutorial timer sit behind the pause flag.
        if (!paused)
        {
            totaltime += Time.deltaTime;
            // The release drives selection and firing; it is skipped while a drag is registered
            // and in the frame a command was chosen.
            if (Input.GetKeyUp(KeyCode.Mouse0) && draged == false && sameframe == false)
            {
                // A release while the first touch is still moving cancels the current aim:
                // markers, lines and trident rings are cleared and any buffered cast dropped, but
                // selectedcommand stays so the player can aim again.
                if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    CleanupFingerAnimation();
                    CleanupFirstStrikeAnimation();
                    firstStrikeGlobe.DestroyTheLines();
                    CleanupSupershphereAnimation();
                    if (ringNation != null) ringNation.DestroyTridentRings();
                    castisbufered = false;
                    return;
                }
                // Each state decides what a release means; the press branch further down only
                // places aiming visuals.
                switch (selectedcommand)
                {
                    // Idle: a release tries to select a nation, and any reserved super weapon slot
                    // is forgotten without aborting it.
                    case Command.none:
                        readysuperweaponSlotInt = -1;

                        NationModel tappedNation1 = DetermineTappedNation();
                        if (tappedNation1 != null)
                        {
                            // Only nations of the player's own alliance can be selected; taps on
                            // other nations or empty spots leave the state at none.
                            if (tappedNation1.Alliance == controller.GetHumanPlayer().Alliance)
                            {
                                // Without the multi-select key or mode, a tap replaces the
                                // selection instead of adding to it.
                                if (!isInAddMultiSelectionState()) nationSelection.Clear();
                                nationSelection.AddNation(tappedNation1);
                                // The radial opens only if some selected nation is active;
                                // otherwise the nation stays in nationSelection while the state
                                // remains none.
                                if (nationSelection.HasNationsWithState(NationState.States.active))
                                {
                                    ShowRadial();
                                    nationSelection.Select();
                                    // Restarting the timer puts the first periodic refresh a full
                                    // interval after opening.
                                    refreshTimer = 0;
                                    selectedcommand = Command.selected;
                                }
                            }
                        }
                        break;
                    // Build and destroy states treat taps the same way: tap a selected nation to
                    // deselect or another own nation to reselect.
                    case Command.selected:
                        CheckReselection();
                        break;
                    // Attack release: an interceptor on a tagged target, a cancel on an own
                    // nation, or otherwise a rocket launch at the hit point.
                    case Command.readyattack:
                        attacksphere.enabled = false;
                        firststrikesphere.enabled = false;
                        supersphere.enabled = false;
                        supersphere2.enabled = false;
                        supersphere3.enabled = false;
                        RaycastHit hit4;
                        Camera curCamera4 = Camera.main;
                        Physics.Raycast(curCamera4.ScreenPointToRay(Input.mousePosition), out hit4, 500.0f, (int) RaycastLayerMask);

                        // A collider tagged "rotarg" starts an interceptor against the Weapon on
                        // its parent, then ends the command through CleanUpRequest without
                        // reporting a player action.
                        if (null != hit4.collider && hit4.collider.gameObject.tag == "rotarg")
                        {
                            nationSelection.RequestInterceptorLaunch(hit4.collider.transform.GetComponentInParent<Weapon>());
                            fingeranimation.Play("nothing");
                            fingeranimation.GetComponent<Animation>()["nothing"].speed = 1.5f / Time.timeScale;
                            firstStrikeGlobe.DestroyTheLines();
                            CleanUpRequest();
                        }
                        else
                        {
                            var tappedNation = DetermineTappedNation();

                            // Tapping one's own alliance cancels the attack and clears the aim.
                            if (tappedNation != null && tappedNation.Alliance == controller.GetHumanPlayer().Alliance)
                            {
                                fingeranimation.Play("nothing");
                                fingeranimation.GetComponent<Animation>()["nothing"].speed = 1.5f / Time.timeScale;
                                firstStrikeGlobe.DestroyTheLines();
                                CleanUpRequest();
                            }
                            else
                            {
                                // While the targeting marker from the press still plays, the
                                // release only sets castisbufered and fires nothing.
                                if (fingeranimation.isPlaying)
                                {
                                    castisbufered = true;
                                }
                                else
                                {
                                    castisbufered = false;
                                    attacksphere.enabled = false;
                                    fingeranimation.Play("nothing");
                                    fingeranimation.GetComponent<Animation>()["nothing"].speed = 1.5f / Time.timeScale;
                                    firstStrikeGlobe.DestroyTheLines();
                                    // tappedNation may be null here when the ray found no nation,
                                    // and it is passed on as is.
                                    nationSelection.RequestRocketLaunch(hit4.point, tappedNation);
                                    HostileActionAndCloseMenu();
                                }
                            }
                        }
                        break;
                    // First strike release: a tap on an own nation cancels, a tap on another
                    // alliance fires, and a tap on no nation leaves the command armed.
                    case Command.readyfirststrike:
                        attacksphere.enabled = false;
                        firststrikesphere.enabled = false;
                        supersphere.enabled = false;
                        supersphere2.enabled = false;
                        supersphere3.enabled = false;
                        // The firstStrikeGlobe renderer is switched off before the target is
                        // judged, even when the command stays armed.
                        firstStrikeGlobe.DisableRenderer();
                        RaycastHit hit2;
                        Camera curCamera2 = Camera.main;
                        Physics.Raycast(curCamera2.ScreenPointToRay(Input.mousePosition), out hit2, 500.0f, (int) RaycastLayerMask);
                        var tappedNationFirstStrike = DetermineTappedNation(true);
                        if (tappedNationFirstStrike != null &&
                            tappedNationFirstStrike.Alliance == controller.GetHumanPlayer().Alliance)
                        {
                            castisbufered = false;
                            CleanupFirstStrikeAnimation();
                            firstStrikeGlobe.DestroyTheLines();
                            // Cancelling gives the HUD first-strike button back.
                            hudButton.EnableButton();
                            CleanUpRequest();
                        }
                        else if (tappedNationFirstStrike != null &&
                                 tappedNationFirstStrike.Alliance != controller.GetHumanPlayer().Alliance)
                        {
                            // Waits for the firststrike marker clip in the same way the attack
                            // branch waits for its marker.
                            if (firststrikeanimation.isPlaying)
                            {
                                castisbufered = true;
                            }
                            else
                            {
                                castisbufered = false;
                                CleanupFirstStrikeAnimation();
                                firstStrikeGlobe.DestroyTheLines();
                                controller.GetHumanPlayer().RequestFirstStrike(hit2.point, tappedNationFirstStrike);
                                // Starts the first-strike button's cooldown display from zero.
                                hudButton.ShowProgressBar(AISettings.HUD_FIRSTSTRIKE_COOLDOWN, 0f);
                                HostileActionAndCloseMenu();
                            }
                        }
                        break;
                    // Super weapon release: the weapon type in the reserved slot decides between
                    // attacking an enemy nation and protecting an own nation with IRONDOME.
                    case Command.readysuperweapon:
                        attacksphere.enabled = false;
                        firststrikesphere.enabled = false;
                        RaycastHit hit3;
                        Camera curCamera3 = Camera.main;
                        Physics.Raycast(curCamera3.ScreenPointToRay(Input.mousePosition), out hit3, 500.0f, (int) RaycastLayerMask);
                        var tappedNationSuper = DetermineTappedNation(true, true);
                        // The type is read from the alliance's SuperWeaponManager for the slot
                        // reserved in SelectSuperWeapon.
                        var tmpSuperSiloWeapon =
                            controller.GetHumanPlayer().DME.Alliance.SuperWeaponManager.GetAssignedTypeForSlot(readysuperweaponSlotInt);

                        var hit6 = new RaycastHit();
                        // A second ray without a layer mask starts 0.01 units inside hit3.point
                        // and runs 20 units toward the world origin to find the collider beneath
                        // the first hit. For hit3.point (0, 0, 10) it starts at (0, 0, 9.99) with
                        // direction (0, 0, -1).
                        Physics.Raycast(hit3.point + hit3.point.normalized * (-0.01f), hit3.point.normalized * -1f, out hit6, 20f);
                        // When the inward ray hits nothing, the camera hit is used as the target
                        // instead.
                        if (hit6.collider == null)
                        {
                            hit6 = hit3;
                        }

                        // Attacking weapons need a nation of another alliance; IRONDOME is
                        // excluded here and handled in the branch below.
                        if (tappedNationSuper != null &&
                            tappedNationSuper.Alliance != controller.GetHumanPlayer().Alliance &&
                            tmpSuperSiloWeapon != SuperWeaponTypes.IRONDOME)
                        {
                            bool isBlockedByAnimation = false;
                            // A trident shot waits while any of its three markers animates; other
                            // weapons wait only on marker 0.
                            if (tmpSuperSiloWeapon == SuperWeaponTypes.TRIDENT)
                            {
                                if (superanimations[0].isPlaying || superanimations[1].isPlaying || superanimations[2].isPlaying)
                                {
                                    isBlockedByAnimation = true;
                                }
                            }
                            else
                            {
                                if (superanimations[0].isPlaying)
                                {
                                    isBlockedByAnimation = true;
                                }
                            }
                            
                            // && binds tighter than ||, so tridentDenied buffers only trident
                            // shots, while an animation blocks every weapon type.
                            if (isBlockedByAnimation || tmpSuperSiloWeapon == SuperWeaponTypes.TRIDENT && tridentDenied)
                            {
                                castisbufered = true;
                                Debug.Log("Cast is buffered");
                            }
                            else
                            {
                                castisbufered = false;
                                Debug.Log("Cast is NOT buffered");
                                firstStrikeGlobe.DestroyTheLines();

                                if (tmpSuperSiloWeapon == SuperWeaponTypes.TRIDENT)
                                {
                                    // A trident fires only after three markers were placed by
                                    // presses; the markers' positions, not this release point,
                                    // become the targets.
                                    if (selectedTargetCount >= 3)
                                    {
                                        Vector3[] tmpHitPoints = new Vector3[3];
                                        tmpHitPoints[0] = superanimations[0].transform.position;
                                        tmpHitPoints[1] = superanimations[1].transform.position;
                                        tmpHitPoints[2] = superanimations[2].transform.position;

                                        // The target nation comes from the average of the three
                                        // marker positions; markers at (0, 0, 10), (0, 10, 0) and
                                        // (10, 0, 0) average to about (3.33, 3.33, 3.33).
                                        averageHitPoint = (tmpHitPoints[0] + tmpHitPoints[1] + tmpHitPoints[2])/3;
                                        var playerTrans = GameObject.FindGameObjectWithTag("fng").transform;
                                        var offsetVector = playerTrans.position - averageHitPoint;

                                        // The nation found at the average replaces the nation
                                        // found under the release.
                                        tappedNationSuper = colorLook.MakeColorCastFromWorld(averageHitPoint);

                                        controller.GetHumanPlayer().RequestSuperWeapon(tmpSuperSiloWeapon, tmpHitPoints, tappedNationSuper);
                                        // A trident is always confirmed with
                                        // ConfirmSuperWeaponUse, never as reusable.
                                        controller.GetHumanPlayer().DME.Alliance.SuperWeaponManager.ConfirmSuperWeaponUse(readysuperweaponSlotInt);
                                        if (ringNation != null) ringNation.DestroyRings();
                                        ringNation = null;

                                        HostileActionAndCloseMenu();
                                        // Reset after firing or cleanup, so fewer than three
                                        // targets keep counting across releases.
                                        selectedTargetCount = 0;
                                    }
                                    else
                                    {
                                        // With fewer than three markers the release shows the
                                        // denied marker at the target point and keeps the command
                                        // armed; the markers placed so far stay.
                                        FingerAnimation(hit6.point, fingeranimation, "denied", 1.0f);
                                    }
                                }
                                else
                                {
                                    // Other attacking weapons fire once at the surface point found
                                    // by the inward ray.
                                    controller.GetHumanPlayer()
                                        .RequestSuperWeapon(tmpSuperSiloWeapon, hit6.point, tappedNationSuper);

                                    // These three types are confirmed as reusable; every other
                                    // type goes through ConfirmSuperWeaponUse.
                                    if (tmpSuperSiloWeapon == SuperWeaponTypes.STEALTHBOMBER || tmpSuperSiloWeapon == SuperWeaponTypes.INFILTRATORS || tmpSuperSiloWeapon == SuperWeaponTypes.SATELLITE)
                                    {
                                        controller.GetHumanPlayer().DME.Alliance.SuperWeaponManager.ConfirmReusableWeaponUse(readysuperweaponSlotInt);
                                    }
                                    else
                                    {
                                        controller.GetHumanPlayer().DME.Alliance.SuperWeaponManager.ConfirmSuperWeaponUse(readysuperweaponSlotInt);
                                    }
                                    if(ringNation != null) ringNation.DestroyRings();
                                    ringNation = null;
                                    HostileActionAndCloseMenu();
                                    selectedTargetCount = 0;
                                    // A completed non-trident shot also clears a denial left over
                                    // from an earlier aim.
                                    tridentDenied = false;
                                }
                            }
                        }
                        else if (tappedNationSuper != null && tappedNationSuper.Alliance == controller.GetHumanPlayer().Alliance && tmpSuperSiloWeapon == SuperWeaponTypes.IRONDOME)
                        {
                            
                            // IRONDOME is accepted only on an own-alliance nation and waits on
                            // marker 0 like the other non-trident weapons.
                            if (superanimations[0].isPlaying)
                            {
                                castisbufered = true;
                            }
                            else
                            {
                                castisbufered = false;
                                supersphere.enabled = false;
                                supersphere2.enabled = false;
                                supersphere3.enabled = false;
                                superanimations[0].Play("nothing4");
                                superanimations[0].GetComponent<Animation>()["nothing4"].speed = 1.5f / Time.timeScale;
                                firstStrikeGlobe.DestroyTheLines();
                                Debug.Log("Hit3: " + hit3.point + " | Hit4: " + hit6.point);
                                controller.GetHumanPlayer()
                                    .RequestSuperWeapon(SuperWeaponTypes.IRONDOME, hit6.point, tappedNationSuper);
                                controller.GetHumanPlayer().DME.Alliance.SuperWeaponManager.ConfirmSuperWeaponUse(readysuperweaponSlotInt);
                                // Does what HostileActionAndCloseMenu does, written out: standard
                                // command mode, report the action, clean up.
                                gameModel.SetGlobalStandardCommandMode();
                                controller.GetHumanPlayer().ReportPlayerAction(selectedcommand);
                                CleanUpRequest();
                            }
                        }
                        else
                        {
                            // Any other case (no nation, an own nation with an attacking weapon,
                            // or another alliance with IRONDOME) only logs, and the weapon stays
                            // armed.
                            Debug.Log("Donnu' what to do..");

                        }
                        break;
                    // Expand release: a tap on no nation keeps the command waiting; a tap on any
                    // nation ends it.
                    case Command.readyexpand:
                        secondnation = DetermineTappedNation();
                        if (secondnation != null)
                        {
                            bool isNeighbor = false;
                            // The tapped nation has to be one of the selection's neighbours as
                            // well as a valid target.
                            foreach (var neighbor in nationSelection.AllNeighbors)
                            {
                                if (neighbor.GetModel() == secondnation)
                                {
                                    // A valid target either has no alliance and is not being
                                    // acquired, or belongs to another alliance and is destroyed;
                                    // an active enemy neighbour is rejected.
                                    if (secondnation.Alliance == null && secondnation.CurrentState != NationState.States.getaquired)
                                    {
                                        isNeighbor = true;
                                    }
                                    else
                                    {
                                        if (secondnation.Alliance != nationSelection.Alliance &&
                                            secondnation.CurrentState != NationState.States.getaquired && secondnation.CurrentState == NationState.States.destroyed)
                                        {
                                            isNeighbor = true;
                                        }
                                    }
                                }

                                // This break leaves only the foreach, so the CleanUpRequest below
                                // still runs after ExpandTo.
                                if (isNeighbor)
                                {
                                    nationSelection.ExpandTo(secondnation);
                                    gameModel.SetGlobalStandardCommandMode();
                                    break;
                                }
                            }
                            // Runs for every tapped nation, so tapping a nation that is not a
                            // valid neighbour also ends the expand command.
                            CleanUpRequest();
                        }
                        break;
                    case Command.readybuild:
                        CheckReselection();
                        break;
                    // Research is chosen in a separate menu, so taps on the globe do nothing in
                    // this state.
                    case Command.readyresearch:
                        break;
                    case Command.readydestroy:
                        CheckReselection();
                        break;
                }
            }
            // Cleared after the release check, so only the release in the choosing frame is
            // skipped.
            if (sameframe) sameframe = false;
            // The press places aiming visuals for the armed command; the firing decision waits for
            // the release above in a later frame.
            if (Input.GetKeyDown(KeyCode.Mouse0) && (draged == false))
            {
                switch (selectedcommand)
                {
                    case Command.readyattack:
                        // The buffered press fires nothing either: a collider tagged "atkcom" only
                        // switches off the attack sphere, any other collider re-aims, and a miss
                        // does nothing.
                        if (castisbufered)
                        {
                            RaycastHit hit17;
                            Camera curCamera60 = Camera.main;
                            Physics.Raycast(curCamera60.ScreenPointToRay(Input.mousePosition), out hit17, 500.0f,
                                (int) RaycastLayerMask);
                            if (hit17.collider != null)
                            {
                                if (hit17.collider.gameObject.tag == "atkcom")
                                {
                                    attacksphere.enabled = false;
                                }
                                else
                                {
                                    RaycastHit hit5;
                                    Camera curCamera5 = Camera.main;
                                    Physics.Raycast(curCamera5.ScreenPointToRay(Input.mousePosition), out hit5, 500.0f,
                                        (int) RaycastLayerMask);                                    
                                    // NationSelection judges the hit point and decides between the
                                    // targeting marker with its line and the denied marker.
                                    if (nationSelection.CheckAttackPossibility(hit5.point))
                                    {
                                        FingerAnimation(hit5.point, fingeranimation, "Targeting", 2.0f);
                                        firstStrikeGlobe.DestroyTheLines();
                                        nationSelection.DrawATarget(hit5.point);
                                    }
                                    else
                                    {
                                        FingerAnimation(hit5.point, fingeranimation, "denied", 1.0f);
                                    }
                                }
                            }
                        }
                        else
                        {
                            RaycastHit hit7;
                            Camera curCamera7 = Camera.main;
                            Physics.Raycast(curCamera7.ScreenPointToRay(Input.mousePosition), out hit7, 500.0f,
                                (int) RaycastLayerMask);
                            if (nationSelection.CheckAttackPossibility(hit7.point))
                            {
                                FingerAnimation(hit7.point, fingeranimation, "Targeting", 2.0f);
                                firstStrikeGlobe.DestroyTheLines();
                                nationSelection.DrawATarget(hit7.point);
                            }
                            else
                            {
                                // An attack denial also sets tridentDenied; that flag is read only
                                // on super weapon release and is cleared by the next accepted
                                // trident target or a completed non-trident shot.
                                tridentDenied = true;
                                FingerAnimation(hit7.point, fingeranimation, "denied", 1.0f);
                            }
                        }
                        break;
                    // First strike presses are never rejected; the marker moves to the point and
                    // the lines from DrawAllFirstStrikeTargets are redrawn for the player's
                    // alliance.
                    case Command.readyfirststrike:
                        if (castisbufered)
                        {
                            RaycastHit hit18;
                            Camera curCamera61 = Camera.main;
                            Physics.Raycast(curCamera61.ScreenPointToRay(Input.mousePosition), out hit18, 500.0f,
                                (int) RaycastLayerMask);
                            if (hit18.collider != null)
                            {
                                if (hit18.collider.gameObject.tag == "atkcom")
                                {
                                    firststrikesphere.enabled = false;
                                }
                                else
                                {
                                    RaycastHit hit6;
                                    Camera curCamera6 = Camera.main;
                                    Physics.Raycast(curCamera6.ScreenPointToRay(Input.mousePosition), out hit6, 500.0f,
                                        (int) RaycastLayerMask);
                                    FingerAnimation(hit6.point, firststrikeanimation, "firststrike", 1.5f);
                                    firstStrikeGlobe.DestroyTheLines();
                                    firstStrikeGlobe.DrawAllFirstStrikeTargets(hit6.point,
                                        controller.GetHumanPlayer().DME.Alliance);
                                }
                            }
                        }
                        else
                        {
                            RaycastHit hit8;
                            Camera curCamera8 = Camera.main;
                            Physics.Raycast(curCamera8.ScreenPointToRay(Input.mousePosition), out hit8, 500.0f,
                                (int) RaycastLayerMask);
                            FingerAnimation(hit8.point, firststrikeanimation, "firststrike", 1.5f);
                            firstStrikeGlobe.DestroyTheLines();
                            firstStrikeGlobe.DrawAllFirstStrikeTargets(hit8.point,
                                controller.GetHumanPlayer().DME.Alliance);
                        }
                        break;
                    // A trident press adds one of three markers; any other super weapon moves
                    // marker 0 to the point.
                    case Command.readysuperweapon:

                        if (castisbufered)
                        {
                            RaycastHit hit18;
                            Camera curCamera62 = Camera.main;
                            Physics.Raycast(curCamera62.ScreenPointToRay(Input.mousePosition), out hit18, 500.0f,
                                (int) RaycastLayerMask);
                            if (hit18.collider != null)
                            {
                                if (hit18.collider.gameObject.tag == "atkcom")
                                {
                                    supersphere.enabled = false;
                                    supersphere2.enabled = false;
                                    supersphere3.enabled = false;
                                }
                                else
                                {
                                    RaycastHit hit10;
                                    Camera curCamera10 = Camera.main;
                                    Physics.Raycast(curCamera10.ScreenPointToRay(Input.mousePosition), out hit10, 500.0f,
                                        (int) RaycastLayerMask);

                                    if (controller.GetHumanPlayer().DME.Alliance.SuperWeaponManager.GetAssignedTypeForSlot(readysuperweaponSlotInt) == SuperWeaponTypes.TRIDENT)
                                    {
                                        // Points with no nation under them count as water and are
                                        // refused for trident targets.
                                        if (isWaterHit(hit10.point))
                                        {
                                            tridentDenied = true;
                                            Debug.Log("Somebody wants to shoot rockets into the ocean...poor fish...");
                                            FingerAnimation(hit10.point, fingeranimation, "denied", 2.0f);
                                        }
                                        else
                                        {
                                            // The first trident target places marker 0, picks
                                            // ringNation at that marker's position after removing
                                            // any old rings, and shows the new nation's trident
                                            // rings.
                                            if (selectedTargetCount < 1)
                                            {
                                                SingleFingerAnimation(hit10.point, superanimations[selectedTargetCount % 3],
                                                    "superattack", 2.0f);
                                                var playerTrans2 = GameObject.FindGameObjectWithTag("fng").gameObject;
                                                if (ringNation != null) ringNation.DestroyTridentRings();
                                                ringNation =
                                                    colorLook.MakeColorCastFromWorld(
                                                        superanimations[selectedTargetCount % 3].gameObject.transform
                                                            .position);
                                                if (ringNation != null) ringNation.DisplayTridentRings();
                                                tridentDenied = false;
                                                selectedTargetCount++;
                                            }
                                            else if (ringNation != null && ringNation.CheckAttackPossibilityTrident(hit10.point))
                                            {
                                                // Further targets are accepted only when ringNation
                                                // allows the point with
                                                // CheckAttackPossibilityTrident.
                                                SingleFingerAnimation(hit10.point, superanimations[selectedTargetCount % 3],
                                                    "superattack", 2.0f);
                                                selectedTargetCount++;
                                                tridentDenied = false;
                                            }
                                            else
                                            {
                                                tridentDenied = true;
                                                FingerAnimation(hit10.point, fingeranimation, "denied", 2.0f);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        FingerAnimation(hit10.point, superanimations[0], "superattack", 2.0f);
                                    }
                                }
                            }
                        }
                        else
                        {
                            RaycastHit hit11;
                            Camera curCamera11 = Camera.main;
                            Physics.Raycast(curCamera11.ScreenPointToRay(Input.mousePosition), out hit11, 500.0f,
                                (int) RaycastLayerMask);

                            // On an unbuffered press every land point places a marker without the
                            // CheckAttackPossibilityTrident test used in the buffered branch; only
                            // the first target chooses ringNation.
                            if (controller.GetHumanPlayer().DME.Alliance.SuperWeaponManager.GetAssignedTypeForSlot(readysuperweaponSlotInt) == SuperWeaponTypes.TRIDENT)
                            {
                                if (isWaterHit(hit11.point))
                                {
                                    tridentDenied = true;
                                    FingerAnimation(hit11.point, fingeranimation, "denied", 2.0f);
                                }
                                else
                                {
                                    // Markers are taken in turn by selectedTargetCount modulo 3:
                                    // counts 0, 1 and 2 use markers 0, 1 and 2, and count 3 moves
                                    // marker 0 again.
                                    SingleFingerAnimation(hit11.point, superanimations[selectedTargetCount % 3], "superattack",
                                        2.0f);
                                    tridentDenied = false;

                                    if (selectedTargetCount < 1)
                                    {
                                        var playerTrans = GameObject.FindGameObjectWithTag("fng").gameObject;
                                        if (ringNation != null) ringNation.DestroyTridentRings();
                                        ringNation =
                                            colorLook.MakeColorCastFromWorld(
                                                superanimations[selectedTargetCount % 3].gameObject.transform.position);
                                        if (ringNation != null) ringNation.DisplayTridentRings();
                                    }
                                    // The count keeps rising past 3 until a shot or a cleanup
                                    // resets it.
                                    selectedTargetCount++;
                                }
                            }
                            else
                            {
                                FingerAnimation(hit11.point, superanimations[0], "superattack", 2.0f);
                            }


                        }
                        break;
                }
            }
            // The tutorial timer counts scaled time, so slowed menus lengthen the waits.
            if (!tutorialsaredone)
            {
                timecounter += Time.deltaTime;
                framecounter++;
                // The thresholds are checked every tenth frame, not every frame.
                if (framecounter%10 == 0)
                {
                    // The else-if chain starts at most one bracket per check, highest threshold
                    // first. At 31 seconds with bracket1 done, bracket2 starts; if timing skipped
                    // past 60 first, bracket3 would start and the lower brackets would follow on
                    // later checks.
                    if (timecounter > 60 && bracket3done == false)
                    {
                        StartCoroutine(Tutorial.Instance.ShowTutorialDelayed(new int[] {10, 11, 12, 13, 19, 14}, true));//bracket3
                        bracket3done = true;
                    }
                    else if (timecounter > 30 && bracket2done == false)
                    {
                        StartCoroutine(Tutorial.Instance.ShowTutorialDelayed(new int[] {4, 5, 6, 7}, true));//bracket2
                        bracket2done = true;
                    }
                    else if (timecounter > 2 && bracket1done == false)
                    {
                        StartCoroutine(Tutorial.Instance.ShowTutorialDelayed(new int[] {1, 2, 3}, true));//bracket1
                        bracket1done = true;
                    }

                    // This group starts once the player's total rocket count exceeds 9, that is at
                    // 10 rockets, independently of the time brackets.
                    if (firsttimefirststrike == false && controller.GetHumanPlayer().DME.NumRocketsTotal > 9)
                    {
                        StartCoroutine(Tutorial.Instance.ShowTutorialDelayed(new int[] {15, 16}, true));
                        firsttimefirststrike = true;
                    }

                    // Only when all four groups have started does the whole tutorial block stop
                    // running.
                    if ((firsttimefirststrike == true) && (bracket1done == true) && (bracket2done == true) && (bracket3done == true)) tutorialsaredone = true;
                }
            }
            // While the radial is open, its contents are refreshed about once per real second.
            if (selectedcommand == Command.selected)
            {
                // refreshTimer counts scaled time, so the threshold is scaled as well: at
                // timeScale 0.25 the refresh comes after 0.25 scaled seconds, which is one real
                // second.
                if (refreshTimer >= (1 * Time.timeScale))
                {
                    RefreshingRadial();
                    refreshTimer = 0;
                }
                refreshTimer += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// A world point counts as water when the colour lookup finds no nation there.
    /// </summary>
    private bool isWaterHit(Vector3 pos)
    {
        var colorLookResult = colorLook.MakeColorCastFromWorld(pos);
        if (colorLookResult != null) return false;
        return true;
    }

    /// <summary>
    /// Ends an aiming command: restores standard command mode, reports the command when the flag is
    /// true (the default), then cleans up. BuildRequest passes false and skips the report.
    /// </summary>
    private void HostileActionAndCloseMenu(bool omitPlayerActionReport = true)
    {
        gameModel.SetGlobalStandardCommandMode();
        if (omitPlayerActionReport) controller.GetHumanPlayer().ReportPlayerAction(selectedcommand);

        CleanUpRequest();
    }

    /// <summary>
    /// Moves a marker to the point, turns it toward the globe centre and restarts the clip at the
    /// given real-time speed.
    /// </summary>
    void FingerAnimation(Vector3 myPosition, Animation myAnimation, string myClip, float mySpeed)
    {
        myAnimation.gameObject.transform.position = myPosition;
        myAnimation.gameObject.transform.LookAt(Vector3.zero);
        // After LookAt the local forward axis points at the origin, so -1 on z lifts the marker
        // one unit outward from the surface.
        myAnimation.gameObject.transform.Translate(0, 0, -1);
        // Stop before Play restarts a clip that is already running, so each tap replays it from
        // the start.
        myAnimation.Stop();
        myAnimation.Play(myClip);
        myAnimation.GetComponent<Animation>()[myClip].speed = mySpeed / Time.timeScale;
    }

    /// <summary>
    /// Performs the same steps as FingerAnimation; the trident code uses it for its three markers.
    /// </summary>
    void SingleFingerAnimation(Vector3 myPosition, Animation myAnimation, string myClip, float mySpeed)
    {
        myAnimation.gameObject.transform.position = myPosition;
        myAnimation.gameObject.transform.LookAt(Vector3.zero);
        myAnimation.gameObject.transform.Translate(0, 0, -1);
        myAnimation.Stop();
        myAnimation.Play(myClip);
        myAnimation.GetComponent<Animation>()[myClip].speed = mySpeed / Time.timeScale;
    }

    /// <summary>
    /// Opens the radial for the current selection, setting its buttons from the selection's
    /// rockets, enemy rockets, expand and build abilities and the tech tree's unlocks and upgrades,
    /// then slows game time for the menu.
    /// </summary>
    void ShowRadial()
    {
		bool hasRocketInSilo = false; hasRocketInSilo = nationSelection.TotalRockets > 0;
		bool canLaunchAttackWithNation = false;
		
		bool enemyRocket = false; enemyRocket = nationSelection.CheckForEnemyRocket();

		
	    bool canExpand = false; canExpand = nationSelection.CanExpand;
	    bool canBuild = false; canBuild = nationSelection.CanBuildRockets;
	    bool canDestroy = true;
	    bool enableBuildMenu = false; enableBuildMenu = nationSelection.TotalRockets > 0;

	    // Like the markers, the menu sits at the selection, faces the globe centre and is moved 2
	    // units outward.
	    radialmenu.position = nationSelection.Position;
        radialmenu.LookAt(Vector3.zero);
        radialmenu.Translate(0, 0, -2);

	    var techTree = controller.GetTechTree();
        radialscript.StartMenu(hasRocketInSilo, canLaunchAttackWithNation, enemyRocket, canBuild, canExpand, canDestroy, enableBuildMenu, true, techTree.Irbmunlock, techTree.Icbmunlock, techTree.Cruiseupgrade, techTree.Irbmupgrade, techTree.Icbmupgrade);
        Shell.Instance.Menuswitcher.DisableFastPlay();
	    // Fast play is switched off and game time drops to the tech tree's menu time scale until
	    // HideRadial restores 1.
	    Time.timeScale = techTree.TimeScaleInMenu;
        // Scaling the physics step with time keeps 50 physics steps per real second; at timeScale
        // 0.5 the step becomes 0.01.
        Time.fixedDeltaTime = Time.timeScale * 0.02F;


    }

    /// <summary>
    /// Same flags as ShowRadial, but updates the open menu in place with RefreshMenu.
    /// </summary>
    void RefreshingRadial()
    {
        // Only a selection of the player's own alliance is refreshed; if none of its nations is
        // active any more, the menu closes while selectedcommand stays as it is.
        if (nationSelection != null && nationSelection.Alliance == controller.GetHumanPlayer().Alliance)
        {
            if (nationSelection.HasNationsWithState(NationState.States.active))
            {
                bool hasRocketInSilo = false; hasRocketInSilo = nationSelection.TotalRockets > 0;
                bool canLaunchAttackWithNation = false;

                bool enemyRocket = false; enemyRocket = nationSelection.CheckForEnemyRocket();


                bool canExpand = false; canExpand = nationSelection.CanExpand;
                bool canBuild = false; canBuild = nationSelection.CanBuildRockets;
                bool canDestroy = true;
                bool enableBuildMenu = false; enableBuildMenu = nationSelection.TotalRockets > 0;

                radialmenu.position = nationSelection.Position;
                radialmenu.LookAt(Vector3.zero);
                radialmenu.Translate(0, 0, -2);

                var techTree = controller.GetTechTree();
                radialscript.RefreshMenu(hasRocketInSilo, canLaunchAttackWithNation, enemyRocket, canBuild, canExpand,
                    canDestroy, enableBuildMenu, true, techTree.Irbmunlock, techTree.Icbmunlock, techTree.Cruiseupgrade,
                    techTree.Irbmupgrade, techTree.Icbmupgrade);
            }
            else
            {
                HideRadial();
            }
        }
    }

    /// <summary>
    /// Closes the radial and sets game and physics time back to normal speed.
    /// </summary>
    void HideRadial()
    {
        Shell.Instance.Menuswitcher.DisableFastPlay();
        Time.timeScale = 1.0f;
        Time.fixedDeltaTime = Time.timeScale * 0.02F;
        radialscript.DisableMenu();
    }

    /// <summary>
    /// A tap on a nation that is already selected deselects it with its neighbours and returns to
    /// idle; a tap on another own nation starts a new selection; taps on other alliances or empty
    /// spots change nothing.
    /// </summary>
    void CheckReselection()
    {
        var techTree = controller.GetTechTree();
        NationModel tappedNation = DetermineTappedNation();
        if (tappedNation != null)
        {
            if (nationSelection.ContainsNation(tappedNation))
            {
                //Deselect
                selectedcommand = Command.none;
                readysuperweaponSlotInt = -1;
                HideRadial();

                nationSelection.DeselectWithNeighbors();
                nationSelection.Clear();
            }
            else if (tappedNation.Alliance == controller.GetHumanPlayer().Alliance)
            {
                // The same replace-or-add rule as in the idle state.
                if (!isInAddMultiSelectionState()) nationSelection.Clear();
                nationSelection.AddNation(tappedNation);
                if (nationSelection.HasNationsWithState(NationState.States.active))
                {
                    ShowRadial();
                    nationSelection.Select();
                    selectedcommand = Command.selected;
                }
            }
        }
    }

    /// <summary>
    /// Adding to the selection needs the multi-select flag or Ctrl or Command held on either side.
    /// </summary>
    private bool isInAddMultiSelectionState()
    {
        return multiSelectionMode || Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand);
    }

    /// <summary>
    /// Reads the nation under the first touch when there is one, otherwise under the mouse; both
    /// flags are passed through to the colour lookup, and null means no nation was found.
    /// </summary>
    private NationModel DetermineTappedNation(bool raycastAll = false, bool ignoreOverlay = false)
    {
        NationModel result = null;

        if (Input.touches.Length > 0)
        {
            result = colorLook.MakeColorCast(Input.touches.First().position, raycastAll, ignoreOverlay);
        }
        else
        {
            result = colorLook.MakeColorCast(Input.mousePosition, raycastAll, ignoreOverlay);
        }

        return result;
    }

    /// <summary>
    /// Each button's object name encodes the method to call: the last character is taken off, and
    /// if it is a digit it becomes the single int argument. "SelectSuperWeapon1" calls
    /// SelectSuperWeapon(1), and "SelectAttack_" calls SelectAttack().
    /// </summary>
    void OnTK2DClick(tk2dUIItem uiItem)
    {
        string myMethod = uiItem.name.Substring(0, uiItem.name.Length-1);
        string myString = uiItem.name.Substring(uiItem.name.Length - 1, 1);
        int myInt;
        bool isNumber = int.TryParse(myString, out myInt);

        if (isNumber)
        {
            try
            {
                // GetMethod without binding flags finds only public methods; when none has the
                // derived name it returns null, and the NullReferenceException caught below makes
                // the click do nothing.
                typeof(PlayerView).GetMethod(myMethod).Invoke(this, new object[] { myInt });
            }
            catch (NullReferenceException) { }
        }
        else
        {
            try
            {
                typeof(PlayerView).GetMethod(myMethod).Invoke(this, null);
            }
            catch (NullReferenceException) { }
        }
    }

    /// <summary>
    /// Attack mode is entered only while the selection holds rockets; otherwise the request ends
    /// and the menu closes.
    /// </summary>
    public void SelectAttack()
    {
        if (nationSelection.TotalRockets > 0)
        {
            radialscript.AttackMenu();
            nationSelection.DisplayRings(true);
            selectedcommand = Command.readyattack;
            // The release that belongs to this button click must not count as the first target
            // tap.
            sameframe = true;
        }
        else
        {
            CleanUpRequest();
        }
    }

    public void SelectFirstStrike()
    {
        radialscript.AttackMenu();
        selectedcommand = Command.readyfirststrike;
        // The first-strike sphere is coloured by a coroutine for the player's alliance while the
        // command is armed.
        StartCoroutine(firstStrikeGlobe.ColorFirstStrikeSphere(controller.GetHumanPlayer().DME.Alliance));
        sameframe = true;
    }

    public void AbortCommand()
    {
        CleanUpRequest();
    }

    /// <summary>
    /// slotInt comes from the button name, so it is a single digit from 0 to 9.
    /// </summary>
    public void SelectSuperWeapon(int slotInt)
    {
        var techTree = controller.GetTechTree();

        // The gate checks the first two entries of the chosen weapon list, not the type assigned
        // to slotInt; if either can be used, the request goes on.
        if (techTree.GetSuperWeaponState(PlayerSelection.Instance.ChosenWeapons[0]) == TechTreeSuperWeapon.WeaponStates.CanUse ||
            techTree.GetSuperWeaponState(PlayerSelection.Instance.ChosenWeapons[1]) == TechTreeSuperWeapon.WeaponStates.CanUse)
        {
            // A satellite already listed for the player's alliance is requested at once at
            // Vector3.zero for the alliance's first nation, without entering the aiming state or
            // reserving the slot.
            if (controller.GetHumanPlayer().DME.Alliance.SuperWeaponManager.GetAssignedTypeForSlot(slotInt) == SuperWeaponTypes.SATELLITE &&
                Satellite.SatelliteList != null &&
                Satellite.SatelliteList.ContainsKey(techTree.GetAlliance().Name))
            {
                controller.GetHumanPlayer().RequestSuperWeapon(SuperWeaponTypes.SATELLITE, Vector3.zero,
                    techTree.GetAlliance().Nations[0]);
            }
            else
            {
                // Choosing a super weapon while one is armed first aborts the armed one, which
                // also returns its reserved slot and clears the selection, before arming the new
                // slot.
                if (selectedcommand == Command.readysuperweapon)
                {
                    //Reemption
                    AbortCommand();
                }
                radialscript.AttackMenu();
                selectedcommand = Command.readysuperweapon;
                readysuperweaponSlotInt = slotInt;
                sameframe = true;
            }
        }
        else
        {
            // When neither chosen weapon can be used, the request ends and the menu closes.
            Debug.LogError("Wanted to Use Superweapon, but none of the SuperWeapons is in State: CanUse");
            CleanUpRequest();

            return;
        }




    }

    /// <summary>
    /// Quick defend needs no target, so the command is issued and cleaned up at once.
    /// </summary>
    public void SelectDefend()
    {
        nationSelection.RequestQuickDefend();
        CleanUpRequest();
    }

    public void SelectExpand()
    {
        radialscript.ExpandMenu();

        // Expand mode starts only if some neighbour could be highlighted; otherwise the request
        // ends.
        if (nationSelection.HighlightNeighbors())
        {
            selectedcommand = Command.readyexpand;
            sameframe = true;
        }
        else
        {
            CleanUpRequest();
        }
    }

    /// <summary>
    /// Pressing build a second time returns from the build menu to the start menu and back to
    /// Command.selected.
    /// </summary>
    public void SelectBuild()
    {
        var techTree = controller.GetTechTree();

        if (selectedcommand != Command.readybuild)
        {
            if (nationSelection.CanBuildRockets)
            {
                radialscript.Buildmenu(true, techTree.Irbmunlock, techTree.Icbmunlock, techTree.Cruiseupgrade, techTree.Irbmupgrade, techTree.Icbmupgrade);
                selectedcommand = Command.readybuild;
            }
            else
            {
                CleanUpRequest();
            }
        }
        else
        {
            // The flags are built the same way as in ShowRadial for BackToStartMenu.
            bool hasRocketInSilo = false;
            hasRocketInSilo = nationSelection.TotalRockets > 0;
            bool canLaunchAttackWithNation = false;

            bool enemyRocket = false;
            enemyRocket = nationSelection.CheckForEnemyRocket();


            bool canExpand = false;
            canExpand = nationSelection.CanExpand;
            bool canBuild = false;
            canBuild = nationSelection.CanBuildRockets;
            bool canDestroy = true;
            bool enableBuildMenu = false;
            enableBuildMenu = nationSelection.TotalRockets > 0;
            radialscript.BackToStartMenu(hasRocketInSilo, canLaunchAttackWithNation, enemyRocket, canBuild, canExpand, canDestroy, enableBuildMenu, true, techTree.Irbmunlock, techTree.Icbmunlock, techTree.Cruiseupgrade, techTree.Irbmupgrade, techTree.Icbmupgrade);
            selectedcommand = Command.selected;
        }
    }

    /// <summary>
    /// Works as a toggle like SelectBuild; the destroy menu's first three flags say which weapon
    /// types the selection holds.
    /// </summary>
    public void SelectDestroy()
    {
        if (selectedcommand != Command.readydestroy)
        {
            if (nationSelection != null)
            {
                radialscript.Destroymenu(nationSelection.HasWeaponOfType(Weapon.WeaponType.Cruise),
                    nationSelection.HasWeaponOfType(Weapon.WeaponType.IRBM),
                    nationSelection.HasWeaponOfType(Weapon.WeaponType.ICBM), false, false, false);
                selectedcommand = Command.readydestroy;
            }
        }
        else
        {
            bool hasRocketInSilo = false;
            hasRocketInSilo = nationSelection.TotalRockets > 0;
            bool canLaunchAttackWithNation = false;

            bool enemyRocket = false;
            enemyRocket = nationSelection.CheckForEnemyRocket();


            bool canExpand = false;
            canExpand = nationSelection.CanExpand;
            bool canBuild = false;
            canBuild = nationSelection.CanBuildRockets;
            bool canDestroy = true;
            bool enableBuildMenu = false;
            enableBuildMenu = nationSelection.TotalRockets > 0;

            var techTree = controller.GetTechTree();
                radialscript.BackToStartMenu(hasRocketInSilo, canLaunchAttackWithNation, enemyRocket, canBuild, canExpand, canDestroy, enableBuildMenu, true, techTree.Irbmunlock, techTree.Icbmunlock, techTree.Cruiseupgrade, techTree.Irbmupgrade, techTree.Icbmupgrade);
                selectedcommand = Command.selected;
            
        }
    }

    /// <summary>
    /// Called when a drag starts: all markers are reset, target lines and trident rings removed,
    /// the trident count cleared and the buffer dropped, while selectedcommand stays armed.
    /// </summary>
    public void RegisterDrag()
    {
        fingeranimation.Play("nothing");
        fingeranimation.GetComponent<Animation>()["nothing"].speed = 1.5f / Time.timeScale;
        firststrikeanimation.Play("nothing2");
        firststrikeanimation.GetComponent<Animation>()["nothing2"].speed = 1.5f / Time.timeScale;
        firstStrikeGlobe.DestroyTheLines();
        superanimations[0].Play("nothing4");
        superanimations[0].GetComponent<Animation>()["nothing4"].speed = 1.5f / Time.timeScale;
        superanimations[1].Play("nothing4");
        superanimations[1].GetComponent<Animation>()["nothing4"].speed = 1.5f / Time.timeScale;
        superanimations[2].Play("nothing4");
        superanimations[2].GetComponent<Animation>()["nothing4"].speed = 1.5f / Time.timeScale;
        // Resetting the count means a trident aim interrupted by a drag must place all three
        // markers again.
        selectedTargetCount = 0;
        if (ringNation != null) ringNation.DestroyTridentRings();
        castisbufered = false;
    }

    /// <summary>
    /// Opens the research menu in place of the radial; the state changes so globe taps do nothing
    /// meanwhile.
    /// </summary>
    public void SelectResearch()
    {
        menuswitcher.ChangeToMenu(Menuswitcher.MainMenus.Research_2c);
        HideRadial();
        selectedcommand = Command.readyresearch;
    }

    public void AbortResearch()
    {
        CleanUpRequest();
    }

    /// <summary>
    /// The button digit is one more than the weapon type's enum value; level 1 builds the type with
    /// value 0.
    /// </summary>
    public void BuildRequest(int level)
    {
        Weapon.WeaponType type = (Weapon.WeaponType)(level - 1);
        nationSelection.BuildRocket(type);
        // false means the build is not reported as a player action.
        HostileActionAndCloseMenu(false);
    }

    public void ResearchRequest(AI.TechTree.Branches branch)
    {
        // Research is requested only below level 5 and while no other nation of the alliance
        // researches the branch.
        if (controller.GetTechTree().GetLevel(branch) < 5 && controller.GetTechTree().BranchIsAvailable(branch))
        {
            nationSelection.Research(branch);
        }
        CleanUpRequest();
    }

    /// <summary>
    /// Uses the same mapping as BuildRequest: level 2 gives enum value 1, because the cast happens
    /// first and enum minus int yields the same value.
    /// </summary>
    public void DestroyRequest(int level)
    {
        Weapon.WeaponType levelEnumType = (Weapon.WeaponType)level - 1;
        nationSelection.DisarmRocket(levelEnumType);

        // When the game's StandByAtBeginning flag is set, disarming also switches the global
        // command mode toward the true ending.
        if (gameModel.StandByAtBeginning == true)
            gameModel.SetGlobalTowardsTrueEndingCommandMode();
        CleanUpRequest();
    }


    //handle cleanup
    public void CleanUpRequest()
    {
        // nationSelection is null until Start runs, so the selection part is skipped before then.
        if (nationSelection != null)
        {
            firstStrikeGlobe.DestroyTheLines();
            nationSelection.Clear();
        }
        if (ringNation != null) ringNation.DestroyTridentRings();
        CleanupFingerAnimation();
        CleanupFirstStrikeAnimation();
        CleanupSupershphereAnimation();
        castisbufered = false;
        selectedTargetCount = 0;
        if (firstStrikeGlobe != null)
        {
            firstStrikeGlobe.DisableRenderer();
        }
        selectedcommand = Command.none;
        // Any reserved super weapon slot is returned to the manager and forgotten, whether or not
        // a shot was confirmed earlier.
        if (readysuperweaponSlotInt >= 0)
        {
            try
            {
                controller.GetHumanPlayer().DME.Alliance.SuperWeaponManager.AbortSuperWeaponUse(readysuperweaponSlotInt);
            }
            catch (NullReferenceException)
            {
                //ScriptedFirstStrike calls CleanUpRequest, but has no SuperWeapons
            }
            readysuperweaponSlotInt = -1;
            
        }
        // Closing the menu last also brings game time back to normal.
        HideRadial();
    }


    /// <summary>
    /// Disables the first-strike collider and plays the "nothing2" clip on its marker at 1.5
    /// real-time speed.
    /// </summary>
    private void CleanupFirstStrikeAnimation()
    {
        firststrikesphere.enabled = false;
        firststrikeanimation.Play("nothing2");
        firststrikeanimation.GetComponent<Animation>()["nothing2"].speed = 1.5f / Time.timeScale;
    }

    /// <summary>
    /// Removes the trident rings and plays "nothing4" on all three super weapon markers after
    /// disabling their colliders.
    /// </summary>
    private void CleanupSupershphereAnimation()
    {
        supersphere.enabled = false;
        supersphere2.enabled = false;
        supersphere3.enabled = false;
        if (ringNation != null) ringNation.DestroyTridentRings();
        superanimations[0].Play("nothing4");
        superanimations[0].GetComponent<Animation>()["nothing4"].speed = 1.5f / Time.timeScale;
        superanimations[1].Play("nothing4");
        superanimations[1].GetComponent<Animation>()["nothing4"].speed = 1.5f / Time.timeScale;
        superanimations[2].Play("nothing4");
        superanimations[2].GetComponent<Animation>()["nothing4"].speed = 1.5f / Time.timeScale;
    }

    /// <summary>
    /// Disables the attack collider and plays "nothing" on the finger marker.
    /// </summary>
    private void CleanupFingerAnimation()
    {
        attacksphere.enabled = false;
        fingeranimation.Play("nothing");
        fingeranimation.GetComponent<Animation>()["nothing"].speed = 1.5f / Time.timeScale;
    }

    //pausing
    public void TogglePause()
    {
        // Flips the flag that gates everything in Update.
        paused = !paused;
    }

    public void SetPause(bool isPaused)
    {
        paused = isPaused;
        Debug.Log("PlayerView paused: " + isPaused);
    }

    public bool GetPause()
    {
        return paused;
    }

    /// <summary>
    /// Set from outside while the view is dragged; Update skips press and release handling while it
    /// is true.
    /// </summary>
    public bool Draged
    {
        get { return draged; }
        set { draged = value; }
    }


    public AllianceModel GetPlayerAlliance()
    {
        return gameModel.GetPlayerAlliance();
    }

    public override void HandleGameStateStarted()
    {
    }

    /// <summary>
    /// A stopped game drops any armed command, selection, markers and reserved slot through
    /// CleanUpRequest.
    /// </summary>
    public override void HandleGameStateStopped()
    {
        CleanUpRequest();
        timebevorepause = 1f;
        castisbufered = false;
    }

    public override void HandleGameStateReset()
    {
        // Only the play-time counter is reset; selection and tutorial progress are left as they
        // are.
        totaltime = 0f;
    }
}
