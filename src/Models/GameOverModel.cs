/*
 * Decides when a match ends and records the result. Callers ask CheckForGameOver after an alliance
 * is removed and CheckForTrueEnding when rockets may have run out. Either path stops the game,
 * sets the mode, runs the shared cleanups and raises MenuSwitcherRelayEvent for the relay
 * registered in the constructor. Won and Lost results also bump play counters in PlayerPrefsCommon
 * and per-alliance counters and hardcore flags in UnlockManager, then save it. A true ending only
 * stores its found flag. Mode and inTrueEnding are reset whenever the game model reports a start,
 * through the GameStatusListener base.
 */
using System;
using CydaNix;
using FirstStrike.Alerts;
using UnityEngine;


namespace Models
{
    /// <summary>
    /// Needs the game model in the constructor, where it subscribes itself to both the model's
    /// state changes and the model's menu switcher relay.
    /// </summary>
    public class GameOverModel : GameStatusListener, IMenuSwitcherRelaySender
    {
        /// <summary>
        /// Read by GameOverCleanups and the counter updates, so each ending sets it before calling
        /// them; it holds NONE between matches.
        /// </summary>
        private GameOverMode currentMode;
        private IGameModel gameModel;
        private IMenuSwitcherRelay menuSwitcherRelay;
        /// <summary>
        /// Captured once from UnlockManager.Instance at construction; UpdateUnlockManager checks it
        /// for null before counting.
        /// </summary>
        private UnlockManager unlockManager;
		private bool inTrueEnding;

        /// <summary>
        /// Declaration order matters: GameOverCleanups compares with &gt;, so only Won and Lost,
        /// declared after TrueEnding, count as a finished game.
        /// </summary>
        private enum GameOverMode
        {
            NONE,
			TrueEnding,
			Won,
            Lost
        }

        public GameOverModel(IGameModel gameModel)
        {
            this.gameModel = gameModel;
            // Registering lets the relay subscribe to MenuSwitcherRelayEvent, so the event has a
            // handler before any ending is raised.
            this.gameModel.GetMenuSwitcherRelay().RegisterSender(this);
            // Hooks this object to the model's state changes so HandleGameStateStarted can reset
            // it for each match.
            SetupGameStatusListener(this.gameModel);
            this.currentMode = GameOverMode.NONE;
            this.unlockManager = UnlockManager.Instance;
            this.inTrueEnding = false;
        }

		public event EventHandler<MenuSwitcherRelayArgs> MenuSwitcherRelayEvent;

		/// <summary>
		/// Ends the match when no nation in any alliance has a rocket left. The inTrueEnding flag
		/// keeps this to one run per match.
		/// </summary>
		public void CheckForTrueEnding()
        {
			if (!inTrueEnding) {
				// Becomes true as soon as any nation reports TotalRockets above zero; the break
				// leaves only the inner loop, but once set the flag stays true.
				bool flag = false;
				foreach (AllianceModel item in gameModel.GetAlliancesList()) {
					foreach (NationModel item2 in item.Nations) {
						if (item2.TotalRockets > 0) {
							flag = true;
							break;
						}
					}
				}

				// With no alliances or no nations the flag stays false, so an empty list also ends
				// the match this way.
				if (!flag) {
					gameModel.StopGame();

					this.inTrueEnding = true;
					TrueEnding();
				}
			}
        }
			
        /// <summary>
        /// Expects the alliance that was just removed. A removed human alliance means a loss even
        /// if one or no alliance remains, because that check comes first; otherwise one or zero
        /// remaining alliances means a win. Example: three alliances, a CPU one removed leaving
        /// two, nothing happens; another CPU one removed leaving one, Won runs.
        /// </summary>
        public void CheckForGameOver(AllianceModel lastRemovedAlliance)
        {
            if (lastRemovedAlliance.IsHuman)
            {
                gameModel.StopGame();
                Lost();
            }
            else if (gameModel.GetAlliancesList().Count <= 1)
            {
                gameModel.StopGame();
                Won();
            }
        }

        /// <summary>
        /// Clears the mode and inTrueEnding at each new match start.
        /// </summary>
        protected override void HandleGameStateStarted()
        {
            currentMode = GameOverMode.NONE;
            inTrueEnding = false;
        }

        private void Won()
        {
            // Mode is set first because GameOverCleanups and the counter updates read it.
            this.currentMode = GameOverMode.Won;
            this.GameOverCleanups();

            // Without a subscriber the event is skipped, but counters and cleanups have already
            // run.
            if (MenuSwitcherRelayEvent != null)
            {
                MenuSwitcherRelayArgs relayArg = new MenuSwitcherRelayArgs();
                relayArg.Type = MenuSwitcherRelayArgs.RelayTypes.ShowGameOverWon;
                MenuSwitcherRelayEvent(this, relayArg);
            }

        }

        /// <summary>
        /// Same steps as Won with the Lost mode and relay type; the relay then decides whether the
        /// switcher is called.
        /// </summary>
        private void Lost()
        {
            this.currentMode = GameOverMode.Lost;
            this.GameOverCleanups();

            if (MenuSwitcherRelayEvent != null)
            {
                MenuSwitcherRelayArgs relayArg = new MenuSwitcherRelayArgs();
                relayArg.Type = MenuSwitcherRelayArgs.RelayTypes.ShowGameOverLost;
                MenuSwitcherRelayEvent(this, relayArg);
            }
        }

        /// <summary>
        /// TrueEnding sits below the "&gt;" threshold, so cleanups skip play and win counts. The
        /// explicit SaveState persists the found true ending.
        /// </summary>
        private void TrueEnding()
        {
            this.currentMode = GameOverMode.TrueEnding;
            this.GameOverCleanups();
            unlockManager.foundTrueEnding = true;
            unlockManager.SaveState();

            if (MenuSwitcherRelayEvent != null)
            {
                MenuSwitcherRelayArgs relayArg = new MenuSwitcherRelayArgs();
                relayArg.Type = MenuSwitcherRelayArgs.RelayTypes.ShowTrueEnding;
                MenuSwitcherRelayEvent(this, relayArg);
            }
        }

        private void GameOverCleanups()
        {
            // Example: Won (2) and Lost (3) pass, while TrueEnding (1) and NONE (0) do not.
            if (this.currentMode > GameOverMode.TrueEnding)
            {
                UpdatePlayerPrefsCommon();
                UpdateUnlockManager();
            }

            // Runs for every ending, including the true ending that skips the counters.
            SaveLoad.Clear(0);
        }

        private void UpdatePlayerPrefsCommon()
        {
            // Missing keys read as 0, so the first finished game stores 1; gamesPlayed rises for
            // both wins and losses, while exactly one of gamesWon or gamesLost rises.
            int gamesPlayed = PlayerPrefsCommon.GetInt("gamesPlayed", 0);
            PlayerPrefsCommon.SetInt("gamesPlayed", ++gamesPlayed);

            // Only Won and Lost reach here through GameOverCleanups; any other mode matches no
            // case.
            switch (this.currentMode)
            {
                case GameOverMode.Won:
                    int gamesWon = PlayerPrefsCommon.GetInt("gamesWon", 0);
                    PlayerPrefsCommon.SetInt("gamesWon", ++gamesWon);
                    break;
                case GameOverMode.Lost:
                    int gamesLost = PlayerPrefsCommon.GetInt("gamesLost", 0);
                    PlayerPrefsCommon.SetInt("gamesLost", ++gamesLost);
                    break;
            }
        }

        private void UpdateUnlockManager()
        {
            // With no UnlockManager nothing is counted or saved here.
            if (this.unlockManager != null)

            {
                // Each chosen alliance bumps its own played counter; a name not listed changes
                // nothing, but the later save still runs.
                switch (FirstStrike.Player.PlayerSelection.Instance.AllianceName)
                {
                    case UsedAlliances.AllianceName.USA:
                        unlockManager.playedUSA++;
                        break;
                    case UsedAlliances.AllianceName.WesternEurope:
                        unlockManager.playedWE++;
                        break;
                    case UsedAlliances.AllianceName.NorthKorea:
                        unlockManager.playedNK++;
                        break;
                    case UsedAlliances.AllianceName.Russia:
                        unlockManager.playedRussia++;
                        break;
                    case UsedAlliances.AllianceName.IndiaPakistan:
                        unlockManager.playedIP++;
                        break;
                    case UsedAlliances.AllianceName.Israel:
                        unlockManager.playedIsrael++;
                        break;
                    case UsedAlliances.AllianceName.Brasil:
                        unlockManager.playedBrazil++;
                        break;
                    case UsedAlliances.AllianceName.SouthAfrica:
                        unlockManager.playedSA++;
                        break;
                    case UsedAlliances.AllianceName.Australia:
                        unlockManager.playedAustralia++;
                        break;
                    case UsedAlliances.AllianceName.China:
                        unlockManager.playedChina++;
                        break;
                    case UsedAlliances.AllianceName.Iran:
                        unlockManager.playedIran++;
                        break;
                    case UsedAlliances.AllianceName.Kazakhstan:
                        unlockManager.playedKasachstan++;
                        break;
                }

                // Win counters and hardcore flags are touched only on a win; hardcore flags are
                // set and never cleared, so one hardcore win keeps them true.
                if (this.currentMode == GameOverMode.Won)
                {
                    switch (FirstStrike.Player.PlayerSelection.Instance.AllianceName)
                    {
                        case UsedAlliances.AllianceName.USA:
                            unlockManager.wonUSA++;
                            if (FirstStrike.Player.PlayerSelection.Instance.HardcoreMode)
                            {
                                unlockManager.wonHCModeUSA = true;
                            }
                            break;
                        case UsedAlliances.AllianceName.WesternEurope:
                            unlockManager.wonWE++;
                            if (FirstStrike.Player.PlayerSelection.Instance.HardcoreMode)
                            {
                                unlockManager.wonHCModeWE = true;
                            }
                            break;
                        case UsedAlliances.AllianceName.NorthKorea:
                            unlockManager.wonNK++;
                            if (FirstStrike.Player.PlayerSelection.Instance.HardcoreMode)
                            {
                                unlockManager.wonHCModeNK = true;
                            }
                            break;
                        case UsedAlliances.AllianceName.Russia:
                            unlockManager.wonRussia++;
                            if (FirstStrike.Player.PlayerSelection.Instance.HardcoreMode)
                            {
                                unlockManager.wonHCModeRussia = true;
                            }
                            break;
                        case UsedAlliances.AllianceName.IndiaPakistan:
                            unlockManager.wonIP++;
                            if (FirstStrike.Player.PlayerSelection.Instance.HardcoreMode)
                            {
                                unlockManager.wonHCModeIP = true;
                            }
                            break;
                        case UsedAlliances.AllianceName.Israel:
                            unlockManager.wonIsrael++;
                            if (FirstStrike.Player.PlayerSelection.Instance.HardcoreMode)
                            {
                                unlockManager.wonHCModeIsrael = true;
                            }
                            break;
                        case UsedAlliances.AllianceName.Brasil:
                            unlockManager.wonBrazil++;
                            if (FirstStrike.Player.PlayerSelection.Instance.HardcoreMode)
                            {
                                unlockManager.wonHCModeBrazil = true;
                            }
                            break;
                        case UsedAlliances.AllianceName.SouthAfrica:
                            unlockManager.wonSA++;
                            if (FirstStrike.Player.PlayerSelection.Instance.HardcoreMode)
                            {
                                unlockManager.wonHCModeSA = true;
                            }
                            break;
                        case UsedAlliances.AllianceName.Australia:
                            unlockManager.wonAustralia++;
                            if (FirstStrike.Player.PlayerSelection.Instance.HardcoreMode)
                            {
                                unlockManager.wonHCModeAustralia = true;
                            }
                            break;
                        case UsedAlliances.AllianceName.China:
                            unlockManager.wonChina++;
                            if (FirstStrike.Player.PlayerSelection.Instance.HardcoreMode)
                            {
                                unlockManager.wonHCModeChina = true;
                            }
                            break;
                        case UsedAlliances.AllianceName.Iran:
                            unlockManager.wonIran++;
                            if (FirstStrike.Player.PlayerSelection.Instance.HardcoreMode)
                            {
                                unlockManager.wonHCModeIran = true;
                            }
                            break;
                        case UsedAlliances.AllianceName.Kazakhstan:
                            unlockManager.wonKasachstan++;
                            if (FirstStrike.Player.PlayerSelection.Instance.HardcoreMode)
                            {
                                unlockManager.wonHCModeKazakhstan = true;
                            }
                            break;
                    }
                    // These flags only turn on through |=. Example: 9 CPU enemies sets
                    // wonAgainstEight and wonAgainstNine but leaves wonAgainstTen as it was.
                    int enemies = FirstStrike.Player.PlayerSelection.Instance.NumCPUEnemies;
                    unlockManager.wonAgainstEight |= enemies >= 8;
                    unlockManager.wonAgainstNine |= enemies >= 9;
                    unlockManager.wonAgainstTen |= enemies >= 10;
                }
                // Saves once after all counters for this game are updated, whether it was won or
                // lost.
                unlockManager.SaveState();

            }
        }
    }
}
