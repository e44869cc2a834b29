using System;
using System.Collections;
using System.Collections.Generic;
using AI;
using CydaNix;
using FirstStrike.Alerts;
using FirstStrike.Player;
using Localization;
using Models;
using UnityEngine;

/// <summary>
/// Switches the screens and runs the match from the menus. The screens are child objects named
/// after MainMenus, of which only the current one is active. Menu buttons are tk2dUIItems below
/// this object named after the public Do_ method they call, then "_" and an optional argument,
/// e.g. "Do_SwipeL_", "Do_Research_MISSILE", "Do_ChooseWeapon_TSAR".
/// </summary>
public class Menuswitcher : MonoBehaviour, IMenuSwitcher {

    public enum MainMenus { Title_1a, Start_1b, Credits_1c, Select_1d, Game_2a, Pause_2b, Research_2c, Diplomacy_2d, Results_3a }

    public MainMenus currentMenu;

    /// <summary>
    /// The analytics key of each MainMenus screen, in its order.
    /// </summary>
    static readonly string[][] screenkeys = { AnalyticsCommon.GUA_SCREEN_TITLE, AnalyticsCommon.GUA_SCREEN_START, AnalyticsCommon.GUA_SCREEN_CREDITS,
        AnalyticsCommon.GUA_SCREEN_SELECT, AnalyticsCommon.GUA_SCREEN_GAME, AnalyticsCommon.GUA_SCREEN_PAUSE, AnalyticsCommon.GUA_SCREEN_RESEARCH,
        AnalyticsCommon.GUA_SCREEN_DIPLOMACY, AnalyticsCommon.GUA_SCREEN_RESULTS };

    public IntroRocketLauncher irl;
    public PlayerView playerscript;
    public citymanager citymanag;
    public TBOrbitMod camorbit;
    public NationRotations nationrotations;
    public SuperWeaponScreen weaponscreen;
    public TextCreditsBuilder credits;

    public tk2dTextMesh alerttext;
    public tk2dTextMesh alliancetext;
    public tk2dTextMesh enemiestext;
    public tk2dTextMesh resulttext;
    /// <summary>
    /// The select screen's mission lines of the shown alliance, one a line, marked [x] when done.
    /// </summary>
    public tk2dTextMesh[] missiontexts;
    /// <summary>
    /// The research screen's level of each TechTree.Branches value, in its order.
    /// </summary>
    public tk2dTextMesh[] techlevels;

    public float lastzoomdistance;
    public float gamezoomdistance = 300f;
    public float menuzoomdistance = 1000f;
    public float alerttime = 3f;

    private UsedAlliances.AllianceName selectedalliance = UsedAlliances.AllianceName.USA;
    private bool fastplay;
    private Queue<string> alerts = new Queue<string>();
    private bool showingalerts;
    private Dictionary<string, EventHandler<EventArgs<bool>>> keyhandlers;

    /// <summary>
    /// The InputManager hotkeys reach the same methods as the buttons of their actions.
    /// </summary>
    void OnEnable() {
        keyhandlers = new Dictionary<string, EventHandler<EventArgs<bool>>> {
            { "OnPause", (s, e) => { if (currentMenu == MainMenus.Game_2a) Do_Pause(); else if (currentMenu == MainMenus.Pause_2b) Do_Resume(); } },
            { "OnBack", (s, e) => Back() },
            { "OnFastForward", (s, e) => Do_FastForward() },
            { "OnSuperWeapon0", (s, e) => ClickSuperWeapon(0) },
            { "OnSuperWeapon1", (s, e) => ClickSuperWeapon(1) },
            { "OnFirstStrike", (s, e) => FirstStrikeController.Instance.Click() },
            { "OnScan", (s, e) => HighlightController.Instance.Click() },
            { "OnDiplomacy", (s, e) => { if (currentMenu == MainMenus.Game_2a) Do_Diplomacy(); else if (currentMenu == MainMenus.Diplomacy_2d) Do_BackToGame(); } },
            { "OnBuildCruise", (s, e) => playerscript.BuildRequest(1) },
            { "OnBuildIRBM", (s, e) => playerscript.BuildRequest(2) },
            { "OnBuildICBM", (s, e) => playerscript.BuildRequest(3) },
            { "OnDebuild", (s, e) => playerscript.SelectDestroy() },
            { "OnResearch", (s, e) => playerscript.SelectResearch() },
            { "OnExpand", (s, e) => playerscript.SelectExpand() },
            { "OnAttack", (s, e) => playerscript.SelectAttack() },
            { "OnQuickDefend", (s, e) => playerscript.SelectDefend() }
        };
        foreach (var handler in keyhandlers) {
            typeof(InputManager).GetEvent(handler.Key).AddEventHandler(null, handler.Value);
        }
    }

    void OnDisable() {
        foreach (var handler in keyhandlers) {
            typeof(InputManager).GetEvent(handler.Key).RemoveEventHandler(null, handler.Value);
        }
    }

    /// <summary>
    /// The buttons are wired in Start, when every screen of the scene exists.
    /// </summary>
    void Start() {
        foreach (tk2dUIItem item in GetComponentsInChildren<tk2dUIItem>(true)) {
            if (item.name.StartsWith("Do_") && item.name.LastIndexOf('_') > 2 && GetType().GetMethod(item.name.Substring(0, item.name.LastIndexOf('_'))) != null) {
                item.OnClickUIItem += OnTK2DClick;
            }
        }
        camorbit.enabled = false;
        ShowTitle();
    }

    void OnTK2DClick(tk2dUIItem uiItem) {
        int split = uiItem.name.LastIndexOf('_');
        string argument = uiItem.name.Substring(split + 1);
        GetType().GetMethod(uiItem.name.Substring(0, split)).Invoke(this, argument.Length > 0 ? new object[] { argument } : null);
    }

    public void ChangeToMenu(MainMenus menu) {
        foreach (MainMenus screen in Enum.GetValues(typeof(MainMenus))) {
            transform.Find(screen.ToString()).gameObject.SetActive(screen == menu);
        }
        currentMenu = menu;
        Debug.Log("Menu: " + menu);
        AnalyticsCommon.GUAScreenHit(screenkeys[(int)menu]);
        if (menu == MainMenus.Research_2c) {
            updateTechTree();
        }
    }

    #region Title, start, credits and select screens
    void ShowTitle() {
        nationrotations.enabled = true;
        irl.launching = true;
        LogoController.Instance.ShowLogo();
        ChangeToMenu(MainMenus.Title_1a);
    }

    public void Do_Start() {
        ChangeToMenu(MainMenus.Start_1b);
    }

    public void Do_Back() {
        ChangeToMenu(MainMenus.Start_1b);
    }

    public void Do_Continue() {
        if (SaveLoad.canContinue()) {
            StartSavedMatch(0);
            SaveLoad.Continue();
        }
    }

    /// <summary>
    /// Starts the match the slot was saved in (its alliances, enemies, mode and weapons), for the
    /// slot to be loaded into.
    /// </summary>
    public void StartSavedMatch(int slot) {
        SaveLoadUtil.ReadSelection(slot);
        StartMatch(true);
    }

    public void Do_Credits() {
        ChangeToMenu(MainMenus.Credits_1c);
        UnlockManager.Instance.lookedAtCredits = true;
        UnlockManager.Instance.SaveState();
        StartCoroutine(BuildCreditsNextFrame());
    }

    /// <summary>
    /// Waits a frame, so the just activated credits have run their Start.
    /// </summary>
    IEnumerator BuildCreditsNextFrame() {
        yield return null;
        credits.StartCoroutine(credits.BuildCredits());
    }

    public void Do_NewGame() {
        ChangeToMenu(MainMenus.Select_1d);
        ShowSelection();
    }

    public void Do_SwipeL() {
        SwipeAlliance(-1);
    }

    public void Do_SwipeR() {
        SwipeAlliance(1);
    }

    /// <summary>
    /// Steps through every alliance but NOTSET, wrapping around.
    /// </summary>
    void SwipeAlliance(int step) {
        int count = Enum.GetValues(typeof(UsedAlliances.AllianceName)).Length - 1;
        selectedalliance = (UsedAlliances.AllianceName)(((int)selectedalliance - 1 + step + count) % count + 1);
        ShowSelection();
    }

    public void Do_EnemiesUp() {
        PlayerSelection.Instance.NumCPUEnemies++;
        ShowSelection();
    }

    public void Do_EnemiesDown() {
        PlayerSelection.Instance.NumCPUEnemies--;
        ShowSelection();
    }

    public void Do_Hardcore() {
        PlayerSelection.Instance.HardcoreMode = !PlayerSelection.Instance.HardcoreMode;
        ShowSelection();
    }

    /// <summary>
    /// Only a super weapon that UnlockManager reports unlocked can be chosen.
    /// </summary>
    public void Do_ChooseWeapon(string weapon) {
        SuperWeaponTypes weaponType = (SuperWeaponTypes)Enum.Parse(typeof(SuperWeaponTypes), weapon);
        if (UnlockManager.Instance.IsSuperWeaponUnlocked(weaponType)) {
            weaponscreen.OnClick(weaponType);
        }
    }

    /// <summary>
    /// The number of enemies is kept between 2, the fewest the diplomacy screen starts with, and
    /// what the game can field: the other unlocked alliances plus at most two locked ones, and no
    /// more than 10.
    /// </summary>
    void ShowSelection() {
        PlayerSelection ps = PlayerSelection.Instance;
        ps.NumCPUEnemies = Mathf.Clamp(ps.NumCPUEnemies, 2, Mathf.Min(10, UnlockManager.Instance.GetNumOfUnlockedAlliances() + 1));
        nationrotations.RotateTo(selectedalliance, 1f);
        alliancetext.text = LocalizationManager.getLocalizedString(selectedalliance.ToString().ToLower(), selectedalliance.ToString())
            + (UnlockManager.Instance.IsAllianceUnlocked(selectedalliance) ? "" : " - " + LocalizationManager.getLocalizedString("14_locked", "locked"));
        alliancetext.Commit();
        enemiestext.text = ps.NumCPUEnemies + (ps.HardcoreMode ? " - " + LocalizationManager.getLocalizedString("hardcore", "hardcore") : "");
        enemiestext.Commit();
        UnlockManager um = UnlockManager.Instance;
        for (int i = 0; i < missiontexts.Length; i++) {
            missiontexts[i].text = um.CheckLineAvailability(i, selectedalliance) ? (um.CheckLineDone(i, selectedalliance) ? "[x] " : "[ ] ") + um.CheckLineMessage(i, selectedalliance) : "";
            missiontexts[i].Commit();
        }
    }

    /// <summary>
    /// Starts a new match with the shown alliance, if it is unlocked and two super weapons are
    /// chosen.
    /// </summary>
    public void Do_StartGame() {
        PlayerSelection ps = PlayerSelection.Instance;
        if (!UnlockManager.Instance.IsAllianceUnlocked(selectedalliance) || Array.IndexOf(ps.ChosenWeapons, SuperWeaponTypes.NONE) >= 0) {
            Debug.Log("Cannot start: " + selectedalliance + " locked or super weapons missing");
            return;
        }
        ps.AllianceName = selectedalliance;
        AnalyticsCommon.GUAEventHit(AnalyticsCommon.GUA_EV_GAME_START);
        AnalyticsCommon.GUACustomDimPlayerAlliance(AnalyticsCommon.GUA_CUST_DIM_PLAYER_ALLIANCE, ps.AllianceName.ToString());
        AnalyticsCommon.GUACustomMetCPUEnemies(AnalyticsCommon.GUA_CUST_MET_ENEMIES, ps.NumCPUEnemies);
        StartMatch(false);
    }
    #endregion

    #region Match
    void StartMatch(bool isRestarting) {
        irl.launching = false;
        irl.DestroyMyRockets();
        LogoController.Instance.HideLogo();
        nationrotations.enabled = false;
        SetTimeScale(1f);
        Shell.Instance.Game.StartGame(isRestarting);
        HUD.Instance.InitAndStart();
        StartCoroutine(WriteFogAlpha.Instance.StartFog());
        ShowGame();
    }

    public void Do_StartGameForLoad() {
        nationrotations.enabled = false;
        SetTimeScale(1f);
        ShowGame();
    }

    void ShowGame() {
        ChangeToMenu(MainMenus.Game_2a);
        camorbit.EnableAndZoomTo(gamezoomdistance);
        playerscript.SetPause(false);
    }

    /// <summary>
    /// Pausing stops time, zooms the camera out and saves for continue with the zoom of the game.
    /// </summary>
    public void Do_Pause() {
        AnalyticsCommon.GUAEventHit(AnalyticsCommon.GUA_EV_GAME_PAUSE);
        DisableFastPlay();
        lastzoomdistance = camorbit.IdealDistance;
        Time.timeScale = 0f;
        Shell.Instance.Game.PauseGame();
        playerscript.SetPause(true);
        camorbit.IdealDistance = menuzoomdistance;
        ChangeToMenu(MainMenus.Pause_2b);
        SaveLoad.SaveForContinue(lastzoomdistance);
    }

    public void Do_Resume() {
        AnalyticsCommon.GUAEventHit(AnalyticsCommon.GUA_EV_GAME_RESUME);
        ChangeToMenu(MainMenus.Game_2a);
        camorbit.EnableAndZoomTo(lastzoomdistance);
        SetTimeScale(1f);
        Shell.Instance.Game.ResumeGame();
        playerscript.SetPause(false);
    }

    /// <summary>
    /// Leaves the match for the title screen; a paused match is stopped by the reset.
    /// </summary>
    public void Do_Quit() {
        AnalyticsCommon.GUAEventHit(AnalyticsCommon.GUA_EV_GAME_QUIT);
        SetTimeScale(1f);
        playerscript.SetPause(true);
        Shell.Instance.Game.ResetGame();
        camorbit.enabled = false;
        ShowTitle();
    }

    /// <summary>
    /// Plays the finished match again with the same alliances.
    /// </summary>
    public void Do_Restart() {
        AnalyticsCommon.GUAEventHit(AnalyticsCommon.GUA_EV_GAME_RESTART);
        Shell.Instance.Game.ResetGame();
        StartMatch(true);
    }

    public void Do_FastForward() {
        if (fastplay) {
            DisableFastPlay();
        } else {
            fastplay = true;
            SetTimeScale(AISettings.FAST_PLAY_TIMESCALE);
        }
    }

    public void DisableFastPlay() {
        if (fastplay) {
            fastplay = false;
            SetTimeScale(1f);
        }
    }

    /// <summary>
    /// fixedDeltaTime follows the time scale, as in PlayerView.
    /// </summary>
    static void SetTimeScale(float scale) {
        Time.timeScale = scale;
        Time.fixedDeltaTime = scale * 0.02F;
    }

    public void Do_Diplomacy() {
        ChangeToMenu(MainMenus.Diplomacy_2d);
        NAP.NAPView2.Instance.Enter();
    }

    /// <summary>
    /// Leaves only while the back button shows: it is hidden while the player's pact request runs,
    /// and the keys that reach here must not leave it either.
    /// </summary>
    public void Do_BackToGame() {
        if (!NAP.NAPView2.Instance.btnBack.activeSelf) return;
        NAP.NAPView2.Instance.Exit();
        ChangeToMenu(MainMenus.Game_2a);
    }

    public void Do_Research(string branch) {
        playerscript.ResearchRequest((TechTree.Branches)Enum.Parse(typeof(TechTree.Branches), branch));
        ChangeToMenu(MainMenus.Game_2a);
    }

    public void Do_AbortResearch() {
        playerscript.AbortResearch();
        ChangeToMenu(MainMenus.Game_2a);
    }

    /// <summary>
    /// Starts the research of the slot's chosen super weapon, then leaves the screen as its back
    /// button does.
    /// </summary>
    public void Do_ResearchSuperWeapon(string slot) {
        int slotInt = int.Parse(slot);
        Shell.Instance.Game.GetPlayerAlliance().SuperWeaponManager.ResearchSuperWeapon(slotInt, PlayerSelection.Instance.ChosenWeapons[slotInt]);
        Do_AbortResearch();
    }

    /// <summary>
    /// Shows the levels and offers the research of each slot's super weapon ("Do_ResearchSuperWeapon_"
    /// and the slot) only while it can be researched and its research has not started.
    /// </summary>
    public void updateTechTree() {
        AllianceModel player = Shell.Instance.Game.GetPlayerAlliance();
        TechTree techTree = player.GetTechTree();
        for (int i = 0; i < techlevels.Length; i++) {
            techlevels[i].text = techTree.GetLevel((TechTree.Branches)i).ToString();
            techlevels[i].Commit();
        }
        for (int slot = 0; slot < 2; slot++) {
            transform.Find(MainMenus.Research_2c + "/Do_ResearchSuperWeapon_" + slot).gameObject.SetActive(
                player.SuperWeaponManager.GetAssignedTypeForSlot(slot) == SuperWeaponTypes.NONE
                && techTree.GetSuperWeaponState(PlayerSelection.Instance.ChosenWeapons[slot]) == TechTreeSuperWeapon.WeaponStates.CanResearch);
        }
    }

    /// <summary>
    /// The back key leaves the screen on top, or drops the pending command in the game.
    /// </summary>
    void Back() {
        switch (currentMenu) {
            case MainMenus.Game_2a: playerscript.AbortCommand(); break;
            case MainMenus.Pause_2b: Do_Resume(); break;
            case MainMenus.Research_2c: Do_AbortResearch(); break;
            case MainMenus.Diplomacy_2d: Do_BackToGame(); break;
            case MainMenus.Credits_1c:
            case MainMenus.Select_1d: Do_Back(); break;
        }
    }

    void ClickSuperWeapon(int slot) {
        foreach (SuperWeaponController controller in FindObjectsOfType<SuperWeaponController>()) {
            if (controller.SlotInt == slot) {
                controller.GetComponent<tk2dUIItem>().SimulateClick();
            }
        }
    }
    #endregion

    #region End screens
    public void ShowGamoverWonAnimation() {
        AnalyticsCommon.GUAEventHit(AnalyticsCommon.GUA_EV_GAME_OVER_WON);
        ShowResults(LocalizationManager.getLocalizedString("RESULT_Won", "you won"));
    }

    public void ShowGamoverLostAnimation() {
        AnalyticsCommon.GUAEventHit(AnalyticsCommon.GUA_EV_GAME_OVER_LOST);
        ShowResults(LocalizationManager.getLocalizedString("RESULT_Lost", "you lost"));
    }

    public void ShowTrueEndingAnimation() {
        AnalyticsCommon.GUAEventHit(AnalyticsCommon.GUA_EV_GAME_OVER_TRUE_ENDING);
        ShowResults(LocalizationManager.getLocalizedString("RESULT_TrueEnding", "no rockets are left in the world"));
    }

    void ShowResults(string text) {
        DisableFastPlay();
        playerscript.SetPause(true);
        camorbit.IdealDistance = menuzoomdistance;
        ChangeToMenu(MainMenus.Results_3a);
        StartCoroutine(DecodeText(text, resulttext, 0.05f));
    }

    /// <summary>
    /// Lets the text appear character by character, one every timestep real seconds.
    /// </summary>
    public IEnumerator DecodeText(string text, tk2dTextMesh mesh, float timestep) {
        for (int shownchars = 0; shownchars <= text.Length; shownchars++) {
            mesh.text = text.Substring(0, shownchars);
            mesh.Commit();
            yield return new WaitForSeconds(timestep * Time.timeScale);
        }
    }
    #endregion

    #region Alerts
    /// <summary>
    /// Alerts are shown one after another in alerttext, each for alerttime real seconds.
    /// </summary>
    public void RequestAlert(MenuSwitcherAlert alert) {
        Debug.Log("Alert: " + alert.Text);
        alerts.Enqueue(alert.Text);
        if (!showingalerts) {
            showingalerts = true;
            StartCoroutine(ShowInTurn(alerts, alerttext, alerttime, () => showingalerts = false));
        }
    }

    public void RequestSurrenderAlert(SurrenderAlert alert) {
        RequestAlert(alert);
    }

    /// <summary>
    /// Shows the queued texts in mesh one after another, each for seconds in real time, so they
    /// stay readable while the game is paused or slowed, then clears it and calls done.
    /// </summary>
    public static IEnumerator ShowInTurn(Queue<string> texts, tk2dTextMesh mesh, float seconds, Action done) {
        while (texts.Count > 0) {
            mesh.text = texts.Dequeue();
            mesh.Commit();
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end) {
                yield return null;
            }
        }
        mesh.text = "";
        mesh.Commit();
        done();
    }
    #endregion
}
