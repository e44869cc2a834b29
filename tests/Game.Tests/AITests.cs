/*
 * Checks how the computer alliances behave in a match started with MatchTests.NewMatch. The tests
 * cover growth without attacks until the player attacks and rockets after it, interception at
 * EFFICIENCY 5, TitForTat's random pick and the building of a super weapon. Commands go through
 * world.Run, and game state is read or changed inside world.Eval through Shell.Instance. Several
 * tests match computer alliances across calls by their position in GetAlliancesList, so they rely
 * on that order staying the same.
 */
using System.Linq;
using AI;
using Models;
using Xunit;

namespace Game.Tests
{
    /// <summary>The computer alliances act on their own in a match started through the Host.</summary>
    public class AITests
    {
        // Per computer alliance: nations, tech levels summed and rockets launched (attacks of its nations).
        static int[][] Computers()
        {
            // Rows follow GetAlliancesList order, and the first test pairs them between snapshots
            // with Zip.
            return Shell.Instance.Game.GetAlliancesList().Where(a => a.IsAI).Select(a => new[] { a.Nations.Count,
                new[] { TechTree.Branches.MISSILE, TechTree.Branches.NATION, TechTree.Branches.RECON, TechTree.Branches.EFFICIENCY }.Sum(b => a.GetTechTree().GetLevel(b)),
                a.Nations.Sum(n => n.NumAttacksOverall) }).ToArray();
        }

        [Fact]
        public void ComputerAlliancesExpandAndResearchThenAttackOnceThePlayerHasAttacked()
        {
            using (var world = new World())
            {
                world.Run(MatchTests.NewMatch);
                int[][] start = world.Eval(() => Computers());
                world.Run("wait 90");
                int[][] standBy = world.Eval(() => Computers());
                // Every computer alliance must have gained nations or tech levels within 90
                // seconds, and none may have attacked yet; for example, 3 nations and 2 levels (5)
                // must reach at least 6.
                Assert.All(standBy.Zip(start, (now, was) => now[0] + now[1] > was[0] + was[1]), Assert.True);
                Assert.All(standBy, c => Assert.Equal(0, c[2]));

                // After the player's attack from California on Mexico, every computer alliance
                // must be in Standard command mode, and together they must have launched at least
                // one rocket within 120 seconds.
                world.Run("tap USA_California", "click SelectAttack_", "tap MX_Mexico", "wait 120");
                int[][] standard = world.Eval(() => Computers());
                Assert.Equal(new[] { "Standard" }, world.Eval(() => Shell.Instance.Game.GetAlliancesList().Where(a => a.IsAI)
                    .Select(a => a.GetPlayer().GetCommandMode().ToString()).Distinct().ToArray()));
                Assert.True(standard.Sum(c => c[2]) > 0, "no computer alliance launched a rocket");
            }
        }

        [Fact]
        public void AComputerAllianceAtEfficiencyFiveShootsDownAnIncomingRocket()
        {
            using (var world = new World())
            {
                world.Eval(() => SuperWeaponTests.Seed());
                world.Run(MatchTests.NewMatch);
                // The second computer alliance fires an ICBM at the first, which has researched EFFICIENCY to 5.
                int health = world.Eval(() => { AllianceModel[] ai = Shell.Instance.Game.GetAlliancesList().Where(a => a.IsAI).ToArray();
                    for (int i = 0; i < 5; i++) ai[0].GetTechTree().UpdateResearch(TechTree.Branches.EFFICIENCY);
                    ai[1].Nations[0].View.RequestRocketLaunch(ai[0].Nations[0].Position, false, Weapon.WeaponType.ICBM, ai[1].Nations[0], ai[0].Nations[0]);
                    return ai[0].Nations[0].Health; });
                world.Run("wait 20");
                Assert.Equal(health, world.Eval(() => Shell.Instance.Game.GetAlliancesList().First(a => a.IsAI).Nations[0].Health));
            }
        }

        [Fact]
        public void TitForTatsRandomPickReachesTheLastRecordedAlliance()
        {
            using (var world = new World())
            {
                world.Run(MatchTests.NewMatch);
                // Records a draw with each of the first two computer alliances and picks 40 times.
                // Both must come up, so a pick that never reaches the second, last-added entry
                // gives 1 and fails.
                Assert.Equal(2, world.Eval(() => { TitForTat tft = new TitForTat(); AllianceModel[] ai = Shell.Instance.Game.GetAlliancesList().Where(a => a.IsAI).Take(2).ToArray();
                    foreach (var a in ai) tft.AddDraw(true, a);
                    return Enumerable.Range(0, 40).Select(i => tft.GetRandomAlliance()).Distinct().Count(); }));
            }
        }

        // The first computer alliance's super weapon in slot 1, which MISSILE and NATION at 5 open.
        static TechTreeSuperWeapon SlotOneWeapon()
        {
            return Shell.Instance.Game.GetAlliancesList().First(a => a.IsAI).GetTechTree().SuperWeapons.Values.First(w => w.WeaponSlot == 1);
        }

        [Fact]
        public void AComputerAllianceBuildsItsSuperWeaponWhileThePlayersButtonsAreDisabled()
        {
            using (var world = new World())
            {
                world.Eval(() => SuperWeaponTests.Seed());
                world.Run(MatchTests.NewMatch);
                world.Eval(() => { TechTree tree = SlotOneWeapon().TechTree;
                    for (int i = 0; i < 5; i++) { tree.UpdateResearch(TechTree.Branches.MISSILE); tree.UpdateResearch(TechTree.Branches.NATION); } return true; });
                // Its research minister researches the weapon.
                for (int i = 0; i < 60 && world.Eval(() => SlotOneWeapon().WeaponState) != TechTreeSuperWeapon.WeaponStates.CanBuild; i++) world.Run("wait 10");
                // Up to 60 waits of 10 seconds give the research at most 600 seconds, and the loop
                // ends without failing if that time runs out. The player's slot-1 HUD button must
                // stay disabled even though a computer's weapon has become buildable.
                Assert.False(world.Eval(() => Shell.Instance.Game.GetPlayerAlliance().SuperWeaponManager.View.IsHudButtonEnabledForSlot(1)));
                // The defence minister's call.
                float buildTime = world.Eval(() => { Shell.Instance.Game.GetAlliancesList().First(a => a.IsAI).SuperWeaponManager.BuildSuperWeaponForSlot(1);
                    return AISettings.TIME_TO_BUILD_SUPERWEAPON[SlotOneWeapon().WeaponType]; });
                // Waits one second past the table's build time for this weapon type; for example,
                // a build time of 30 gives "wait 31".
                world.Run("wait " + (buildTime + 1));
                Assert.Equal(TechTreeSuperWeapon.WeaponStates.CanUse, world.Eval(() => SlotOneWeapon().WeaponState));
            }
        }
    }
}
