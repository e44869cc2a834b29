/*
 * Saves a match, restarts on the same data folder and checks that Continue or Load brings it back
 * exactly as it was. Facts turns the comparable state into sorted strings. It is taken before the
 * first World closes and again after loading in the second, so Assert.Equal on the two arrays
 * compares alliances, arsenals, rockets in flight, pacts and the random generator's next draws.
 * The Pause click is the saving point in the tests that continue after a restart.
 */
using System.Linq;
using AI;
using FirstStrike.Player;
using Models;
using Xunit;

namespace Game.Tests
{
    public class SaveLoadTests
    {
        const string Pause = "click UICamera/Menuswitcher/Game_2a/Do_Pause_";

        // Alliances with their tech levels and nations (each with its cruise, IRBM and ICBM stock), the
        // rockets in flight, the pacts and the next draws of the game's random generator.
        static string[] Facts()
        {
            // Sorting alliances, nations, rockets and pact members by name makes the strings
            // independent of scene order. Branch indices 0 to 3 and weapon type indices 0 to 2 are
            // cast to their enums.
            return Shell.Instance.Game.GetAlliancesList().OrderBy(a => a.Name).Select(a => a.Name + (a.IsHuman ? " human" : "")
                    + " tech " + string.Join(",", Enumerable.Range(0, 4).Select(b => a.GetTechTree().GetLevel((TechTree.Branches)b))) + ": "
                    + string.Join(" ", a.Nations.OrderBy(n => n.NationName).Select(n => n.NationName + " " + string.Join("/", Enumerable.Range(0, 3).Select(t => n.Arsenal.NumWeaponsOfType((Weapon.WeaponType)t))))))
                .Concat(UnityEngine.Object.FindObjectsOfType<Rocket>().Select(r => "rocket at " + r.transform.position + " to " + r.targetNation.NationName).OrderBy(r => r))
                .Concat(NAP.NAPManager2.Instance.ListPacts.Select(p => "pact " + string.Join(",", p.ListOfMembers.Select(m => m.Name).OrderBy(m => m))))
                .Concat(new[] { "random " + string.Join(",", Enumerable.Range(0, 3).Select(i => GameModel.Random.Next(1000))) })
                .ToArray();
        }

        [Fact]
        public void AMatchSavedOnPauseContinuesAfterARestartAsItWas()
        {
            string folder = Frames.NewDataFolder();
            string[] saved;
            using (var world = new World(folder))
            {
                world.Run(MatchTests.NewMatch);
                // California fires at Mexico after 40 seconds and the pause comes 2 seconds later,
                // so a rocket is still in flight when the match is saved. The Contains check below
                // confirms one was captured.
                world.Run("wait 40", "tap USA_California", "click SelectAttack_", "tap MX_Mexico", "wait 2", Pause);
                saved = world.Eval(() => Facts());
            }
            Assert.Contains(saved, f => f.StartsWith("rocket at "));
            using (var world = new World(folder))
            {
                // Continue on the start screen must land on the game menu Game_2a with equal
                // facts.
                world.Run("click Do_Start_", "click Do_Continue_");
                Assert.Contains("menu: Game_2a", world.Run("screen"));
                Assert.Equal(saved, world.Eval(() => Facts()));
                // Each loaded AI joins the other alliances' first strikes.
                Assert.True(world.Eval(() => { var e = (System.Delegate)typeof(Subcommandante).GetField("JumpOnFirstStrikeBandwagonEvent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
                    return Shell.Instance.Game.GetAlliancesList().All(a => e.GetInvocationList().Any(d => d.Target == ((NPlayer)a.GetPlayer()).AI)); }));
            }
        }

        [Fact]
        public void AnUpgradedRocketInFlightIsStillUpgradedAfterAContinue()
        {
            string folder = Frames.NewDataFolder();
            using (var world = new World(folder))
            {
                world.Run(MatchTests.NewMatch);
                // MISSILE level 2 upgrades the player's cruise missiles; an AI that fires meanwhile has its own tech.
                world.Eval(() => { TechTree tree = Shell.Instance.Game.GetPlayerAlliance().GetTechTree(); tree.UpdateResearch(TechTree.Branches.MISSILE); tree.UpdateResearch(TechTree.Branches.MISSILE); return true; });
                world.Run("wait 40", "tap USA_California", "click SelectAttack_", "tap MX_Mexico", "wait 2", Pause, "wait 0.1");
                // Distinct over the player's rockets' isAdvanced equals {true} only if at least
                // one such rocket exists and every one of them is upgraded. The same check runs
                // again after the continue.
                Assert.Equal(new[] { true }, world.Eval(() => UnityEngine.Object.FindObjectsOfType<Rocket>().Where(r => r.firingNation.Alliance.IsHuman).Select(r => r.isAdvanced).Distinct().ToArray()));
            }
            using (var world = new World(folder))
            {
                world.Run("click Do_Start_", "click Do_Continue_");
                Assert.Equal(new[] { true }, world.Eval(() => UnityEngine.Object.FindObjectsOfType<Rocket>().Where(r => r.firingNation.Alliance.IsHuman).Select(r => r.isAdvanced).Distinct().ToArray()));
            }
        }

        [Fact]
        public void ASaveHoldingACityThisWorldLacksContinuesAsItWas()
        {
            string folder = Frames.NewDataFolder();
            string[] saved;
            using (var world = new World(folder))
            {
                world.Run(MatchTests.NewMatch);
                // A city renamed before saving stands for a city the save has and this world lacks.
                world.Eval(() => UnityEngine.Object.FindObjectOfType<city>().name = "Atlantis");
                world.Run(Pause);
                saved = world.Eval(() => Facts());
            }
            using (var world = new World(folder))
            {
                world.Run("click Do_Start_", "click Do_Continue_");
                // Equal facts after Continue show that loading got past the city name this world
                // lacks.
                Assert.Equal(saved, world.Eval(() => Facts()));
            }
        }

        [Fact]
        public void AStealthBomberInFlightIsRebuiltAndStrikesAfterAContinue()
        {
            string folder = Frames.NewDataFolder();
            string target;
            using (var world = new World(folder))
            {
                world.Run(MatchTests.NewMatch);
                // Both branches of slot 1 at level 5, then the bomber's research as the research minister starts it.
                world.Eval(() =>
                {
                    TechTree tree = Shell.Instance.Game.GetPlayerAlliance().GetTechTree();
                    for (int i = 0; i < 5; i++) { tree.UpdateResearch(TechTree.Branches.MISSILE); tree.UpdateResearch(TechTree.Branches.NATION); }
                    Shell.Instance.Game.GetPlayerAlliance().SuperWeaponManager.ResearchSuperWeapon(1, PlayerSelection.Instance.ChosenWeapons[1]);
                    return true;
                });
                // The research finishes within 61 seconds. The first click starts the build, and
                // the wait is the stealth bomber's build time from AISettings plus one second.
                world.Run("wait 61", "click Do_NewSuperWeapon1_", "wait " + (world.Eval(() => AISettings.TIME_TO_BUILD_SUPERWEAPON[SuperWeaponTypes.STEALTHBOMBER]) + 1));
                target = world.Eval(() =>
                {
                    NationModel n = Shell.Instance.Game.GetAlliancesList().First(a => a.IsAI).Nations[0];
                    // The view is turned to the target nation before it is tapped by name.
                    OrbitLocations.Instance.RotateTo(n.Position);
                    return n.NationName;
                });
                // The second click readies the bomber and the tap sends it at the target. The
                // pause 3 seconds later saves it while it is still flying.
                world.Run("click Do_NewSuperWeapon1_", "wait 2", "tap " + target, "wait 3", Pause, "wait 0.1");
            }
            using (var world = new World(folder))
            {
                world.Run("click Do_Start_", "click Do_Continue_");
                Assert.Equal(new[] { target }, world.Eval(() => UnityEngine.Object.FindObjectsOfType<StealthBomber>().Select(b => b.targetNation.NationName).ToArray()));
                // This Eval overload passes target into the lambda. Health must drop within 10
                // seconds after the continue, which shows that the rebuilt bomber strikes.
                int health = world.Eval(t => NationView.GetNation(t).GetModel().Health, target);
                world.Run("wait 10");
                Assert.True(world.Eval(t => NationView.GetNation(t).GetModel().Health, target) < health);
            }
        }

        [Fact]
        public void AMatchSavedWithThePauseScreensSaveButtonIsBackAfterItsLoadButtonInAnotherMatch()
        {
            using (var world = new World())
            {
                world.Run(MatchTests.NewMatch);
                world.Run("wait 40", "tap USA_California", "click SelectAttack_", "tap MX_Mexico", "wait 2", Pause);
                // Load is not on the pause screen before Save has been pressed, and Run returns
                // that as its text.
                Assert.Equal("no button Load on screen", world.Run("click Load"));
                world.Run("click Save");
                string[] saved = world.Eval(() => Facts());
                Assert.Contains(saved, f => f.StartsWith("rocket at "));
                // A match with one enemy more, whose builds and researches run when Load is pressed.
                world.Run("click Do_Quit_", "click Do_Start_", "click Do_NewGame_", "click Do_EnemiesUp_", "click Do_StartGame_", "wait 20", Pause, "click Load");
                Assert.Contains("menu: Game_2a", world.Run("screen"));
                Assert.Equal(saved, world.Eval(() => Facts()));
            }
        }

        [Fact]
        public void ContinueWithoutASaveStaysOnTheStartScreen()
        {
            using (var world = new World())
            {
                // With no save, Continue leaves Start_1b on screen and no player alliance exists,
                // so the null-conditional yields null.
                world.Run("click Do_Start_", "click Do_Continue_", "wait 1");
                Assert.Contains("menu: Start_1b", world.Run("screen"));
                Assert.Null(world.Eval(() => Shell.Instance.Game.GetPlayerAlliance()?.Name.ToString()));
            }
        }
    }
}
