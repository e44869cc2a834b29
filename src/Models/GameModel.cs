/*
 * Runs the match: it creates the human alliance and the computer alliances, tracks the game state
 * and broadcasts each change to listeners, and decides how long AI alliances wait between actions.
 * SetView must come first, because it builds the menu relay and the game-over checker that
 * StartGame and the alliances use. The human player's interaction events feed a running median of
 * the intervals between inputs, and that median, clamped and jittered, becomes each alliance's
 * action delay. Alliances that are destroyed are torn down and removed, and each removal is handed
 * to the game-over check. Save and Load persist the pacing, ending flags, damage total and the
 * shared random generator.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using AI;
using FirstStrike.Player;

namespace Models {
    public class GameModel : ISubject, IGameModel, ISaveLoad {

        /// <summary>
        /// Listeners to GameStateChangedEvent get plain EventArgs and read the new value through
        /// GetGameState.
        /// </summary>
        public enum State { Init, Started, Paused, Resumed, Stopped, Reset, Loaded };

        private State _gameState;
        private IGameView view;

        private List<AllianceModel> _alliances;
        private AllianceModel _playerAlliance;

        /// <summary>
        /// A single generator is shared by all instances. It is created once and replaced on Load,
        /// so delays and random picks continue the saved sequence.
        /// </summary>
        private static System.Random _random;

        public event EventHandler GameStateChangedEvent;

        public event EventHandler GlobalStandardCommandModeEvent;
        public event EventHandler GlobalTowardsTrueEndingCommandModeEvent;

        private bool _standByAtBeginning = true;

        private float lastUserInteraction;

        /// <summary>
        /// Holds recent gaps, in seconds, between human inputs, capped at
        /// AI_INTERACTION_INTERVAL_HISTORY_LENGTH entries. Its median drives GetActionDelay.
        /// </summary>
        private List<float> userInteractionInterval;
        private float _userInteractionMedian;
        
        private GameOverModel gameOver;

        private FirstStrike.Player.IPlayerFactory playerFactory;

        public GameModel(FirstStrike.Player.IPlayerFactory playerFactory) {
            if (GameModel._random == null) {
                GameModel._random = new System.Random();
            }

            this.playerFactory = playerFactory;

            _alliances = new List<AllianceModel>();
        }

        public GameModel() {
            if (GameModel._random == null) {
                GameModel._random = new System.Random();
            }

            _alliances = new List<AllianceModel>();

            if (playerFactory == null) {
                playerFactory = new FirstStrike.Player.PlayerFactory();
            }
        }


        public void SetView(IObserver view) {
            this.view = (IGameView)view;
            _menuSwitcherRelay = new MenuSwitcherRelay(this.view.GetMenuSwitcher());
            gameOver = new GameOverModel(this);
			if(view != null)
				((IGameView) view).Harvest();
        }

        public void StartGame(bool isRestarting) {
            // The order matters: InitGame resets the alliance registry before the alliances are
            // created, and the Started state is announced only once every alliance has run SetUp
            // and can react to it.
            InitGame();
            CreateAlliances(isRestarting);
            view.StartInvokeRepeating();

            Debug.LogWarning("Register UserInteraction on " + (_playerAlliance.GetPlayer() as HumanPlayer));
            (_playerAlliance.GetPlayer() as HumanPlayer).UserInteractionEvent += OnUserInteraction;

            UpdateGameState(State.Started);
        }


        public void InitGameForLoad() {
            // No alliances are created here. The state goes to Started and straight to Paused so
            // that alliances restored afterwards by Load begin in a paused state.
            InitGame();
            view.StartInvokeRepeating();

            UpdateGameState(State.Started);
            PauseGame();
        }

        public void PauseGame() {
            UpdateGameState(State.Paused);
        }

        public void ResumeGame() {
            UpdateGameState(State.Resumed);
        }

        public void StopGame() {
            // Unsubscribing and stopping the view's repeating calls happen only when a player
            // alliance exists. The Stopped state is announced in every case.
            if (_playerAlliance != null) { //unregister at alliance
                Debug.LogWarning("UNregister UserInteraction on " + (_playerAlliance.GetPlayer() as HumanPlayer));
                (_playerAlliance.GetPlayer() as HumanPlayer).UserInteractionEvent -= OnUserInteraction;
                view.StopInvokeRepeating();
            }
            UpdateGameState(State.Stopped);
        }

        public void AfterLoadGame() {
            UpdateGameState(State.Loaded);
        }

        public void ResetGame() {
            // A paused game is stopped first, so the user-interaction handler is unsubscribed
            // before everything is reset.
            if (_gameState == State.Paused) {
                StopGame();
            }

            UpdateGameState(State.Reset);

            userInteractionInterval = new List<float>();
            lastUserInteraction = Time.time;
            _standByAtBeginning = true;
            _towardsTrueEnding = false;
            _userInteractionMedian = 0.0f;
			// Nations are reset before alliances. The alliances then tear down and the list is
			// cleared, so a later StartGame builds fresh ones.
			foreach (NationView geo in UnityNationViews) {
				geo.GetModel().Reset();
			}
			foreach (AllianceModel ac in _alliances) {
				ac.Reset();
			}
            _alliances.Clear();
            _playerAlliance = null;
        }


        public int HardCoreInt {
            get {
                // Gives 0 in normal mode and 1 in hardcore mode, used as the index into the
                // AISettings interval arrays.
                int ifHardCore = 0;
                if (PlayerSelection.Instance.HardcoreMode) {
                    ifHardCore = 1;
                }
                return ifHardCore;
            }
        }

        public float GetActionDelay() {
            //                                      max|                <-  mean time by user interaction ->       | min
            float delay = Mathf.Min(Mathf.Max(AISettings.AI_INTERACTION_INTERVAL_MIN[HardCoreInt], _userInteractionMedian), AISettings.AI_INTERACTION_INTERVAL_MAX[HardCoreInt]);
            return (float)(delay * (0.75 + GameModel.Random.NextDouble() * 0.5)); //add/sub at most 25% of delay to do some randomness
        }

        public float GetInitalActionDelay() {
            // Gives a uniform value from MIN up to, but not including, MAX for the current mode.
            return (float)(AISettings.AI_INTERACTION_INTERVAL_MIN[HardCoreInt] + GameModel.Random.NextDouble() * (AISettings.AI_INTERACTION_INTERVAL_MAX[HardCoreInt] - AISettings.AI_INTERACTION_INTERVAL_MIN[HardCoreInt]));        
        }
        
        public void CallDecisionMapRecalculation() {
            DecisionMap.Instance.Recalculate();
        }
        
        public void SetGlobalStandardCommandMode() {
            // Both flags are cleared before the event is raised, so handlers already see the new
            // mode.
            _standByAtBeginning = false;
            _towardsTrueEnding = false;
            if (GlobalStandardCommandModeEvent != null) {
                GlobalStandardCommandModeEvent(this, new EventArgs());
            }
        }

        public void GlobalUnlockWeaponDisplay() {
            foreach (AllianceModel alliance in _alliances) {
                alliance.GlobalUnlockWeaponDisplay();
            }
        }

        private bool _towardsTrueEnding = false;

        public bool TowardsTrueEnding {
            get { return _towardsTrueEnding; }
        }
        
        public void SetGlobalTowardsTrueEndingCommandMode() {
            _towardsTrueEnding = true;
            if (GlobalTowardsTrueEndingCommandModeEvent != null) {
                GlobalTowardsTrueEndingCommandModeEvent(this, new EventArgs());
            }
        }

        public void CheckForTrueEnding() {
            gameOver.CheckForTrueEnding();
        }

        private float _totalDamage;

        public float TotalDamage {
            get { return _totalDamage; }
        }

        public void AddTotalDamage() {
            // Each call adds a fixed 9 to the running total.
            _totalDamage += 9f;
        }

        private void InitGame() {
            UpdateGameState(State.Init);
            UsedAlliances.GetInstance().Reset();
            userInteractionInterval = new List<float>();
            lastUserInteraction = Time.time;
            // Until the player interacts, the median starts at the midpoint of MIN and MAX; for
            // example, MIN 2 and MAX 10 give 6.
            _userInteractionMedian = (AISettings.AI_INTERACTION_INTERVAL_MAX[HardCoreInt] + AISettings.AI_INTERACTION_INTERVAL_MIN[HardCoreInt]) / 2.0f;
        }

        private void CreateAlliances(bool isRestarting) {
            if (isRestarting) {
                CreateAlliancesFromPlayerSelection();
            } else {
                CreateAlliancesFromScratch();
            }
        }

        private void CreateAlliancesFromScratch() {
            Debug.Log("CreateAlliancesFromScratch");
            PlayerSelection ps = PlayerSelection.Instance;
            UnlockManager um = UnlockManager.Instance;

            // The limit includes the player's alliance, because it is compared with the whole
            // alliance list. For example, 3 CPU enemies stop the loop at 4 alliances.
            int nrCpuEnemies = ps.NumCPUEnemies + 1;
            int n = um.GetNumOfUnlockedAlliances();

            _playerAlliance = AddAlliance(ps.AllianceName, playerFactory.CreatePlayer(true) );
            view.SetupAlliance(_playerAlliance);

            // Every enum name except the player's own and NOTSET is a candidate, taken in shuffled
            // order.
            List<UsedAlliances.AllianceName> allianceNames = ((UsedAlliances.AllianceName[])Enum.GetValues(typeof(UsedAlliances.AllianceName))).Cast<UsedAlliances.AllianceName>().ToList();
            allianceNames.Remove(ps.AllianceName);
            allianceNames.Remove(UsedAlliances.AllianceName.NOTSET);
            allianceNames.Shuffle();

            // The number of still-locked alliances allowed into the match is capped at
            // MAX_LOCKED_ALLIANCES and by how many candidates remain beyond the unlocked count.
            int lockedAlianceNumber = Math.Min(AISettings.MAX_LOCKED_ALLIANCES, allianceNames.Count - n);
            foreach (UsedAlliances.AllianceName allianceName in allianceNames) {
                bool enemyUnlocked = um.IsAllianceUnlocked(allianceName);
                AllianceModel a = null;
                if (enemyUnlocked) {

                    a = AddAlliance(allianceName, playerFactory.CreatePlayer(false) );
                    view.SetupAlliance(a);
                    ps.AddEnemyAllianceName(allianceName);

                } else {
                    if (lockedAlianceNumber > 0) {
                        // A locked Kazakhstan is never picked. Unlocked alliances are always
                        // picked until the limit is reached.
                        if (allianceName != UsedAlliances.AllianceName.Kazakhstan) {
                            a = AddAlliance(allianceName, playerFactory.CreatePlayer(false) );
                            view.SetupAlliance(a);
                            ps.AddEnemyAllianceName(allianceName);
                            lockedAlianceNumber--;
                        }
                    }
                }

                // The limit is checked after every candidate, including skipped ones, so the loop
                // stops as soon as the list is full.
                if (_alliances.Count == nrCpuEnemies) {
                    break;
                }
            }
        }

        private void CreateAlliancesFromPlayerSelection() {
            PlayerSelection ps = PlayerSelection.Instance;
            _playerAlliance = AddAlliance(ps.AllianceName, playerFactory.CreatePlayer(true) );
            view.SetupAlliance(_playerAlliance);

            AllianceModel alliance = null;
            // A restart reuses the enemy names recorded in PlayerSelection during the first
            // creation, in the same order.
            foreach (UsedAlliances.AllianceName allianceName in ps.EnemyAllianceNameList) {
                alliance = AddAlliance(allianceName, playerFactory.CreatePlayer(false) );
                view.SetupAlliance(alliance);
            }
        }


        private void OnUserInteraction(object sender, EventArgs args) {
            // The list is never empty here, because an entry was just added. A single entry is its
            // own median.
            userInteractionInterval.Add(Time.time - lastUserInteraction);
            lastUserInteraction = Time.time;
            while (userInteractionInterval.Count > AISettings.AI_INTERACTION_INTERVAL_HISTORY_LENGTH) {
                userInteractionInterval.RemoveAt(0);
            }
            int count = userInteractionInterval.Count;
            if (count < 2) {
                _userInteractionMedian = userInteractionInterval.Sum() / count;
                return;
            }
            userInteractionInterval.Sort();
            // Averages the two middle values of the sorted gaps. For example, [2,4,6,8] gives
            // indices 2 and 1, so (6+4)/2 = 5; [1,3,7] gives index 1 twice, so (3+3)/2 = 3.
            _userInteractionMedian = userInteractionInterval.ElementAt(count / 2) + userInteractionInterval.ElementAt((count  - 1 ) / 2);
            _userInteractionMedian /= 2.0f;
        }

        private AllianceModel AddAlliance(UsedAlliances.AllianceName allianceName, FirstStrike.Player.IPlayer player) {
            Debug.Log("AddAlliance " + allianceName + ((player is HumanPlayer) ? " player" : " AI"));
            // The view supplies the alliance instance. The player is attached and initialised
            // before SetUp, because SetUp reads the player's DME and wires the player's handlers.
            AllianceModel alliance = view.GetAlliance(allianceName);
            alliance.SetPlayer(player);
            player.InitWithAlliance(alliance);

            alliance.OnDestroyed += OnAllianceDestroyed;
            alliance.SetUp(this);

            _alliances.Add(alliance);
            return alliance;
        }

        private void OnAllianceDestroyed(AllianceModel destroyedAlliance) {
            RemoveAlliance(destroyedAlliance);
        }

        private void RemoveAlliance(AllianceModel alliance) {
            // Teardown and unsubscribing happen before removal from the list. The game-over check
            // then sees the remaining alliances along with the one just removed.
            alliance.TearDown();
            alliance.OnDestroyed -= OnAllianceDestroyed;
            _alliances.Remove(alliance);
            Debug.LogWarning("removed alliance " + alliance.Name + "(" + alliance.IsHuman+")");
            gameOver.CheckForGameOver(alliance);
        }

        private void UpdateGameState(State newState) {
            _gameState = newState;
            if (GameStateChangedEvent != null) {
                GameStateChangedEvent(this, new EventArgs());
            }
        }


        public State GetGameState() {
            return _gameState;
        }


        public List<AllianceModel> GetAlliancesList() {
            return _alliances;
        }

        public AllianceModel GetPlayerAlliance() {
            return _playerAlliance;
        }
        public static List<NationView> UnityNationViews {
            get { return GameView.GetAllNationViews(); }
        }
        public static List<AllianceView> UnityAllianceViews {
            get { return GameView.GetAllAllianceViews(); }
        }

        public NationModel GetRandomNation() {
            // The upper bound of Next is exclusive, so every nation view can be picked.
            return UnityNationViews[Random.Next(0, UnityNationViews.Count)].GetModel();
        }
        public bool StandByAtBeginning {
            get { return _standByAtBeginning; }
        }

        private IMenuSwitcherRelay _menuSwitcherRelay;

        public IMenuSwitcherRelay GetMenuSwitcherRelay() {
            return _menuSwitcherRelay;
        }
        public IGameView View {
            get { return view; }
            set { view = value; }
        }


        public static System.Random Random {
            get { return _random; }
            set { _random = value; }
        }
        
        public object Load(SerializationInfo info) {
            // Values are restored into the shell's current game instance, not into this one, and
            // the shared generator is replaced.
            GameModel got = Shell.Instance.Game;
            got._totalDamage = (float)info.GetValue("_totalDamage", typeof(float));
            got._towardsTrueEnding = (bool)info.GetValue("_towardsTrueEnding", typeof(bool));
            got._userInteractionMedian = (float)info.GetValue("_userInteractionMedian", typeof(float));
            got._standByAtBeginning = (bool)info.GetValue("_standByAtBeginning", typeof(bool));
            got.lastUserInteraction = (float)info.GetValue("lastUserInteraction", typeof(float));
            got.userInteractionInterval = (List<float>)info.GetValue("userInteractionInterval", typeof(List<float>));
            Random = (System.Random)info.GetValue("Random", typeof(System.Random));
            return got;
        }

        public void Save(SerializationInfo info) {
            // The generator itself is saved, so that after loading it continues the same random
            // sequence.
            info.AddValue("Random", Random);

            info.AddValue("_totalDamage", _totalDamage);
            info.AddValue("_towardsTrueEnding", _towardsTrueEnding);
            info.AddValue("_userInteractionMedian", _userInteractionMedian);
            info.AddValue("_standByAtBeginning", _standByAtBeginning);
            info.AddValue("lastUserInteraction", lastUserInteraction);
            info.AddValue("userInteractionInterval", userInteractionInterval);
        }
    }
}
