/*
 * Each test starts a match through Match, drives it with the World's text commands (tap a nation,
 * click a button, hold, release or press a key, wait some seconds) and reads state back through
 * Eval lambdas. The static helpers reach into Shell.Instance, NationView and scene objects, and in
 * this file they are only called inside those lambdas. Nation resolves a view name to its model,
 * and the others build on it or on the PlayerView. States are compared as ToString of the enum.
 * Wait lengths are chosen to fall on either side of the game's timers, so a wait that is too short
 * or too long makes the assertion fail.
 */
using System.Linq;
using AI;
using Models;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The player's commands on the globe, key remapping and the hotkeys, through the Host.</summary>
    public class PlayerCommandTests
    {
        static NationModel Nation(string name) { return NationView.GetNation(name).GetModel(); }
        static PlayerView View { get { return Object.FindObjectOfType<PlayerView>(); } }
        static TechTree Tree { get { return Shell.Instance.Game.GetPlayerAlliance().GetTechTree(); } }
        static float Yaw() { return Object.FindObjectOfType<TBOrbitMod>().yaw; }
        static int Cruise(string name) { return Nation(name).NumWeaponsOfType(Weapon.WeaponType.Cruise); }
        /// <summary>
        /// Keeps the nation views whose model the player's selection contains and returns their
        /// names in GetAllNationViews order. Tests that select several nations sort the result
        /// before comparing it.
        /// </summary>
        static string[] Selected() { return GameView.GetAllNationViews().Where(v => View.nationSelection.ContainsNation(v.Model)).Select(v => v.name).ToArray(); }

        /// <summary>
        /// Reads, for every nation of every AI alliance, whether the renderer on its child named
        /// nation name plus _OL is enabled. Distinct collapses the results: {true} means all
        /// outlines are shown, {false} means all are hidden, and a mixture gives two entries.
        /// </summary>
        static bool[] EnemyOutlines()
        {
            return Shell.Instance.Game.GetAlliancesList().Where(a => a.IsAI).SelectMany(a => a.Nations)
                .Select(n => n.View.GetGameObjectTransform().Find(n.NationName + "_OL").GetComponent<Renderer>().enabled).Distinct().ToArray();
        }

        /// <summary>
        /// Each call gives a fresh World that has already run MatchTests.NewMatch. Callers dispose
        /// it with using.
        /// </summary>
        static World Match()
        {
            World world = new World();
            world.Run(MatchTests.NewMatch);
            return world;
        }

        [Fact]
        public void TappingOwnNationsSelectsThemOpensTheRadialMenuAndSlowsTheGame()
        {
            using (World world = Match())
            {
                // Tapping Mexico selects nothing. Holding Control while tapping California adds it
                // to Texas instead of replacing the selection, and a later plain tap on British
                // Columbia replaces both.
                world.Run("tap MX_Mexico");
                Assert.Empty(world.Eval(() => Selected()));
                world.Run("tap USA_Texas", "hold LeftControl", "tap USA_California", "release LeftControl");
                Assert.Equal(new[] { "USA_California", "USA_Texas" }, world.Eval(() => Selected()).OrderBy(n => n));
                Assert.True(world.Eval(() => Shell.Instance.Radialmaster.MenuActive));
                // While nations are selected the radial menu is open and the time scale drops to a
                // quarter.
                Assert.Equal(0.25f, world.Eval(() => Time.timeScale));
                world.Run("tap USA_British_Columbia");
                Assert.Equal(new[] { "USA_British_Columbia" }, world.Eval(() => Selected()));
            }
        }

        [Fact]
        public void ATapRightAfterResumingFromThePauseZoomSelectsTheNation()
        {
            using (World world = Match())
            {
                // Resume is clicked two seconds after P opens the pause screen. The tap follows
                // with no wait at all and must still select Texas.
                world.Run("key P", "wait 2", "click Do_Resume_", "tap USA_Texas");
                Assert.Equal(new[] { "USA_Texas" }, world.Eval(() => Selected()));
            }
        }

        [Fact]
        public void ShiftF1StoresTheSelectionF1RecallsItAndCtrlASelectsTheWholeAlliance()
        {
            using (World world = Match())
            {
                // Shift+F1 stores the selection with Texas in it. The second tap on Texas
                // deselects it, as the empty result shows, so F1 alone has to bring it back.
                world.Run("tap USA_Texas", "hold LeftShift", "key F1", "release LeftShift", "tap USA_Texas");
                Assert.Empty(world.Eval(() => Selected()));
                world.Run("key F1");
                Assert.Equal(new[] { "USA_Texas" }, world.Eval(() => Selected()));
                world.Run("hold LeftControl", "key A", "release LeftControl");
                // Ctrl+A selects the player's whole alliance, three nations in this match.
                Assert.Equal(3, world.Eval(() => Selected().Length));
            }
        }

        [Fact]
        public void ARocketLaunchedAtANationUsesTheArsenalAndHitsIt()
        {
            using (World world = Match())
            {
                // Attacking Mexico from California leaves California with no cruise missiles, puts
                // it into cooldown and clears StandByAtBeginning. Twenty seconds later Mexico is
                // destroyed.
                world.Run("tap USA_California", "click SelectAttack_", "tap MX_Mexico");
                Assert.Equal(0, world.Eval(() => Cruise("USA_California")));
                Assert.Equal(NationState.States.cooldown.ToString(), world.Eval(() => Nation("USA_California").CurrentState.ToString()));
                Assert.False(world.Eval(() => Shell.Instance.Game.StandByAtBeginning));
                world.Run("wait 20");
                Assert.True(world.Eval(() => Nation("MX_Mexico").WasDestroyed));
            }
        }

        [Fact]
        public void QuickDefendInterceptsAnIncomingEnemyRocket()
        {
            using (World world = Match())
            {
                // A computer alliance fires an ICBM at Texas.
                world.Eval(() =>
                {
                    // The first nation of the first AI alliance requests an ICBM launch at Texas'
                    // position. The result is only returned because Eval needs a value.
                    NationModel enemy = Shell.Instance.Game.GetAlliancesList().First(a => a.IsAI).Nations[0], texas = Nation("USA_Texas");
                    return NationView.GetNation(enemy.NationName).RequestRocketLaunch(texas.Position, false, Weapon.WeaponType.ICBM, enemy, texas);
                });
                // Polls up to 60 times in half-second steps, so at most 30 seconds pass before
                // Defend is ordered, and only once Texas sees an enemy rocket in flight.
                for (int i = 0; i < 60 && !world.Eval(() => Nation("USA_Texas").CheckForEnemyRocket()); i++) world.Run("wait 0.5");
                world.Run("tap USA_Texas", "click SelectDefend_");
                // Defending uses Texas' cruise missile as the interceptor. After 20 seconds Texas
                // still stands and no object tagged rocket remains.
                Assert.Equal(0, world.Eval(() => Cruise("USA_Texas")));
                world.Run("wait 20");
                Assert.False(world.Eval(() => Nation("USA_Texas").WasDestroyed));
                Assert.Empty(world.Eval(() => GameObject.FindGameObjectsWithTag("rocket").Select(r => r.name).ToArray()));
            }
        }

        [Fact]
        public void ExpandingTakesAFreeNeighbourButNoNationFurtherAway()
        {
            using (World world = Match())
            {
                // Peru is too far away, so the expand order is refused and Texas stays active.
                // Mexico is a neighbour, and 26 seconds after its order it belongs to the USA
                // alliance.
                world.Run("tap USA_Texas", "click SelectExpand_", "tap SA_Peru");
                Assert.Equal(NationState.States.active.ToString(), world.Eval(() => Nation("USA_Texas").CurrentState.ToString()));
                world.Run("tap USA_Texas", "click SelectExpand_", "tap MX_Mexico", "wait 26");
                Assert.Equal("USA", world.Eval(() => Nation("MX_Mexico").Alliance.Name.ToString()));
            }
        }

        [Fact]
        public void TakingADestroyedNeighbourTakesThreeTimesAsLong()
        {
            using (World world = Match())
            {
                // Recounted with no rockets, the computer alliances stop, so none destroys Texas during the long expansion.
                world.Eval(() => { foreach (AllianceModel a in Shell.Instance.Game.GetAlliancesList().Where(a => a.IsAI)) { a.DME.Recalculate(); foreach (NationModel n in a.Nations) n.Arsenal.Clear(); a.DME.SetDirtyFlag(); a.DME.Recalculate(); } return 0; });
                // Once California has destroyed Mexico, expanding into it is still unfinished
                // after 70 seconds (Alliance is null) and done by 76. The free neighbour in the
                // previous test was taken within 26 seconds.
                world.Run("tap USA_California", "click SelectAttack_", "tap MX_Mexico", "wait 15");
                Assert.True(world.Eval(() => Nation("MX_Mexico").WasDestroyed));
                world.Run("tap USA_Texas", "click SelectExpand_", "tap MX_Mexico", "wait 70");
                Assert.True(world.Eval(() => Nation("MX_Mexico").Alliance == null));
                world.Run("wait 6");
                Assert.Equal("USA", world.Eval(() => Nation("MX_Mexico").Alliance.Name.ToString()));
            }
        }

        [Fact]
        public void BuildingACruiseMissileTakesEightSeconds()
        {
            using (World world = Match())
            {
                // BuildRequest1 adds a cruise missile. Texas still has 1 after 7 seconds and has 2
                // at 8.5 seconds, so the build ends between the two checks.
                world.Run("tap USA_Texas", "click SelectBuild_", "click BuildRequest1", "wait 7");
                Assert.Equal(1, world.Eval(() => Cruise("USA_Texas")));
                world.Run("wait 1.5");
                Assert.Equal(2, world.Eval(() => Cruise("USA_Texas")));
            }
        }

        [Fact]
        public void DisarmingRemovesTheRocketAndLeadsTheComputerTowardsPeace()
        {
            using (World world = Match())
            {
                // DestroyRequest1 takes Texas' cruise missile away within 5 seconds and sets
                // TowardsTrueEnding. The alert shown must match ArsenalReductionAlert for USA,
                // which is built inside Eval so that it resolves in the running game.
                world.Run("tap USA_Texas", "click SelectDestroy_", "click DestroyRequest1", "wait 5");
                Assert.Equal(0, world.Eval(() => Cruise("USA_Texas")));
                Assert.True(world.Eval(() => Shell.Instance.Game.TowardsTrueEnding));
                Assert.Equal(world.Eval(() => new FirstStrike.Alerts.ArsenalReductionAlert("USA").Text), world.Eval(() => Shell.Instance.Menuswitcher.alerttext.text));
            }
        }

        [Fact]
        public void ResearchingMissileUnlocksTheIrbmWhichAloneReachesAFarTarget()
        {
            using (World world = Match())
            {
                world.Run("tap USA_Texas", "click SelectBuild_");
                // Before any research BuildRequest2 is not on the build menu, and Run reports this
                // in its returned text instead of throwing. After key L, Texas is in the active
                // state again.
                Assert.Contains("no button", world.Run("click BuildRequest2"));
                world.Run("key L");
                Assert.Equal(NationState.States.active.ToString(), world.Eval(() => Nation("USA_Texas").CurrentState.ToString()));
                world.Run("tap USA_Texas", "click SelectResearch_");
                Assert.Contains("menu: Research_2c", world.Run("screen"));
                // One MISSILE research of at most 36 seconds raises the branch to level 1.
                world.Run("click Do_Research_MISSILE", "wait 36");
                Assert.Equal(1, world.Eval(() => Tree.GetLevel(TechTree.Branches.MISSILE)));
                // Peru is out of cruise range, so this attack keeps Texas' only cruise missile.
                // The IRBM built in 17 seconds is then the weapon that fires at Peru, while the
                // cruise stays at 1.
                world.Run("tap USA_Texas", "click SelectAttack_", "tap SA_Peru");
                Assert.Equal(1, world.Eval(() => Cruise("USA_Texas")));
                world.Run("tap USA_Texas", "click SelectBuild_", "click BuildRequest2", "wait 17");
                Assert.Equal(1, world.Eval(() => Nation("USA_Texas").NumWeaponsOfType(Weapon.WeaponType.IRBM)));
                world.Run("tap USA_Texas", "click SelectAttack_", "tap SA_Peru");
                Assert.Equal(0, world.Eval(() => Nation("USA_Texas").NumWeaponsOfType(Weapon.WeaponType.IRBM)));
                Assert.Equal(1, world.Eval(() => Cruise("USA_Texas")));
            }
        }

        [Fact]
        public void ABranchAnotherNationResearchesIsNotStartedTwiceAndNationFiveRaisesHealthByHalf()
        {
            using (World world = Match())
            {
                // NATION is raised to level 4 directly. Texas then starts the level-5 research,
                // and California's same order must not start a second one, so California stays
                // active.
                world.Eval(() => { for (int i = 0; i < 4; i++) Tree.UpdateResearch(TechTree.Branches.NATION); return true; });
                world.Run("tap USA_Texas", "click SelectResearch_", "click Do_Research_NATION", "tap USA_California", "click SelectResearch_", "click Do_Research_NATION");
                Assert.Equal(NationState.States.active.ToString(), world.Eval(() => Nation("USA_California").CurrentState.ToString()));
                world.Run("wait 36");
                Assert.Equal(5, world.Eval(() => Tree.GetLevel(TechTree.Branches.NATION)));
                // At NATION level 5 health is half as large again as before: 36 for British
                // Columbia and 18 for each of the two others.
                Assert.Equal(new[] { 36, 18, 18 }, world.Eval(() => new[] { "USA_British_Columbia", "USA_California", "USA_Texas" }.Select(n => Nation(n).Health).ToArray()));
            }
        }

        [Fact]
        public void AFirstStrikeFiresTheWholeArsenalInReach()
        {
            using (World world = Match())
            {
                // Ctrl+A then C orders a cruise build on all three nations during the 36-second
                // NATION research. Two more batches of 9 seconds and a further 5 seconds fill the
                // arsenal until the first-strike button reads ready.
                world.Run("tap USA_Texas", "click SelectResearch_", "click Do_Research_NATION",
                    "hold LeftControl", "key A", "release LeftControl", "key C", "wait 36");
                for (int i = 0; i < 2; i++) world.Run("hold LeftControl", "key A", "release LeftControl", "key C", "wait 9");
                world.Run("wait 5");
                Assert.Contains("Do_NewFirstStrike_/Status: ready", world.Run("screen"));
                world.Run("click Do_NewFirstStrike_", "tap MX_Mexico");
                // California and British Columbia fire at points scattered around the target; Texas is too close to reach it.
                Assert.True(world.Eval(() => Nation("USA_California").TotalRockets + Nation("USA_British_Columbia").TotalRockets) < 7);
                // Texas keeps all three of its rockets, and afterwards the arsenal is too small
                // for another first strike.
                Assert.Equal(3, world.Eval(() => Nation("USA_Texas").TotalRockets));
                Assert.Contains("Do_NewFirstStrike_/Status: arsenal too small", world.Run("screen"));
            }
        }

        [Fact]
        public void AScanOutlinesTheEnemyAlliancesNations()
        {
            using (World world = Match())
            {
                // Two RECON researches of 36 seconds each make the scan button usable. After the
                // scan every enemy outline is shown and the button is cooling down, and 14 seconds
                // later all outlines are hidden again.
                world.Run("tap USA_Texas", "click SelectResearch_", "click Do_Research_RECON", "wait 36",
                    "tap USA_Texas", "click SelectResearch_", "click Do_Research_RECON", "wait 36", "click Do_NewHighlight_");
                Assert.Equal(new[] { true }, world.Eval(() => EnemyOutlines()));
                Assert.Contains("Do_NewHighlight_/Status: cooldown", world.Run("screen"));
                world.Run("wait 14");
                Assert.Equal(new[] { false }, world.Eval(() => EnemyOutlines()));
            }
        }

        [Fact]
        public void HoldingADigitKeepsTheViewAndTappingItReturnsThere()
        {
            using (World world = Match())
            {
                // Holding 1 for 1.5 seconds stores the current orbit yaw. J turns the yaw by 92
                // within 3 seconds, and a short press of 1 returns it. Both checks compare to one
                // decimal place.
                world.Run("hold Alpha1", "wait 1.5", "release Alpha1");
                float saved = world.Eval(() => Yaw());
                world.Run("key J", "wait 3");
                Assert.Equal(saved + 92f, world.Eval(() => Yaw()), 1);
                world.Run("key Alpha1", "wait 3");
                Assert.Equal(saved, world.Eval(() => Yaw()), 1);
            }
        }

        [Fact]
        public void AKeyRemappedOnThePauseScreenTriggersItsActionAfterARestartUntilReset()
        {
            // Both Worlds use this one data folder, so the mapping the first saves is read by the
            // second.
            string folder = Frames.NewDataFolder();
            using (World world = new World(folder))
            {
                world.Run(MatchTests.NewMatch);
                // KeyRebind13 is the attack slot, which shows a after a reset. It is remapped to B
                // on the pause screen before the world quits.
                world.Run("key P", "click KeyRebind13", "key B", "quit");
            }
            using (World world = new World(folder))
            {
                // The saved key works before the pause screen is first opened.
                world.Run(MatchTests.NewMatch);
                world.Run("tap USA_California", "key A");
                // After the restart A no longer readies the attack and only leaves the nation
                // selected, while B reaches readyattack.
                Assert.Equal(PlayerView.Command.selected.ToString(), world.Eval(() => View.selectedcommand.ToString()));
                world.Run("key B");
                Assert.Equal(PlayerView.Command.readyattack.ToString(), world.Eval(() => View.selectedcommand.ToString()));
                world.Run("key P");
                Assert.Contains("KeyRebind13/Label: b", world.Run("screen"));
                // ResetControls puts the slot back to A and deletes the mappedControls PlayerPrefs
                // key.
                world.Run("click ResetControls");
                Assert.Contains("KeyRebind13/Label: a", world.Run("screen"));
                Assert.False(world.Eval(() => PlayerPrefs.HasKey("mappedControls")));
            }
        }

        [Fact]
        public void EscapeCancelsARemapAndTheOldKeyStillWorks()
        {
            using (World world = Match())
            {
                // Escape while the slot waits for a key cancels the remap, so after Resume, A
                // still readies the attack.
                world.Run("key P", "click KeyRebind13", "key Escape", "click Do_Resume_", "tap USA_California", "key A");
                Assert.Equal(PlayerView.Command.readyattack.ToString(), world.Eval(() => View.selectedcommand.ToString()));
            }
        }

        [Fact]
        public void EachHotkeyReachesTheMethodItsButtonReaches()
        {
            using (World world = Match())
            {
                // Each hotkey is checked against the state its button reaches: E readies
                // expansion, C builds a cruise missile (2 after 9 seconds), R opens the research
                // menu, N the diplomacy menu and P the pause menu. Escape is pressed between the
                // steps.
                world.Run("tap USA_Texas", "key E");
                Assert.Equal(PlayerView.Command.readyexpand.ToString(), world.Eval(() => View.selectedcommand.ToString()));
                world.Run("key Escape", "tap USA_Texas", "key C", "wait 9");
                Assert.Equal(2, world.Eval(() => Cruise("USA_Texas")));
                world.Run("tap USA_Texas", "key R");
                Assert.Contains("menu: Research_2c", world.Run("screen"));
                world.Run("key Escape", "key N");
                Assert.Contains("menu: Diplomacy_2d", world.Run("screen"));
                world.Run("key Escape", "key P");
                Assert.Contains("menu: Pause_2b", world.Run("screen"));
            }
        }
    }
}
