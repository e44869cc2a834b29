/*
 * Represents one alliance during a match: it owns a list of nations, a tech tree, a player (human
 * or AI) and a super-weapon manager, and it mirrors the game's start, pause, resume and stop
 * states into its own running flag. The game model calls SetUp after SetPlayer and SetView, which
 * hooks up events, raises a Setup nation-collection update and creates the super weapons. TearDown
 * undoes that wiring. Nations move between alliances through AcquireNation and LooseNation, and
 * losing the last nation raises OnDestroyed. Save and Load write and restore its state by alliance
 * name, and afterLoad re-runs the checks that were skipped while loading.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FirstStrike.Alerts;
using AI;
using FirstStrike.Player;

namespace Models {
	public class AllianceModel : GameStatusListener, ISubject, IMenuSwitcherRelaySender, ISaveLoad {
		private IGameModel gameModel;
		
		private UsedAlliances.AllianceName _name ;
		private IAllianceView view;

		private bool _running;
        private bool _runningBeforePause;

		protected static UsedAlliances.AllianceName _playerAlliance;

		public delegate void OnDestroyedHandler(AllianceModel destroyedAlliance);
		public event OnDestroyedHandler OnDestroyed;
		public event EventHandler<NationCollectionUpdateArgs> NationCollectionUpdateEvent;

		public float conquerDelay;
		public NationModel conquertargetNation;

		List<NationModel> _nations;

		TechTree techTree;
		private bool higlightActive;
		
		FirstStrike.Player.IPlayer player;
		
		float creationTime;

        public event EventHandler<MenuSwitcherRelayArgs> MenuSwitcherRelayEvent;

        private bool _blockedByNAP;

        private SuperWeaponManagerModel _superWeaponManager;

		private NationView capital;

		public NationView Capital {
			get {
				return capital;
			}
		}

		private bool canLaunchSuperweapon = true;

		public bool CanLaunchSuperweapon {
			get {
				// Reads the state of the capital set by SetAllianceCapital, so it needs that
				// capital to have been assigned; the flag is false once the capital nation is
				// destroyed.
				return capital.Model.CurrentState != NationState.States.destroyed;
			}
		}

		/// <summary>
		/// UseAlliance returning false means this name is already taken in the shared registry, so
		/// building a second model for the same name throws.
		/// </summary>
		public AllianceModel(UsedAlliances.AllianceName name) {
			//register in alliance-manager
			if(!UsedAlliances.GetInstance().UseAlliance(name) ) {
				throw new Exception("Trying to initalize already assigned aliance("+name+")");
			}

			//regular init
			_name = name;
			_running = false;
			higlightActive = false;
			
			_nations = new List<NationModel>();
			
			//create tech tree
			techTree = new TechTree(this);

			creationTime = Time.time;
		}
		
		public void SetAllianceCapital(Transform emblem) {
			// Looks the capital up by this alliance's name in AISettings; when there is no entry,
			// capital stays null and only a log line is written.
			AISettings.CAPITAL_NATIONS.TryGetValue( Name, out capital );
			if (capital != null) {
				capital.SetCapitalStats(emblem);
			} else {
                Debug.Log("No capital found for " + Name);
			}
		}

		public IAllianceView View {
			get {
				return view;
			}
		}
		
		public void SetView(IObserver view) {
			this.view = (IAllianceView) view;
		}

		/// <summary>
		/// Needs SetPlayer and SetView to have been called first: the player's DME and handlers are
		/// wired here, and SetUpSuperWeapons asks the view for its manager. Subscribers to
		/// NationCollectionUpdateEvent must attach before this call to receive the Setup
		/// notification.
		/// </summary>
		public void SetUp(IGameModel gameModel) {
			techTree.TechTreeUpdateEvent += HandleTechTreeUpdateEvent;
			HighlightController.HighlightEvent += HandleHighlightEvent;

			this.gameModel = gameModel;
			SetupGameStatusListener(this.gameModel);
			this.gameModel.GetMenuSwitcherRelay().RegisterSender(this);
			
			this.player.DME.NumOfWeaponsChangedEvent += HandleNumOfWeaponsChangedEvent;

			techTree.SetUpGameModelHandlers();
			player.SetUpGameModelHandlers();
			
			if(NationCollectionUpdateEvent != null) {
				NationCollectionUpdateArgs args = new NationCollectionUpdateArgs();
				args.Type = NationCollectionUpdateArgs.UpdateType.Setup;
				NationCollectionUpdateEvent(this, args);
			}

            SetUpSuperWeapons();
		}

		/// <summary>
		/// Undoes SetUp in roughly the reverse order. The menu-relay unregistering uses gameModel,
		/// so gameModel is only cleared after it. Any later Act call then reaches a null gameModel
		/// and gets an infinite delay.
		/// </summary>
		public void TearDown() {
            TearDownSuperWeapons();
            
			if (player.DME != null) {
				player.DME.NumOfWeaponsChangedEvent -= HandleNumOfWeaponsChangedEvent;
			}
			
			player.TearDown();
			techTree.TearDownGameModelHandlers();
			gameModel.GetMenuSwitcherRelay().UnregisterSender(this);

			TearDownGameStatusListener();
			gameModel = null;
			techTree.TechTreeUpdateEvent -= HandleTechTreeUpdateEvent; 
			HighlightController.HighlightEvent -= HandleHighlightEvent;
			_running = false;
			higlightActive = false;
			techTree.Reset();
		}

        private void SetUpSuperWeapons() {
            // The view supplies the manager instance; Init ties it to this alliance's tech tree,
            // and only the human alliance is marked as such.
            _superWeaponManager = view.GetOrCreateSuperWeaponManager();
            _superWeaponManager.Init(techTree);
            if (IsHuman) {
                _superWeaponManager.SetAsHuman();
            }
        }

        private void TearDownSuperWeapons() {
            // TearDown calls this first, so a manager must exist, which means SetUp or Load must
            // have run.
            _superWeaponManager.Reset();
            _superWeaponManager = null;
        }
		
		public void SetPlayer(FirstStrike.Player.IPlayer player) {
			this.player = player;
		}

		public FirstStrike.Player.IPlayer GetPlayer() {
			return player;
		}
		
		/// <summary>
		/// Ignores null and nations already in the list, so calling it twice for the same nation
		/// has no effect.
		/// </summary>
		public void AddNation(NationModel n) {
			if( (n==null) || _nations.Contains(n) ) {
				return;
			}
			
			_nations.Add(n);
			n.SetAlliance(this);
		}
		
		/// <summary>
		/// The alliance link on the nation is cleared before the nation leaves the list. The
		/// destruction check then runs, so removing the last nation stops the alliance and can
		/// raise OnDestroyed.
		/// </summary>
		public void LooseNation(NationModel n) {
			if( ! _nations.Contains(n) )
				return;
			n.RemoveAlliance();
			_nations.Remove(n);
			CheckForDestruction();
		}
		
		public void AcquireNation(NationModel n) {
			// The previous owner gives the nation up first, which may itself destroy that
			// alliance, before this alliance adds it.
			if( (n != null) && (n.Alliance != null) ) {
				n.Alliance.LooseNation(n);
			}
			AddNation(n);
		}
		
		public void Surrender() {
			// Always removes index 0 because each LooseNation shrinks the list. The last removal
			// triggers the destruction check.
			while(_nations.Count > 0) {
				LooseNation(_nations[0]);
			}
		}

		public void SetDirtyFlag () {
			DME.SetDirtyFlag();
		}
		
		public void ReportFirstStrikeFrom(AllianceModel alliance) {
			player.ReportFirstStrikeFrom(alliance);
		}

		private void HandleHighlightEvent(object sender, EventArgs e) {
			// The sender must be a HighlightController; its cooldown progress becomes the starting
			// point of the highlight.
			HighlightController hc = (HighlightController) sender;
			if(_nations.Count > 0) {
				HighlightAllianceNations(hc.cooldownProgress);
			}
		}
		
		public void HighlightAllianceNations(float startWith) {
			//create Highlighter
			if(!higlightActive) {
				higlightActive = true;
				view.HighlightAllianceNations( new Action( () => {
					higlightActive = false;
				} ), startWith);
			}
		}

		/// <summary>
		/// Lets the player act and returns the delay before the next action, taken from the game
		/// model's randomised delay. If the call throws, for example because TearDown has set
		/// gameModel to null, the delay becomes infinite.
		/// </summary>
		public float Act() {
			
			//do player specific things here like AI or Human actions
			player.Act();
			
			//return the action delay defined in the gameModel
			try {
				return gameModel.GetActionDelay();
			} catch(Exception) {}
			
			//the game is slowly coming at it's end
			return float.PositiveInfinity;
		}
		
		public List<NationModel> Nations {
			get {
				return _nations;	
			}	
		}
		
		public TechTree GetTechTree() {
			return techTree;
		}
		
		public IGameModel GetGameModel() {
			return gameModel;
		}

		private void HandleTechTreeUpdateEvent (object sender, TechTreeUpdateArgs e) {
			switch (e.Type) {
			case TechTreeUpdateArgs.UpdateTypes.GlobalUnlockWeaponDisplay:
				gameModel.GlobalUnlockWeaponDisplay();
				break;
			case TechTreeUpdateArgs.UpdateTypes.FogOfWarEnd:
				EndFogOfWar();
				break;
			}
		}

		private void HandleNumOfWeaponsChangedEvent (object sender, NumOfWeaponsChangedArgs e) {
			// A computer alliance with no weapons left is stopped; human alliances keep running at
			// zero weapons. Either may be the last to disarm on the way to the true ending.
			if(e.NumWeapons == 0) {
				if(IsAI) {
					StopAlliance();
				}
				if(gameModel.TowardsTrueEnding) {
					gameModel.CheckForTrueEnding();
				}
			}
		}
		
		public void GlobalUnlockWeaponDisplay() {
			player.GlobalUnlockWeaponDisplay();
			if(NationCollectionUpdateEvent != null) {
				NationCollectionUpdateArgs args = new NationCollectionUpdateArgs();
				args.Type = NationCollectionUpdateArgs.UpdateType.RefreshDisplay;
				NationCollectionUpdateEvent(this, args);
			}
		}
		
		public void EndFogOfWar() {
			view.EndFogOfWar();
		}
		
		public void StartConquer(float delay, NationModel targetNation) {
			conquerDelay = delay;
			// conquerDelay is stored even when the target is null. afterLoad restarts the conquest
			// only when the delay is above zero and a target is set.
			if(targetNation != null) {
				conquertargetNation = targetNation;
				view.StartConquer();
			} else {
				Debug.LogWarning("Nation to conquer is null...all troopers died...");	
			}
		}
		
		public void Conquer(NationModel targetNation) {
			AcquireNation(targetNation);
			// The nation is set active only after it has joined this alliance through
			// AcquireNation.
			targetNation.CurrentState = NationState.States.active;
			
			if(IsHuman) {
				//write an area in fog of war around the position, 5 units up
				WriteFogAlpha.Instance.WriteAnArea(targetNation.Transform.position + targetNation.Transform.up*5);
				UnlockManager.Instance.CheckContinentConquer(targetNation);
			}
		}
		
		protected override void HandleGameStateStarted() {
			//Fast forward tech levels for non unlocked NPC AI
			techTree.FastForwardLevelsTo(view.GetTechTreeStart());
			
            //grow them up
            _running = true;
            
			//set initial animation speed
			view.SetActionDelay(gameModel.GetInitalActionDelay());
			
			//activate team emblem
			view.ActivateEmblem(_running);

			//activate nations
			foreach (NationModel nation in _nations) {
				nation.CurrentState = NationState.States.active;
				if (IsHuman) {
					nation.ShowWeaponBar();
				}
			}
		}

        protected override void HandleGameStatePaused() {
            // The running flag is remembered before pausing so that resuming restores it. An
            // alliance already stopped, for example an AI with no weapons left, stays stopped
            // after resume.
            _runningBeforePause = _running;
            PauseAlliance();
        }

		protected override void HandleGameStateResumed() {
			ResumeAlliance();
		}
		
		protected override void HandleGameStateStopped() {
			StopAlliance();
		}
		
		public string LocName {
			get {
				return Localization.LocalizationManager.getLocalizedString(_name.ToString().ToLower(), "---");
			}
		}
		
		public Transform GetEmblemTransform() {
			return view.GetEmblemTransform();	
		}
		
		private void PauseAlliance() {
			_running = false;
		}

		private void ResumeAlliance () {
			_running = _runningBeforePause;
		}

		/// <summary>
		/// An infinite action delay in the view halts this alliance's action timing, and the emblem
		/// is deactivated to match the false running flag.
		/// </summary>
		private void StopAlliance() {
			_running = false;
			view.SetActionDelay(float.PositiveInfinity);
			view.ActivateEmblem(_running);
		}
		
		/// <summary>
		/// Fully detaches the alliance. The player, view and nation list are dropped, so SetPlayer
		/// and SetView are needed again before another SetUp.
		/// </summary>
		public void Reset() {
			TearDown();
			player = null;
			higlightActive = false;
			_nations = new List<NationModel>();
			view.Reset();
			view = null;
		}

		private void CheckForDestruction () {
			if(_nations.Count <= 0) {
                // Skipped while a save is loading, because nations are reassigned then and an
                // empty list is only temporary. afterLoad repeats the check once loading is
                // finished.
                if (SaveLoad.state != SaveLoad.States.loading) {
                    Debug.Log("Alliance destroyed/surrendered: " + this.Name);
                    StopAlliance();

                    bool isDestroyed = player.GetCommandMode() == Subcommandante.CommandMode.Surrender ? false : true;    //if the alliance surrendered, it is not destroyed

                    // Only computer alliances request a surrender alert, and only if the relay has
                    // subscribed. OnDestroyed is raised for every alliance, which leads the game
                    // model to remove and tear it down.
                    if (MenuSwitcherRelayEvent != null && !IsHuman) {
                        MenuSwitcherRelayArgs args = new MenuSwitcherRelayArgs();
                        args.Type = MenuSwitcherRelayArgs.RelayTypes.RequestSurrenderAlert;
                        args.SurrenderAlert = new SurrenderAlert(this.Name, isDestroyed);
                        MenuSwitcherRelayEvent(this, args);
                    }

                    if (OnDestroyed != null) {
                        OnDestroyed(this);
                    }
                }
			}
		}
		
		public UsedAlliances.AllianceName Name {
			get {
				return _name;	
			}	
		}
		
		public bool IsHuman {
			get {
				return (player != null) && player.IsHuman;
			}
		}
		
		public bool IsAI {
			get {
				return (player != null) && !player.IsHuman;
			}
		}
		
		public DecisionMapEntry DME {
			get {
				return player.DME;	
			}	
		}
		
		public bool Running {
			get {
				return _running;	
			}	
		}

		public SuperWeaponManagerModel SuperWeaponManager {
			get {
				return _superWeaponManager;
			}
		}

        public Material HighlightingMaterial {
            get {
                return view.GetMaterialHighlighter();
            }
        }

        public Material CapitalHighlightingMaterial {
			get {
				return view.GetCapitalMaterialHighlighter();
			}
		}



        public void Save(SerializationInfo info) {
            info.AddValue("LocName", LocName);
            info.AddValue("name", _name);
            // While paused, _running is always false, so the value from before the pause is
            // written. Loading a save made during a pause then restores the real running state.
            switch (GameStatusListenerState) {
                case GameStatusListenerStateEnum.PAUSED:
                    info.AddValue("_running", _runningBeforePause);
                    break;
                default:
                    info.AddValue("_running", _running);
                    break;
            }
            info.AddValue("techTree", techTree);
            info.AddValue("higlightActive", higlightActive);
            info.AddValue("creationTime", creationTime);
            info.AddValue("conquerDelay", conquerDelay); 
            // The conquest target is stored by nation name, and Load resolves that name back to a
            // nation.
            SaveLoadUtil.WriteNationName(conquertargetNation, info, "conquertargetNation");
            info.AddValue("player", GetPlayer());
            info.AddValue("_superWeaponManager", _superWeaponManager);
            info.AddValue("_blockedByNAP", _blockedByNAP);
        }

        public object Load(SerializationInfo info) {
            UsedAlliances.AllianceName name = (UsedAlliances.AllianceName)info.GetValue("name", typeof(UsedAlliances.AllianceName ));
            Debug.Log("Loading alliance " + name);
            // Fields are restored into the alliance found by the saved name, not into the instance
            // this method runs on.
            AllianceModel got = SaveLoadUtil.GetAllianceByName(info, "name");
            got.conquerDelay = (float)info.GetDouble("conquerDelay");
            got.conquertargetNation = SaveLoadUtil.GetNationByName(info, "conquertargetNation");
            got._running = info.GetBoolean("_running");

            got.techTree = (TechTree)info.GetValue("techTree", typeof(TechTree));

            got._blockedByNAP = info.GetBoolean("_blockedByNAP");

            IPlayer player = (IPlayer)info.GetValue("player", typeof(IPlayer));
            // The player the match started with is torn down, so only the loaded AI keeps handlers.
            got.player.TearDown();
            got.SetPlayer(player);
            player.Alliance = got;
            got.SetUpSuperWeapons();


            ((NPlayer)player).AI.ReInit(DecisionMap.Instance, RocketMap.Instance, got);
            
            return null;
        }

        public void afterLoad(object sender, EventArgs args) {
            // Alliances without a player are skipped. For the others, the destruction check and
            // any pending conquest that loading deferred are run now.
            if (this.player != null) { //if not, this alliance is not controlled by the player.
                CheckForDestruction();
                if (conquerDelay > 0f && conquertargetNation != null) {
                    view.StartConquer();
                }
            }
        }

        public void SetNAPBlock() {
            _blockedByNAP = true;
        }

        public void ReleaseNAPBlock() {
            _blockedByNAP = false;
        }

        public bool IsNAPBlocked {
            get { return _blockedByNAP; }
        }

	}


	
	/// <summary>
	/// Carries the reason for a nation-collection notification: Setup is sent from SetUp, and
	/// RefreshDisplay is sent after a global weapon-display unlock.
	/// </summary>
	public class NationCollectionUpdateArgs : EventArgs
	{
		public NationCollectionUpdateArgs() {}

		public enum UpdateType { Setup, RefreshDisplay };
		public UpdateType Type {
			get;
			set;
		}
	}
}
