/*
 * Plays whole matches through a World. Clicks, taps on nations and waits go through world.Run, and
 * the tests search the screen text it returns, while world.Eval reads or changes game state
 * directly. The tests cover the start of a match and its analytics hits, the loader notice,
 * pausing and quitting, winning, losing and the true ending with the PlayerPrefs counters they
 * store, alerts, and pacts made, broken and left through NAPManager2. NewMatch is also the way
 * AITests enters a match.
 */
using System.Linq;
using Models;
using Xunit;

namespace Game.Tests
{
    public class MatchTests
    {
        /// <summary>
        /// Starts from the title, picks TRIDENT and STEALTHBOMBER on the weapon screen and starts
        /// the match, then lets it run for 3 seconds. The player's alliance comes out as USA, which
        /// the first test checks.
        /// </summary>
        internal static readonly string[] NewMatch = { "click Do_Start_", "click Do_NewGame_",
            "click Do_ChooseWeapon_TRIDENT", "click Do_ChooseWeapon_STEALTHBOMBER", "click Do_StartGame_", "wait 3" };

        // The match just started, before the computer alliances' first moves.
        static readonly string[] MatchStart = NewMatch.Take(NewMatch.Length - 1).ToArray();

        [Fact]
        public void ANewGameStartsWithTheChosenAllianceAndItsEnemies()
        {
            using (var world = new World())
            {
                Assert.Contains("menu: Title_1a", world.Run("screen"));
                world.Run(NewMatch);
                Assert.Contains("menu: Game_2a", world.Run("screen"));
                Assert.Equal("USA", world.Eval(() => Shell.Instance.Game.GetPlayerAlliance().Name.ToString()));
                // Every alliance is either the player's or one of NumCPUEnemies computer ones, so
                // 3 enemies give 4 alliances.
                Assert.Equal(world.Eval(() => FirstStrike.Player.PlayerSelection.Instance.NumCPUEnemies + 1), world.Eval(() => Shell.Instance.Game.GetAlliancesList().Count));
            }
        }

        [Fact]
        public void TheEnemyCountStopsAtTwoAndTheMatchStartSendsTheScreensTheStartEventTheAllianceAndTheEnemies()
        {
            using (var world = new World())
            {
                // Two presses of EnemiesDown must leave the shown count at 2. The trailing newline
                // keeps a value such as 20 from matching.
                Assert.Contains("EnemiesText: 2\n", world.Run("click Do_Start_", "click Do_NewGame_", "click Do_EnemiesDown_", "click Do_EnemiesDown_", "screen"));
                // Skip(2) drops Start and NewGame, which were already clicked above, so only the
                // weapon choices and StartGame run, without the closing wait.
                world.Run(MatchStart.Skip(2).ToArray());
                Assert.Equal(3, world.Eval(() => Shell.Instance.Game.GetAlliancesList().Count));
                // The expected hits, in order, are the three menu screens, the start event, the
                // player's alliance as custom dimension 1, the enemy count 2 as custom metric 1,
                // and then the game screen.
                Assert.Equal(new[] { "t=screenview&cd=Title_1a", "t=screenview&cd=Start_1b", "t=screenview&cd=Select_1d", "t=event&ec=Game&ea=Start",
                    "t=screenview&cd1=USA&cd=fakeScreenCustDim", "t=screenview&cm1=2&cd=fakeScreenCustMet", "t=screenview&cd=Game_2a" },
                    world.Eval(() => Analytics.gua.hits.ToArray()));
            }
        }

        [Fact]
        public void TheLoaderSceneShowsTheDownloadNoticeAndItsButtonStartsTheGameOnTheTitle()
        {
            using (var world = new World(loader: true))
            {
                string screen = world.Run("screen");
                Assert.Contains("approximately 60 MB of game content.", screen);
                Assert.Contains("GUI label: It's recommended to use a WIFI connection.", screen);
                Assert.Contains("GUI button: Start Download", screen);
                Assert.Contains("menu: Title_1a", world.Run("click Start Download", "screen"));
            }
        }

        [Fact]
        public void PauseHoldsTheMatchUntilResumedAndQuitLeavesForTheTitle()
        {
            using (var world = new World())
            {
                world.Run(NewMatch);
                Assert.Contains("menu: Pause_2b", world.Run("key P", "screen"));
                // Time.time is read right after pausing and must not move during the two-second
                // wait.
                float pausedAt = world.Eval(() => UnityEngine.Time.time);
                world.Run("wait 2");
                Assert.Equal(pausedAt, world.Eval(() => UnityEngine.Time.time));
                Assert.Contains("menu: Game_2a", world.Run("key Escape", "screen"));
                // Escape closes the pause menu and sets the state to Resumed. Quitting from a
                // second pause must then empty the alliance list.
                Assert.Equal("Resumed", world.Eval(() => Shell.Instance.Game.GetGameState().ToString()));
                Assert.Contains("menu: Title_1a", world.Run("click Do_Pause_", "click Do_Quit_", "screen"));
                Assert.Equal(0, world.Eval(() => Shell.Instance.Game.GetAlliancesList().Count));
            }
        }

        // What GameOverModel counts: games played, won and lost, the wins as USA and a hardcore win as USA.
        static int[] GameOverCounts(World world)
        {
            // The expected arrays below count from zero, so they hold only when each World starts
            // with empty PlayerPrefs.
            return world.Eval(() => new[] { UnityEngine.PlayerPrefs.GetInt("gamesPlayed"), UnityEngine.PlayerPrefs.GetInt("gamesWon"),
                UnityEngine.PlayerPrefs.GetInt("gamesLost"), UnlockManager.Instance.wonUSA, UnlockManager.Instance.wonHCModeUSA ? 1 : 0 });
        }

        [Fact]
        public void AHardcoreMatchIsWonWhenEveryEnemyAllianceIsDestroyed()
        {
            using (var world = new World())
            {
                // Hardcore is switched on before the weapon screen, and Skip(2) then runs NewMatch
                // from the weapon choices onward.
                world.Run("click Do_Start_", "click Do_NewGame_", "click Do_Hardcore_");
                world.Run(NewMatch.Skip(2).ToArray());
                // The lists are copied with ToArray first, so the loops keep working even if
                // damage removes nations or alliances from them. 100 damage per nation must
                // destroy every enemy alliance for the win to follow.
                world.Eval(() => { foreach (var a in Shell.Instance.Game.GetAlliancesList().Where(a => !a.IsHuman).ToArray()) foreach (var n in a.Nations.ToArray()) n.ReceiveDamage(100); return 0; });
                string screen = world.Run("wait 3", "screen");
                Assert.Contains("menu: Results_3a", screen);
                Assert.Contains("ResultText: you won", screen);
                // One game played and won, none lost, one win as USA and one hardcore win as USA.
                Assert.Equal(new[] { 1, 1, 0, 1, 1 }, GameOverCounts(world));
            }
        }

        [Fact]
        public void AnExpansionAndAResearchRunningWhenTheMatchIsWonStopWithIt()
        {
            using (var world = new World())
            {
                world.Run(NewMatch);
                // Starts an expansion from Texas into Mexico and a MISSILE research from
                // California, then lets both run for 2 seconds before the enemies are destroyed.
                world.Run("tap USA_Texas", "click SelectExpand_", "tap MX_Mexico", "tap USA_California", "click SelectResearch_", "click Do_Research_MISSILE", "wait 2");
                world.Eval(() => { foreach (var a in Shell.Instance.Game.GetAlliancesList().Where(a => !a.IsHuman).ToArray()) foreach (var n in a.Nations.ToArray()) n.ReceiveDamage(100); return 0; });
                Assert.Contains("ResultText: you won", world.Run("wait 40", "screen"));
                // Mexico with no alliance and MISSILE still at level 0 show that neither the
                // expansion nor the research finished after the win, even with 40 more seconds.
                Assert.True(world.Eval(() => NationView.GetNation("MX_Mexico").Model.Alliance == null));
                Assert.Equal(0, world.Eval(() => Shell.Instance.Game.GetPlayerAlliance().GetTechTree().GetLevel(AI.TechTree.Branches.MISSILE)));
            }
        }

        [Fact]
        public void AMatchIsLostWhenThePlayersAllianceIsDestroyed()
        {
            using (var world = new World())
            {
                world.Run(NewMatch);
                world.Eval(() => { foreach (var n in Shell.Instance.Game.GetPlayerAlliance().Nations.ToArray()) n.ReceiveDamage(100); return 0; });
                Assert.Contains("ResultText: you lost", world.Run("wait 3", "screen"));
                // One game played and lost, and no win of any kind.
                Assert.Equal(new[] { 1, 0, 1, 0, 0 }, GameOverCounts(world));
            }
        }

        static void Disarm(World world, params string[] nations)
        {
            // Disarms the nations one at a time, each with its own destroy request and 5 seconds
            // to carry it out.
            foreach (string nation in nations)
                world.Run("tap " + nation, "click SelectDestroy_", "click DestroyRequest1", "wait 5");
        }

        // First the computer alliances are emptied while the player keeps a rocket, so the player disarms
        // last; played again, the computers disarm last.
        [Fact]
        public void DisarmingEveryRocketAtTheStartLeadsToTheTrueEndingWhichClearsTheContinueSaveAndIsStored()
        {
            using (var world = new World())
            {
                world.Run(NewMatch);
                // Pausing saves for continue: the ending must clear that save.
                world.Run("click Do_Pause_", "click Do_Resume_");
                Disarm(world, "USA_Texas", "USA_California");
                // Empties every computer nation's arsenal directly while the player's British
                // Columbia still holds rockets, so the match must go on.
                world.Eval(() => { foreach (var a in Shell.Instance.Game.GetAlliancesList().Where(a => a.IsAI)) foreach (var n in a.Nations) n.Arsenal.Clear(); return 0; });
                Assert.Contains("menu: Game_2a", world.Run("wait 5", "screen"));
                Disarm(world, "USA_British_Columbia");
                // Disarming the last player nation leaves no rocket anywhere, and the true ending
                // message must follow.
                Assert.Contains("ResultText: no rockets are left in the world", world.Run("wait 5", "screen"));
                // The result must be 0 and 1: the continue save made by the pause is gone, and the
                // true ending is stored.
                Assert.Equal(new[] { 0, 1 }, world.Eval(() => new[] { SaveLoad.canContinue() ? 1 : 0, UnityEngine.PlayerPrefs.GetInt("foundTrueEnding") }));
                world.Run("click Do_Restart_", "wait 3");
                Disarm(world, "USA_Texas", "USA_California", "USA_British_Columbia");
                // On the replay only the player's nations are disarmed, so the computers must
                // disarm within 60 seconds for the same ending to appear.
                Assert.Contains("ResultText: no rockets are left in the world", world.Run("wait 60", "screen"));
            }
        }

        [Fact]
        public void TheGamesAlertsAppearOneAfterAnother()
        {
            using (var world = new World())
            {
                world.Run(MatchStart);
                // Two enemy alliances are destroyed in one call, so both alerts are due at the
                // same moment.
                string[] fallen = world.Eval(() => {
                    var enemies = Shell.Instance.Game.GetAlliancesList().Where(a => !a.IsHuman).Take(2).ToArray();
                    foreach (var a in enemies) foreach (var n in a.Nations.ToArray()) n.ReceiveDamage(100);
                    return enemies.Select(a => a.LocName).ToArray(); });
                Assert.Contains("AlertText: " + fallen[0] + " was destroyed", world.Run("screen"));
                // The first alert must be on screen at once, and the second is expected after 3.1
                // more seconds.
                Assert.Contains("AlertText: " + fallen[1] + " was destroyed", world.Run("wait 3.1", "screen"));
            }
        }

        [Fact]
        public void ThePlayerFormsAPactThroughTheDiplomacyScreen()
        {
            using (var world = new World())
            {
                world.Run(MatchStart);
                // Selects the first pact list entry found. GameObject.Find below reads the same
                // entry to learn which alliance was asked.
                world.Run("click Do_Diplomacy_", "click NAPListEntry(Clone)/Select");
                string other = world.Eval(() => UnityEngine.GameObject.Find("NAPListEntry(Clone)").GetComponent<NAP.NAPListEntry>().Model.Name.ToString());
                // While the request is pending, the back button is missing and world.Run reports
                // it. After 11 seconds the pact must be formed, and the button is there again at
                // the end.
                Assert.Contains("no button Do_BackToGame_", world.Run("click CreatePact", "click Do_BackToGame_"));
                Assert.Contains("pact formed", world.Run("wait 11", "screen"));
                // The alliance's name is passed into Eval as an argument and matched by Name in
                // the game's list.
                Assert.True(world.Eval(name => NAP.NAPManager2.Instance.AreInNAP(Shell.Instance.Game.GetPlayerAlliance(),
                    Shell.Instance.Game.GetAlliancesList().First(a => a.Name.ToString() == name)), other));
                Assert.Contains("menu: Game_2a", world.Run("click Do_BackToGame_", "screen"));
            }
        }

        [Fact]
        public void APactPartnersRocketAtThePlayerBreaksThePact()
        {
            using (var world = new World())
            {
                world.Run(MatchStart);
                world.Run("click Do_Diplomacy_", "click NAPListEntry(Clone)/Select", "click CreatePact", "wait 11", "click Do_BackToGame_");
                world.Eval(() => { AllianceModel usa = Shell.Instance.Game.GetPlayerAlliance();
                    // Finds the player's pact and has the first nation of its other member fire an
                    // ICBM at the player's first nation. The Eval returns the launch call's
                    // result.
                    NationModel from = NAP.NAPManager2.Instance.ListPacts.First(p => p.Contains(usa)).ListOfMembers.First(a => a != usa).Nations[0];
                    return from.View.RequestRocketLaunch(usa.Nations[0].Position, false, Weapon.WeaponType.ICBM, from, usa.Nations[0]); });
                // Waits in half-second steps, at most 60 of them (30 seconds), until no pact
                // contains the player, then expects the "pact broken" notice on screen.
                for (int i = 0; i < 60 && world.Eval(() => NAP.NAPManager2.Instance.ListPacts.Any(p => p.Contains(Shell.Instance.Game.GetPlayerAlliance()))); i++) world.Run("wait 0.5");
                Assert.Contains("pact broken", world.Run("screen"));
            }
        }

        [Fact]
        public void AComputerAllianceStoppedForHavingNoRocketsStaysStoppedAfterAPause()
        {
            using (var world = new World())
            {
                world.Run(NewMatch);
                world.Run("wait 6");
                string name = world.Eval(() => { AllianceModel a = Shell.Instance.Game.GetAlliancesList().First(x => x.IsAI);
                    // Empties one computer alliance's arsenals and marks its DME dirty. The
                    // alliance must then have stopped running within 6 seconds.
                    foreach (var n in a.Nations) n.Arsenal.Clear(); a.GetPlayer().DME.SetDirtyFlag(); return a.Name.ToString(); });
                world.Run("wait 6");
                Assert.False(world.Eval(n => Shell.Instance.Game.GetAlliancesList().First(a => a.Name.ToString() == n).Running, name));
                // A pause and resume must not set that alliance running again.
                world.Run("click Do_Pause_", "click Do_Resume_", "wait 1");
                Assert.False(world.Eval(n => Shell.Instance.Game.GetAlliancesList().First(a => a.Name.ToString() == n).Running, name));
            }
        }

        [Fact]
        public void AnAttackDuringThePlayersPactRequestStopsItsProgressBar()
        {
            using (var world = new World())
            {
                world.Run(MatchStart);
                // The 2-second wait stays inside the request, which the other tests see forming a
                // pact only after 11 seconds.
                world.Run("click Do_Diplomacy_", "click NAPListEntry(Clone)/Select", "click CreatePact", "wait 2");
                world.Eval(() => { NAP.NAPManager2.Instance.ReportAttackDuringNAPRequest(Shell.Instance.Game.GetPlayerAlliance()); return 0; });
                Assert.False(world.Eval(() => NAP.NAPView2.Instance.progressView.gameObject.activeSelf));
            }
        }

        [Fact]
        public void APactPartnerDestroyedWhileRequestingAnotherPactLeavesItsPact()
        {
            using (var world = new World())
            {
                world.Run(MatchStart);
                world.Run("click Do_Diplomacy_", "click NAPListEntry(Clone)/Select", "click CreatePact", "wait 11");
                world.Eval(() => { AllianceModel usa = Shell.Instance.Game.GetPlayerAlliance();
                    AllianceModel partner = NAP.NAPManager2.Instance.ListPacts.First(p => p.Contains(usa)).ListOfMembers.First(a => a != usa);
                    // The partner asks the first alliance that is neither the player nor itself,
                    // and it is destroyed while that request runs.
                    NAP.NAPManager2.Instance.TryNAPRequest(partner, Shell.Instance.Game.GetAlliancesList().First(a => a != usa && a != partner));
                    foreach (var n in partner.Nations.ToArray()) n.ReceiveDamage(100); return 0; });
                world.Run("wait 1");
                // No pact may remain at all: the destroyed partner's pact with the player must be
                // gone too.
                Assert.Equal(0, world.Eval(() => NAP.NAPManager2.Instance.ListPacts.Count));
            }
        }
    }
}
