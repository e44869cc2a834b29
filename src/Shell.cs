using System;
using System.Collections;
using FirstStrike.Player;
using Models;
using UnityEngine;

/// <summary>
/// The game's start, created with the scene: it makes the game model, joins it to the scene's
/// GameView and holds the menus, the radial menu and the UI camera that the scripts reach through
/// Instance. The Game exists from Awake on, so listeners can subscribe in their OnEnable or Start.
/// </summary>
public class Shell : MonoBehaviour {

    public static Shell Instance;

    public Menuswitcher Menuswitcher;
    public radialmaster Radialmaster;
    public GameObject Radialmenu;
    public Camera UiCam;

    public GameModel Game { get; private set; }

    void Awake() {
        if (Instance == null) {
            Instance = this;
        }
        Game = new GameModel(new PlayerFactory());
    }

    /// <summary>
    /// The view is joined in Start, when every object of the scene is awake, because SetView
    /// harvests the scene's alliance and nation views.
    /// </summary>
    void Start() {
        UnlockManager.Instance.SyncWithSteamAchievements = SteamManager.Initialized;
        UnlockManager.Instance.LoadState();
        CydaNix.AnalyticsCommon.startSession("");
        GameView gameView = FindObjectOfType<GameView>();
        gameView.model = Game;
        Game.SetView(gameView);
        AI.RocketMap.Instance.SetupGameModel(Game);
    }

    public void CallDelayed(Action action, float seconds) {
        StartCoroutine(CallDelayedSub(action, seconds));
    }

    IEnumerator CallDelayedSub(Action action, float seconds) {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
